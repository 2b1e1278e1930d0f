/*
 * Shows a room list by reusing pooled cell objects under a content transform. GetRaws first sends
 * every shown cell back to the pool. It then takes a pooled cell, or instantiates one, for each
 * room, fills it through RoomCell.Show and keys it by RoomID. Afterwards it counts the active
 * children of the content, leaving out the spacer object by name, and shows the spacer only when
 * exactly one remains. Calling PreGenerate first fills the pool ahead of time; without it, cells
 * are created as needed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class GameListScrollController : MonoBehaviour
{
    public Action randomJoin;

    [SerializeField] private Transform _content;
    [SerializeField] private GameObject _rawPrefab;
    [SerializeField] private GameObject _random;
    [SerializeField] private GameObject _emptyForSort;
    /// <summary>
    /// Only sets how many cells PreGenerate makes up front; GetRaws creates more when the pool runs
    /// dry.
    /// </summary>
    [SerializeField] private int _preGenerateAmount = 20;       // 預先生成Cell數量

    /// <summary>
    /// Shown cells keyed by RoomID; a room ID repeated in the list makes Add throw.
    /// </summary>
    private Dictionary<string, Transform> _gameListDic = new Dictionary<string, Transform>();
    /// <summary>
    /// Hidden cells ready for reuse; cells move between this pool and the dictionary and are not
    /// destroyed.
    /// </summary>
    private List<Transform> _gameCellPool = new List<Transform>();

    #region ==== Get ====

    public GameObject RandomBtn => _random;

    #endregion

    public void PreGenerate()
    {
        for (int i = 0; i < _preGenerateAmount; i++)
            _gameCellPool.Add(GenerateCell());
    }

    // 取得房間列表
    public void GetRaws(List<GameRoomCellProperty> list, Action<string> joinRoom, bool search = false)
    {
        ResetDic();

        // The random button is hidden when there are no rooms or the list comes from a search.
        RandomBtn.SetActive(list.Count != 0 && !search);

        foreach (var item in list)
        {
            var cell = GetUnuseCellFromPool();
            if (cell == null)
                cell = GenerateCell();
            cell.gameObject.SetActive(true);
            cell.GetComponent<RoomCell>().Show(item, joinRoom);
            // Each filled cell moves to the end, so cells follow the list order.
            cell.SetAsLastSibling();
            _gameListDic.Add(item.RoomID, cell);
        }

        #region ==== 檢查佔滿 ====

        var total = 0;
        foreach (Transform child in _content)
        {
            if (child.gameObject.activeSelf && child.name != _emptyForSort.name)
            {
                total++;
            }
        }

        // For example, one room gives total 1 and the spacer shows; zero or two rooms hide it.
        _emptyForSort.SetActive(total == 1);
        // Moved after the cells, which were each moved to the end above.
        _emptyForSort.transform.SetAsLastSibling();

        #endregion
    }

    // 房間list清除
    private void ResetDic()
    {
        foreach (var item in _gameListDic.Values)
        {
            item.gameObject.SetActive(false);
            _gameCellPool.Add(item);
        }

        _gameListDic.Clear();
    }
    
    // Cell生成
    private Transform GenerateCell()
    {
        // New cells start inactive, so unused ones stay hidden and are left out of the count in
        // GetRaws.
        var cell = Instantiate(_rawPrefab, _content).transform;
        cell.gameObject.SetActive(false);
        return cell;
    }

    // 從Pool中取出可用的GameObject
    private Transform GetUnuseCellFromPool()
    {
        Transform cell = null;

        // Takes the first pooled cell and removes it; an empty pool returns null so GetRaws
        // generates one.
        if (_gameCellPool.Count != 0)
        {
            // 找下一個可用cell
            cell = _gameCellPool[0];
        }

        // 找不到則回傳null
        if (cell != null)
            _gameCellPool.Remove(cell);

        return cell;
    }
}
