using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>A child process whose output lines are collected as they come.</summary>
abstract class Child : IDisposable
{
    protected readonly Process Process;
    readonly List<string> _lines = new List<string>();

    protected Child(string dll, IEnumerable<string> args, IDictionary<string, string> env = null)
    {
        var info = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false };
        info.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, dll));
        foreach (var a in args) info.ArgumentList.Add(a);
        foreach (var e in env ?? new Dictionary<string, string>()) info.Environment[e.Key] = e.Value;
        Process = Process.Start(info);
        Process.OutputDataReceived += (s, e) => { if (e.Data != null) lock (_lines) _lines.Add(e.Data); };
        Process.ErrorDataReceived += (s, e) => { if (e.Data != null) lock (_lines) _lines.Add(e.Data); };
        Process.BeginOutputReadLine();
        Process.BeginErrorReadLine();
    }

    public int Count { get { lock (_lines) return _lines.Count; } }

    /// <summary>The output from line <paramref name="from"/> on.</summary>
    public string Output(int from = 0, int to = int.MaxValue) { lock (_lines) return string.Join("\n", _lines.Skip(from).Take(to - from)); }

    /// <summary>Waits until a line from <paramref name="from"/> on matches; returns its index.</summary>
    public int WaitIndex(string pattern, int from = 0, double seconds = 30)
    {
        var until = DateTime.UtcNow.AddSeconds(seconds);
        while (true)
        {
            bool exited = Process.HasExited;
            if (exited) Process.WaitForExit(); // then all its output has been read
            lock (_lines)
            {
                for (int i = from; i < _lines.Count; i++)
                    if (Regex.IsMatch(_lines[i], pattern)) return i;
            }
            if (exited || DateTime.UtcNow >= until) break;
            Thread.Sleep(50);
        }
        throw new TimeoutException("no line matching " + pattern + " in:\n" + Output(from));
    }

    public string WaitLine(string pattern, int from = 0, double seconds = 30)
    {
        int i = WaitIndex(pattern, from, seconds);
        lock (_lines) return _lines[i];
    }

    public void Dispose()
    {
        if (!Process.HasExited) Process.Kill(true);
        Process.WaitForExit();
    }
}

/// <summary>The server stand-in on a free port of this machine.</summary>
sealed class Server : Child
{
    public readonly int Port;

    public Server(params string[] settings) : base("GameServer.dll", new[] { "--urls", "http://127.0.0.1:0" }.Concat(settings))
    {
        Port = int.Parse(Regex.Match(WaitLine("listening on"), @"127\.0\.0\.1:(\d+)").Groups[1].Value);
    }
}

/// <summary>The example program, started as a user starts it, driven by the player's commands.</summary>
sealed class Game : Child
{
    public readonly string DataPath;

    public Game(Server server, string dataPath = null, string scene = null)
        : this(server, dataPath ?? Directory.CreateTempSubdirectory().FullName, scene, 0) { }

    Game(Server server, string dataPath, string scene, int _)
        : base("Example.dll", scene == null ? new string[0] : new[] { scene }, new Dictionary<string, string>
        {
            ["API_URL"] = "http://127.0.0.1:" + server.Port + "/api/",
            ["SOCKET_URL"] = "ws://127.0.0.1:" + server.Port + "/",
            ["PERSISTENT_DATA_PATH"] = dataPath,
        })
    {
        DataPath = dataPath;
    }

    /// <summary>Runs one command; returns what it printed.</summary>
    public string Run(string command, double seconds = 60)
    {
        int from = Count;
        Process.StandardInput.WriteLine(command);
        Process.StandardInput.Flush();
        int at = WaitIndex("^> " + Regex.Escape(command) + "$", from, seconds);
        return Output(at, WaitIndex("^= ", at + 1, seconds) + 1);
    }

    public string Screen() => Run("screen");

    /// <summary>Waits (game time running) until the screen shows <paramref name="text"/>; returns the screen.</summary>
    public string WaitScreen(string text, double seconds = 30)
    {
        var until = DateTime.UtcNow.AddSeconds(seconds);
        string screen;
        while (!(screen = Screen()).Contains(text))
        {
            if (DateTime.UtcNow > until) throw new TimeoutException("the screen never showed " + text + ":\n" + screen);
            Run("wait 0.3");
        }
        return screen;
    }

    /// <summary>Quits the way the player does and waits for the program to end.</summary>
    public void Quit()
    {
        Process.StandardInput.WriteLine("quit");
        Process.StandardInput.Flush();
        Process.WaitForExit(20000);
    }
}
