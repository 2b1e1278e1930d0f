/*
 * Base class for components that size UI from the shared settings asset. The asset is loaded from
 * Resources by name on first use and cached in a static field that all scalers share. The height
 * helpers add up the active config's bar heights and need that asset to exist.
 */
using UnityEngine;

public class NavScalerBase : MonoBehaviour
{
    RectTransform rt;
    private static NavGlobalSettings m_settings;

    protected  NavGlobalSettings settings
    {
        get
        {
            if (m_settings == null){
                m_settings = Resources.Load<NavGlobalSettings>("Nav Global Settings");
            }

            return m_settings;
        }
    }

    public UnityEngine.RectTransform rectTransform
    {
        get
        {
            if (rt == null)
            {
                rt = GetComponent<RectTransform>();
            }
            return rt;
        }
    }

    public float GetBottomHeight()
    {
        // E.g. a bottom bar of 100 plus an offset of 34 gives 134.
        return settings.ActiveConfig.bottomBarHeight + settings.ActiveConfig.bottomOffsetHeight;
    }

    public float GetTopHeight()
    {
        return settings.ActiveConfig.topBarHeight + settings.ActiveConfig.statusBarHeight;
    }

}
