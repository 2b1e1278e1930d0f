/*
 * Shows a long list inside a ScrollRect using a small, fixed pool of cell objects. Start creates
 * enough cells to cover the viewport plus two. As the content scrolls, UpdatePosition moves cells
 * from one end of the pool to the other and fires onRowItemIndexChanged so a listener can fill
 * each cell for its new row. The row count comes from the data source, and Reload refills the pool
 * and sizes the content to rows times ItemScale. Scroll events only set m_requiresRefresh, and
 * LateUpdate does the repositioning at most once per frame. In vertical mode an optional header
 * slides in when the content is pulled past its top.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

[RequireComponent(typeof(ScrollRect))]
public class TableView : MonoBehaviour
{
    public enum Direction
    {
        Vertical,      // 上下
        Horizontal,    // 左右
    }

    [Serializable]
    public class OnItemPositionChange : UnityEvent<int, GameObject> { }

    /// <summary>
    /// Carries the row index and the cell just placed at that row, so a listener can fill the cell
    /// from its own data.
    /// </summary>
    public OnItemPositionChange onRowItemIndexChanged = new OnItemPositionChange();

    [ReadOnly] public Direction direction;
    [SerializeField]
    private RectTransform m_cellPrefab;       // Cell

    [SerializeField, Tooltip("Only works when direction is vertical")]
    protected GameObject m_emptyTableViewCell;

    [SerializeField]
    protected RectTransform m_tableHeaderView;

    [SerializeField]
    protected RectTransform m_scrollContent;      //滾動單位

    /// <summary>
    /// 目前畫面移動所記錄的index 基礎位置
    /// </summary>
    protected float m_diffPreFramePosition;

    /// <summary>
    /// 目前畫面在最上方所記錄的index
    /// </summary>
    protected int m_currentRowIndex;

    [SerializeField]
    private bool m_resetWhenEnable = true;

    // 物件池
    protected List<RectTransform> m_cellCachedPool = new List<RectTransform>();

    /// <summary>
    /// Set once in Start and equal to the length of m_cellCachedPool, whose index 0 is the cell
    /// nearest the top or left.
    /// </summary>
    private int m_poolCount;            // Table 最多能放幾個 Cell,目的是用來重新排列 Cell
    private Vector2 m_originPos;        //保留原始位置高度
    /// <summary>
    /// Set in Start to the original top offset minus the header height; the header and the view top
    /// stop here.
    /// </summary>
    private Vector2 m_headerEndPos;            //結束位置

    private ScrollRect m_scrollRect;
    private RectTransform m_myRectTransform;

    bool isInit = false;
    ITableViewDataSource m_dataSource;

    /// <summary>
    /// Assigning a source reloads at once; before Start the pool is still empty, so Start reloads
    /// again to fill the cells.
    /// </summary>
    public ITableViewDataSource DataSource
    {
        get { return m_dataSource; }
        set
        {
            m_dataSource = value;
            Reload();
        }
    }

    /// <summary>
    /// Grows more negative as the list advances in either direction: in vertical mode the content's
    /// y rises and is negated, and in horizontal mode its x falls.
    /// </summary>
    private float AnchoredPosition
    {
        get
        {
            return direction == Direction.Vertical ? -m_scrollContent.anchoredPosition.y : m_scrollContent.anchoredPosition.x;
        }
    }

    /// <summary>
    /// -1 marks the size as not yet read; ItemScale fills it from the prefab on first use.
    /// </summary>
    private float m_itemScale = -1;

    public float ItemScale
    {
        get
        {
            // Caches the prefab's height (vertical) or width (horizontal) as the row length; with
            // no prefab it stays -1.
            if (m_cellPrefab != null && m_itemScale.Equals(-1f))
            {
                m_itemScale = direction == Direction.Vertical ? m_cellPrefab.sizeDelta.y : m_cellPrefab.sizeDelta.x;
            }
            return m_itemScale;
        }
    }

    /// <summary>
    /// Set by scroll events and reloads, and cleared by LateUpdate after one UpdatePosition pass,
    /// so several scroll events in one frame cost a single repositioning.
    /// </summary>
    bool m_requiresRefresh = false;

    private void Awake()
    {
        m_scrollRect = GetComponent<ScrollRect>();
        m_myRectTransform = GetComponent<RectTransform>();
    }

    private void OnEnable()
    {
        m_scrollRect.onValueChanged.AddListener(OnScrolling);
        // isInit becomes true only at the end of Start, so the first enable does not reload; later
        // enables reload and scroll to the first row when m_resetWhenEnable is set.
        if (isInit && m_resetWhenEnable)
        {
            Reload(true);
        }
    }

    private void OnDisable()
    {
        m_scrollRect.onValueChanged.RemoveListener(OnScrolling);
    }

    void Start()
    {
        m_scrollRect.horizontal = direction == Direction.Horizontal;
        m_scrollRect.vertical = direction == Direction.Vertical;

        m_scrollRect.content = m_scrollContent;
        m_scrollRect.movementType = ScrollRect.MovementType.Clamped;
        // Forces layout so the rect measured below has its final size.
        Canvas.ForceUpdateCanvases();

        Rect borderLine = m_myRectTransform.rect;
        // 因為螢幕都會比物件多一個
        float scrollWidth = direction == Direction.Vertical ? borderLine.height : borderLine.width;
        // Example: a 500-high view with 100-high rows gives ceil(5) + 2 = 7 cells.
        m_poolCount = Mathf.CeilToInt(scrollWidth / ItemScale) + 2;

        // 多創建兩個物件,目的是為了隱藏並使Content有足夠的Size可以拉動
        for (int i = 0; i < m_poolCount; i++)
        {
            RectTransform one_go = GameObject.Instantiate<RectTransform>(m_cellPrefab);

            one_go.SetParent(m_scrollContent, false);
            one_go.name = i.ToString();

            one_go.anchoredPosition = direction == Direction.Vertical ?
                new Vector2(0, -ItemScale * i) :
                new Vector2(ItemScale * i, 0);

            m_cellCachedPool.Add(one_go);
        }

        // The view's top offset before any header moves it; the header logic restores this value.
        m_originPos = m_myRectTransform.offsetMax;

        if (m_emptyTableViewCell != null)
        {
            // Stays shown until Reload finds at least one row.
            m_emptyTableViewCell.SetActive(true);
        }

        if (m_tableHeaderView != null)
        {
            m_tableHeaderView.gameObject.SetActive(false);
            // The header's bottom edge is placed at the view's original top offset.
            m_tableHeaderView.pivot = new Vector2(0.5f,0);
            m_tableHeaderView.anchoredPosition = m_myRectTransform.offsetMax;
            m_headerEndPos = new Vector2(0,m_originPos.y - m_tableHeaderView.sizeDelta.y);
        }

        // 資料來源在 Start 之前給的,現在才有 Cell 可填
        if (m_dataSource != null)
            Reload();

        isInit = true;
        // Queues a first repositioning for the next LateUpdate.
        m_requiresRefresh = true;
    }

    private void LateUpdate()
    {
        if (m_requiresRefresh)
        {
            UpdatePosition();
            m_requiresRefresh = false;
        }
    }

    /// <summary>
    /// Asks the data source on every read, and gives 0 when there is none.
    /// </summary>
    int m_rowsCount{
        get{
            return DataSource == null ? 0 : DataSource.GetNumberOfRows();
        }
    }

    Vector2 m_contentSizeDelta{
        get{
            // Example: 30 rows of 100 give a content length of 3000 along the scroll axis; the
            // other axis keeps its current size.
            float singletHeight = m_rowsCount * ItemScale;

            Vector2 sizeDelta = m_scrollContent.sizeDelta;

            if (direction == Direction.Vertical){
                sizeDelta.y = singletHeight;
            }else{
                sizeDelta.x = singletHeight;
            }

            return sizeDelta;
        }
    }

    /// <summary>
    /// 重新載入
    /// </summary>
    public void Reload(bool scrollToTopWhenReload = false)
    {
        m_scrollContent.gameObject.SetActive(true);

        // Drops any queued repositioning; OnReloadData queues one again only when it scrolls to
        // the top.
        m_requiresRefresh = false;

        if (m_emptyTableViewCell != null)
        {
            m_emptyTableViewCell.SetActive(m_rowsCount < 1);
        }

        StartCoroutine(OnReloadData(scrollToTopWhenReload));
    }

    private void OnScrolling(Vector2 v2)
    {
        // When the header handled the event, cells are not recycled for it.
        m_requiresRefresh = !UpdateHeaderPosition();
    }

    IEnumerator OnReloadData(bool scrollToTopWhenReload = false)
    {
        // Refills the pool in order from the current top row, so cells past the last row are
        // hidden.
        int index = m_currentRowIndex;

        for (int i = 0; i < m_cellCachedPool.Count; i++)
        {
            UpdateRowItem(index, m_cellCachedPool[i].gameObject);
            index++;
        }

        yield return new WaitForSeconds(0.1f);

        m_scrollContent.sizeDelta = m_contentSizeDelta;

        if (scrollToTopWhenReload)
        {
            // Moving the content back to zero leaves m_currentRowIndex unchanged; the refresh one
            // frame later lets UpdatePosition's second loop step the cells back to row 0.
            m_scrollContent.anchoredPosition3D = Vector3.zero;
            yield return null;
            m_requiresRefresh = true;
        }
    }

    private void UpdateRowItem(int count, GameObject go)
    {
        // Rows outside 0..count-1, or any row when the source is empty, hide the cell instead of
        // raising the event.
        count = GetUpdateCount(count);
        if (count < 0)
        {
            go.SetActive(false);
        }
        else
        {
            if (!go.activeSelf)
                go.SetActive(true);
            onRowItemIndexChanged.Invoke(count, go);
        }
    }

    private int GetUpdateCount(int count)
    {
        // Reads the row count once; this local shadows the property.
        int m_rowsCount = this.m_rowsCount;

        if (m_rowsCount < 1)
        {
            return -1;
        }

        if (count < 0 || count >= m_rowsCount)
        {
            return -1;
        }

        return count;
    }

    /// <summary>
    /// m_diffPreFramePosition stays equal to -ItemScale * m_currentRowIndex, because each loop step
    /// changes both by one row. The first loop runs while the list has advanced more than two rows
    /// past that mark, and the second while it has moved back before it, with 0.1 as slack.
    /// </summary>
    void UpdatePosition()
    {
        // 往上滑
        while (AnchoredPosition - m_diffPreFramePosition < -ItemScale * 2)
        {
            m_diffPreFramePosition -= ItemScale;
            RectTransform firstRect = m_cellCachedPool[0];
            m_cellCachedPool.RemoveAt(0);
            m_cellCachedPool.Add(firstRect);

            // Example: with rows of 100, 7 cells and top row 0, scrolling to -250 moves cell 0 to
            // 700 as row 7; then -250 + 100 = -150 stops the loop.
            float nextPos = ItemScale * m_poolCount + ItemScale * m_currentRowIndex;
            firstRect.anchoredPosition = direction == Direction.Vertical ? new Vector2(0, -nextPos) : new Vector2(nextPos, 0);

            // 非常重要 !! 通知使用者 哪個索引被替換到 目前顯示最底部的Row
            UpdateRowItem(m_currentRowIndex + m_poolCount, firstRect.gameObject);

            m_currentRowIndex++;
        }

        // 往下滑
        while (AnchoredPosition - m_diffPreFramePosition > 0.1f)
        {
            m_diffPreFramePosition += ItemScale;
            int lastIndex = m_poolCount - 1;

            RectTransform lastRect = m_cellCachedPool[lastIndex];
            m_cellCachedPool.RemoveAt(lastIndex);
            m_cellCachedPool.Insert(0, lastRect);

            m_currentRowIndex--;
            // Example: from top row 1 back at position 0, the last cell moves to row 0 at 0, and
            // the loop stops at 0 - 0.
            float nextPos = ItemScale * m_currentRowIndex;
            lastRect.anchoredPosition = direction == Direction.Vertical ? new Vector2(0, -nextPos) : new Vector2(nextPos, 0);

            // 非常重要 !! 通知使用者 哪個索引被替換到 目前顯示最上方的Row
            UpdateRowItem(m_currentRowIndex, lastRect.gameObject);
        }
    }

    // 計算 Header,並拉動高度
    bool UpdateHeaderPosition()
    {
        // Returns true when the scroll event was spent on the header.
        if (m_tableHeaderView == null || direction != Direction.Vertical)
        {
            return false;
        }

        float currentAnchoredPos;
        currentAnchoredPos = m_scrollContent.anchoredPosition.y;

        // A negative y means the content is pulled down past its top.
        if (currentAnchoredPos < 0)
        {
            if (!m_tableHeaderView.gameObject.activeSelf)
            {
                m_tableHeaderView.gameObject.SetActive(true);
            }

            // 使表頭有著跟Content移動方向相反的移動差異，當有著足夠大的移動差異時，意味著Header表頭需回到初始位置
            Vector2 tableHeaderPos = new Vector2(0, m_originPos.y + currentAnchoredPos * 2);
            Vector2 scrollViewSize = new Vector2(0, m_originPos.y + currentAnchoredPos);

            //結尾回到頂部
            if (m_tableHeaderView.anchoredPosition.y <= m_headerEndPos.y)
            {
                m_tableHeaderView.anchoredPosition = m_headerEndPos;
                m_myRectTransform.offsetMax = m_headerEndPos;
                return true;
            }

            //表格位置
            if (tableHeaderPos.y <= m_headerEndPos.y)
            {
                m_tableHeaderView.anchoredPosition = m_headerEndPos;
            }
            else
            {
                m_tableHeaderView.anchoredPosition = tableHeaderPos;
            }

            //群組大小
            if (scrollViewSize.y <= m_headerEndPos.y)
            {
                m_myRectTransform.offsetMax = m_headerEndPos;
            }
            else
            {
                m_myRectTransform.offsetMax = scrollViewSize;
            }
        }
        //底部移回原來位置 並消滅物體
        else if (m_tableHeaderView.gameObject.activeSelf)
        {
            // After release, the header and view top follow the content back up. For example, y =
            // 40 gives -60, and from y = 100 both return to the original offset and the header is
            // hidden.
            Vector2 absCurrentPos = new Vector2(0, m_headerEndPos.y + currentAnchoredPos);

            if (absCurrentPos.y >= m_originPos.y)
            {
                m_tableHeaderView.anchoredPosition = m_originPos;
                m_myRectTransform.offsetMax = m_originPos;
                m_tableHeaderView.gameObject.SetActive(false);
            }
            else
            {
                m_tableHeaderView.anchoredPosition = absCurrentPos;
                m_myRectTransform.offsetMax = absCurrentPos;
            }
        }
        else
        {
            // With no header shown and nothing pulled, returning false lets the scroll refresh the
            // cells.
            return false;
        }

        return true;
    }
}
