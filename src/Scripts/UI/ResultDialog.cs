/*
 * Shows the per-round and end-of-game results for both official and practice play.
 * PlayerResultCell fills and clears one row. ResultDialog picks the official or practice layout in
 * AssignEvent and fills rows by rank or round through SetResult. CanvasFadeIn then fades its
 * CanvasGroup in: halfway and without buttons in WaitForRound, fully and clickable in Result. In
 * official play the Result fade then starts an animated countdown of the pot (People times Price)
 * in Update, with a repeating count sound. The buttons set the GameManager state to Finish and
 * then leave, stay, return to Menu or recheck the training count for another practice run.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Newtonsoft.Json.Linq;
using System.Collections;
using System;

/// <summary>
/// One result row. AssignData also activates the row, while ResetCell clears only the texts and
/// leaves the row active. The player text is cleared only when _official is set, since the
/// score-only overload never writes it.
/// </summary>
public class PlayerResultCell : MonoBehaviour
{
    [SerializeField]
    bool _official;
    [SerializeField]
    Text _player;
    [SerializeField]
    Text _score;

    public void AssignData(string playerID, string totalScore)
    {
        _player.text = playerID;
        _score.text = totalScore;
        gameObject.SetActive(true);
    }

    public void AssignData(string totalScore)
    {
        _score.text = totalScore;
        gameObject.SetActive(true);
    }

    public void ResetCell()
    {
        if (_official)
        {
            _player.text = string.Empty;
        }

        _score.text = string.Empty;
    }
}

public class ResultDialog : MonoBehaviour
{
    [Serializable]
    class PlayerResultCellDic : JDictionary<int, PlayerResultCell> { }

    [SerializeField]
    [Header("正式場用")]
    GameObject _resultDialogOfficial;
    [SerializeField]
    Text _coinText;
    [SerializeField]
    Button _leaveOfficial;
    [SerializeField]
    Button _stayOfficial;

    [SerializeField]
    PlayerResultCellDic cellsOfficial = new PlayerResultCellDic();

    [SerializeField]
    [Space]
    [Header("練習場用")]
    GameObject _resultDialogPractice;
    [SerializeField]
    Button _leavePractice;
    [SerializeField]
    Button _stayPractice;
    [SerializeField]
    Text _totalScoreUI;
    [SerializeField]
    Text _trainingCount;
    [Space(60)]
    [SerializeField]
    PlayerResultCellDic cellsPractice = new PlayerResultCellDic();

    [Space(60)]
    [SerializeField]
    [Header("Image")]
    Image _winner;


    CanvasGroup _resultGroup;

    Coroutine _fadein;

    bool _coinCountDownPlay;
    float _totalScore;

    float _totalCoin;
    float _audioCountLength;
    float _time;
    float _countTimeLimit;

    private void Start()
    {
        // The dialog starts invisible and ignores clicks until CanvasFadeIn raises it.
        _resultGroup = GetComponent<CanvasGroup>();
        _resultGroup.interactable = _resultGroup.blocksRaycasts = false;
        _resultGroup.alpha = 0;

        // Coin values are set up only for official games.
        if (GameManager.instance.PracticeOrNot)
        {
            return;
        }

        // Example: 4 people at price 50 give a pot of 200, displayed as "200", which Update then
        // counts down to 0.
        _coinText.text = (GameManager.instance.RoomProperty.People * GameManager.instance.RoomProperty.Price).ToString("0");
        _totalCoin = GameManager.instance.RoomProperty.Price * GameManager.instance.RoomProperty.People;
        _audioCountLength = AudioManager.instanse.GetLength(UI.score_count);
        _countTimeLimit = _totalCoin / (_audioCountLength * 60);
    }

    private void Update()
    {
        if (!_coinCountDownPlay)
        {
            return;
        }

        // Each frame removes a random amount between 1 and 7.5% of what remains, so at 1000 coins
        // one frame takes off 1 to 75. The steps shrink as the total falls, and the value can pass
        // below 0, which the check further down turns into "0".
        _totalCoin -= UnityEngine.Random.Range(1f, _totalCoin * 0.075f);
        _coinText.text = _totalCoin.ToString("0");

        _time += Time.deltaTime;
        // Replaying at 90% of the clip length keeps the count sound going for as long as the
        // number runs down.
        if (_time >= _audioCountLength * 0.9f)
        {

            _time = 0;
            AudioManager.instanse.Play(UI.score_count, 1.0f);

        }
        if (_totalCoin <= 0)
        {
            _coinCountDownPlay = false;
            _time = 0;
            _coinText.text = "0";
            AudioManager.instanse.Stop(AudioManager.AudioType.UI);
        }
    }

    /// <summary>
    /// Listeners are added and never removed here, so each call adds another handler to the chosen
    /// buttons; the practice total is reset to 0 on every call.
    /// </summary>
    public void AssignEvent(bool practice)
    {
        _totalScore = 0;
        _totalScoreUI.text = "0";

        if (!practice)
        {
            _leaveOfficial.onClick.AddListener(LeaveRoom);
            _stayOfficial.onClick.AddListener(StayRoom);
        }
        else
        {
            _leavePractice.onClick.AddListener(Leave);
            _stayPractice.onClick.AddListener(Again);
        }

        // Only the layout for the current mode stays active.
        _resultDialogOfficial.SetActive(!practice);
        _resultDialogPractice.SetActive(practice);
    }

    public void SetResult(int rank, string playerID, string totalScore)
    {
        cellsOfficial[rank].AssignData(playerID, totalScore);
    }

    public void SetResult(int round, string score)
    {
        // Scores are parsed and summed across rounds, so "12.5" then "7" show 19.5; the training
        // count label is refreshed from the stored count on each call.
        _totalScore += float.Parse(score);
        _totalScoreUI.text = _totalScore.ToString();
        cellsPractice[round].AssignData(score);
        _trainingCount.text = DB.GetData().Tranining.Count.ToString();
    }

    /// <summary>
    /// Clears the rows of the current mode without hiding them; official play clears all five ranks
    /// and practice all three rounds.
    /// </summary>
    public void Reset()
    {
        if (GameManager.instance.PracticeOrNot)
        {
            cellsPractice[1].ResetCell();
            cellsPractice[2].ResetCell();
            cellsPractice[3].ResetCell();
        }
        else
        {
            cellsOfficial[1].ResetCell();
            cellsOfficial[2].ResetCell();
            cellsOfficial[3].ResetCell();
            cellsOfficial[4].ResetCell();
            cellsOfficial[5].ResetCell();
        }
    }

    public void ResultFadeInBegin()
    {
        // Any running fade is stopped first so that two coroutines never raise alpha at the same
        // time.
        if (_fadein != null)
        {
            StopCoroutine(_fadein);
            _fadein = null;
        }
        _fadein = StartCoroutine(CanvasFadeIn());
    }

    public void CloseResult()
    {
        _resultGroup.interactable = _resultGroup.blocksRaycasts = false;
        _resultGroup.alpha = 0;
    }

    IEnumerator CanvasFadeIn()
    {
        // In WaitForRound all four buttons are hidden and the dialog stays unclickable. Alpha
        // rises by one unit per second until it reaches 0.5, so about half a second from 0. If
        // alpha is already 0.5 or more, nothing fades.
        if (GameManager.instance.CurrentState == GameManager.State.WaitForRound)
        {
            if (!GameManager.instance.PracticeOrNot)
            {
                _winner.enabled = false;
            }

            if (_stayPractice.gameObject.activeSelf)
            {
                _stayPractice.gameObject.SetActive(false);
            }

            if (_leavePractice.gameObject.activeSelf)
            {
                _leavePractice.gameObject.SetActive(false);
            }

            if (_stayOfficial.gameObject.activeSelf)
            {
                _stayOfficial.gameObject.SetActive(false);
            }

            if (_leaveOfficial.gameObject.activeSelf)
            {
                _leaveOfficial.gameObject.SetActive(false);
            }

            _resultGroup.interactable = _resultGroup.blocksRaycasts = false;
            while (_resultGroup.alpha < 0.5f)
            {
                _resultGroup.alpha += Time.deltaTime;
                yield return null;
            }
        }
        else if (GameManager.instance.CurrentState == GameManager.State.Result)
        {
            // In Result the buttons are shown and clicks are enabled before the fade, which runs
            // until alpha passes 0.99 and is then snapped to 1.
            if (!GameManager.instance.PracticeOrNot)
            {
                _winner.enabled = true;
            }

            if (!_stayPractice.gameObject.activeSelf)
            {
                _stayPractice.gameObject.SetActive(true);
            }

            if (!_leavePractice.gameObject.activeSelf)
            {
                _leavePractice.gameObject.SetActive(true);
            }

            if (!_stayOfficial.gameObject.activeSelf)
            {
                _stayOfficial.gameObject.SetActive(true);
            }

            if (!_leaveOfficial.gameObject.activeSelf)
            {
                _leaveOfficial.gameObject.SetActive(true);
            }

            _resultGroup.interactable = _resultGroup.blocksRaycasts = true;
            while (_resultGroup.alpha <= 0.99f)
            {
                _resultGroup.alpha += Time.deltaTime;
                yield return null;
            }
            _resultGroup.alpha = 1;
            _resultGroup.blocksRaycasts = _resultGroup.interactable = true;

            // Only official games start the coin countdown that Update runs.
            if (!GameManager.instance.PracticeOrNot)
            {
                _coinCountDownPlay = true;
                AudioManager.instanse.Play(UI.score_count, 1.0f);
            }

        }

        // Clearing the handle marks that no fade is running; states other than WaitForRound and
        // Result reach this line without changing the dialog.
        _fadein = null;
    }



    /// <summary>
    /// Plays the win sound when gameData.IsWinner() is true, sets Finish and leaves the game;
    /// clearing _coinCountDownPlay stops Update's coin animation.
    /// </summary>
    void LeaveRoom()
    {
        if (GameManager.instance.gameData.IsWinner())
        {
            AudioManager.instanse.Play(UI.win_coin, 1.0f);
        }
        GameManager.instance.CurrentState = GameManager.State.Finish;
        GameManager.instance.LeaveGame();
        _coinCountDownPlay = false;

    }

    /// <summary>
    /// Same as LeaveRoom except that it keeps the room through StayRoom and loads the Menu scene.
    /// </summary>
    void StayRoom()
    {
        if (GameManager.instance.gameData.IsWinner())
        {
            AudioManager.instanse.Play(UI.win_coin, 1.0f);
        }
        GameManager.instance.CurrentState = GameManager.State.Finish;
        GameManager.instance.StayRoom();
        SceneLoader.instance.LoadSceneAsync(SceneLoader.Scenes.Menu, true);
        _coinCountDownPlay = false;
    }

    void Leave()
    {
        GameManager.instance.CurrentState = GameManager.State.Finish;
        SceneBack();
    }

    void Again()
    {
        GameManager.instance.CurrentState = GameManager.State.Finish;
        CheckTraininfInfo();
    }

    /// <summary>
    /// Clears PracticeOrNot before loading Menu, so the flag is reset for the next game.
    /// </summary>
    private void SceneBack()
    {
        GameManager.instance.PracticeOrNot = false;
        SceneLoader.instance.LoadSceneAsync(SceneLoader.Scenes.Menu, true);
    }

    private void CheckTraininfInfo()
    {
        APIManager.Call_ROOM_GET_TRAINING_COUNT_API(TraininfInfoAPIToDo);
    }

    /// <summary>
    /// Success with a positive count reloads the Game scene for another practice run. A count of 0
    /// or less, or a Fail status, shows a dialog that is given SceneBack as its callback. Other
    /// statuses are not handled here.
    /// </summary>
    private void TraininfInfoAPIToDo(APICallBack www)
    {
        switch (www.Status)
        {
            case APIStatus.Success:
                {
                    int count = www.Data.Value<int>("training_count");
                    DB.GetData().Tranining.Count = count;
                    if (count <= 0)
                    {
                        DialogManager.instance.ShowDialog(LanguageLean.Dialog.Menu.menu_training_failed, LanguageLean.Button.Common.com_confirm, SceneBack);
                    }
                    else
                    {
                        GameManager.instance.PracticeOrNot = true;
                        SceneLoader.instance.LoadSceneAsync(SceneLoader.Scenes.Game, true);
                    }

                    break;
                }
            case APIStatus.Fail:
                {
                    DialogManager.instance.ShowDialog(LanguageLean.Dialog.Common.com_tech_fail, LanguageLean.Button.Common.com_confirm, SceneBack);
                    break;
                }
        }
    }
}
