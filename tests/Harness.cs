/*
 * Runs the programs under test as child processes and talks to them. Child starts a dotnet
 * assembly and gathers its stdout and stderr, as they arrive, into one locked list of lines that
 * tests search by regex and by index. Server starts the game server on a port chosen by the OS and
 * reads that port from its own log. Peer signs up over HTTP and then speaks the WebSocket protocol
 * itself, with a background loop collecting every message. Game starts the example program with
 * environment variables pointing at that server and drives it through standard input, where each
 * command is echoed as "> command" and its output ends at a line starting with "= ". Test
 * parallelization is off for the whole assembly, so tests that change process-wide environment
 * variables or static engine state run one at a time.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.WebSockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>A child process whose output lines are collected as they come.</summary>
abstract class Child : IDisposable
{
    protected readonly Process Process;
    /// <summary>
    /// Holds stdout and stderr lines mixed in arrival order. The output events come in on other
    /// threads, so every access takes the lock.
    /// </summary>
    readonly List<string> _lines = new List<string>();

    protected Child(string dll, IEnumerable<string> args, IDictionary<string, string> env = null)
    {
        var info = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false };
        // The assembly is looked up in the test's own output folder.
        info.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, dll));
        foreach (var a in args) info.ArgumentList.Add(a);
        // A null env adds no variables, and the child keeps this process's environment.
        foreach (var e in env ?? new Dictionary<string, string>()) info.Environment[e.Key] = e.Value;
        Process = Process.Start(info);
        // A null Data marks the end of the stream and is not stored.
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
            // HasExited is read before the scan, so after the process ends one last full scan
            // still runs before giving up.
            bool exited = Process.HasExited;
            if (exited) Process.WaitForExit(); // then all its output has been read
            lock (_lines)
            {
                for (int i = from; i < _lines.Count; i++)
                    if (Regex.IsMatch(_lines[i], pattern)) return i;
            }
            // The loop breaks only after a scan has found nothing, either because the process is
            // gone or because the time is up.
            if (exited || DateTime.UtcNow >= until) break;
            Thread.Sleep(50);
        }
        // The exception carries every line from the start index, to show what came instead.
        throw new TimeoutException("no line matching " + pattern + " in:\n" + Output(from));
    }

    public string WaitLine(string pattern, int from = 0, double seconds = 30)
    {
        int i = WaitIndex(pattern, from, seconds);
        lock (_lines) return _lines[i];
    }

    public void Dispose()
    {
        // Kill(true) also ends the process's child processes. An already exited process is only
        // waited for.
        if (!Process.HasExited) Process.Kill(true);
        Process.WaitForExit();
    }
}

/// <summary>The server stand-in on a free port of this machine.</summary>
sealed class Server : Child
{
    public readonly int Port;

    /// <summary>
    /// Port 0 lets the OS pick a free port. Any extra settings go after --urls as further
    /// arguments.
    /// </summary>
    public Server(params string[] settings) : base("GameServer.dll", new[] { "--urls", "http://127.0.0.1:0" }.Concat(settings))
    {
        // The port is taken from the first "listening on" line. For example, "...127.0.0.1:5123"
        // gives 5123. This waits up to 30 s for that line.
        Port = int.Parse(Regex.Match(WaitLine("listening on"), @"127\.0\.0\.1:(\d+)").Groups[1].Value);
    }

    /// <summary>Signs up a new account with the password "password1"; returns the server's answer.</summary>
    public JsonNode Sign(string name, string referer = "") => JsonNode.Parse(new HttpClient().PostAsync("http://127.0.0.1:" + Port + "/api/user/sign",
        new FormUrlEncodedContent(new Dictionary<string, string> { ["name"] = name, ["password"] = "password1", ["email"] = "a@b.com", ["referer_name"] = referer }))
        .Result.EnsureSuccessStatusCode().Content.ReadAsStringAsync().Result);
}

/// <summary>Another player, a new account: the test speaking the socket protocol itself.</summary>
sealed class Peer : IDisposable
{
    readonly ClientWebSocket _ws = new ClientWebSocket();
    readonly List<JsonNode> _got = new List<JsonNode>();
    int _seen;
    public readonly string Token;

    public Peer(Server server, string name)
    {
        // The token sits at data.user.token in the sign-up answer, and the socket passes it in the
        // query string.
        Token = (string)server.Sign(name)["data"]["user"]["token"];
        _ws.ConnectAsync(new Uri("ws://127.0.0.1:" + server.Port + "/?token=" + Token), default).Wait();
        // The receive loop has no end condition. A message longer than one 8192-byte read is put
        // together in the stream until EndOfMessage, then parsed and the stream emptied.
        Task.Run(async () =>
        {
            for (var message = new MemoryStream(); ; )
            {
                var buffer = new byte[8192];
                var r = await _ws.ReceiveAsync(buffer, default);
                message.Write(buffer, 0, r.Count);
                if (r.EndOfMessage) lock (_got) _got.Add(JsonNode.Parse(message.ToArray()));
                if (r.EndOfMessage) message.SetLength(0);
            }
        });
    }

    public void Send(string ev, params string[] pairs)
    {
        var data = new JsonObject();
        // The pairs alternate key and value. Send("ready", "number", "12", "ready", "1") sends
        // {"event":"ready","data":{"number":"12","ready":"1"}}. An odd count indexes past the end
        // and throws.
        for (int i = 0; i < pairs.Length; i += 2) data[pairs[i]] = pairs[i + 1];
        _ws.SendAsync(Encoding.UTF8.GetBytes(new JsonObject { ["event"] = ev, ["data"] = data }.ToJsonString()), WebSocketMessageType.Text, true, default).Wait();
    }

    /// <summary>The data of the next event <paramref name="ev"/> with status 0 that matches, after the last one waited for.</summary>
    public JsonNode Wait(string ev, Func<JsonNode, bool> match = null, double seconds = 60)
    {
        // Polls every 50 ms and scans only the messages after the last match.
        for (var until = DateTime.UtcNow.AddSeconds(seconds); DateTime.UtcNow < until; Thread.Sleep(50))
            lock (_got)
                for (int i = _seen; i < _got.Count; i++)
                    if ((string)_got[i]["event"] == ev && (string)_got[i]["status"] == "0" && (match == null || match(_got[i]["data"])))
                    {
                        // Moving _seen past the match also passes over every earlier unmatched
                        // message, so later waits never see them.
                        _seen = i + 1;
                        return _got[i]["data"];
                    }
        throw new TimeoutException("no " + ev);
    }

    /// <summary>Creates a room and joins it; returns its number.</summary>
    public string Create(string category, string coin = "", string pw = "")
    {
        // The type is "P" when a password is given, otherwise "O". The room's number comes from
        // createroomresult, and the creator then joins it.
        Send("createRoom", "category", category, "type", pw == "" ? "O" : "P", "coin", coin, "privatePw", pw);
        return Join((string)Wait("createroomresult")["createRoomNumber"], pw);
    }

    public string Join(string number, string pw = "")
    {
        Send("joinRoom", "number", number, "privatePw", pw);
        // The join answer is waited for so that the next step runs only once the server has taken
        // the join.
        Wait("joinroomresult");
        return number;
    }

    public void Ready(string number) => Send("ready", "number", number, "ready", "1");

    public void Dispose() => _ws.Dispose();
}

/// <summary>The example program, started as a user starts it, driven by the player's commands.</summary>
sealed class Game : Child
{
    public readonly string DataPath;

    /// <summary>
    /// The data folder is resolved once here and passed on, because the base call and DataPath both
    /// need the same path. The unused int only picks the private overload.
    /// </summary>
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
        // The count is taken before writing, so the echo search starts after any earlier output.
        int from = Count;
        Process.StandardInput.WriteLine(command);
        Process.StandardInput.Flush();
        // Regex.Escape makes a command such as "wait 0.3" match literally, since '.' would
        // otherwise match any character.
        int at = WaitIndex("^> " + Regex.Escape(command) + "$", from, seconds);
        // Returns the lines from the echo through the "= " line. The +1 is there because Output's
        // end index is exclusive.
        return Output(at, WaitIndex("^= ", at + 1, seconds) + 1);
    }

    public string Screen() => Run("screen");

    /// <summary>Waits (game time running) until the screen shows <paramref name="text"/>; returns the screen.</summary>
    public string WaitScreen(string text, double seconds = 30)
    {
        var until = DateTime.UtcNow.AddSeconds(seconds);
        string screen;
        // Each check runs a screen command. Between checks "wait 0.3" lets game time run.
        while (!(screen = Screen()).Contains(text))
        {
            // The time limit is checked only after a failed look, so the screen taken last is in
            // the message.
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
        // Waits at most 20 s and does not throw if the program is still running. Dispose kills it
        // then.
        Process.WaitForExit(20000);
    }
}
