/*
 * Resizes a dialog to fit its content each time it is enabled, including in the editor. The height
 * is a serialized base plus the heights of all active direct children. The DialogMessage child is
 * also moved up or down depending on whether the child named Other is shown.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ResizeDialog : MonoBehaviour
{
    [SerializeField]
    private RectTransform _dialogMessage = null;

    [SerializeField]
    private float _heightHeight = 90;

    private float _height;
    private RectTransform _dialog;

    private void Awake()
    {
        _dialog = GetComponent<RectTransform>();
        _height = _heightHeight;
    }

    private void OnEnable()
    {
        // Reset to the base height so that repeated enables don't add heights on top of earlier
        // totals.
        _height = _heightHeight;
        foreach (Transform each in transform)
        {
            // Example: a base of 90 with active children 40 and 60 tall gives 190; inactive
            // children add nothing.
            if (each.gameObject.activeSelf)
                _height += each.GetComponent<RectTransform>().sizeDelta.y;
            if (each.name.Equals("Other") && !each.gameObject.activeSelf)
            {
                transform.Find("DialogMessage").GetComponent<RectTransform>().anchoredPosition = new Vector2(7, 0);
            }
            else if (each.name.Equals("Other") && each.gameObject.activeSelf)
            {
                transform.Find("DialogMessage").GetComponent<RectTransform>().anchoredPosition = new Vector2(7, 30);
            }
        }
        _dialog.sizeDelta = new Vector2(_dialog.sizeDelta.x, _height);
    }
}
