/*
 * Sets the Canvas scale factor once at Start, in edit mode as well, from the ratio of the screen
 * or target display size to a base resolution read from settings. The two axis ratios are averaged
 * in log space. The scale factor and the reference pixels per unit are each written only when they
 * differ from the last written value by at least EPSILON.
 */
using UnityEngine;
using UnityEngine.UI;


[RequireComponent(typeof(Canvas))]
[ExecuteInEditMode]
public class NavCanvasScaler : NavScalerBase
{    
    [SerializeField]
    [ReadOnly]
    private Vector2 BaseResolution;    
    
    private Canvas m_Canvas;    
    
    const float kLogBase = 2;    
    
    [System.NonSerialized]
    private float m_PrevScaleFactor = 1;
    
    [System.NonSerialized]
    private float m_PrevReferencePixelsPerUnit = 100;
    protected float m_ReferencePixelsPerUnit = 100;
    float EPSILON = 0.01f;


    public float referencePixelsPerUnit
    {
        get { return m_ReferencePixelsPerUnit; }
        set { m_ReferencePixelsPerUnit = value; }
    }




    void CacheLocalComponents()
    {
        if (m_Canvas == null)
        {
            m_Canvas = GetComponent<Canvas>();
        }
    }

    void Start()
    {
        CacheLocalComponents();
        HandleScaleWithScreenSize();
    }

        
    
    protected void HandleScaleWithScreenSize()
    {
        var screenSize = new Vector2(Screen.width, Screen.height);

        // collect base resolution from settings
        Vector2 refrenceResolution = settings.BaseResolution;
        // Copied into the serialized field so the inspector shows the resolution that was used.
        this.BaseResolution = refrenceResolution;

        // multiple display support only when not the main display. For display 0
        // the reported resolution is always the desktops resolution since its part
        // of the display API, so we use the standard none multiple display method.
        int targetDisplay = m_Canvas.targetDisplay;
        
        // Display 0, or an index beyond the connected displays, keeps the Screen size.
        if (targetDisplay > 0 && targetDisplay < Display.displays.Length)
        {
            Display disp = Display.displays[targetDisplay];
            // use the render dimensions
            screenSize = new Vector2(disp.renderingWidth, disp.renderingHeight);
        }

        var scaleFactor = 0f;

        //landscape
        var widthLog = Mathf.Log(screenSize.x / refrenceResolution.x, kLogBase);
        var heightLog = Mathf.Log(screenSize.y / refrenceResolution.y, kLogBase);
        var logWeightedAverage = Mathf.Lerp(widthLog, heightLog, 0.5f);
        // Raising 2 to the mean log gives the geometric mean of the two ratios: a width ratio of 2
        // and a height ratio of 0.5 give logs 1 and -1, a mean of 0, and a scale of 1.
        scaleFactor = Mathf.Pow(kLogBase, logWeightedAverage);

        SetScaleFactor(scaleFactor);        
        SetReferencePixelsPerUnit(m_ReferencePixelsPerUnit);
    }

    protected void SetScaleFactor(float scaleFactor)
    {
        // m_PrevScaleFactor starts at 1, so a computed factor within 0.01 of 1 leaves the Canvas's
        // own value untouched.
        if (System.Math.Abs(scaleFactor - m_PrevScaleFactor) < EPSILON || m_Canvas == null)
        {
            return;
        }
            

        m_Canvas.scaleFactor = scaleFactor;
        m_PrevScaleFactor = scaleFactor;
    }

    protected void SetReferencePixelsPerUnit(float referencePixelsPerUnit)
    {
        // Both fields default to 100, so this writes only after referencePixelsPerUnit has been
        // changed.
        if (System.Math.Abs(referencePixelsPerUnit - m_PrevReferencePixelsPerUnit) < EPSILON || m_Canvas == null)
        {
            return;
        }
            

        m_Canvas.referencePixelsPerUnit = referencePixelsPerUnit;
        m_PrevReferencePixelsPerUnit = referencePixelsPerUnit;
    }
}
