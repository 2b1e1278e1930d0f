/*
 * Runs stack-based panel navigation on a Unity UI canvas. Each opened panel is pushed onto
 * m_History as a NavHistory that records its transition effect, and closing pops that entry and
 * brings back the panel beneath it. Public methods only start coroutines. The routines move panels
 * between this canvas and m_CachePanelPool, play DOTween move and fade tweens, and call the panel
 * lifecycle hooks in a fixed order. m_IsLock marks a routine in progress, and OnClosePanel waits
 * for it to clear. Start must run before any open or close, because it pushes the root entry that
 * every routine reads with ElementAt(0).
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System.Collections;
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Nav controller.
/// 
/// 
/// NavHistory
/// 
/// h0 -> open someting , panel = lastPanel
/// h1 -> close now,  panel = currentPanel                                       
/// 
/// open ... 
///         h1.close = true;
///         h2.close = false;
///         NavPanel lastPanel = h1.panel;
///         NavPanel currentPanel = h2.panel;
/// 
/// close ...
///         h1.close = true;
///         h2.close = false;
///         NavPanel lastPanel = h2.panel;
///         NavPanel currentPanel = h1.panel;
/// 
/// 
/// </summary>
[RequireComponent(typeof(Canvas), typeof(GraphicRaycaster))]
public class NavController : MonoBehaviour
{
    /// <summary>
    /// Static, so it is shared by every controller; OnOpenPanel invokes it after a new panel's
    /// OnPanelEnter, but only when a handler is subscribed.
    /// </summary>
    public static Action Resize;
    /// <summary>
    /// The effect stored in a history entry picks both the entering and the leaving animation.
    /// OnClosePanel tweens only Slide, Model and Fade, so Popup and Stack entries leave without a
    /// tween. OnOpenPanel closes a Popup, Model or Stack top entry before it opens the next panel.
    /// </summary>
    public enum NavEffect
    {
        Fade = 0,
		Slide = 1,
		Model = 2,
        Popup = 3,
		None = 4,
        Stack = 5
    }

    /// <summary>
    /// Length in seconds of every tween here; Start also multiplies it by the canvas width to get
    /// slideFromX.
    /// </summary>
    protected const float m_Duration = 0.3f;
    /// <summary>
    /// Bottom entry of m_History; ResizePanelRect compares against it and OnResetRootPanel replaces
    /// it.
    /// </summary>
    [SerializeField]
    NavPanel m_RootPanel;
    /// <summary>
    /// Holder for hidden and recycled panels, deactivated in Awake so its children do not render;
    /// GetPrefabByname reuses its children by name.
    /// </summary>
    [SerializeField]
    private Transform m_CachePanelPool;

    /// <summary>
    /// ElementAt(0) is the top, meaning the panel now shown; a Count below 2 means only the root
    /// remains.
    /// </summary>
    Stack<NavHistory> m_History;

    /// <summary>
    /// Set in Start from the canvas size: m_fromX is the width (off-screen right) and m_fromY is
    /// minus the height (off-screen below).
    /// </summary>
    float m_fromY;
    float m_fromX;
    /// <summary>
    /// Width times m_Duration, used as the small sideways shift of the covered panel; a width of
    /// 1080 gives 324.
    /// </summary>
    float slideFromX;    
    float m_offsetY;
    /// <summary>
    /// True while a routine is rearranging panels; IsOk returns its negation for WaitUntil.
    /// </summary>
    bool m_IsLock = false;


    [Header("統一由 NavController 處理縮 TabGroup 高度")]
    public PanelShrinkMode panelShrinkMode = PanelShrinkMode.None;
    /// <summary>
    /// Searched after the pool and before Resources; names must be unique here, because
    /// SingleOrDefault throws when two prefabs match.
    /// </summary>
    [Space(10)]
    [Header("共用 Panel")]
    public GameObject[] preloadPanelPrefabs;


    public enum PanelShrinkMode
    {
        /// <summary>
        /// 不做任何 TabGroup resize 處理
        /// </summary>
        None,
        /// <summary>
        /// 只有 Root Panel 會進行 TabGroup Nav Bar resize 處理
        /// </summary>
        ShrinkRootPanelOnly,
        /// <summary>
        /// 所有的 Panels 都會進行 TabGroup Nav Bar resize 處理
        /// </summary>
        ShrinkAllPanels
    }
    #region NavScalerBase
    /// <summary>
    /// Optional; when it is missing, ResizePanelRect ignores panelShrinkMode and uses the default
    /// position.
    /// </summary>
    NavCanvasScaler navCanvasScaler;
    void CacheComponents()
    {
        navCanvasScaler = GetComponent<NavCanvasScaler>();
    }    
    #endregion


    #region [override] unity methods
    void Awake()
    {
        CacheComponents();
        // Created here, but the root entry is only pushed in Start, so no routine may run before
        // Start.
        m_History = new Stack<NavHistory>();
        if (m_CachePanelPool.gameObject.activeSelf)
            m_CachePanelPool.gameObject.SetActive(false);
    }
    void Start()
    {
        Canvas canvas = GetComponent<Canvas>();
        RectTransform rt = canvas.GetComponent<RectTransform>();
        m_fromX = rt.sizeDelta.x;
        m_fromY = -rt.sizeDelta.y;
        slideFromX = m_fromX * m_Duration;

        // Moves the root onto the canvas and resets its position only if it was placed elsewhere.
        if (m_RootPanel.transform.parent != transform)
            ArrangePanel(m_RootPanel, transform);

        // The root entry uses None, so closing back to it never tweens the root itself.
        NavHistory h = new NavHistory(m_RootPanel, NavEffect.None){ close = false };
        m_History.Push(h);
        m_RootPanel.navController = this;
        m_RootPanel.OnPanelEnter();
        m_RootPanel.OnPanelDidEnter();
    }
    void OnDisable()
    {
        Resources.UnloadUnusedAssets();
    }
    void Update()
    {
        // With only the root left, Escape quits the app; otherwise it closes the top panel with
        // its recorded effect.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (m_History.Count < 2)
            {
                
                Application.Quit();
            }
            else
            {
                ClosePanel();
            }
        }
    }
    #endregion progress methods

    #region Public
    /// <summary>
    /// Every public entry point only starts a coroutine and returns; the navigation finishes over
    /// later frames.
    /// </summary>
    public void OpenPanel(string name, string panelTitle = null, NavEffect effect = NavEffect.Slide, object inputData = null)
    {
        StartCoroutine(OnOpenPanel(name, panelTitle, effect, inputData));
    }

    public void OpenPanel(string name, object inputData = null)
    {
        StartCoroutine(OnOpenPanel(name, null, NavEffect.Slide, inputData));
    }

    public void OpenPanel(string name)
    {

        StartCoroutine(OnOpenPanel(name, null, NavEffect.Slide, null));
    }

    public void OpenPanelAsPopup(string name)
    {
        StartCoroutine(OnOpenPanel(name, null, NavEffect.Popup, null));
    }

    public void OpenPanelAsFade(string name)
    {
        StartCoroutine(OnOpenPanel(name, null, NavEffect.Fade, null));
    }

    public void OpenPanelAsModel(string name)
    {
        StartCoroutine(OnOpenPanel(name, null, NavEffect.Model, null));
    }

    public void CloseAllPanels()
    {
        StartCoroutine(OnCloseAllPancels());
    }

    public void ClosePanel()
    {
        StartCoroutine(OnClosePanel());
    }

    /// <summary>
    /// Skips both the tween and the wait on m_IsLock.
    /// </summary>
    public void ClosePanelImmediate()
    {
        StartCoroutine(OnClosePanelImmediate());
    }

    /// <summary>
    /// Replaces the root with the named panel after closing everything above it; nothing happens if
    /// the root already has that name.
    /// </summary>
    public void ResetRootPanel(string name, string panelTitle = null, object inputData = null)
    {
        StartCoroutine(OnResetRootPanel(name, panelTitle, inputData));
    }

    public void ResetRootPanel(string name)
    {
        StartCoroutine(OnResetRootPanel(name, null, null));
    }
    

    /// <summary>
    /// 將 Panel 彈出 Navigation stack 並關閉。
    /// </summary>
    /// <param name="panel">Panel</param>
    public void IGnorePannelInStack(NavPanel panel)
    {
        // Only m_History changes; this calls no lifecycle hooks and does not recycle the panel.
        RemoveStack(ref m_History, panel); 
    }
    
    /// <summary>
    /// Pops entries until the matching panel is found, then pushes the others back in their old
    /// order. For [root, A, B] with panel A, it pops B, recurses, pops A and stops, then pushes B
    /// to give [root, B]. It stops recursing when fewer than two entries remain, so an absent panel
    /// leaves the stack unchanged.
    /// </summary>
    internal void RemoveStack(ref Stack<NavHistory> st, NavPanel panel)
    {
        NavHistory h = st.Pop();
        if (h.panel != panel)
        {
            if (st.Count >= 2)
                RemoveStack(ref st, panel);

            st.Push(h);
        }
    }

    /// <summary>
    /// Determines whether this instance is now pannel the specified navPanel.
    /// </summary>
    /// <returns><c>true</c> if this instance is now pannel the specified navPanel; otherwise, <c>false</c>.</returns>
    /// <param name="navPanel">Nav panel.</param>
    public bool IsNowPannel(NavPanel navPanel)
    {
        // Checks only the top entry; a panel further down returns false.
        NavHistory h = m_History.ElementAt(0);
        if (h.panel.Equals(navPanel) && h.close == false)
            return true;
        else
            return false;
    }

    protected bool IsOk()
    {
        return !m_IsLock;
    }
    /// <summary>
    /// If the panel's own Recycle returns true, it handled itself. Otherwise it goes to the pool
    /// only if it is still on this canvas, with no position reset, and panels parented elsewhere
    /// are left in place.
    /// </summary>
    protected void RecyclePanel(NavPanel panel)
    {
        if (panel.Recycle())
            return;
        
        // 先判斷他的 canvas 是否在 pool 中
        // 若不在就直接回收
        if (panel.transform.parent == transform)
        {
            ArrangePanel(panel, m_CachePanelPool, false);
        }
    }
    #endregion

    #region common methods
    /// <summary>
    /// Looks in three places in order: pool children, which are returned as-is without copying;
    /// preloaded prefabs, which are instantiated; then Resources, which is instantiated. Returns
    /// null when none match, and OnOpenPanel handles that.
    /// </summary>
    protected GameObject GetPrefabByname(string name)
    {
        if(m_CachePanelPool != null)
        {
            int childCnt = m_CachePanelPool.childCount;
            for (int i = 0; i < childCnt; i++)
            {
                Transform child = m_CachePanelPool.GetChild(i);
                if (child.name.Equals(name))
                {
                    return child.gameObject;
                }
            }
        }

        if(preloadPanelPrefabs.Length > 0)
        {
            GameObject loadedPrefab = preloadPanelPrefabs.Where(v => v.name == name).SingleOrDefault();
            if (loadedPrefab != null)
            {
                return Instantiate(loadedPrefab);
            }
        }        

        UnityEngine.Object prefab = Resources.Load(name, typeof(GameObject));

        if (prefab == null)
            return null;
        return Instantiate(prefab) as GameObject;
    }


    /// <summary>
    /// With a scaler present, ShrinkAllPanels passes the scaler's bottom height for every panel,
    /// and ShrinkRootPanelOnly does so only for m_RootPanel. All other cases fall through to the
    /// parameterless default.
    /// </summary>
    void ResizePanelRect(NavPanel panel)
    {
        if(navCanvasScaler != null)
        {
            if (panelShrinkMode == PanelShrinkMode.ShrinkAllPanels)
            {                
                panel.SetDefaultPosition(navCanvasScaler.GetBottomHeight());
                return;
            }
            else if (panelShrinkMode == PanelShrinkMode.ShrinkRootPanelOnly)
            {
                if (panel.Equals(m_RootPanel))
                {
                    panel.SetDefaultPosition(navCanvasScaler.GetBottomHeight());
                    return;
                }
            }
        }
        panel.SetDefaultPosition();         
    }

    void ArrangePanel(NavPanel panel, Transform to, bool resetPos = true)
    {
        panel.transform.SetParent(to);

        if(resetPos)
            ResizePanelRect(panel);
    }
    /// <summary>
    /// Places a Slide panel at x = m_fromX, just off the right edge, before it tweens to 0; other
    /// effects keep the position that ArrangePanel set.
    /// </summary>
    void WaitForEnter(NavHistory history)
    {
        if (history.effect == NavEffect.Slide)
        {
            history.panel.rectTransform.anchoredPosition3D = new Vector3(m_fromX, 0, 0);
        }
    }

    #endregion


    #region routines

    // + Do not reset root.
    // + Change root anyway.
    // + Recycle root.
    protected IEnumerator OnResetRootPanel(string name, string panelTitle = null, object inputData = null)
    {
        // Returns before touching the stack if the root already has this name.
        if (m_RootPanel.name == name)
            yield break;


        // Empties everything above the root without animation, then opens the new panel with None,
        // giving [old root, new root].
        while (m_History.Count >= 2)
            yield return StartCoroutine(OnClosePanelImmediate());
        yield return StartCoroutine(OnOpenPanel(name, panelTitle, NavController.NavEffect.None, inputData));

        m_IsLock = true;
        // Pops the new root and then the old one, which leaves the stack empty until the new root
        // is pushed back.
        NavHistory newRoot = m_History.Pop();
        NavPanel oldRoolPanel = m_History.Pop().panel;

        oldRoolPanel.OnPanelExit();
        oldRoolPanel.OnPanelDidExit();

        m_RootPanel = null;
        RecyclePanel(oldRoolPanel);        
        m_History.Push(newRoot);
        m_RootPanel = newRoot.panel;
        m_IsLock = false;
        yield return null;
    }
    /// <summary>
    /// Hooks run in order: Pause on the top panel, Resume on the one beneath after it returns to
    /// the canvas, Exit and DidExit on the top panel, then recycling. DidResume follows one frame
    /// later.
    /// </summary>
    protected IEnumerator OnClosePanelImmediate()
    {
        //防止超界
        if (m_History.Count < 2)
            yield break;

        m_IsLock = true;

        NavHistory h = m_History.Pop();
        NavPanel currentPanel = h.panel;
        currentPanel.OnPanelPause();

        NavHistory h2 = m_History.ElementAt(0);
        NavPanel lastPanel = h2.panel;
        ArrangePanel(lastPanel, transform);
        lastPanel.OnPanelResume();

        currentPanel.OnPanelExit();
        currentPanel.OnPanelDidExit();
        RecyclePanel(currentPanel);

        yield return null;

        lastPanel.OnPanelDidResume();
        m_IsLock = false;
    }
    protected IEnumerator OnClosePanel()
    {
        // Waits until no other routine holds the lock, so two closes cannot pop the same entry.
        yield return new WaitUntil(IsOk);

        //防止超界
        if (m_History.Count < 2)
            yield break;
        m_IsLock = true;

        //everything here is the same with OnOpenPanel, except the animation.
        NavHistory h = m_History.Pop();
        NavHistory h2 = m_History.ElementAt(0);

        NavPanel currentPanel = h.panel;

        //you have it unchange, if you changed it in method.
        NavEffect effect = h.effect;

        // Flags the popped entry as closed and the newly exposed one as showing.
        h.close = true;
        h2.close = false;

        currentPanel.OnPanelExit();

        NavPanel lastPanel = h2.panel;
        RectTransform last_rt = lastPanel.rectTransform;

        
        


        ArrangePanel(lastPanel, transform);
        // First sibling draws the returning panel behind the leaving one while the tween plays.
        lastPanel.transform.SetAsFirstSibling();
        lastPanel.OnPanelResume();
        // Lets the returning panel spend a frame on the canvas before the tweens start.
        yield return null;

        RectTransform rt = currentPanel.rectTransform;

        bool isTweening = true;

        CanvasGroup canvasGroup = null;
        CanvasGroup canvasGroupLast = null;

        bool hasCanvasGroup = false;
        bool hasCanvasGroupLast = false;

        if (effect == NavEffect.Slide)
        {
            // The leaving panel slides right to m_fromX. The returning panel comes back From
            // -slideFromX to its current x, the reverse of its motion in OnOpenPanel.
            rt.DOLocalMoveX(m_fromX, m_Duration).SetEase(Ease.OutCubic);
            last_rt.DOLocalMoveX(-slideFromX, m_Duration).SetEase(Ease.OutCubic).From();

            canvasGroup = currentPanel.GetComponent<CanvasGroup>();
            if (canvasGroup == null)
            {
                canvasGroup = currentPanel.gameObject.AddComponent<CanvasGroup>();
            }
            else
            {
                hasCanvasGroup = true;
            }
            // A CanvasGroup is added when none exists, and the has flag records whether it was
            // already there, so later cleanup keeps existing ones.
            canvasGroup.DOFade(0, m_Duration);

            canvasGroupLast = lastPanel.GetComponent<CanvasGroup>();
            if (canvasGroupLast == null)
            {
                canvasGroupLast = lastPanel.gameObject.AddComponent<CanvasGroup>();
            }
            else
            {
                hasCanvasGroupLast = true;
            }
            canvasGroupLast.DOFade(0, m_Duration).From();
        }
        else if (effect == NavEffect.Model)
        {
            // Model leaves by moving down to m_fromY, the reverse of its entry.
            rt.DOLocalMoveY(m_fromY, m_Duration).SetEase(Ease.OutCubic);
        }
        else if (effect == NavEffect.Fade)
        {
            canvasGroup = currentPanel.GetComponent<CanvasGroup>();
            if (canvasGroup == null)
            {
                canvasGroup = currentPanel.gameObject.AddComponent<CanvasGroup>();
            }
            else
            {
                hasCanvasGroup = true;
            }
            canvasGroup.DOFade(0, m_Duration);
        }
        else
        {
            // None, Popup and Stack take this branch, so the close spends one frame without a
            // tween.
            isTweening = false;
        }
        if (isTweening)
        {
            yield return new WaitForSeconds(m_Duration);
            // A CanvasGroup added here is destroyed; an existing one faded to 0 is reset to alpha
            // 1, or the panel would stay invisible when reused.
            if(!hasCanvasGroup && canvasGroup != null)
            {
                Destroy(canvasGroup);
            }
            else if (canvasGroup != null)
            {
                canvasGroup.alpha = 1; // 自己的 CanvasGroup 淡出後還原,下次開啟才看得到
            }
            if(!hasCanvasGroupLast && canvasGroupLast != null)
            {
                Destroy(canvasGroupLast);
            }

        }
        else {
            yield return null;
        }
        //the below lines are the same with OnOpenPanel

        currentPanel.OnPanelDidExit();
        // Recycling happens only after DidExit, so the panel is still parented on the canvas when
        // it handles the exit.
        RecyclePanel(currentPanel);
        yield return null;

        lastPanel.OnPanelDidResume();

        // Frees assets that the closed panel no longer references, and then releases the lock.
        Resources.UnloadUnusedAssets();
        m_IsLock = false;
    }

    protected IEnumerator OnOpenPanel(string name, string panelTitle, NavEffect effect = NavEffect.Slide, object inputData = null)
    {
        // If the top is a Popup, Model or Stack, it is closed first, so these panels are replaced
        // rather than covered.
        NavEffect lastEffect = m_History.ElementAt(0).effect;
        if (lastEffect == NavEffect.Popup || lastEffect == NavEffect.Model || lastEffect == NavEffect.Stack)
            yield return StartCoroutine(OnClosePanel());

        // 儲存現在的頁面資訊
        NavHistory h = m_History.ElementAt(0);
        // Marks the covered entry closed before the new one is pushed; the missing-panel path
        // resets it.
        h.close = true;
        NavPanel lastPanel = h.panel;
        RectTransform last_rt = lastPanel.rectTransform;
        lastPanel.OnPanelPause();

        // The lock is set without waiting on IsOk, so an OnClosePanel started meanwhile waits for
        // this open to finish.
        m_IsLock = true;

        // 開啟下一個頁面
        GameObject instance = GetPrefabByname(name);
        // On failure the covered panel gets Resume and DidResume and no entry is pushed, so the
        // stack is as it was before the call.
        if (instance == null)
        {
            Debug.LogError(name + " is not exist.");
            h.close = false;
            lastPanel.OnPanelResume();
            lastPanel.OnPanelDidResume();
            m_IsLock = false;
            yield break;
        }
        NavPanel panel = instance.GetComponent<NavPanel>();
        m_History.Push(new NavHistory(panel, effect){close = false});
        if(!string.IsNullOrEmpty(panelTitle))
            panel.SetTitle(panelTitle);
        panel.navController = this;


        RectTransform rt = instance.GetComponent<RectTransform>();
        bool isTweening = true;

        CanvasGroup canvasGroup = null;
        CanvasGroup canvasGroupLast = null;

        bool hasCanvasGroup = false;
        bool hasCanvasGroupLast = false;
        // Reparenting resets the position through ResizePanelRect, and WaitForEnter then overrides
        // x for Slide.
        ArrangePanel(panel, transform);

        //a form just made may have many complicated things to deal with before entering(e.g., structure, wait for sometime), you know
        WaitForEnter(m_History.ElementAt(0));


        if (effect == NavEffect.Slide)
        {
            // One frame passes before the tweens start.
            yield return null;
            rt.DOLocalMoveX(0, m_Duration).SetEase(Ease.OutCubic);
            // The covered panel shifts left by slideFromX, for example 324 units on a 1080-wide
            // canvas, while it fades out.
            last_rt.DOLocalMoveX(-slideFromX, m_Duration).SetEase(Ease.OutCubic);

            canvasGroup = instance.GetComponent<CanvasGroup>();
            if (canvasGroup == null)
            {
                canvasGroup = instance.AddComponent<CanvasGroup>();
            }
            else
            {
                hasCanvasGroup = true;
            }
            // From makes the new panel fade in from alpha 0 to its current alpha.
            canvasGroup.DOFade(0, m_Duration).From();

            canvasGroupLast = lastPanel.GetComponent<CanvasGroup>();
            if (canvasGroupLast == null)
            {
                canvasGroupLast = lastPanel.gameObject.AddComponent<CanvasGroup>();
            }
            else
            {
                hasCanvasGroupLast = true;
            }
            canvasGroupLast.DOFade(0, m_Duration);
        }

        else if (effect == NavEffect.Model)
        {
            // Model enters by rising From m_fromY, one canvas height below, to its current y.
            rt.DOLocalMoveY(m_fromY, m_Duration).SetEase(Ease.OutCubic).From();
        }
        else if (effect == NavEffect.Fade || effect == NavEffect.Popup)
        {
            canvasGroup = instance.GetComponent<CanvasGroup>();
            if (canvasGroup == null)
            {
                canvasGroup = instance.AddComponent<CanvasGroup>();
            }
            else
            {
                hasCanvasGroup = true;
            }
            // Popup shares the fade-in, but OnClosePanel does not fade it out.
            canvasGroup.DOFade(0, m_Duration).From();
        }
        else
        {
            isTweening = false;
        }

        // Enter runs while the tweens play; DidEnter comes only after they finish.
        panel.OnPanelEnter(inputData);

        // Invoke Resize
        if (Resize != null)
            Resize();

        if (isTweening)
        {
            yield return new WaitForSeconds(m_Duration);
            if(!hasCanvasGroup && canvasGroup != null)
            {
                Destroy(canvasGroup);
            }
            // The covered panel's own CanvasGroup is set back to alpha 1 so it shows when it is
            // uncovered; a group added here is destroyed instead.
            if(!hasCanvasGroupLast && canvasGroupLast != null)
            {
                Destroy(canvasGroupLast);
            }
            else if (canvasGroupLast != null)
            {
                canvasGroupLast.alpha = 1; // 自己的 CanvasGroup 淡出後還原,返回時才看得到
            }
        }
        else
        {
            yield return null;
        }

        
        // After DidPause, the covered panel is moved to the pool without a position reset, except
        // under Popup or Stack, where it stays on the canvas.
        lastPanel.OnPanelDidPause();
        
        // 是 Popup 且是 Stack, 不要移動.
        // 因為結束後如果原本的 panel 就在 Canvas 裡，反而造成多次 SetParent
        if (effect != NavEffect.Popup && effect != NavEffect.Stack && lastPanel != null)
            ArrangePanel(lastPanel, m_CachePanelPool, false);
        panel.OnPanelDidEnter(inputData);


        m_IsLock = false;
        yield break;
    }

    /// <summary>
    /// For [root, A, B, C], C is held aside while B and then A get Exit, DidExit and recycling one
    /// frame apart. C is then pushed back, giving [root, C], and OnClosePanel animates C out.
    /// </summary>
    protected IEnumerator OnCloseAllPancels()
    {
        //防止超界
        if (m_History.Count < 2)
            yield break;

        m_IsLock = true;
        NavHistory last = m_History.Pop();
        last.close = true;

        while (m_History.Count > 1)
        {
            NavHistory h = m_History.Pop();
            NavPanel panel = h.panel;

            panel.OnPanelExit();
            panel.OnPanelDidExit();
            yield return null;
            RecyclePanel(panel);
            panel = null;
        }

        m_History.Push(last);

        // Released before the final close, because OnClosePanel waits on IsOk and would otherwise
        // never proceed.
        m_IsLock = false;

        yield return StartCoroutine(OnClosePanel());
    }
    #endregion
}
