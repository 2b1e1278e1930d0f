/*
 * Lobby panel that lists online game rooms by price tier and lets the player search, join,
 * random-join or open room creation. Room data comes from the socket "roomlist" and "searchroom"
 * events. Each JSON room is parsed into a GameRoomCellProperty and stored in _list, and a chosen
 * subset goes to _controller for display with JoinRoom as the click callback. Socket listeners are
 * added on enter or resume and removed on exit, pause or disable, so updates only reach the panel
 * while it is in front. With _devOrNot set, joining opens GameRoomPannel directly and checks
 * passwords locally; otherwise the join request and password go to the server.
 */
using Newtonsoft.Json.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class GameListPannel : NavPanel
{
    /// <summary>
    /// When true, joins skip the server: the room panel opens with the selected property and
    /// private-room passwords are compared on the client.
    /// </summary>
    [SerializeField] private bool _devOrNot;
    [SerializeField] private ScriptableObject _dev;

    [SerializeField] private GameListScrollController _controller;
    [SerializeField] private GameObject _loadingPage;
    [SerializeField] private GameObject _content;

    [SerializeField] private InputField _searchInput;
    [SerializeField] private Button _createRoom;

    #region ==== 密碼房相關 ====

    [SerializeField] private GameObject _pwdDialog;
    [SerializeField] private Button _pwdConfirm;
    [SerializeField] private Button _pwdClose;
    [SerializeField] private InputField _pwdInput;

    #endregion

    #region ==== 房間價格分類 ====

    /// <summary>
    /// Cache of the last received rooms. Each roomlist or searchroom response replaces it whole,
    /// and Enter redraws from it before fresh data arrives.
    /// </summary>
    [SerializeField] private GameRoomCellList _list = new GameRoomCellList();

    #region ==== 房間類別 ====

    [SerializeField] private Toggle _toggleL;

    [SerializeField] private Toggle _toggleM;

    [SerializeField] private Toggle _toggleH;

    [SerializeField, ReadOnly]
    private Definition.ROOMTYPE _currentPrice;

    #endregion

    #region ==== Get ====

    /// <summary>
    /// Set by JoinRoom before the password dialog opens; the confirm button reads it to know which
    /// room to join.
    /// </summary>
    public GameRoomCellProperty CurrentProperty { get; set; }

    public Definition.ROOMTYPE CurrentPrice
    {
        get => _currentPrice;
        set
        {
            // Redraws only on a real change. While the search box has text, the new tier is stored
            // but the search results stay on screen. Rooms of type C are never shown here, even if
            // C is the selected tier.
            if (_currentPrice == value)
                return;
            _currentPrice = value;

            if (!_searchInput.text.Equals(string.Empty))
                return;

            var rooms = _list.Cells
                .Where(item => item.Type == _currentPrice && item.Type != Definition.ROOMTYPE.C);
            _controller.GetRaws(rooms.ToList(), JoinRoom);
        }
    }

    #endregion

    #endregion

    private void Awake()
    {
        // Only a toggle turning on reacts, so switching away from the old toggle does not fire a
        // second tier change.
        _toggleL.onValueChanged.AddListener(delegate (bool isOn) { if (isOn) { AudioManager.instanse.Play(UI.com_checkbox, 1); CurrentPrice = Definition.ROOMTYPE.L; } });
        _toggleM.onValueChanged.AddListener(delegate (bool isOn) { if (isOn) { AudioManager.instanse.Play(UI.com_checkbox, 1); CurrentPrice = Definition.ROOMTYPE.M; } });
        _toggleH.onValueChanged.AddListener(delegate (bool isOn) { if (isOn) { AudioManager.instanse.Play(UI.com_checkbox, 1); CurrentPrice = Definition.ROOMTYPE.H; } });

        _createRoom.onClick.AddListener(CreateRoom);

        _controller.RandomBtn.GetComponent<Button>().onClick.AddListener(RandomJoin);
        _controller.PreGenerate();

        _pwdInput.onValueChange.AddListener(InputHandler);
        _pwdClose.onClick.AddListener(ClosePwdDialog);
        _pwdConfirm.onClick.AddListener(() => { JoinPrivacy(CurrentProperty); });

        _searchInput.onValueChange.AddListener(Search);
    }

    /// <summary>
    /// Waits frame by frame until the GameManager singleton exists, then registers this panel, so
    /// it does not depend on which Awake runs first.
    /// </summary>
    private IEnumerator Start()
    {
        while (GameManager.instance == null)
            yield return null;

        GameManager.instance.GameListPannel = this;
    }

    /// <summary>
    /// Also unsubscribes here, so a panel disabled without OnPanelExit or OnPanelDidPause leaves no
    /// socket handlers behind.
    /// </summary>
    private void OnDisable()
    {
        SocketManager.Off(SocketManager.ListenerEvent.roomlist, RoomList);
        SocketManager.Off(SocketManager.ListenerEvent.searchroom, SearchRoom);
    }

    public override void OnPanelEnter(object inputData = null)
    {
        // A player already waiting in a room (state Wait) is sent straight to the room panel
        // instead of the list.
        if (GameManager.instance.CurrentState == GameManager.State.Wait)
        {
            OpenPanel(nameof(GameRoomPannel));
            return;
        }

        GameManager.instance.CurrentState = GameManager.State.Lobby;

        // Each toggle label shows that tier's coin value from DB.
        _toggleL.GetComponentInChildren<Text>().text = DB.GetData().RoomTypes[Definition.ROOMTYPE.L].coin.ToString();
        _toggleM.GetComponentInChildren<Text>().text = DB.GetData().RoomTypes[Definition.ROOMTYPE.M].coin.ToString();
        _toggleH.GetComponentInChildren<Text>().text = DB.GetData().RoomTypes[Definition.ROOMTYPE.H].coin.ToString();

        AssignSocketEvent(true);
        Enter();
    }

    public override void OnPanelExit()
    {
        GameManager.instance.CurrentState = GameManager.State.Leave;

        AssignSocketEvent(false);
        Exit();
    }

    public override void OnPanelResume()
    {
        AssignSocketEvent(true);
        Enter();
    }

    public override void OnPanelDidPause()
    {
        AssignSocketEvent(false);
        Exit();
    }

    private void Enter()
    {
        // Stays disabled until InputHandler sees at least four characters.
        _pwdConfirm.interactable = false;

        // 切換Loading page
        LoadingPageSwitch(_list.Cells.Count == 0);

        // 先秀舊有的
        if (_list.Cells.Count != 0)
            _controller.GetRaws(_list.Cells.Where(item => item.Type == _currentPrice && item.Type != Definition.ROOMTYPE.C).ToList(), JoinRoom);
    }

    private void Exit()
    {
        // An empty search box is what lets RoomList apply updates on the next entry.
        _searchInput.text = string.Empty;
    }

    private void AssignSocketEvent(bool assgin)
    {
        if (assgin)
        {
            SocketManager.On(SocketManager.ListenerEvent.roomlist, RoomList);
            SocketManager.On(SocketManager.ListenerEvent.searchroom, SearchRoom);
        }
        else
        {
            SocketManager.Off(SocketManager.ListenerEvent.roomlist, RoomList);
            SocketManager.Off(SocketManager.ListenerEvent.searchroom, SearchRoom);
        }
    }

    /// <summary>
    /// Takes the first room that GetRandomRoomInType returns for the current tier. It goes through
    /// JoinRoom, so a private room still opens the password dialog.
    /// </summary>
    private void RandomJoin()
    {
        var rooms = _list.GetRandomRoomInType(_currentPrice);
        JoinRoom(rooms[0].RoomID);
    }

    private void JoinRoom(string roomID)
    {
        var property = _list.GetProperty(roomID);
        CurrentProperty = property;

        // 檢查是否為密碼房
        if (property.Property == RoomProperty.P)
        {
            _pwdDialog.SetActive(true);
            return;
        }

        if (_devOrNot)
            navController.OpenPanel(nameof(GameRoomPannel), property);
        else
            SocketManager.JoinRoom(CurrentProperty.RoomID, string.Empty);
    }

    // 按下加入密碼房間
    private void JoinPrivacy(GameRoomCellProperty property)
    {
        // Disabled at once so repeated clicks cannot submit twice while the attempt is handled.
        _pwdConfirm.interactable = false;

        if (_devOrNot)
        {
            if (property.Pwd.Equals(_pwdInput.text))
            {
                navController.OpenPanel(nameof(GameRoomPannel), property);
                ClosePwdDialog();
            }
            _pwdConfirm.interactable = true;
        }
        else
        {
            // 密碼由伺服器檢查,錯誤訊息見 GameManager.JoinRoomResult
            SocketManager.JoinRoom(CurrentProperty.RoomID, _pwdInput.text);
            ClosePwdDialog();
        }
    }

    private void ClosePwdDialog()
    {
        _pwdDialog.SetActive(false);
        _pwdInput.text = string.Empty;
        _pwdConfirm.interactable = false;
    }

    // 密碼監聽
    private void InputHandler(string value)
    {
        // Enables confirm once the text has four or more characters, for example "123" disabled
        // and "1234" enabled.
        _pwdConfirm.interactable = _pwdInput.text.Length >= 4;
    }

    // 搜尋
    private void Search(string value)
    {
        // 清除
        if (value.Equals(string.Empty))
        {
            _controller.RandomBtn.SetActive(true);
            return;
        }

        LoadingPageSwitch(true);
        SocketManager.Search(value);
    }

    // 創建房間
    private void CreateRoom()
    {
        // 開啟創建房間分頁
        OpenPanel(nameof(RoomCreatePannel));
    }

    // 切換Loading頁面開關
    public void LoadingPageSwitch(bool load)
    {
        // The loading page and the content are always shown in opposite states.
        _loadingPage.SetActive(load);
        _content.SetActive(!load);
    }

    #region ==== Socket Event ====

    // 房間搜尋
    private void SearchRoom(SocketIOEvent socketIOEvent)
    {
        // Hides the loading page before the checks below, so a rejected or empty response still
        // brings back the content view.
        LoadingPageSwitch(false);

        // A response whose status is not "0", or that has no data, leaves the cached list and the
        // display unchanged.
        if (!socketIOEvent.status.Equals("0"))
            return;

        if (socketIOEvent.data == null)
            return;

        var list = new List<GameRoomCellProperty>();
        var rooms = socketIOEvent.data.TryValue<JArray>("onlineRooms");
        foreach (JObject room in rooms)
        {
            // Enum.Parse needs the category and type strings to match enum member names exactly.
            // An unknown name throws, which ends the handler before _list is replaced.
            var category = (Definition.ROOMTYPE)System.Enum.Parse(typeof(Definition.ROOMTYPE), room.TryValue<string>("category"));
            var coin = room.TryValue<int>("coin");
            var number = room.TryValue<string>("number");
            var type = (RoomProperty)System.Enum.Parse(typeof(RoomProperty), room.TryValue<string>("type"));
            var is_close = room.TryValue<bool>("is_close");
            var is_start = room.TryValue<bool>("is_start");
            var private_pw = room.TryValue<string>("private_pw");
            var inRoomUserNow = room.TryValue<int>("inRoomUserNow");
            var inRoomUserMax = room.TryValue<int>("inRoomUserMax");

            var created_at = room.TryValue<string>("created_at");
            // created_at is read with DateTime.Parse and then turned into the cell's Timestemp by
            // DT.GetTimeStemp.
            var date = System.DateTime.Parse(created_at);

            GameRoomCellProperty property = new GameRoomCellProperty
            {
                Type = category,
                Price = coin,
                RoomID = number,
                Property = type,
                Close = is_close,
                Start = is_start,
                Pwd = private_pw,
                People = inRoomUserNow,
                PeopleMax = inRoomUserMax,
                Timestemp = DT.GetTimeStemp(date)
            };
            list.Add(property);
        }

        // Search results replace the cache and are passed on without the tier filter or the C
        // exclusion.
        _list.Cells = list;
        _controller.GetRaws(_list.Cells, JoinRoom, true);
    }

    // 刷新房間列表
    private void RoomList(SocketIOEvent socketIOEvent)
    {
        // 有搜尋直接return
        if (!_searchInput.text.Equals(string.Empty))
            return;

        LoadingPageSwitch(false);

        if (!socketIOEvent.status.Equals("0"))
            return;

        if (socketIOEvent.data == null)
            return;

        // Parsed the same way as in SearchRoom, including throwing on unknown enum names.
        var list = new List<GameRoomCellProperty>();
        var rooms = socketIOEvent.data.TryValue<JArray>("onlineRooms");
        foreach (JObject room in rooms)
        {
            var category = (Definition.ROOMTYPE)System.Enum.Parse(typeof(Definition.ROOMTYPE), room.TryValue<string>("category"));
            var coin = room.TryValue<int>("coin");
            var number = room.TryValue<string>("number");
            var type = (RoomProperty)System.Enum.Parse(typeof(RoomProperty), room.TryValue<string>("type"));
            var is_close = room.TryValue<bool>("is_close");
            var is_start = room.TryValue<bool>("is_start");
            var private_pw = room.TryValue<string>("private_pw");
            var inRoomUserNow = room.TryValue<int>("inRoomUserNow");
            var inRoomUserMax = room.TryValue<int>("inRoomUserMax");

            var created_at = room.TryValue<string>("created_at");
            var date = System.DateTime.Parse(created_at);

            GameRoomCellProperty property = new GameRoomCellProperty
            {
                Type = category,
                Price = coin,
                RoomID = number,
                Property = type,
                Close = is_close,
                Start = is_start,
                Pwd = private_pw,
                People = inRoomUserNow,
                PeopleMax = inRoomUserMax,
                Timestemp = DT.GetTimeStemp(date)
            };
            list.Add(property);
        }

        _list.Cells = list;

        // Applies the same filter as the CurrentPrice setter and Enter: current tier only, never
        // type C.
        var rooms2 = _list.Cells
                .Where(item => item.Type == _currentPrice && item.Type != Definition.ROOMTYPE.C);
        _controller.GetRaws(rooms2.ToList(), JoinRoom);
    }

    #endregion
}
