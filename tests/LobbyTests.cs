using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.WebSockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

public class LobbyTests
{
    static string Sign(Server server, string name) => Regex.Match(new HttpClient().PostAsync("http://127.0.0.1:" + server.Port + "/api/user/sign",
        new FormUrlEncodedContent(new Dictionary<string, string> { ["name"] = name, ["password"] = "password1", ["email"] = "a@b.com", ["referer_name"] = "" }))
        .Result.Content.ReadAsStringAsync().Result, "\"token\":\"(\\w+)\"").Groups[1].Value;

    /// <summary>Another player, speaking the socket protocol.</summary>
    sealed class Peer : IDisposable
    {
        readonly ClientWebSocket _ws = new ClientWebSocket();
        readonly List<string> _got = new List<string>();
        int _seen;

        public Peer(Server server, string name)
        {
            _ws.ConnectAsync(new Uri("ws://127.0.0.1:" + server.Port + "/?token=" + Sign(server, name)), default).Wait();
            Task.Run(async () => { var b = new byte[1 << 16]; for (WebSocketReceiveResult r; (r = await _ws.ReceiveAsync(b, default)).Count > 0;) lock (_got) _got.Add(Encoding.UTF8.GetString(b, 0, r.Count)); });
        }

        public void Send(string ev, string data) => _ws.SendAsync(Encoding.UTF8.GetBytes("{\"event\":\"" + ev + "\",\"data\":{" + data + "}}"), WebSocketMessageType.Text, true, default).Wait();

        /// <summary>The first message after the one last waited for that matches.</summary>
        public string Wait(string pattern)
        {
            for (var until = DateTime.UtcNow.AddSeconds(30); DateTime.UtcNow < until; Thread.Sleep(50))
                lock (_got)
                    for (; _seen < _got.Count; _seen++)
                        if (Regex.IsMatch(_got[_seen], pattern)) return _got[_seen++];
            throw new TimeoutException(pattern);
        }

        public string Create(string category, string coin = "", string pw = "")
        {
            Send("createRoom", $"\"category\":\"{category}\",\"type\":\"{(pw == "" ? "O" : "P")}\",\"coin\":\"{coin}\",\"privatePw\":\"{pw}\"");
            return Join(Regex.Match(Wait("createroomresult"), "Number\":\"(\\d+)").Groups[1].Value, pw);
        }

        public string Join(string number, string pw = "") { Send("joinRoom", $"\"number\":\"{number}\",\"privatePw\":\"{pw}\""); Wait("joinroomresult\",\"status\":\"0"); return number; }

        public void Ready(string number) => Send("ready", $"\"number\":\"{number}\",\"ready\":\"1\"");

        public void Dispose() => _ws.Dispose();
    }

    /// <summary>A new account logged in, in the lobby once it has answered.</summary>
    static Game Enter(Server server, string name)
    {
        Sign(server, name);
        var game = new Game(server);
        game.WaitLine("/api/system/appOnline");
        game.Run("type LoginPannel/ID " + name);
        game.Run("type LoginPannel/Password password1");
        game.Run("click LoginPannel/Login");
        Click(game, "GameListBtn", "RoomList [Image]");
        return game;
    }

    static string Click(Game game, string path, string shows)
    {
        game.WaitScreen(path + " [Button] enabled");
        game.Run("click " + path);
        game.Run("wait 0.4");
        return game.WaitScreen(shows);
    }

    static void Has(string screen, params string[] parts) { foreach (var p in parts) Assert.Contains(p, screen); }

    static string Cell(string number) => "RoomID [Text] \"" + number + "\"";

    [Fact] // job 8
    public void Lobby()
    {
        using var server = new Server();
        using Peer m1 = new Peer(server, "peerm001"), m2 = new Peer(server, "peerm002"), p = new Peer(server, "peerp001");
        var roomM = m1.Create("M");
        var roomP = p.Create("C", "60", "abcd");
        using var game = Enter(server, "lobby001");
        Assert.DoesNotContain("RoomCell", game.Screen());
        game.Run("toggle ToggleM on");
        Has(game.WaitScreen(Cell(roomM)), "RandomBtn [Button] enabled");
        var roomM2 = m2.Create("M");
        game.WaitScreen(Cell(roomM2));
        game.Run("type SearchInput " + roomP);
        var s = game.WaitScreen(Cell("Lock " + roomP));
        Assert.DoesNotContain(Cell(roomM), s);
        Assert.DoesNotContain("RandomBtn", s);
        game.Run("click RoomCell(Clone)");
        Has(game.Run("type PwdInput abc") + game.Screen(), "ConfirmBtn [Button] disabled");
        game.Run("type PwdInput zzzz");
        Click(game, "ConfirmBtn", "Wrong Password");
        game.Run("click DialogBox/Close");
        game.Run("click PwdDialog/Box/CloseBtn");
        Click(game, "ClearBtn", "RandomBtn [Button] enabled");
        game.WaitScreen(Cell(roomM2));
        Has(Click(game, "RandomBtn", "ReadyBtn [Button] enabled"), "Info/" + Cell(roomM));
        Click(game, "GameRoomPannel/NavBar/BackBtn", "CreateRoomBtn [Button] enabled");
        Click(game, "GameListPannel/NavBar/BackBtn", "ForumBtn [Button] enabled");
    }

    [Fact] // job 9
    public void CreateRoom()
    {
        using var server = new Server();
        using var game = Enter(server, "host0001");
        Click(game, "CreateRoomBtn", "CreateBtn [Button] enabled");
        game.Run("toggle BetM on");
        Has(Click(game, "CreateBtn", "StartBtn [Button] disabled"), "People [Text] \"1/5\"", "BetAmount [Text] \"$100\"", "PlayerA/Name [TextMesh] \"host0001\"");
        Assert.DoesNotContain("RoomCreatePannel", Click(game, "GameRoomPannel/NavBar/BackBtn", "CreateRoomBtn [Button] enabled"));
        Click(game, "CreateRoomBtn", "CreateBtn [Button] enabled");
        game.Run("toggle PrivacyToggle on");
        Has(game.Run("type BetInput 5"), "holds \"10\"");
        Has(game.Run("type BetInput 99999"), "holds \"10000\"");
        Has(game.Run("type PwdInput abc") + game.Screen(), "CreateBtn [Button] disabled");
        game.Run("type PwdInput abcd");
        Click(game, "CreateBtn", "Not Enough Coins");
        game.Run("click DialogBox/Close");
        game.Run("type BetInput 300");
        Click(game, "CreateBtn", "BetAmount [Text] \"$300\"");
    }

    [Fact] // job 10
    public void GameRoom()
    {
        using var server = new Server();
        using var host = new Peer(server, "peerh001");
        var room = host.Create("L");
        using var game = Enter(server, "room0001");
        Has(Click(game, "RoomCell(Clone)", "ReadyBtn [Button] enabled"), "People [Text] \"2/5\"", "BetAmount [Text] \"$100\"",
            "PlayerA/Name [TextMesh] \"peerh001\"", "PlayerB/Name [TextMesh] \"room0001\"");
        for (int i = 0; i < 2; i++) // ready, leave while ready, join again: ready, not ready
        {
            game.Run("click ReadyBtn");
            host.Wait("\"room0001\",\"is_ready\":1");
            game.WaitScreen("PlayerB/Ready [TextMesh]");
            if (i == 0) Click(game, "GameRoomPannel/NavBar/BackBtn", "CreateRoomBtn [Button] enabled");
            Click(game, i == 0 ? "RoomCell(Clone)" : "ReadyBtn", "ReadyBtn [Button] enabled");
        }
        host.Wait("\"room0001\",\"is_ready\":0");
        Assert.DoesNotContain("PlayerB/Ready", game.Screen());
        host.Send("leaveRoom", "\"number\":\"" + room + "\""); // the game's player becomes host
        game.WaitScreen("StartBtn [Button] disabled");
        using Peer g1 = new Peer(server, "peerg001"), g2 = new Peer(server, "peerg002"), g3 = new Peer(server, "peerg003"), g4 = new Peer(server, "peerg004");
        g1.Join(room);
        Has(game.WaitScreen("PlayerB/Name [TextMesh] \"peerg001\""), "StartBtn [Button] disabled");
        g1.Ready(room);
        Has(game.WaitScreen("StartBtn [Button] enabled"), "PlayerB/Ready [TextMesh]");
        game.Run("timescale 4");
        foreach (var g in new[] { g2, g3, g4 }) g.Join(room);
        Has(game.WaitScreen("People [Text] \"5/5\""), "StartBtn [Button] disabled");
        game.WaitScreen("scene Game"); // full: the countdown starts it, the guests not all ready
        foreach (var g in new[] { g1, g2, g3, g4 }) g.Wait("startgame\",\"status\":\"0");
    }
}
