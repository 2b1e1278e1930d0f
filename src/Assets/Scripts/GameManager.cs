/*
 * Runs the soccer-kick match flow from lobby through room waiting, three kick rounds and the
 * result, driven by a State value and socket events. Assigning CurrentState goes through
 * ChangeState, which ignores a repeat of the current state and otherwise runs one entry handler
 * per state; those handlers add or remove socket listeners and show or hide the result panel. Menu
 * listeners are added in Start and removed on application quit, while in-game listeners are added
 * by SetSoccerKick (online, non-practice only) and removed on Finish. In practice mode Retry moves
 * through the rounds locally; online, each kick is reported to the server and rounds advance on
 * its kicked and gameover events. A coroutine re-enters the lobby when no room list has arrived
 * for about five seconds.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GameManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake by the first GameManager to wake, so static accessors such as InGameData work
    /// only after that Awake has run.
    /// </summary>
    public static GameManager instance;

    public enum State
    {
        Leave = -2,
        Lobby = -1,
        Wait = 0,
        Round1,
        Round2,
        Round3,
        WaitForRound,
        Result,
        Finish
    }

    /// <summary>
    /// Starts at Finish, so the first assignment of Finish does nothing, because ChangeState skips
    /// handlers when the state is unchanged.
    /// </summary>
    [SerializeField]
    private State _currentState = State.Finish;

    [SerializeField]
    private ScriptableObject _inGameData = null;
    [SerializeField]
    private bool _practiceOrNot;

    /// <summary>
    /// Set by RoomList on a successful room list and cleared by LobbyCheckSocket, which uses it to
    /// reset its silence timer.
    /// </summary>
    private bool _lobbyCall = false;

    /// <summary>獲得遊戲編輯數值</summary>
    public static InGameData InGameData { get { return instance._inGameData as InGameData; } }
    public GameData gameData;

    private InGamePannel _inGamePannel;
    /// <summary>獲得ＩＮ遊戲控制節點</summary>
    public InGamePannel InGamePannel
    {
        get
        {
            return _inGamePannel;
        }
        // Assigning a panel calls InitResult on it straight away, so the value must not be null.
        set
        {
            _inGamePannel = value;
            _inGamePannel.InitResult();
        }
    }
    /// <summary>獲得房間資訊節點</summary>
    public GameRoomCellProperty RoomProperty { get; set; }
    /// <summary>獲得遊戲腳色資訊</summary>
    public PlayerData CurrentPlayer_me { get; set; }

    /// <summary>獲得房間節點</summary>
    public GameListPannel GameListPannel { get; set; }
    /// <summary>獲得ＩＮ遊戲房間節點</summary>
    public GameRoomPannel GameRoomPannel { get; set; }
    /// <summary>獲得創立房間節點</summary>
    public RoomCreatePannel RoomCreatePannel { get; set; }
    /// <summary>獲得ＩＮ遊戲足球Code</summary>
    public SoccerKick SoccerKick { get; private set; }
    /// <summary>獲得Coin控制</summary>
    public CoinGroupControl CoinGroupControl { get; set; }
    /// <summary>獲得得到Coin X座標</summary>
    public float DropX { get; set; }
    /// <summary>獲得遊戲狀態</summary>
    public State CurrentState
    {
        get
        {
            return _currentState;
        }
        // Assigning goes through ChangeState, so setting a new value also runs that state's entry
        // handler.
        set
        {
            ChangeState(value);
        }
    }

    public bool PracticeOrNot
    {
        get
        {
            return _practiceOrNot;
        }

        set
        {
            _practiceOrNot = value;
        }
    }

    /// <summary>獲得得點 gameManager</summary>
    public void SetSoccerKick(SoccerKick value)
    {
        // Clearing the delegate before adding Retry leaves exactly one Retry subscriber, even if
        // this is called more than once; GameStart at the end then enters Round1.
        SoccerKick = value;
        SoccerKick.gameManagerRetry = null;
        SoccerKick.gameManagerRetry += Retry;
        // In-game socket listeners are only needed when kicks are settled by the server, so they
        // are skipped in review and practice.
        if (Definition.APP_ONLINE_STATE != Definition.AppOnlineState.Review && !PracticeOrNot)
        {
            AssignSocketEvent();
        }
        GameStart();
    }

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
    }

    private void Start()
    {
        Init();
        AssignSocketEvent_Menu();
        StartCoroutine(LobbyCheckSocket());
    }

    /// <summary>
    /// Polls forever; the guard passes for every state from Lobby upward, while connected and not
    /// practising. Without a room list, time rises by one before each one-second wait, so the fifth
    /// wait ends with time 5 and the lobby is entered again. A room list arriving resets the count.
    /// The yield null at the bottom keeps the loop from spinning inside one frame when the guard
    /// fails.
    /// </summary>
    IEnumerator LobbyCheckSocket()
    {
        float time = 0;
        while (true)
        {
            if (CurrentState >= State.Lobby && !SocketManager.Disconnect && !PracticeOrNot)
            {
                if (_lobbyCall)
                {
                    _lobbyCall = false;
                    time = 0;
                }
                else
                {
                    time++;
                    yield return new WaitForSeconds(1f);
                    if (time >= 5)
                    {
                        time = 0;
                        SocketManager.EnterLobbyOrNot = false;
                        SocketManager.EnterLobby();
                    }
                }
            }
            yield return null;
        }
    }

    private void OnApplicationQuit()
    {
        UnAssignSocketEvent_Menu();
    }

    /// <summary>
    /// Rebuilds the per-game data: fresh GameData, a non-host local player named by the stored ID,
    /// and an empty room property. Runs at Start and again after leaving a game.
    /// </summary>
    public void Init()
    {
        gameData = new GameData();

        CurrentPlayer_me = new PlayerData()
            .SetName(DB.GetData().ID)
            .SetHost(false);

        RoomProperty = new GameRoomCellProperty();
    }

    /// <summary>
    /// Entry handlers run only on a real change, so setting the current state again has no effect.
    /// </summary>
    private void ChangeState(State state)
    {
        if (_currentState == state)
        {
            return;
        }
        _currentState = state;
        switch (_currentState)
        {
            case State.Leave:
                Leave();
                break;
            case State.Lobby:
                Lobby();
                break;
            case State.Wait:
                Wait();
                break;
            case State.Round1:
                Round1();
                break;
            case State.Round2:
                Round2();
                break;
            case State.Round3:
                Round3();
                break;
            case State.WaitForRound:
                WaitForRound();
                break;
            case State.Result:
                Result();
                break;
            case State.Finish:
                Finish();
                break;
        }
    }

    /// <summary>
    /// From Wait it returns to Lobby and closes the room panel only if that panel is active and on
    /// top. From any game state it loads the Menu scene and resets the data. In Lobby or Leave it
    /// does nothing.
    /// </summary>
    private void Exit()
    {
        if (CurrentState == State.Wait)
        {
            CurrentState = State.Lobby; 
            if (GameRoomPannel.isActiveAndEnabled)
                if (GameRoomPannel.IsNowPannel())
                {
                    GameRoomPannel.navController.ClosePanel();
                }
        }
        else if (CurrentState > State.Wait)
        {
            SceneLoader.instance.LoadSceneAsync(SceneLoader.Scenes.Menu, true);
            // Finish must come before Lobby, because only its handler resets coins and removes the
            // in-game listeners; going straight to Lobby would skip that cleanup.
            CurrentState = State.Finish;
            CurrentState = State.Lobby;
            Init();
        }
    }

    /// <summary>訓練模式新需求</summary>
    public void GameStart()
    {
        // In review the game is forced into practice and starts Round1 with no API call. In
        // practice the training-finished API is called, but Round1 starts without waiting for its
        // reply.
        if (Definition.APP_ONLINE_STATE == Definition.AppOnlineState.Review)
        {
            _practiceOrNot = true;
            ChangeState(State.Round1);

            return;
        }
        if (_practiceOrNot)
        {
            APIManager.Call_ROOM_TRAINING_FINISHED_API(TraningFinishAPIToDo);
        }
        ChangeState(State.Round1);
    }
    public void SetPowerAngleID(string powerID, string angleID)
    {
        // Sends the chosen power and angle codes tagged with the current round number.
        SocketManager.StartKick(RoomProperty.RoomID, powerID, angleID, SoccerKick.round.ToString());
    }
    public void LeaveGame()
    {
        // Only Wait and the game states go on; Lobby and Leave have no room to leave.
        if (CurrentState <= State.Lobby)
        {
            return;
        }
        SocketManager.LeaveRoom(RoomProperty.RoomID);
        Exit();
    }
    public void StayRoom()
    {
        CurrentState = State.Wait;
    }

    private void AssignSocketEvent()
    {
        SocketManager.On(SocketManager.ListenerEvent.startkick, StartKick);
        SocketManager.On(SocketManager.ListenerEvent.kicked, Kicked);
        SocketManager.On(SocketManager.ListenerEvent.gameover, GameOver);
    }

    private void UnAssignSocketEvent()
    {
        SocketManager.Off(SocketManager.ListenerEvent.startkick, StartKick);
        SocketManager.Off(SocketManager.ListenerEvent.kicked, Kicked);
        SocketManager.Off(SocketManager.ListenerEvent.gameover, GameOver);
    }

    /// <summary>
    /// Success stores the server's training count; Fail shows a dialog whose confirm button returns
    /// to the Menu scene; every other status is ignored.
    /// </summary>
    private void TraningFinishAPIToDo(APICallBack www)
    {
        switch (www.Status)
        {
            case APIStatus.LoginFail:
            case APIStatus.TechError:
            case APIStatus.TokenUpdate:
                break;

            case APIStatus.Fail:
                DialogManager.instance.ShowDialog(
                    LanguageLean.Dialog.Menu.menu_training_failed,
                    LanguageLean.Button.Common.com_confirm,
                    () => {
                        SceneLoader.instance.LoadSceneAsync(SceneLoader.Scenes.Menu, true);
                    }
                );
                break;

            case APIStatus.Success:
                int times = www.Data.Value<int>("training_count");
                DB.GetData().Tranining.Count = times;
                break;

            case APIStatus.Abnormal:
                break;
        }
    }

    /// <summary>
    /// Builds the player list in server order, giving each user the seat whose value equals its
    /// index: the first user gets seat value 0, the second 1, and so on. Each name is registered
    /// with gameData, and the entry whose name equals the stored ID becomes CurrentPlayer_me.
    /// </summary>
    public void CheckPlayer(JArray users)
    {
        List<PlayerData> players = new List<PlayerData>();
        int count = 0;
        foreach (JObject player in users)
        {
            PlayerData playerdata = new PlayerData();
            PlayerSit sit = (PlayerSit)count;

            string nameTmp = NewTonJsonUtil.TryValue<string>(player, "user_name");
            int readyTmp = NewTonJsonUtil.TryValue<int>(player, "is_ready");
            int host = NewTonJsonUtil.TryValue<int>(player, "is_creator");

            playerdata
                .SetName(nameTmp)
                .SetReady(readyTmp == 1)
                .SetSit(sit)
                .SetHost(host == 1);
            gameData.SetPlayer(playerdata.Name);

            if (nameTmp.Equals(DB.GetData().ID))
            {
                instance.CurrentPlayer_me = playerdata;
                instance.CurrentPlayer_me
                    .SetHost(host == 1);
            }

            players.Add(playerdata);
            ++count;
        }
        // Fills every seat: seats with a player index get that player, the rest are cleared with
        // null. With two users, seats 0 and 1 are filled and higher seats are emptied.
        foreach (PlayerSit sit in Enum.GetValues(typeof(PlayerSit)))
        {
            if (players.Count - 1 >= (int)sit)
            {
                GameRoomPannel.SetPlayerCell(sit, players[(int)sit]);
            }
            else
            {
                GameRoomPannel.SetPlayerCell(sit, null);
            }
        }

        CountDownAndCheckStart(count, players);
    }

    /// <summary>
    /// Start is allowed only when every non-host player is ready and there are at least two
    /// players. Example: host not ready, two guests ready, count 3 gives true. The countdown runs
    /// only when the room is full and not yet started.
    /// </summary>
    private void CountDownAndCheckStart(int count, List<PlayerData> players)
    {
        bool goStart = true;
        foreach (PlayerData player in players)
        {
            if (!player.Ready && !player.Host)
            {
                goStart = false;
            }
        }
        GameRoomPannel.CheckStartBtn(goStart && count > 1);
        GameRoomPannel.CountDown = count == RoomProperty.PeopleMax && !RoomProperty.Start;
    }

    /// <summary>進入遊戲取得力度與角度</summary>
    private void GetPowerAndAngle(JObject jObject)
    {
        JArray powers = NewTonJsonUtil.TryValue<JArray>(jObject, "powers");
        foreach (JObject power in powers)
        {
            string codeTmp = NewTonJsonUtil.TryValue<string>(power, "code");
            float powerValueTmp = NewTonJsonUtil.TryValue<float>(power, "power");

            InGameData.AssignPower(powerValueTmp, codeTmp);
        }

        JArray angles = NewTonJsonUtil.TryValue<JArray>(jObject, "angles");
        foreach (JObject angle in angles)
        {
            string codeTmp = NewTonJsonUtil.TryValue<string>(angle, "code");
            float angleValueTmp = NewTonJsonUtil.TryValue<float>(angle, "angle");

            InGameData.AssignAngle(angleValueTmp, codeTmp);
        }
    }
    #region Socket Event
    private void AssignSocketEvent_Menu()
    {
        SocketManager.On(SocketManager.ListenerEvent.joinroomresult, JoinRoomResult);
        SocketManager.On(SocketManager.ListenerEvent.createroomresult, CreateRoomResult);
        SocketManager.On(SocketManager.ListenerEvent.leaveroom, LeaveRoom);
        SocketManager.On(SocketManager.ListenerEvent.startgame, StartGame);
        SocketManager.On(SocketManager.ListenerEvent.disconnect, DisConnected);
        SocketManager.On(SocketManager.ListenerEvent.connect, ReConnect);
        SocketManager.On(SocketManager.ListenerEvent.roomlist, RoomList);
    }

    private void UnAssignSocketEvent_Menu()
    {
        SocketManager.Off(SocketManager.ListenerEvent.joinroomresult, JoinRoomResult);
        SocketManager.Off(SocketManager.ListenerEvent.createroomresult, CreateRoomResult);
        SocketManager.Off(SocketManager.ListenerEvent.leaveroom, LeaveRoom);
        SocketManager.Off(SocketManager.ListenerEvent.startgame, StartGame);
        SocketManager.Off(SocketManager.ListenerEvent.disconnect, DisConnected);
        SocketManager.Off(SocketManager.ListenerEvent.connect, ReConnect);
        SocketManager.Off(SocketManager.ListenerEvent.roomlist, RoomList);
    }

    /// <summary>
    /// Called back by SoccerKick after each kick attempt. In WaitForRound it only resets the kick.
    /// </summary>
    private void Retry()
    {
        if (CurrentState == State.WaitForRound)
        {
            SoccerKick.RetryReSet();
        }
        else
        {
            // Practice records the score for the current round, then advances by name: round 2
            // becomes 3, and "Round3" parses to State.Round3; past 3 it goes to Result.
            if (_practiceOrNot)
            {
                _inGamePannel.SetResult(SoccerKick.round, ScoreManager.Score.ToString());
                SoccerKick.round++;
                if (SoccerKick.round > 3)
                    ChangeState(State.Result);
                else
                    ChangeState((State)Enum.Parse(typeof(State), "Round" + SoccerKick.round.ToString()));
            }
            else
            {
                // Online, the score, coins, stop-goal value and round go to the server, and the
                // next state comes back through Kicked.
                SocketManager.Kicked(
                    RoomProperty.RoomID,
                    ScoreManager.Score.ToString(),
                    ScoreManager.Coin.ToString(),
                    ScoreManager.StopGoal,
                    SoccerKick.round.ToString()
                    );
            }
        }
    }

    /// <summary>
    /// Acts only if a disconnect was recorded; in Lobby it shows the loading page and asks to enter
    /// the lobby again.
    /// </summary>
    private void ReConnect(SocketIOEvent iOEvent)
    {
        if (!SocketManager.Disconnect)
        {
            return;
        }
        SocketManager.Disconnect = false;
        if (CurrentState == State.Lobby)
        {
            GameListPannel.LoadingPageSwitch(true);
            SocketManager.EnterLobby();
        }
    }

    /// <summary>
    /// Ignored when there is no token or re-login is off. Otherwise it warns the player, clears
    /// EnterLobbyOrNot, leaves any room or game, or shows loading in the lobby.
    /// </summary>
    private void DisConnected(SocketIOEvent iOEvent)
    {
        if (string.IsNullOrEmpty(DB.GetData().Token)
            || !DB.GetData().ReLogin)
        {
            return;
        }
        DialogManager.instance.ShowDialog(LanguageLean.Dialog.Common.com_internet_fail, LanguageLean.Button.Common.com_confirm);
        SocketManager.EnterLobbyOrNot = false;
        if (CurrentState > State.Lobby)
        {
            LeaveGame();
        }
        else if (CurrentState == State.Lobby)
        {
            GameListPannel.LoadingPageSwitch(true);
        }
    }

    private void RoomList(SocketIOEvent iOEvent)
    {
        // Only a successful list with data counts as a sign that the lobby is alive.
        if (!iOEvent.status.Equals("0") || iOEvent.data == null)
        {
            return;
        }
        _lobbyCall = true;
    }

    /// <summary>
    /// On status -1, a message containing the password-error text shows the wrong-password dialog;
    /// any other -1 shows the insufficient-coin dialog.
    /// </summary>
    private void JoinRoomResult(SocketIOEvent iOEvent)
    {
        DialogManager.instance.CloseLoading();
        if (iOEvent.status.Equals("-1"))
        {
            if (iOEvent.message.Contains("密碼錯誤"))
            {
                DialogManager.instance.ShowDialog(LanguageLean.Dialog.Login.id_pwd_wrong, LanguageLean.Button.Common.com_confirm);
            }
            else
            {
                DialogManager.instance.UnEnoughCoin();
            }
        }
        // Only status "0" with data goes on: the power and angle tables are loaded, the room panel
        // opens, the create panel is left out of the navigation stack, and Wait adds the
        // room-detail listener.
        if (!iOEvent.status.Equals("0") || iOEvent.data == null)
        {
            return;
        }
        JObject room = JObject.Parse(iOEvent.data.ToString());

        GetPowerAndAngle(room);

        GameListPannel.navController.OpenPanel("GameRoomPannel", GameListPannel.CurrentProperty);
        GameListPannel.navController.IGnorePannelInStack(RoomCreatePannel);
        instance.CurrentState = State.Wait;
    }

    /// <summary>
    /// On success the new room id is stored, the local player becomes host in seat A, and the
    /// client joins the room it created with its password.
    /// </summary>
    private void CreateRoomResult(SocketIOEvent iOEvent)
    {
        DialogManager.instance.CloseLoading();
        if (iOEvent.status.Equals("-1"))
        {
            DialogManager.instance.UnEnoughCoin();
        }
        if (!iOEvent.status.Equals("0"))
        {
            return;
        }
        string roomId = NewTonJsonUtil.TryValue<string>(iOEvent.data, "createRoomNumber");

        RoomCreatePannel.CurrentProperty.RoomID = roomId;
        GameListPannel.CurrentProperty = RoomCreatePannel.CurrentProperty;
        CurrentPlayer_me
            .SetHost(true)
            .SetSit(PlayerSit.PlayerA);
        SocketManager.JoinRoom(RoomCreatePannel.CurrentProperty.RoomID, RoomCreatePannel.CurrentProperty.Pwd);
        AudioManager.instanse.Play(UI.room_created, 1f);
        instance.CurrentState = State.Wait;
    }

    /// <summary>
    /// Listened to from Wait until Round1 or Lobby; refreshes the seats, the start button and the
    /// room header from the server's room state.
    /// </summary>
    private void RoomDetail(SocketIOEvent iOEvent)
    {
        if (!iOEvent.status.Equals("0"))
        {
            return;
        }
        JObject room = JObject.Parse(iOEvent.data.ToString());

        string number = NewTonJsonUtil.TryValue<string>(room, "number");
        int inRoomUserNow = NewTonJsonUtil.TryValue<int>(room, "inRoomUserNow");
        int inRoomUserMax = NewTonJsonUtil.TryValue<int>(room, "inRoomUserMax");
        int coinTmp = NewTonJsonUtil.TryValue<int>(room, "coin");

        JArray users = NewTonJsonUtil.TryValue<JArray>(room, "roomUsers");

        CheckPlayer(users);

        GameRoomPannel.AssignData(number, inRoomUserNow, inRoomUserMax, coinTmp);
    }

    private void LeaveRoom(SocketIOEvent iOEvent)
    {
        if (!iOEvent.status.Equals("0"))
        {
            return;
        }
        string roomId = NewTonJsonUtil.TryValue<string>(iOEvent.data, "number");
        // Leave notices for other rooms are ignored.
        if (!roomId.Equals(RoomProperty.RoomID))
        {
            return;
        }
        string user = NewTonJsonUtil.TryValue<string>(iOEvent.data, "user_name");
        // Only the local user's own leave triggers Exit; other users leaving are shown through
        // room detail updates.
        if (user.Equals(DB.GetData().ID))
        {
            Exit();
        }
    }

    /// <summary>
    /// On success the room panel switches into the game.
    /// </summary>
    private void StartGame(SocketIOEvent iOEvent)
    {
        if (!iOEvent.status.Equals("0"))
        {
            return;
        }
        GameRoomPannel.GoGame();
    }

    /// <summary>
    /// Applies the power and angle the server chose to the ball.
    /// </summary>
    private void StartKick(SocketIOEvent iOEvent)
    {
        if (!iOEvent.status.Equals("0"))
        {
            return;
        }
        float power = NewTonJsonUtil.TryValue<float>(iOEvent.data, "power");
        float angle = NewTonJsonUtil.TryValue<float>(iOEvent.data, "angle");
        SoccerKick.SetPowerAngle(power, angle);
    }

    /// <summary>
    /// Applies a round's scores from the server and decides whether to wait or move to the next
    /// round.
    /// </summary>
    private void Kicked(SocketIOEvent iOEvent)
    {
        if (!iOEvent.status.Equals("0"))
        {
            return;
        }
        int finish = NewTonJsonUtil.TryValue<int>(iOEvent.data, "round_finish");
        bool wait = false;
        JArray users = NewTonJsonUtil.TryValue<JArray>(iOEvent.data, "roomUser");
        foreach (JObject user in users)
        {
            string name = NewTonJsonUtil.TryValue<string>(user, "name");
            string score = NewTonJsonUtil.TryValue<string>(user, "score");
            // A score of "0" is skipped: no result row, no sound, and it does not count as the
            // local player having kicked.
            if (score.Equals("0"))
            {
                continue;
            }
            bool hit = gameData.SetScore(SoccerKick.round, name, float.Parse(score));
            if (hit)
            {
                AudioManager.instanse.Play(UI.counting_score, 1f);
            }
            if (name.Equals(GameManager.instance.CurrentPlayer_me.Name))
            {
                wait = true;
            }
            // The result row number is the user's position in the array plus one.
            _inGamePannel.SetResult(users.IndexOf(user) + 1, name, score);
        }
        // When the round is not finished, the game waits only once the local player has a score.
        if (finish == 0)
        {
            if (!wait)
            {
                return;
            }
            ChangeState(State.WaitForRound);
        }
        else
        {
            // When the round is finished, the server's round number is used; at 3 or above nothing
            // changes. Otherwise the next round is cast to State: since Wait is 0, values 1 to 3
            // are Round1 to Round3, so round 1 finished becomes Round2.
            int roundTmp = NewTonJsonUtil.TryValue<int>(iOEvent.data, "round");
            try
            {
                SoccerKick.round = roundTmp;
                if (SoccerKick.round >= 3)
                {
                    return;
                }
                SoccerKick.round++;
                State round = (State)SoccerKick.round;
                ChangeState(round);
            }
            catch (Exception e)
            {
                Debug.LogError(e.StackTrace);
                SoccerKick.round = roundTmp;
                if (SoccerKick.round >= 3)
                {
                    return;
                }
                SoccerKick.round++;
                State round = (State)SoccerKick.round;
                ChangeState(round);
            }
        }
    }

    /// <summary>
    /// Picks the winner as the first user with the strictly highest score. If no score is above 0,
    /// the winner stays empty.
    /// </summary>
    private void GameOver(SocketIOEvent iOEvent)
    {
        if (!iOEvent.status.Equals("0"))
        {
            return;
        }
        JArray users = NewTonJsonUtil.TryValue<JArray>(iOEvent.data, "roomUser");
        float maxScore = 0;
        string winner = string.Empty;
        foreach (JObject user in users)
        {
            string name = NewTonJsonUtil.TryValue<string>(user, "name");
            float score = NewTonJsonUtil.TryValue<float>(user, "score");
            if (maxScore < score)
            {
                maxScore = score;
                winner = name;
            }
            _inGamePannel.SetResult(users.IndexOf(user) + 1, name, score.ToString());
        }
        gameData.SetWin(winner);
        if (gameData.GetWinner().Equals(DB.GetData().ID))
            AudioManager.instanse.Play(UI.fin_sound_win, 1f);
        else
            AudioManager.instanse.Play(UI.fin_sound_lose, 1f);
        ChangeState(State.Result);
    }
    #endregion

    #region State
    /// <summary>
    /// Outside review, the room-waiting listeners are removed once play begins.
    /// </summary>
    private void Round1()
    {
        if (Definition.APP_ONLINE_STATE == Definition.AppOnlineState.Review)
        {
            return;
        }
        SocketManager.Off(SocketManager.ListenerEvent.roomdetail, RoomDetail);
        SocketManager.Off(SocketManager.ListenerEvent.gameover, Kicked);
    }
    /// <summary>
    /// Later rounds reset the kick, and online they close the result shown after the previous
    /// round.
    /// </summary>
    private void Round2()
    {
        SoccerKick.RetryReSet();
        if (!_practiceOrNot)
        {
            _inGamePannel.CloseResult();
        }
    }
    private void Round3()
    {
        SoccerKick.RetryReSet();
        if (!_practiceOrNot)
        {
            _inGamePannel.CloseResult();
        }
    }

    private void Leave()
    {
        SocketManager.LeaveLobby();
    }
    /// <summary>
    /// Going back to the lobby also removes the room-waiting listeners that Wait added.
    /// </summary>
    private void Lobby()
    {
        SocketManager.EnterLobby();
        SocketManager.Off(SocketManager.ListenerEvent.roomdetail, RoomDetail);
        SocketManager.Off(SocketManager.ListenerEvent.gameover, Kicked);
    }
    private void Wait()
    {
        SocketManager.On(SocketManager.ListenerEvent.roomdetail, RoomDetail);
        SocketManager.On(SocketManager.ListenerEvent.gameover, Kicked);
    }
    /// <summary>
    /// Shows the results so far while other players finish the round, and resets the kick.
    /// </summary>
    private void WaitForRound()
    {
        _inGamePannel.ShowResult();
        SoccerKick.RetryReSet();
    }
    private void Result()
    {
        _inGamePannel.ShowResult();
    }
    /// <summary>
    /// Clears coins and removes the in-game listeners that SetSoccerKick added.
    /// </summary>
    private void Finish()
    {
        CoinGroupControl.Reset();
        UnAssignSocketEvent();
    }
    #endregion
}
