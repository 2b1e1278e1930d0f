using System.Net.Http;
using System.Text.RegularExpressions;
using Xunit;

public class MenuTests
{
    static Game LogIn(Server server, string name)
    {
        var game = new Game(server);
        game.WaitLine("/api/system/appOnline"); // answered: a login clicked earlier enters the menu on its answer
        game.Run("type LoginPannel/ID " + name);
        game.Run("type LoginPannel/Password password1");
        game.Run("click LoginPannel/Login");
        game.WaitScreen("ForumBtn [Button] enabled\n");
        return game;
    }

    /// <summary>Clicks, lets the panels' 0.3 s slide end, then waits until the button <paramref name="shows"/> is clickable.</summary>
    static string Open(Game game, string click, string shows)
    {
        game.Run("click " + click);
        game.Run("wait 0.4");
        // The newline makes "enabled" end the line, so a longer line is not mistaken for it.
        return game.WaitScreen(shows + " [Button] enabled\n");
    }

    [Fact] // job 6: the openers open the lobby and the profile, back returns; the forum URL carries the escaped id and token
    public void MainMenu()
    {
        using var server = new Server();
        // The "@" checks that the id is escaped in the forum link.
        server.Sign("boss@001");
        using var game = LogIn(server, "boss@001");
        foreach (var (button, panel) in new[] { ("GameListBtn", "GameListPannel"), ("ProfileBtn", "ProfilePannel") })
        {
            Open(game, button, panel + "/NavBar/BackBtn");
            Open(game, panel + "/NavBar/BackBtn", "ForumBtn");
        }
        // The token is taken from the login response the program printed.
        var token = Regex.Match(game.Output(), "\"token\":\"(\\w+)\"").Groups[1].Value;
        // "@" appears as %40 in the query.
        Assert.Contains("OpenURL https://forum.game-portal.example/user/app-user/login?id=boss%40001&token=" + token + "\n", game.Run("click ForumBtn"));
    }

    [Fact] // job 12: profile from user/info, bonus per level from coin/dailyBonus kept for the next visit, details, shop
    public void Profile()
    {
        using var server = new Server();
        server.Sign("top00001");
        // Each account names the one before as referer, so boss0001 has top00001 above and one
        // person, kid00001, below.
        server.Sign("boss0001", "top00001");
        server.Sign("kid00001", "boss0001");
        string data;
        using (var game = LogIn(server, "boss0001"))
        {
            Open(game, "ProfileBtn", "DetailBtn");
            var s = game.WaitScreen("GroupPeople/Value [Text] \"1\"");
            foreach (var (row, value) in new[] { ("ID", "boss0001"), ("Referer", "top00001"), ("Level", "Level 1"), ("GroupBet", "$0") })
                Assert.Contains("Info/" + row + "/Value [Text] \"" + value + "\"", s);
            game.Run("click ShopBtn");
            game.WaitScreen("Under Maintenance");
            Open(game, "DialogBox/Close", "DetailBtn");
            game.Run("click DetailBtn");
            s = game.Screen();
            Assert.Contains("LevelDialog/Box/TotalBet [Text] \"$0\"", s);
            Assert.Contains("Levels/Level0/People/Value [Text] \"1\"", s);
            game.Run("click LevelDialog/Box/ConfirmBtn");
            Assert.DoesNotContain("LevelDialog", game.Screen());
            data = game.DataPath;
            // Quits the normal way so saved data is written before the next start reuses the
            // folder.
            game.Quit();
        }
        // the next start (still logged in) with the server gone: the bonus table comes from PlayerPrefs
        using (var game = new Game(server, data))
        {
            game.WaitScreen("ForumBtn [Button] enabled\n");
            // With the server gone after the menu shows, the level table can only come from saved
            // data.
            server.Dispose();
            Open(game, "ProfileBtn", "DetailBtn");
            game.Run("click DetailBtn");
            Assert.Contains("Levels/Level0/People/Value [Text] \"1\"", game.Screen());
        }
    }

    [Fact] // job 13: short of coins the store is offered; wrong amounts refused; the order's link, com_after_pay, the coins read again
    public async System.Threading.Tasks.Task TopUp()
    {
        using var server = new Server();
        server.Sign("poor0001");
        using var game = LogIn(server, "poor0001");
        Open(game, "GameListBtn", "CreateRoomBtn");
        Open(game, "CreateRoomBtn", "CreateBtn");
        game.Run("toggle PrivacyToggle on");
        // A bet of 5000 is more than a new account's coins, so Create offers the store.
        game.Run("type BetInput 5000");
        game.Run("type PrivacyGroup/PwdInput 1234");
        // "0" and "-" must be refused; "100" is the valid amount and ends the loop.
        foreach (var amount in new[] { "0", "-", "100" })
        {
            game.Run("click CreateBtn");
            game.WaitScreen("Not Enough Coins");
            game.Run("click DialogBox/Other");
            game.WaitScreen("Top Up\"");
            // Non-numeric text keeps the button disabled.
            game.Run("type DialogBox/Input abc");
            Assert.Contains("DialogBox/Other [Button] disabled", game.Screen());
            game.Run("type DialogBox/Input " + amount);
            int from = game.Count;
            game.Run("click DialogBox/Other");
            if (amount != "100")
            {
                game.WaitScreen("Invalid Amount");
                Open(game, "DialogBox/Close", "CreateBtn");
                continue;
            }
            // Substring(8) drops the "OpenURL " prefix.
            var link = game.WaitLine("^OpenURL ", from).Substring(8);
            game.WaitScreen("Your coins will be updated");
            // No refresh happens within the first 1.5 s.
            Assert.DoesNotContain("/api/user/info", game.Run("wait 1.5"));
            // The coins are read again within 5 s and stay at 1000 because the order is unpaid.
            game.WaitLine("/api/user/info.*\"coin\":1000,", from, 5);
            Assert.Contains("100 coins, unpaid", await new HttpClient().GetStringAsync(link));
        }
    }
}
