/*
 * Rescales a VerticalLayoutGroup's spacing and top padding when NavController raises Resize. It
 * keeps both in the same proportion to the current rect height as the serialized design values had
 * to the default content height. The handler is subscribed only while the component is enabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class ResizeVertical : MonoBehaviour
{
    [SerializeField]
    private float _defaultContentHeight;

    [SerializeField]
    private float _defaultSpacing;

    [SerializeField]
    private float _contentHeight;

    [SerializeField]
    private float _top;

    private void OnEnable()
    {
        NavController.Resize += Resize;
    }

    private void OnDisable()
    {
        NavController.Resize -= Resize;
    }

    private void Resize()
    {
        VerticalLayoutGroup vertical = GetComponent<VerticalLayoutGroup>();
        // Example: spacing 20 and default height 1000 give a ratio of 0.02; at a rect height of
        // 1500, the new spacing is 30.
        float ratio = _defaultSpacing / _defaultContentHeight;
        _contentHeight = GetComponent<RectTransform>().rect.height;
        // Keeps negative spacing negative, so overlapping layouts stay overlapping after scaling.
        if (Mathf.Sign(vertical.spacing) == -1)
        {
            vertical.spacing = -Mathf.Abs(ratio * _contentHeight);
        }
        else
        {
            vertical.spacing = ratio * _contentHeight;
        }

        ratio = _top / _defaultContentHeight;
        // The cast to int truncates the scaled top padding.
        vertical.padding.top = (int)(_contentHeight * ratio);
    }
}
