/*
 * Places a bar RectTransform at the top or bottom edge of its parent, sized from the base class's
 * bar height, and optionally places a viewport against the opposite edge. Start sets the bar first
 * and then the viewport, which reads the bar's width.
 */
using UnityEngine;

/// <summary>
/// must before NavCanvasScaler run
/// </summary>
public class NavBarScaler : NavScalerBase
{
    public enum Position
    {
        Top,
        Bottom
    }
    public Position position;

    [SerializeField]
    RectTransform Viewport;

    void Start()
    {
        CacheLocalComponents();
        SetDefaultPosition();

        if(Viewport != null)
        {
            ResetViewportPosition(Viewport);
        }        
    }

    void CacheLocalComponents()
    {
        
    }

    void SetDefaultPosition()
    {
        bool isTopBar = position == Position.Top;
        float barSize = isTopBar ? GetTopHeight() : GetBottomHeight();

        this.rectTransform.localScale = Vector3.one;
        this.rectTransform.anchorMin = isTopBar ? new Vector2(0, 1) : Vector2.zero;
        this.rectTransform.anchorMax = isTopBar ? Vector2.one : new Vector2(1, 0);
        this.rectTransform.offsetMin = Vector2.zero;
        this.rectTransform.offsetMax = Vector2.zero;
        // Shifts the bar inward by half its height: with a centred pivot and barSize 100, a top
        // bar sits at y = -50 and spans from the parent's top edge down 100 units.
        this.rectTransform.anchoredPosition3D = new Vector3(0, (position != Position.Top ? barSize : -barSize) * 0.5f, 0);
        this.rectTransform.sizeDelta = new Vector2(this.rectTransform.sizeDelta.x, barSize);
    }

    void ResetViewportPosition(RectTransform viewport)
    {
        bool isTopBar = position == Position.Top;

        viewport.localScale = Vector3.one;
        // Anchors the viewport to the edge opposite the bar, so a top bar puts it on the bottom
        // edge.
        viewport.anchorMin = isTopBar ? Vector2.zero : new Vector2(0, 1);
        viewport.anchorMax = isTopBar ? new Vector2(1, 0) : Vector2.one;
        viewport.offsetMin = Vector2.zero;
        viewport.offsetMax = Vector2.zero;
        float barSize = isTopBar ? settings.ActiveConfig.topBarHeight : settings.ActiveConfig.bottomBarHeight;
        viewport.anchoredPosition3D = new Vector3(0, (position != Position.Top ? -barSize : barSize) * 0.5f, 0);
        // The bar's sizeDelta.x is 0 here because SetDefaultPosition zeroed its offsets across
        // stretched anchors, so the viewport spans the full width.
        viewport.sizeDelta = new Vector2(this.rectTransform.sizeDelta.x, barSize);
    }
}
