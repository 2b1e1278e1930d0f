using System.Linq;
using System.Net.Http;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Xunit;

public class MatchTests
{
    /// <summary>
    /// The distance sent becomes the peer's score for the round; coins and stop_goal are always 0
    /// here.
    /// </summary>
    static void Kick(Peer peer, string room, int round, string distance) => peer.Send("kicked", "number", room, "distance", distance, "coins", "0", "stop_goal", "0", "round", round.ToString());

    static string Score(JsonNode kicked, string name) => kicked["roomUser"].AsArray().First(u => (string)u["name"] == name)["score"].ToString();

    /// <summary>
    /// round_finish is 1 once everyone has kicked that round.
    /// </summary>
    static bool Round(JsonNode kicked, int round, bool finished) => (int)kicked["round"] == round && (int)kicked["round_finish"] == (finished ? 1 : 0);

    /// <summary>The peers in the game's room get ready; the game (host) starts the match.</summary>
    static void Start(Game game, string room, params Peer[] peers)
    {
        foreach (var p in peers)
            p.Ready(room);
        // PlayerC is the third seat, so its Ready mark means the last peer's ready has arrived.
        game.WaitScreen("PlayerC/Ready [TextMesh]");
        game.Run("click StartBtn");
        // The server answer to Start is checked on a peer before the game's own countdown.
        peers[0].Wait("startgame");
        game.WaitScreen("Countdown");
    }

    [Fact] // job 11: three rounds with two socket players, the result and the pot to the winner; Stay and a new match; Leave
    public void Match()
    {
        using var server = new Server();
        using var bob = new Peer(server, "bobby001");
        using var carol = new Peer(server, "carol001");
        server.Sign("alice001");
        using var game = new Game(server);
        game.WaitScreen("LoginPannel");
        game.Run("type LoginPannel/ID alice001");
        game.Run("type LoginPannel/Password password1");
        game.WaitScreen("LoginPannel/Login [Button] enabled\n"); // not under the version check's loading
        game.Run("click LoginPannel/Login");
        game.WaitScreen("ForumBtn [Button] enabled\n");
        game.Run("click GameListBtn");
        game.WaitScreen("CreateRoomBtn [Button] enabled");
        game.Run("click CreateRoomBtn");
        game.WaitScreen("CreateBtn [Button] enabled");
        game.Run("click CreateBtn");
        // The room number is read from the room screen.
        string room = Regex.Match(game.WaitScreen("People [Text] \"1/5\""), "RoomID \\[Text\\] \"(\\d+)\"").Groups[1].Value;
        bob.Join(room); // bob in the second seat
        carol.Join(room);
        Start(game, room, bob, carol);

        // round 1: two taps send the codes, the server's values (not practice ones) kick the ball
        int from = game.Count;
        game.Run("tap");
        game.Run("wait 0.3");
        game.Run("tap");
        // A whole-number power line is the server's kick; a decimal one below is a practice kick.
        game.WaitLine("^power:\\d+$", from);
        game.Run("timescale 10");
        string mine = Score(bob.Wait("kicked", k => Round(k, 1, false)), "alice001");
        var s = game.WaitScreen("Player1/Score [Text] \"" + mine + "\"");
        Assert.Contains("Pot [Text] \"150\"", s);
        // waiting for the others she practises (the countdown kicks a practice ball); their scores come in
        game.WaitLine("^power:\\d+\\.\\d", from);
        Kick(bob, room, 1, "1000");
        game.WaitScreen("Player2/Score [Text] \"1000\"");
        Kick(carol, room, 1, "500");
        bob.Wait("kicked", k => Round(k, 1, true));
        // rounds 2 and 3: her countdown kicks; the others follow
        for (int r = 2; r <= 3; r++)
        {
            // A nonzero score for her shows her countdown has already kicked this round.
            bob.Wait("kicked", k => Round(k, r, false) && Score(k, "alice001") != "0");
            // A distance of 1000000 in round 3 makes bob's total the best.
            Kick(bob, room, r, r == 3 ? "1000000" : "1000");
            Kick(carol, room, r, "500");
        }
        var over = bob.Wait("gameover");
        s = game.WaitScreen("Pot [Text] \"0\"");
        var totals = over["roomUser"].AsArray(); // the ranking: best total first
        Assert.Equal("bobby001", (string)totals[0]["name"]);
        // The list is sorted by total, best first.
        Assert.True((float)totals[1]["score"] >= (float)totals[2]["score"]);
        for (int i = 0; i < 3; i++)
            Assert.Contains($"Player{i + 1}/Name [Text] \"{totals[i]["name"]}\"\nCanvas/InGamePannel/ResultDialog/Official/Player{i + 1}/Score [Text] \"{totals[i]["score"]}\"", s);
        Assert.Contains("Official/Winner [Image]", s);
        Assert.Contains("StayBtn [Button] enabled", s);
        Assert.Contains("LeaveBtn [Button] enabled", s);
        Assert.Equal("bobby001", (string)over["winner"]);
        var info = new HttpRequestMessage(HttpMethod.Get, "http://127.0.0.1:" + server.Port + "/api/user/info") { Headers = { { "token", bob.Token } } };
        // 1100 is above the 1000 a new account has, so the pot went to bob.
        Assert.Contains("\"coin\":1100,", new HttpClient().SendAsync(info).Result.Content.ReadAsStringAsync().Result);

        // Stay: back in the same room, where a new match starts
        game.Run("click StayBtn");
        Assert.Contains("scene Menu", game.WaitScreen("GameRoomPannel/Content/Info/RoomID [Text] \"" + room + "\""));
        Start(game, room, bob, carol);
        for (int r = 1; r <= 3; r++)
        {
            Kick(bob, room, r, "1000");
            Kick(carol, room, r, "500");
            // Given longer than the default because each round now waits on the game's own kicks.
            bob.Wait("kicked", k => Round(k, r, true), 90);
        }
        // Leave: back in the lobby
        game.WaitScreen("LeaveBtn [Button] enabled");
        game.Run("click LeaveBtn");
        // Leaving shows up on the other players' sockets as leaveroom.
        Assert.Equal("alice001", (string)bob.Wait("leaveroom")["user_name"]);
        Assert.Contains("scene Menu", game.WaitScreen("GameListPannel/Content/CreateRoomBtn [Button] enabled"));
    }
}
