// Stand-in of the game's server for running the game outside its real backend: the WebSocket of the lobby, the rooms and the matches.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.WebSockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;

sealed class Sockets
{
    public const int RoomMax = 5;
    public const int Rounds = 3;

    /// <summary>The kick power and angle of each code; the same values as the game's InGameData asset.</summary>
    public static readonly (string Code, float Power)[] Powers = Enumerable.Range(1, 20).Select(i => (i.ToString(CultureInfo.InvariantCulture), 50f * i)).ToArray();
    public static readonly (string Code, float Angle)[] Angles = Enumerable.Range(1, 18).Select(i => (i.ToString(CultureInfo.InvariantCulture), 2.5f * i)).ToArray();

    sealed class Conn
    {
        public string Name;
        public Channel<string> Out = Channel.CreateUnbounded<string>();
        public Room Room;
    }

    sealed class Room
    {
        public string Number, Category, Type, Password, Creator, Created;
        public int Bet, Pot, Round;
        public bool Started;
        public Conn CreatorConn;
        public List<Conn> Members = new List<Conn>();
        public HashSet<Conn> Ready = new HashSet<Conn>();
        public Dictionary<int, Dictionary<string, float>> Scores = new Dictionary<int, Dictionary<string, float>>();
    }

    readonly Store _store;
    readonly HashSet<Conn> _lobby = new HashSet<Conn>();
    readonly List<Room> _rooms = new List<Room>();
    int _lastNumber = 1000;

    public Sockets(Store store)
    {
        _store = store;
    }

    public async Task Accept(HttpContext ctx)
    {
        if (!ctx.WebSockets.IsWebSocketRequest)
        {
            await ctx.Response.WriteAsync("Game server stand-in: WebSocket at this path (?token=), HTTP API under /api/.\n");
            return;
        }
        var conn = new Conn();
        lock (_store)
        {
            conn.Name = _store.UserOfToken(ctx.Request.Query["token"].ToString())?.Name;
        }
        if (conn.Name == null)
        {
            ctx.Response.StatusCode = StatusCodes.Status401Unauthorized;
            return;
        }
        using var socket = await ctx.WebSockets.AcceptWebSocketAsync();
        var writer = Task.Run(async () =>
        {
            await foreach (var text in conn.Out.Reader.ReadAllAsync())
            {
                await socket.SendAsync(Encoding.UTF8.GetBytes(text), WebSocketMessageType.Text, true, CancellationToken.None);
            }
        });
        var buffer = new byte[8192];
        var message = new List<byte>();
        try
        {
            while (true)
            {
                var result = await socket.ReceiveAsync(buffer, CancellationToken.None);
                if (result.MessageType == WebSocketMessageType.Close)
                {
                    break;
                }
                message.AddRange(buffer.Take(result.Count));
                if (result.EndOfMessage)
                {
                    Receive(conn, Encoding.UTF8.GetString(message.ToArray()));
                    message.Clear();
                }
            }
        }
        catch (WebSocketException)
        {
        }
        lock (_store)
        {
            _lobby.Remove(conn);
            Leave(conn);
            _rooms.RemoveAll(r => r.CreatorConn == conn && r.Members.Count == 0);
        }
        conn.Out.Writer.TryComplete();
        try
        {
            await writer;
            if (socket.State == WebSocketState.Open || socket.State == WebSocketState.CloseReceived)
            {
                await socket.CloseAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None);
            }
        }
        catch (WebSocketException)
        {
        }
    }

    void Receive(Conn conn, string text)
    {
        JsonObject frame;
        try
        {
            frame = JsonNode.Parse(text) as JsonObject;
        }
        catch (System.Text.Json.JsonException)
        {
            return;
        }
        var data = frame?["data"] as JsonObject ?? new JsonObject();
        string Get(string key) => data[key] == null ? "" : (data[key].GetValueKind() == System.Text.Json.JsonValueKind.String ? data[key].GetValue<string>() : data[key].ToJsonString()).Trim();
        lock (_store)
        {
            switch (frame?["event"]?.ToString())
            {
                case "enterLobby":
                    _lobby.Add(conn);
                    Send(conn, "roomlist", "0", "", RoomList(_rooms));
                    break;
                case "leaveLobby":
                    _lobby.Remove(conn);
                    break;
                case "searchRoom":
                    Send(conn, "searchroom", "0", "", RoomList(_rooms.Where(r => r.Number.Contains(Get("number"), StringComparison.OrdinalIgnoreCase))));
                    break;
                case "createRoom":
                    CreateRoom(conn, Get("category"), Get("type"), Get("coin"), Get("privatePw"));
                    break;
                case "joinRoom":
                    JoinRoom(conn, Get("number"), Get("privatePw"));
                    break;
                case "leaveRoom":
                    if (conn.Room != null && conn.Room.Number == Get("number"))
                    {
                        Leave(conn);
                    }
                    break;
                case "ready":
                    if (conn.Room != null && conn.Room.Number == Get("number") && !conn.Room.Started)
                    {
                        if (Get("ready") == "1" || Get("ready") == "true")
                        {
                            conn.Room.Ready.Add(conn);
                        }
                        else
                        {
                            conn.Room.Ready.Remove(conn);
                        }
                        Changed(conn.Room);
                    }
                    break;
                case "startGame":
                    StartGame(conn, Get("number"));
                    break;
                case "startKick":
                    StartKick(conn, Get("number"), Get("powerID"), Get("angleID"));
                    break;
                case "kicked":
                    Kicked(conn, Get("number"), Get("distance"), Get("round"));
                    break;
            }
        }
    }

    static void Send(Conn conn, string name, string status, string message, JsonObject data)
    {
        conn.Out.Writer.TryWrite(Store.Json(new JsonObject { ["event"] = name, ["status"] = status, ["message"] = message, ["data"] = data }));
    }

    static void SendRoom(Room room, string name, JsonObject data)
    {
        foreach (var member in room.Members)
        {
            Send(member, name, "0", "", (JsonObject)data.DeepClone());
        }
    }

    JsonObject RoomList(IEnumerable<Room> rooms) => new JsonObject
    {
        ["onlineRooms"] = new JsonArray(rooms.Where(r => r.Members.Count > 0).Select(r => (JsonNode)new JsonObject
        {
            ["category"] = r.Category,
            ["coin"] = r.Bet,
            ["number"] = r.Number,
            ["type"] = r.Type,
            ["is_close"] = r.Members.Count >= RoomMax,
            ["is_start"] = r.Started,
            ["inRoomUserNow"] = r.Members.Count,
            ["inRoomUserMax"] = RoomMax,
            ["created_at"] = r.Created,
        }).ToArray()),
    };

    /// <summary>A room changed: its members get its detail, the lobby gets the room list.</summary>
    void Changed(Room room)
    {
        SendRoom(room, "roomdetail", new JsonObject
        {
            ["number"] = room.Number,
            ["inRoomUserNow"] = room.Members.Count,
            ["inRoomUserMax"] = RoomMax,
            ["coin"] = room.Bet,
            ["roomUsers"] = new JsonArray(room.Members.Select(m => (JsonNode)new JsonObject
            {
                ["user_name"] = m.Name,
                ["is_ready"] = room.Ready.Contains(m) ? 1 : 0,
                ["is_creator"] = m.Name == room.Creator ? 1 : 0,
            }).ToArray()),
        });
        foreach (var conn in _lobby)
        {
            Send(conn, "roomlist", "0", "", RoomList(_rooms));
        }
    }

    void CreateRoom(Conn conn, string category, string type, string coin, string password)
    {
        var kind = Store.Categories.FirstOrDefault(c => c.Name == category);
        int bet = kind.Coin;
        string fail = null;
        if (kind.Name == null || (type != "O" && type != "P"))
        {
            fail = "房間設定錯誤";
        }
        else if (kind.Min != kind.Max && (!int.TryParse(coin, NumberStyles.None, CultureInfo.InvariantCulture, out bet) || bet < kind.Min || bet > kind.Max))
        {
            fail = "下注金額錯誤";
        }
        else if (type == "P" && password.Length == 0)
        {
            fail = "請設定密碼";
        }
        if (fail == null && _store.Find(conn.Name).Coin < bet)
        {
            fail = "金幣不足";
        }
        if (fail != null)
        {
            Send(conn, "createroomresult", "-1", fail, new JsonObject());
            return;
        }
        Leave(conn);
        _rooms.RemoveAll(r => r.CreatorConn == conn && r.Members.Count == 0);
        var room = new Room
        {
            Number = (++_lastNumber).ToString(CultureInfo.InvariantCulture),
            Category = category,
            Type = type,
            Password = type == "P" ? password : "",
            Bet = bet,
            Creator = conn.Name,
            CreatorConn = conn,
            Created = DateTime.UtcNow.ToString(Store.TimeFormat, CultureInfo.InvariantCulture),
        };
        _rooms.Add(room);
        Send(conn, "createroomresult", "0", "", new JsonObject { ["createRoomNumber"] = room.Number });
    }

    void JoinRoom(Conn conn, string number, string password)
    {
        var room = _rooms.FirstOrDefault(r => r.Number == number);
        string fail = null;
        if (room == null)
        {
            fail = "房間不存在";
        }
        else if (room.Members.Contains(conn))
        {
            // joined already: the answers again
        }
        else if (room.Started)
        {
            fail = "遊戲已開始";
        }
        else if (room.Members.Count >= RoomMax)
        {
            fail = "房間已滿";
        }
        else if (room.Members.Any(m => m.Name == conn.Name))
        {
            fail = "已在房間中";
        }
        else if (room.Type == "P" && room.Password != password)
        {
            fail = "密碼錯誤";
        }
        else if (_store.Find(conn.Name).Coin < room.Bet)
        {
            fail = "金幣不足";
        }
        if (fail != null)
        {
            Send(conn, "joinroomresult", "-1", fail, new JsonObject());
            return;
        }
        if (!room.Members.Contains(conn))
        {
            Leave(conn);
            room.Members.Add(conn);
            conn.Room = room;
            if (room.Members.All(m => m.Name != room.Creator))
            {
                room.Creator = room.Members[0].Name;
            }
        }
        Send(conn, "joinroomresult", "0", "", new JsonObject
        {
            ["number"] = room.Number,
            ["powers"] = new JsonArray(Powers.Select(p => (JsonNode)new JsonObject { ["code"] = p.Code, ["power"] = p.Power }).ToArray()),
            ["angles"] = new JsonArray(Angles.Select(a => (JsonNode)new JsonObject { ["code"] = a.Code, ["angle"] = a.Angle }).ToArray()),
        });
        Changed(room);
    }

    /// <summary>Takes the connection out of its room; the next member becomes creator, an empty room closes.</summary>
    void Leave(Conn conn)
    {
        var room = conn.Room;
        if (room == null)
        {
            return;
        }
        var data = new JsonObject { ["number"] = room.Number, ["user_name"] = conn.Name };
        SendRoom(room, "leaveroom", data);
        room.Members.Remove(conn);
        room.Ready.Remove(conn);
        conn.Room = null;
        if (room.Members.Count == 0)
        {
            _rooms.Remove(room);
            Changed(room);
            return;
        }
        if (conn.Name == room.Creator)
        {
            room.Creator = room.Members[0].Name;
            room.Ready.Remove(room.Members[0]);
        }
        if (room.Started)
        {
            RoundCheck(room);
        }
        Changed(room);
    }

    void StartGame(Conn conn, string number)
    {
        var room = conn.Room;
        string fail = null;
        if (room == null || room.Number != number || room.Creator != conn.Name)
        {
            fail = "只有房主可以開始";
        }
        else if (room.Started)
        {
            fail = "遊戲已開始";
        }
        else if (room.Members.Count < 2)
        {
            fail = "人數不足";
        }
        else if (room.Members.Count < RoomMax && room.Members.Any(m => m != conn && !room.Ready.Contains(m)))
        {
            fail = "尚有玩家未準備";
        }
        else if (room.Members.Any(m => _store.Find(m.Name).Coin < room.Bet))
        {
            fail = "金幣不足";
        }
        if (fail != null)
        {
            Send(conn, "startgame", "-1", fail, new JsonObject());
            return;
        }
        foreach (var member in room.Members)
        {
            var user = _store.Find(member.Name);
            user.Coin -= room.Bet;
            user.Bets.Add((DateTime.UtcNow.Date, room.Bet));
        }
        room.Started = true;
        room.Pot = room.Bet * room.Members.Count;
        room.Round = 1;
        room.Scores.Clear();
        SendRoom(room, "startgame", new JsonObject { ["number"] = room.Number, ["coin"] = room.Bet, ["pot"] = room.Pot });
        Changed(room);
    }

    void StartKick(Conn conn, string number, string powerId, string angleId)
    {
        var power = Powers.FirstOrDefault(p => p.Code == powerId);
        var angle = Angles.FirstOrDefault(a => a.Code == angleId);
        if (conn.Room == null || conn.Room.Number != number || !conn.Room.Started || power.Code == null || angle.Code == null)
        {
            Send(conn, "startkick", "-1", "踢球資料錯誤", new JsonObject());
            return;
        }
        Send(conn, "startkick", "0", "", new JsonObject { ["power"] = power.Power, ["angle"] = angle.Angle });
    }

    void Kicked(Conn conn, string number, string distance, string round)
    {
        var room = conn.Room;
        if (room == null || room.Number != number || !room.Started || round != room.Round.ToString(CultureInfo.InvariantCulture)
            || !float.TryParse(distance, NumberStyles.Float, CultureInfo.InvariantCulture, out float score))
        {
            Send(conn, "kicked", "-1", "踢球資料錯誤", new JsonObject());
            return;
        }
        if (!room.Scores.ContainsKey(room.Round))
        {
            room.Scores[room.Round] = new Dictionary<string, float>();
        }
        room.Scores[room.Round][conn.Name] = score;
        RoundCheck(room);
    }

    /// <summary>Tells the room the scores of the round; when everyone has kicked, the next round or the game's end.</summary>
    void RoundCheck(Room room)
    {
        var scores = room.Scores.TryGetValue(room.Round, out var s) ? s : new Dictionary<string, float>();
        bool finish = room.Members.All(m => scores.ContainsKey(m.Name));
        SendRoom(room, "kicked", new JsonObject
        {
            ["number"] = room.Number,
            ["round"] = room.Round,
            ["round_finish"] = finish ? 1 : 0,
            ["roomUser"] = new JsonArray(room.Members.Select(m => (JsonNode)new JsonObject
            {
                ["name"] = m.Name,
                ["score"] = scores.TryGetValue(m.Name, out float score) ? score.ToString(CultureInfo.InvariantCulture) : "0",
            }).ToArray()),
        });
        if (!finish)
        {
            return;
        }
        if (room.Round < Rounds)
        {
            room.Round++;
            return;
        }
        var totals = room.Members.Select(m => (m.Name, Total: room.Scores.Values.Sum(r => r.TryGetValue(m.Name, out float v) ? v : 0f))).ToList();
        var best = totals.Where(t => t.Total > 0).OrderByDescending(t => t.Total).FirstOrDefault();
        if (best.Name != null)
        {
            _store.Find(best.Name).Coin += room.Pot;
        }
        else
        {
            foreach (var member in room.Members)
            {
                _store.Find(member.Name).Coin += room.Bet;
            }
        }
        SendRoom(room, "gameover", new JsonObject
        {
            ["number"] = room.Number,
            ["winner"] = best.Name ?? "",
            ["pot"] = room.Pot,
            ["roomUser"] = new JsonArray(totals.OrderByDescending(t => t.Total).Select(t => (JsonNode)new JsonObject { ["name"] = t.Name, ["score"] = t.Total }).ToArray()),
        });
        room.Started = false;
        room.Round = 0;
        room.Pot = 0;
        room.Scores.Clear();
        room.Ready.Clear();
        Changed(room);
    }
}
