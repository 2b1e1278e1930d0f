/*
 * Waiting-room panel that shows the room ID, player count, pot total and one seat per player, with
 * a ready toggle for guests and a start button for the host. The room arrives through OnPanelEnter
 * input from the lobby, or falls back to GameManager.RoomProperty. GameManager then drives the
 * panel through its public members. A countdown runs through Update and the CountDown and Time
 * properties, and when it reaches zero the host sends the start request. One coroutine slides an
 * avatar between positions that depend on the panel lifecycle state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GameRoomPannel : NavPanel
{
    [SerializeField] private bool _devOrNot;
    [SerializeField] private ScriptableObject _dev;

    [SerializeField] private Text _roomIDText;
    [SerializeField] private Text _peopleAmountText;
    [SerializeField] private Text _BetAmountText;
    [SerializeField] private Text _reciprocalText;

    [SerializeField] private Button _startBtn;
    [SerializeField] private Button _readyBtn;

    /// <summary>
    /// Slid along x: to the local origin on enter and resume, to +16 on exit and to -16 on pause.
    /// </summary>
    [SerializeField] private Transform _avator;
    private Vector3 _avatorExit;
    private Vector3 _avatorPause;
    private Coroutine _avatorRoll;

    [Serializable]
    private class GameRoomPlayerCell
    {
        public GameObject model;
        public GameObject ready;
        public TextMesh idLabel;

        /// <summary>
        /// The ready marker is optional per seat; seats without one only show the model and the
        /// name.
        /// </summary>
        public void SetSit(string playerID, bool Ready)
        {
            if (!model.activeSelf) model.SetActive(true);
            idLabel.text = playerID;

            if (ready != null) ready.SetActive(Ready);
        }

        public void Reset()
        {
            model.SetActive(false);
            if (ready != null) ready.SetActive(false);
            idLabel.text = string.Empty;
        }
    }
    /// <summary>
    /// Seat views keyed by PlayerSit; Reset3DUI and SetPlayerCell index into it.
    /// </summary>
    [SerializeField] private PlayerReady _playerCells = new PlayerReady();

    private bool _ready;

    private bool _countDown;
    /// <summary>
    /// Makes the countdown sound play only once per countdown run.
    /// </summary>
    private bool _once;
    /// <summary>
    /// Length of the countdown in seconds; _time is reset to this value.
    /// </summary>
    private float _reciprcalTime = 10;
    private float _time;

    private GameRoomCellProperty _currentRoom;

    #region ==== Get ====

    private GameRoomCellListDev Dev
    {
        get
        {
            return _dev as GameRoomCellListDev;
        }
    }

    /// <summary>
    /// Turning the countdown on arms the one-time sound and stops UI audio. Turning it off resets
    /// _time to 10.
    /// </summary>
    public bool CountDown
    {
        get => _countDown;
        set
        {
            if (_countDown == value)
                return;

            if (!_countDown)
            {
                _once = true;
                AudioManager.instanse.Stop(AudioManager.AudioType.UI);
            }
            else
                _time = _reciprcalTime;

            _countDown = value;
        }
    }

    /// <summary>
    /// The label uses the value held before assignment, so it lags one frame. For example, with
    /// _time 4.6 it shows "5", and above 5 it is blank.
    /// </summary>
    public float Time
    {
        get => _time;
        set
        {
            if (_time <= 5)
            {
                if (_once)
                {
                    _once = false;
                    AudioManager.instanse.Play(UI.counting_down, 1);
                }

                _reciprocalText.text = Time.ToString("0");
            }
            else if (_time <= 0 || _time > 5)
                _reciprocalText.text = string.Empty;
            _time = value;
        }
    }

    #endregion

    private void Awake()
    {
        // Pressing back leaves the game through GameManager.LeaveGame; LeaveRoomByHostLeave takes
        // the same route.
        navBar.OnBackButtonAction += GameInit;
        _readyBtn.onClick.AddListener(ReadyBtn);
        _startBtn.onClick.AddListener(StartGame);
        _startBtn.GetComponent<ButtonStyleController>().SpecialButton = _readyBtn.GetComponent<ButtonStyleController>().SpecialButton = true;

        _avatorExit = new Vector3(16, 0, 0);
        _avatorPause = new Vector3(-16, 0, 0);

        _time = _reciprcalTime;
    }

    private IEnumerator Start()
    {
        while (GameManager.instance == null)
            yield return null;

        GameManager.instance.GameRoomPannel = this;
    }

    /// <summary>
    /// Counts down by frame time while active. At zero it stops the countdown, the host sends
    /// StartGame, and Time goes back to 10.
    /// </summary>
    private void Update()
    {
        if (!CountDown)
            return;

        if (Time > 0)
            Time -= UnityEngine.Time.deltaTime;
        else if (Time <= 0)
        {
            CountDown = false;
            if (GameManager.instance.CurrentPlayer_me.Host)
                StartGame();
            Time = _reciprcalTime;
        }
    }

    public override void OnPanelEnter(object inputData = null)
    {
        AudioManager.instanse.Play(UI.joinroom, 1);
        AudioManager.instanse.Play(Music.in_room_waiting);
        Reset3DUI();
        _ready = false;

        // Lobby joins pass the room here. A null input, for example when the lobby forwards a
        // waiting player, reuses GameManager's stored room.
        if (inputData != null)
        {
            _currentRoom = inputData as GameRoomCellProperty;
            GameManager.instance.RoomProperty = _currentRoom;
        }
        else
            _currentRoom = GameManager.instance.RoomProperty;

        AssignData();

        // 啟動動畫協程
        AvetorRoll(State.Enter);
    }

    public override void OnPanelExit()
    {
        AudioManager.instanse.Play(Music.mainmenu);
        base.OnPanelExit();

        AvetorRoll(State.Exit);
    }

    public override void OnPanelDidExit()
    {
        base.OnPanelDidExit();
        AvatorRollStop();
    }

    public override void OnPanelPause()
    {
        base.OnPanelPause();

        AvetorRoll(State.Pause);
    }

    public override void OnPanelDidPause()
    {
        base.OnPanelDidPause();
        AvatorRollStop();
    }

    public override void OnPanelResume()
    {
        base.OnPanelResume();

        AvetorRoll(State.Resume);
    }

    public void LeaveRoomByHostLeave()
    {
        navBar.OnBackButtonAction?.Invoke();
    }

    private void GameInit()
    {
        GameManager.instance.LeaveGame();
    }

    /// <summary>
    /// Overwrites the room fields with server values and publishes them back to GameManager. The
    /// pot is price times people, for example 100 × 3 gives "$300".
    /// </summary>
    public void AssignData(string roomID, int nowPeople, int maxPeople, int price)
    {
        _currentRoom.RoomID = roomID;
        _currentRoom.Price = price;
        _currentRoom.People = nowPeople;
        _currentRoom.PeopleMax = maxPeople;

        GameManager.instance.RoomProperty = _currentRoom;

        _roomIDText.text = roomID.ToUpper();
        _peopleAmountText.text = $"{_currentRoom.People}/{_currentRoom.PeopleMax}";
        _BetAmountText.text = $"${_currentRoom.Price * _currentRoom.People}";

        _readyBtn.gameObject.SetActive(!GameManager.instance.CurrentPlayer_me.Host);
        _startBtn.gameObject.SetActive(GameManager.instance.CurrentPlayer_me.Host);
    }

    private void AssignData()
    {
        GetComponent<NavPanel>().SetTitle(_currentRoom.RoomID.ToUpper());

        _roomIDText.text = _currentRoom.RoomID.ToUpper();
        _peopleAmountText.text = $"{_currentRoom.People}/{_currentRoom.PeopleMax}";
        _BetAmountText.text = $"${_currentRoom.Price * _currentRoom.People}";

        _readyBtn.gameObject.SetActive(!GameManager.instance.CurrentPlayer_me.Host);
        _startBtn.gameObject.SetActive(GameManager.instance.CurrentPlayer_me.Host);

        // The local player takes the last seat index. For a guest with People 2: count is 2, seats
        // 0 and 1 get "###" (seat 0 flagged host), and seat 2 is self. For a host with People 1:
        // count is 0, so seat 0 is self and flagged host.
        var count = (!GameManager.instance.CurrentPlayer_me.Host) ? _currentRoom.People : _currentRoom.People - 1;
        for (int i = 0; i <= count; i++)
        {
            if(i == count)
            {
                var self = new PlayerData().SetName(DB.GetData().ID).SetHost(i == 0).SetSit((PlayerSit)i).SetReady(false);
                SetPlayerCell((PlayerSit)i, self);
            }
            else
            {
                var other = new PlayerData().SetName("###").SetHost(i == 0).SetSit((PlayerSit)i).SetReady(false);
                SetPlayerCell((PlayerSit)i, other);
            }
        }
    }

    private void Reset3DUI()
    {
        // Clears every seat before the room data is filled in again.
        foreach (KeyValuePair<PlayerSit, GameRoomPlayerCell> item in _playerCells)
            item.Value.Reset();
    }

    #region ==== 房間按鈕 ====

    private void ReadyBtn()
    {
        // Host不須創建按鈕
        if (!GameManager.instance.CurrentPlayer_me.Host)
        {
            _ready = !_ready;

            if (_ready)
                AudioManager.instanse.Play(UI.ready, 1);
            else
                AudioManager.instanse.Play(UI.unready, 1);

            _playerCells[GameManager.instance.CurrentPlayer_me.Sit].ready.SetActive(_ready);
            SocketManager.Ready(_currentRoom.RoomID, !_ready ? "0" : "1");
        }
    }

    /// <summary>
    /// Also called by Update when the host's countdown ends; it stops the countdown.
    /// </summary>
    public void StartGame()
    {
        SocketManager.StartGame(GameManager.instance.RoomProperty.RoomID);
        AudioManager.instanse.Play(UI.room_start, 1);
        CountDown = false;
    }

    public void GoGame()
    {
        SceneLoader.instance.LoadSceneAsync(SceneLoader.Scenes.Game, true);
    }

    public void CheckStartBtn(bool active)
    {

        _startBtn.interactable = active;

    }

    #endregion

    #region ==== 動畫相關 ====

    private enum State
    {
        Enter,
        Exit,
        Resume,
        Pause,
    }

    private State _state;

    /// <summary>
    /// Only changes the target while a slide is running, so a quick enter then exit just redirects
    /// the same coroutine.
    /// </summary>
    private void AvetorRoll(State state)
    {
        _state = state;
        if (_avatorRoll == null)
            _avatorRoll = StartCoroutine(AvatorRollIE());
    }

    private void AvatorRollStop()
    {
        if (_avatorRoll != null)
        {
            StopCoroutine(_avatorRoll);
            _avatorRoll = null;
        }
    }

    /// <summary>
    /// Runs AvaterRollDetect every frame until the target is reached, then clears the handle so the
    /// next AvetorRoll can start a new slide.
    /// </summary>
    private IEnumerator AvatorRollIE()
    {
        yield return new WaitUntil(AvaterRollDetect);
        _avatorRoll = null;
    }

    private bool AvaterRollDetect()
    {
        switch (_state)
        {
            case State.Enter:
                return AvatorRollCalculate(Vector3.zero);
            case State.Exit:
                return AvatorRollCalculate(_avatorExit);
            case State.Pause:
                return AvatorRollCalculate(_avatorPause);
            case State.Resume:
                return AvatorRollCalculate(Vector3.zero);
            default:
                return false;
        }
    }

    private bool AvatorRollCalculate(Vector3 pos)
    {
        // Each frame moves 9 × deltaTime of the remaining distance, about 15% at 60 fps, and snaps
        // into place within 0.01.
        _avator.localPosition = Vector3.Lerp(_avator.localPosition, pos, UnityEngine.Time.deltaTime * 9f);
        if (Vector3.Distance(_avator.localPosition, pos) <= 0.01f)
        {
            _avator.localPosition = pos;
            return true;
        }

        return false;
    }

    #endregion

    #region ==== Socket ==== 

    [Serializable]
    private class PlayerReady : JDictionary<PlayerSit, GameRoomPlayerCell> { }

    public void SetPlayerCell(PlayerSit sit, PlayerData data)
    {
        // Null data clears the seat; otherwise it shows the player's name and ready state.
        if (data == null)
        {
            _playerCells[sit].Reset();
            return;
        }

        _playerCells[sit].SetSit(data.Name, data.Ready);
    }

    #endregion
}
