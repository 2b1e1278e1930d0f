using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using Xunit;

public class PracticeTests
{
    [Fact] // job 7: a practice by taps then by the countdown, the result, Again (a new practice), Leave, and no plays left
    public void Practice()
    {
        using var server = new Server();
        var http = new HttpClient { BaseAddress = new System.Uri("http://127.0.0.1:" + server.Port + "/api/") };
        // Every API call below runs as this user through its token header.
        http.DefaultRequestHeaders.Add("token", (string)server.Sign("kicker01")["data"]["user"]["token"]);
        http.PostAsync("room/trainingFinished", null).Result.EnsureSuccessStatusCode(); // 2 plays left
        using var game = new Game(server);
        game.WaitScreen("LoginPannel");
        game.Run("type LoginPannel/ID kicker01");
        game.Run("type LoginPannel/Password password1");
        game.Run("click LoginPannel/Login");
        game.WaitScreen("PracticeBtn [Button] enabled");
        game.Run("click PracticeBtn");
        game.WaitScreen("Countdown");
        // Starting the practice uses a play, which takes the count from 2 to 1.
        game.WaitLine("trainingFinished.*\"training_count\":1");
        // round 1: the first tap fixes the power (the slider stops), the second the angle, and the ball is kicked
        Assert.DoesNotContain("power:", game.Run("tap"));
        string Slider() => Regex.Match(game.Screen(), @"PowerSlider \[Slider\] (\S+)").Groups[1].Value;
        string value = Slider();
        game.Run("wait 0.2");
        Assert.Equal(value, Slider());
        Assert.Contains("power:", game.Run("tap"));
        // rounds 2 and 3: no taps, the countdown kicks
        game.Run("timescale 8");
        // plays is the count the result screen should show: 1 after the first practice, 0 after
        // Again.
        for (int plays = 1; plays >= 0; plays--)
        {
            var screen = game.WaitScreen("AgainBtn [Button] enabled", 120);
            var scores = Regex.Matches(screen, @"Round\d/Score \[Text\] ""([\d.]+)""").Select(m => m.Groups[1].Value).ToList();
            Assert.Equal(3, scores.Count);
            Assert.All(scores, s => Assert.True(float.Parse(s) > 100f));
            // The total is compared within 0.1 because each shown score is rounded.
            Assert.Equal(scores.Sum(float.Parse), float.Parse(Regex.Match(screen, @"Practice/Total \[Text\] ""([\d.]+)""").Groups[1].Value), 0.1);
            Assert.Contains("Canvas/Score [Text] \"" + scores[2] + "m\"", screen); // the last round's distance
            Assert.Contains("TrainingCount [Text] \"" + plays + "\"", screen);
            if (plays == 1)
            {
                game.Run("click Practice/AgainBtn");
                game.WaitLine("trainingFinished.*\"training_count\":0");
                Assert.DoesNotContain("Practice Result", game.Screen());
            }
        }
        game.Run("click Practice/LeaveBtn");
        game.WaitScreen("PracticeBtn [Button] enabled");
        game.Run("click PracticeBtn");
        game.WaitScreen("No Practice Left");
        // Checked over the whole run, Again included.
        Assert.DoesNotMatch("Exception|already exists", game.Output());
    }
}
