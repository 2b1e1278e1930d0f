/*
 * On Awake, stretches its RectTransform over the parent and then insets it by each settings height
 * whose flag is set: status and top bar at the top, offset and bottom bar at the bottom.
 */
using UnityEngine;

[DisallowMultipleComponent, RequireComponent(typeof(RectTransform))]
public class RectTransformNavScaler : NavScalerBase
{
    [Header("排除項目")]
    public bool TopStatusHeight;
    public bool TopBarHeight;
    [Tooltip("如果有 NavController 統一控制請勿設定Bottom"), Space(10)]
    public bool BottomBarHeight;
    public bool BottomOffsetHeight;

    void Awake()
    {
        SetDefaultPosition();
    }

    void SetDefaultPosition()
    {
        // If the settings asset is missing, the transform is left as it is.
        if(settings == null)
        {
            return;
        }

        // Each height is cut down to an int before summing, e.g. status 24.5 and top bar 88 give
        // 24 + 88 = 112.
        int topLoc = (TopStatusHeight ? (int)settings.ActiveConfig.statusBarHeight : 0) +
                     (TopBarHeight ? (int)settings.ActiveConfig.topBarHeight : 0);

        int bottomLoc = (BottomOffsetHeight ? (int)settings.ActiveConfig.bottomOffsetHeight : 0) +
                        (BottomBarHeight ? (int)settings.ActiveConfig.bottomBarHeight : 0);

        rectTransform.localScale = Vector3.one;
        rectTransform.anchorMin = Vector2.zero;
        rectTransform.anchorMax = Vector2.one;
        rectTransform.offsetMin = new Vector2(0, bottomLoc);
        // offsetMax is negated so that the top edge moves down into the parent rather than above
        // it.
        rectTransform.offsetMax = new Vector2(0, -topLoc);
    }
}
