/*
 * A UI panel driven by a NavController, with virtual lifecycle hooks for entering, exiting,
 * pausing and resuming. The panel blocks raycasts only while it is active: exit and pause clear
 * the flag, and did-enter and did-resume set it again. While entered, it subscribes CloseSelf to
 * its linked NavBar's back button and unsubscribes on exit, so enter and exit calls must be
 * paired. The navigation calls are passed on to the controller and do nothing while no controller
 * is set.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

[RequireComponent(typeof(RectTransform))]
public class NavPanel : MonoBehaviour, ICanvasRaycastFilter, IEquatable<NavPanel>
{
    protected RectTransform rt;

    [Header("Linked NavBar")]
    [SerializeField]
    protected NavBar navBar;

    [Header("Recycle")]
    [SerializeField]
    protected bool autoDestroy = false;
    /// <summary>
    /// Returned by IsRaycastLocationValid, so while this is false, raycasts pass through this panel
    /// to whatever lies behind it.
    /// </summary>
    protected bool blocksRaycast = true;

    public NavController navController { get; set; }

    public RectTransform rectTransform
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

    public bool Equals(NavPanel other)
    {
        if (other == null)
        {
            return false;
        }
        // Panels count as equal when their GameObject names match, so two separate instances with
        // the same name compare equal.
        return this.name == other.name;
    }

    public bool IsRaycastLocationValid(Vector2 screenPoint, Camera eventCamera)
    {
        return blocksRaycast;
    }

    public virtual void OnPanelEnter(object inputData = null)
    {
    }

    public virtual void OnPanelDidEnter(object inputData = null)
    {
        blocksRaycast = true;

        if (navBar != null)
        {
            // Added here and removed in OnPanelExit, so overrides need to call the base methods to
            // keep the subscription balanced.
            navBar.OnBackButtonAction += CloseSelf;
        }
    }

    public virtual void OnPanelExit()
    {
        blocksRaycast = false;

        if (navBar != null)
        {
            navBar.OnBackButtonAction -= CloseSelf;
        }
    }

    public virtual void OnPanelDidExit()
    {
    }

    public virtual void OnPanelPause()
    {
        blocksRaycast = false;
    }

    public virtual void OnPanelDidPause()
    {
    }

    public virtual void OnPanelResume()
    {
    }

    public virtual void OnPanelDidResume()
    {
        blocksRaycast = true;
    }

    public virtual bool Recycle()
    {
        // Returns true only when the panel destroyed itself; with autoDestroy off, the panel and
        // its controller link are left untouched.
        if (autoDestroy)
        {
            navController = null;

            GameObject.Destroy(gameObject);
        }

        return autoDestroy;
    }


    public void SetDefaultPosition()
    {
        rectTransform.localScale = Vector3.one;
        rectTransform.anchorMin = Vector2.zero;
        rectTransform.anchorMax = Vector2.one;
        rectTransform.offsetMin = Vector2.zero;
        rectTransform.offsetMax = Vector2.zero;
    }

    public void SetDefaultPosition(float bottom)
    {
        rectTransform.localScale = Vector3.one;
        rectTransform.anchorMin = Vector2.zero;
        rectTransform.anchorMax = Vector2.one;
        // Fills the parent but leaves a gap at the bottom, e.g. bottom 120 sets offsetMin to (0,
        // 120) and lifts the bottom edge by 120 units.
        rectTransform.offsetMin = new Vector2(0, bottom);
        rectTransform.offsetMax = Vector2.zero;
    }

    public bool IsNowPannel()
    {
        if (navController == null)
        {
            return false;
        }
        return navController.IsNowPannel(this);
    }

    public void SetTitle(string name)
    {
        if (navBar != null)
        {
            navBar.SetTitle(name);
        }
    }

    /// <summary>
    /// 開啟下一層 sence
    /// </summary>
    /// <param name="name"></param>
    public void OpenPanel(string name)
    {
        if (navController != null)
        {
            navController.OpenPanel(name);
        }
    }

    public void OpenPanelAsPopup(string name)
    {
        if (navController != null)
        {
            navController.OpenPanelAsPopup(name);
        }
    }

    public void OpenPanelAsModel(string name)
    {
        if (navController != null)
        {
            navController.OpenPanelAsModel(name);
        }
    }

    /// <summary>
    /// 關閉此 Sence
    /// </summary>
    public void CloseSelf()
    {
        // Only the panel the controller reports as current may close, so a back press that reaches
        // a panel not in front does nothing.
        if (navController != null && IsNowPannel())
        {
            navController.ClosePanel();
        }
    }
}
