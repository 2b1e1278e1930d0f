using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using Xunit;

public class StartTests
{
    const string Id = "someone12", Pwd = "secret123";

    /// <summary>
    /// Creates the account straight through the API, so the UI tests start with a taken name.
    /// </summary>
    static void Account(Server server) => new HttpClient().PostAsync("http://127.0.0.1:" + server.Port + "/api/user/sign",
        new FormUrlEncodedContent(new Dictionary<string, string> { ["name"] = Id, ["password"] = Pwd, ["email"] = "a@b.com", ["referer_name"] = "" })).Result.EnsureSuccessStatusCode();

    static void Close(Game game)
    {
        game.Run("click DialogBox/Close");
        game.Run("wait 0.5");
    }

    /// <summary>Logs in from the Login panel, "remember" on, and waits for the menu.</summary>
    static void LogIn(Game game)
    {
        game.WaitScreen("LoginPannel");
        game.Run("type LoginPannel/ID " + Id);
        game.Run("type LoginPannel/Password " + Pwd);
        game.Run("toggle RememberID_PWD on");
        game.Run("click LoginPannel/Login");
        game.WaitScreen("MainMenuPannel");
        // Lets the panel transition finish before the next click.
        game.Run("wait 0.5");
    }

    [Fact] // job 1: a newer server version asks for an update and hides practice and lobby
    public void VersionCheck()
    {
        // 9.9 is expected to prompt the update and 1.0 not. Profile stays in both cases.
        foreach (var version in new[] { "9.9", "1.0" })
        {
            using var server = new Server("--AppVersion", version);
            Account(server);
            using var game = new Game(server);
            LogIn(game);
            var s = game.Screen();
            Assert.Equal(version == "9.9", s.Contains("Update Available"));
            Assert.Equal(version != "9.9", s.Contains("PracticeBtn [Button]"));
            Assert.Equal(version != "9.9", s.Contains("GameListBtn [Button]"));
            Assert.Contains("ProfileBtn [Button]", s);
        }
    }

    [Fact] // job 2: register: lengths, mismatch, bad email, taken name, then success into the menu
    public void Register()
    {
        using var server = new Server();
        Account(server);
        using var game = new Game(server);
        game.WaitScreen("LoginPannel");
        game.Run("click LoginPannel/Register");
        game.Run("wait 0.5");
        // The confirmation "secret1" and the email "a@b" are both invalid, and with them Register
        // stays disabled.
        foreach (var c in new[] { "ID " + Id, "Password " + Pwd, "ConfirmPassword secret1", "Email a@b" })
            game.Run("type RegisterPannel/" + c);
        Assert.Contains("RegisterPannel/Register [Button] disabled", game.Screen());
        // Each step fixes one field, so the next check fails instead. The last one fails because
        // Account already took this name.
        foreach (var (field, text, dialog) in new[] { ("ConfirmPassword", "secret124", "Passwords Differ"),
            ("ConfirmPassword", Pwd, "Invalid Email"), ("Email", "a@b.com", "Registration Failed") })
        {
            game.Run("type RegisterPannel/" + field + " " + text);
            game.Run("click RegisterPannel/Register");
            game.WaitScreen(dialog);
            Close(game);
        }
        game.Run("type RegisterPannel/ID someone13");
        game.Run("click RegisterPannel/Register");
        game.WaitScreen("MainMenuPannel");
        Assert.Contains("/api/room/category?:::{\"status\":\"Success\"", game.Output());
        game.Run("click GameListBtn");
        game.WaitScreen("GameListPannel/Content/RoomList"); // the socket is connected
    }

    [Fact] // job 3: log in: disabled until filled, wrong password, success with socket, profile, categories, wallet
    public void LogInFlow()
    {
        using var server = new Server();
        Account(server);
        using var game = new Game(server);
        game.WaitScreen("LoginPannel");
        game.Run("type LoginPannel/ID " + Id);
        Assert.Contains("LoginPannel/Login [Button] disabled", game.Screen());
        game.Run("type LoginPannel/Password wrongpass");
        game.Run("click LoginPannel/Login");
        game.WaitScreen("Wrong Password");
        Close(game);
        LogIn(game);
        game.Run("click GameListBtn");
        game.WaitScreen("GameListPannel/Content/RoomList"); // shown once the socket's room list came
        foreach (var api in new[] { "user/info", "room/category", "wopay/account" })
            Assert.Contains("/api/" + api + "?:::{", game.Output());

        // This server is stopped once the game has made its version check, so every login after
        // that fails to connect.
        using var down = new Server(); // gone after the version check: every login attempt says so
        using var offline = new Game(down);
        offline.WaitLine("/api/system/appOnline");
        down.Dispose();
        offline.Run("type LoginPannel/ID " + Id);
        offline.Run("type LoginPannel/Password " + Pwd);
        // A second attempt must send a new request after the first one failed. Count marks where
        // each wait starts reading the output.
        for (int i = 0; i < 2; i++)
        {
            int from = offline.Count;
            offline.Run("click LoginPannel/Login");
            offline.WaitLine("/api/user/login\\?.*:::", from); // asked again, not refused as still pending
            offline.WaitScreen("Connection Failed");
            Close(offline);
        }
    }

    [Fact] // job 4: a saved valid token opens the menu at once; an expired one logs in again with the saved id and password
    public void StayLoggedIn()
    {
        // Tokens live 6 s. The first relaunch comes within that time and the second after the
        // sleep.
        using var server = new Server("--TokenLifetime", "00:00:06");
        Account(server);
        string data;
        using (var game = new Game(server))
        {
            LogIn(game);
            data = game.DataPath;
            game.Quit();
        }
        for (int i = 0; i < 2; i++)
        {
            if (i == 1) Thread.Sleep(6000);
            // The same data path carries the saved token, id and password into the relaunch.
            using var game = new Game(server, data);
            game.WaitScreen("MainMenuPannel");
            // Only the expired token makes the game log in again with the saved id and password.
            Assert.Equal(i == 1, game.Output().Contains("/api/user/login?name=" + Id + "&password=" + Pwd + ":::{\"status\":\"Success\""));
            game.Quit();
        }
    }

    [Fact] // job 5: a refused token shows com_token_fail; its button returns to the Login scene, id and password refilled
    public void SessionExpiry()
    {
        // Tokens live 3 s, so after the sleep the next request is refused.
        using var server = new Server("--TokenLifetime", "00:00:03");
        Account(server);
        using var game = new Game(server);
        LogIn(game);
        Thread.Sleep(3000);
        game.Run("click PracticeBtn");
        game.WaitScreen("Session Expired");
        Close(game);
        var s = game.WaitScreen("LoginPannel");
        Assert.Contains("LoginPannel/ID [InputField] \"" + Id + "\"", s);
        Assert.Contains("LoginPannel/Password [InputField] \"" + Pwd + "\"", s);
    }
}
