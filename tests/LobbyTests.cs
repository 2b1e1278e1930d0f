/*
 * Drives a running game client through the lobby, room creation and the game room against a local
 * Server, with Peer objects acting as other players. Enter registers an account, logs it in and
 * opens the room list. Click waits for a button to be enabled, clicks it, waits past the panel
 * slide and returns the first screen text containing the expected part, which Has can then check
 * for more parts. Each test makes its own server, peers and game and disposes them when it ends.
 */
using System;
using System.Linq;
using System.Text.Json.Nodes;
using Xunit;

public class LobbyTests
{
    /// <summary>A new account logged in, in the lobby once it has answered.</summary>
    static Game Enter(Server server, string name)
    {
        // The account must exist on the server before the form is sent; every login here types
        // password1.
        server.Sign(name);
        var game = new Game(server);
        // Typing starts only after the client has logged its appOnline call, so the form is filled
        // on a login panel that has its answer.
        game.WaitLine("/api/system/appOnline");
        game.Run("type LoginPannel/ID " + name);
        game.Run("type LoginPannel/Password password1");
        game.Run("click LoginPannel/Login");
        Click(game, "GameListBtn", "RoomList [Image]");
        return game;
    }

    /// <summary>
    /// The 0.4 s wait covers the panel transition, so the returned screen shows the panel that
    /// opens and not the one leaving.
    /// </summary>
    static string Click(Game game, string path, string shows)
    {
        game.WaitScreen(path + " [Button] enabled");
        game.Run("click " + path);
        game.Run("wait 0.4");
        return game.WaitScreen(shows);
    }

    static void Has(string screen, params string[] parts) { foreach (var p in parts) Assert.Contains(p, screen); }

    /// <summary>
    /// Predicate for roomdetail messages: true when some entry of roomUsers has this user_name and
    /// is_ready equal to ready, e.g. Ready("room0001", 1) once the game player has clicked Ready.
    /// </summary>
    static Func<JsonNode, bool> Ready(string name, int ready) => room => room["roomUsers"].AsArray().Any(u => (string)u["user_name"] == name && (int)u["is_ready"] == ready);

    /// <summary>
    /// A locked room's label reads "Lock " before its number, so callers pass that whole text as
    /// number.
    /// </summary>
    static string Cell(string number) => "RoomID [Text] \"" + number + "\"";

    [Fact] // job 8
    public void Lobby()
    {
        using var server = new Server();
        using Peer m1 = new Peer(server, "peerm001"), m2 = new Peer(server, "peerm002"), p = new Peer(server, "peerp001");
        var roomM = m1.Create("M");
        var roomP = p.Create("C", "60", "abcd");
        using var game = Enter(server, "lobby001");
        // Two rooms exist, but none is listed until the M toggle is on.
        Assert.DoesNotContain("RoomCell", game.Screen());
        game.Run("toggle ToggleM on");
        Has(game.WaitScreen(Cell(roomM)), "RandomBtn [Button] enabled");
        var roomM2 = m2.Create("M");
        game.WaitScreen(Cell(roomM2));
        game.Run("type SearchInput " + roomP);
        // A search by number lists only that room and hides the other rooms and the random button.
        var s = game.WaitScreen(Cell("Lock " + roomP));
        Assert.DoesNotContain(Cell(roomM), s);
        Assert.DoesNotContain("RandomBtn", s);
        game.Run("click RoomCell(Clone)");
        // Run's output is joined with the screen so the disabled Confirm is found in either; three
        // characters are too few.
        Has(game.Run("type PwdInput abc") + game.Screen(), "ConfirmBtn [Button] disabled");
        game.Run("type PwdInput zzzz");
        Click(game, "ConfirmBtn", "Wrong Password");
        game.Run("click DialogBox/Close");
        game.Run("click RoomCell(Clone)");
        game.Run("type PwdInput abcd");
        Has(Click(game, "ConfirmBtn", "ReadyBtn [Button] enabled"), "Info/" + Cell(roomP));
        Click(game, "GameRoomPannel/NavBar/BackBtn", "CreateRoomBtn [Button] enabled");
        Click(game, "ClearBtn", "RandomBtn [Button] enabled");
        game.WaitScreen(Cell(roomM2));
        // The random join is expected to land in roomM, not roomM2.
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
        // BetInput clamps typed values into its range: 5 is held as 10 and 99999 as 10000.
        Has(game.Run("type BetInput 5"), "holds \"10\"");
        Has(game.Run("type BetInput 99999"), "holds \"10000\"");
        Has(game.Run("type PwdInput abc") + game.Screen(), "CreateBtn [Button] disabled");
        game.Run("type PwdInput abcd");
        // A bet of 10000 is refused for lack of coins, while the 300 below succeeds.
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
            host.Wait("roomdetail", Ready("room0001", 1));
            game.WaitScreen("PlayerB/Ready [TextMesh]");
            // On the first pass the player leaves while ready and joins again; on the second, the
            // Ready click toggles back to not ready, which is checked after the loop.
            if (i == 0) Click(game, "GameRoomPannel/NavBar/BackBtn", "CreateRoomBtn [Button] enabled");
            Click(game, i == 0 ? "RoomCell(Clone)" : "ReadyBtn", "ReadyBtn [Button] enabled");
        }
        host.Wait("roomdetail", Ready("room0001", 0));
        Assert.DoesNotContain("PlayerB/Ready", game.Screen());
        host.Send("leaveRoom", "number", room); // the game's player becomes host
        game.WaitScreen("StartBtn [Button] disabled");
        using Peer g1 = new Peer(server, "peerg001"), g2 = new Peer(server, "peerg002"), g3 = new Peer(server, "peerg003"), g4 = new Peer(server, "peerg004");
        g1.Join(room);
        // With a guest seated but not ready, Start stays disabled; it is enabled once that guest
        // is ready.
        Has(game.WaitScreen("PlayerB/Name [TextMesh] \"peerg001\""), "StartBtn [Button] disabled");
        g1.Ready(room);
        Has(game.WaitScreen("StartBtn [Button] enabled"), "PlayerB/Ready [TextMesh]");
        game.Run("timescale 4");
        foreach (var g in new[] { g2, g3, g4 }) g.Join(room);
        Has(game.WaitScreen("People [Text] \"5/5\""), "StartBtn [Button] disabled");
        game.WaitScreen("scene Game"); // full: the countdown starts it, the guests not all ready
        foreach (var g in new[] { g1, g2, g3, g4 }) g.Wait("startgame"); // status 0
    }
}
