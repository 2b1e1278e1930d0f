/*
 * Keeps a RectTransform's height a fixed fraction of its parent's height, recomputed each time
 * NavController raises Resize while enabled.
 */
using Newtonsoft.Json.Linq;
using UnityEngine;

public class ResizeHeightInRatio : MonoBehaviour
{
    [SerializeField]
    private float _defaultContentHeight;
    [SerializeField]
    private float _defaultHeight;

    [SerializeField]
    private float _contentHeight;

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
        RectTransform self = GetComponent<RectTransform>();
        // For example, 200 over 1000 gives 0.2, so a 1500-high parent yields a height of 300.
        float ratio = _defaultHeight / _defaultContentHeight;
        _contentHeight = transform.parent.GetComponent<RectTransform>().rect.height;

        self.sizeDelta = new Vector2(self.sizeDelta.x, ratio * _contentHeight);
    }
}
