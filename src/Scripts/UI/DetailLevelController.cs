/*
 * Shows per-level results in a dialog from a JSON array. Each entry's level picks one cell in the
 * people table and one in the bet table, and those cells get that entry's user count and bonus.
 */
using Newtonsoft.Json.Linq;
using System;
using UnityEngine;
using UnityEngine.UI;

public class DetailLevelController : MonoBehaviour
{
    [Serializable]
    public class DetailLevelCellDic : JDictionary<Level, DetailLevelCell> { }

    [SerializeField]
    GameObject _dialog;
    public GameObject Dialog { get { return _dialog; } }

    [SerializeField]
    Button _confirm;
    public Button Confirm { get { return _confirm; } }

    [SerializeField]
    Text _totalBet;
    [SerializeField]
    DetailLevelCellDic _peopleDic;
    [SerializeField]
    DetailLevelCellDic _betDic;

    void Start()
    {
        Confirm.onClick.AddListener(() =>
        {
            // Confirm only hides the dialog and does not clear the shown values.
            _dialog.SetActive(false);
        });
    }

    public void Assign(string totalBet, JArray jArray)
    {
        _totalBet.text = "$" + totalBet;

        foreach (JObject val in jArray)
        {
            Level level = (Level)NewTonJsonUtil.TryValue<int>(val, "level");

            int people = NewTonJsonUtil.TryValue<int>(val, "user_count");
            int bet = NewTonJsonUtil.TryValue<int>(val, "user_bonus");

            // If two entries share a level, the later one overwrites both cells.
            _peopleDic[level].Assign(people.ToString());
            _betDic[level].Assign(bet.ToString());
        }
    }
}
