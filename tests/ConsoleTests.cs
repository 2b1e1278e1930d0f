using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class ConsoleTests
{
    [Fact]
    public void ApiConsoleCallsTheApisAndKeepsItsQuickLogin()
    {
        // One server lives through both runs of the game, so the account signed up in the first
        // run still exists when the second run logs in.
        using var server = new Server();
        string data;
        // The first game is closed before the second starts, because both use the same data
        // folder.
        using (var game = new Game(server, scene: "APITest"))
        {
            data = game.DataPath;
            game.Run("guitype 1 ann");
            game.Run("guitype 2 ann@x.y");
            game.Run("guitype 3 pw1");
            game.Run("gui 註冊");
            game.WaitScreen("user_info");
            game.Run("gui 登入");
            game.WaitScreen("timezone");
            game.Run("gui 要房型資料");
            game.WaitScreen("roomCategorys");
            game.Run("gui 取得個人資料");
            // The screen shows the profile answer as an escaped JSON string, so the expected text
            // contains a backslash before each quote, matching \"coin\": 1000.
            Assert.Contains("\\\"coin\\\": 1000", game.WaitScreen("training_count"));
            game.Run("guitype 5 pw2");
            // The line count is taken before the command, so WaitLine cannot match an earlier
            // changePw line.
            int from = game.Count;
            game.Run("gui 更改密碼");
            game.WaitLine("user/changePw.*Success", from);
            game.Run("guitype 8 100");
            game.Run("gui 建立 Wopay 訂單");
            game.WaitScreen("payment_link");
            from = game.Count;
            game.Run("gui 登出");
            game.WaitLine("user/logout.*Success", from);
            // Quitting as the player does lets the program end by itself; the second run depends
            // on what the first one saved in its data folder.
            game.Quit();
        }
        // The saved account, with its new password, logs in with one button.
        using (var game = new Game(server, data, "APITest"))
        {
            // The screen lists each button as gui Button "label", so the saved account shows up
            // under its name.
            Assert.Contains("gui Button \"ann\"", game.Screen());
            game.Run("gui ann");
            Assert.Contains("status:Success", game.WaitScreen("timezone"));
        }
    }

    [Fact]
    public void SmallScriptsDoTheirJobs()
    {
        // This test runs the scripts in this process rather than in a child process, so the data
        // path is set on this process, to a new empty folder.
        Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", Directory.CreateTempSubdirectory().FullName);
        string delta = Path.Combine(Application.dataPath, "Delta.txt");
        // Delta.txt is appended to, so it is deleted first; the count of its lines below then
        // covers only this run.
        File.Delete(delta);
        Rigidbody ball = null, dragged = null;
        Text coins = null;
        AudioSource ui = null;
        // NewBehaviourScript should place one Dot at each of these three points, in this order.
        var vertices = new[] { new Vector3(1, 0, 0), new Vector3(0, 0, 2), new Vector3(-3, 1, 0) };
        StandIn.Scenes.Register("Small", () =>
        {
            ball = new GameObject("Ball").AddComponent<Rigidbody>();
            ball.useGravity = false;
            var target = new GameObject("Target").transform;
            target.position = new Vector3(20, 0, 0);
            var kick = new GameObject("Kick").AddComponent<Kick>();
            kick.ball = ball;
            kick.target = target;

            dragged = new GameObject("Dragged").AddComponent<Rigidbody>();
            dragged.useGravity = false;
            // The rigidbody field is set through StandIn.Inspector.Set, as it would be filled in
            // the Inspector.
            StandIn.Inspector.Set(dragged.gameObject.AddComponent<test>(), "rigidbody", dragged);

            var audio = new GameObject("Audio").AddComponent<AudioManager>();
            ui = audio.gameObject.AddComponent<AudioSource>();
            // A clip of 44100 samples on one channel at 44100 Hz lasts one second.
            var clips = new AudioManager.AudioClass.AudioClipClass { ["score_count"] = AudioClip.Create("score_count", 44100, 1, 44100, false) };
            audio.audioDic = new AudioManager.JDic { { AudioManager.AudioType.UI, new AudioManager.AudioClass { audioSource = ui, audioClipDic = clips } } };
            audio.audioMixer = new AudioMixer();
            coins = new GameObject("Coins").AddComponent<Text>();
            var counter = new GameObject("Counter").AddComponent<Test2>();
            counter.i = 500;
            StandIn.Inspector.Set(counter, "_coinText", coins);

            var placer = new GameObject("Placer").AddComponent<NewBehaviourScript>();
            placer.plane = placer.gameObject.AddComponent<MeshFilter>();
            placer.plane.sharedMesh = new Mesh { vertices = vertices };
            placer.s = StandIn.Prefabs.Template(() => new GameObject("Dot"));
        });
        SceneManager.LoadScene("Small");
        StandIn.Player.Step(1 / 60f);
        StandIn.Player.Step(1 / 60f);

        // NewBehaviourScript: a copy at each vertex.
        Assert.Equal(vertices, StandIn.World.Roots().Where(g => g.name == "Dot(Clone)").Select(g => g.transform.position));

        // Test2 counts its coins down with its sound, to 0.
        Assert.True(int.Parse(coins.text) < 500);
        Assert.Equal("score_count", ui.lastOneShot.name);
        // This runs at most 2000 frames, about 33 seconds of game time at 1/60 s each.
        for (int i = 0; i < 2000 && coins.text != "0"; i++) StandIn.Player.Step(1 / 60f);
        Assert.Equal("0", coins.text);

        // Kick: on Space the ball flies up 25 and comes down at its target.
        var gravity = Physics.gravity;
        StandIn.Commands.Execute("key Space");
        // The numbers agree: 6 across covers the 20 to the target in 20/6 ≈ 3.33 s. Rising at 30
        // to a peak of 25 means a gravity of 30²/(2·25) = 18, and up and down then take 2·30/18 ≈
        // 3.33 s as well.
        Assert.Equal(30f, ball.velocity.y, 2);
        Assert.Equal(6f, ball.velocity.x, 2);
        // 200 frames of 1/60 s are 3.33 s, the whole flight worked out above.
        for (int i = 0; i < 200; i++) StandIn.Player.Step(1 / 60f);
        Physics.gravity = gravity;
        // A precision of 0 compares the values rounded to whole units.
        Assert.Equal(20f, ball.position.x, 0);

        // test: a drag pushes its body the other way and appends the forces to Delta.txt.
        StandIn.Commands.Execute("drag Dragged 100");
        // Delta.txt is written only on quit, so the quit message is sent here by hand.
        dragged.gameObject.SendMessage("OnApplicationQuit");
        Assert.Equal(10, File.ReadAllLines(delta).Count(l => l.StartsWith("-500")));
        // The drag command's 100 goes one way and the body moves the other way, to positive x.
        Assert.True(dragged.velocity.x > 0);
    }
}
