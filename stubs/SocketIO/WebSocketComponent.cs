// Working replacement of the socket plug-in's WebSocketComponent (as this project changed it) for running the game outside Unity.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace SocketIO
{
    // Sits on the persistent object. A WebSocket to Definition.SocketURL?token=<login token> carrying JSON text frames:
    // it sends {"event", "data"} and receives {"event", "status", "message", "data"}. The listeners get the received
    // events on the main thread, one event a frame; "connect" and "disconnect" are raised here when the socket opens
    // and closes. A socket that drops (not closed by Close) is connected again after a delay.
    public class WebSocketComponent : MonoBehaviour
    {
        public static WebSocketComponent instance;

        [SerializeField]
        private float _reconnectDelay = 5f;

        private readonly Dictionary<string, List<Action<SocketIOEvent>>> _handlers = new Dictionary<string, List<Action<SocketIOEvent>>>();
        private readonly ConcurrentQueue<SocketIOEvent> _received = new ConcurrentQueue<SocketIOEvent>();
        private Connection _connection;

        private class Connection
        {
            public readonly ClientWebSocket Socket = new ClientWebSocket();
            public readonly CancellationTokenSource Cancel = new CancellationTokenSource();
            public readonly Channel<string> Outgoing = Channel.CreateUnbounded<string>();
            public bool Opened;
            public bool Closing;
            public Task Run;
        }

        private void Awake()
        {
            if (instance == null)
            {
                instance = this;
            }
        }

        // After the frame's coroutines: a panel opened on one event has entered before the next event comes.
        private void LateUpdate()
        {
            if (_connection != null && _connection.Run.IsCompleted)
            {
                // Dropped, not closed: the game's connect listener enters the lobby again once it is back.
                _connection = null;
                SocketManager.Disconnect = true;
                Invoke(nameof(Reconnect), _reconnectDelay);
            }
            SocketIOEvent socketEvent;
            if (_received.TryDequeue(out socketEvent))
            {
                Dispatch(socketEvent);
            }
        }

        private void OnApplicationQuit()
        {
            Close();
        }

        private void OnDestroy()
        {
            Close();
        }

        public void Connect()
        {
            CancelInvoke(nameof(Reconnect));
            if (_connection != null)
            {
                return;
            }
            Uri uri = new Uri(Definition.SocketURL + "?token=" + Uri.EscapeDataString(DB.GetData().Token));
            _connection = new Connection();
            _connection.Run = Run(_connection, uri);
        }

        public void Close()
        {
            CancelInvoke(nameof(Reconnect));
            Connection connection = _connection;
            if (connection == null)
            {
                return;
            }
            _connection = null;
            lock (connection)
            {
                connection.Closing = true;
                if (connection.Opened)
                {
                    _received.Enqueue(new SocketIOEvent(SocketManager.ListenerEvent.disconnect.ToString(), "0", string.Empty, null));
                }
            }
            // What was emitted before goes out first, then the close frame; a socket that does not close in time is dropped.
            connection.Outgoing.Writer.TryComplete();
            connection.Cancel.CancelAfter(TimeSpan.FromSeconds(3));
        }

        public void Emit(string ev, JObject data)
        {
            if (_connection == null)
            {
                Debug.Log("[Socket] Not connected, " + ev + " is not sent.");
                return;
            }
            JObject message = new JObject
            {
                { "event", ev },
                { "data", data }
            };
            _connection.Outgoing.Writer.TryWrite(message.ToString(Formatting.None));
        }

        public void On(string ev, Action<SocketIOEvent> callback)
        {
            List<Action<SocketIOEvent>> handlers;
            if (!_handlers.TryGetValue(ev, out handlers))
            {
                handlers = new List<Action<SocketIOEvent>>();
                _handlers.Add(ev, handlers);
            }
            handlers.Add(callback);
        }

        public void Off(string ev, Action<SocketIOEvent> callback)
        {
            List<Action<SocketIOEvent>> handlers;
            if (_handlers.TryGetValue(ev, out handlers))
            {
                handlers.Remove(callback);
            }
        }

        private void Reconnect()
        {
            Connect();
        }

        private void Dispatch(SocketIOEvent socketEvent)
        {
            List<Action<SocketIOEvent>> handlers;
            if (socketEvent.name == null || !_handlers.TryGetValue(socketEvent.name, out handlers))
            {
                return;
            }
            foreach (Action<SocketIOEvent> handler in handlers.ToArray())
            {
                try
                {
                    handler(socketEvent);
                }
                catch (Exception e)
                {
                    Debug.LogError(e.ToString());
                }
            }
        }

        // Runs off the main thread from here on: it only hands events over through _received.
        private async Task Run(Connection connection, Uri uri)
        {
            Task sending = null;
            try
            {
                await connection.Socket.ConnectAsync(uri, connection.Cancel.Token);
                lock (connection)
                {
                    if (!connection.Closing)
                    {
                        connection.Opened = true;
                        _received.Enqueue(new SocketIOEvent(SocketManager.ListenerEvent.connect.ToString(), "0", string.Empty, null));
                    }
                }
                sending = Send(connection);
                await Receive(connection);
            }
            catch (Exception e)
            {
                if (!connection.Closing)
                {
                    Debug.Log("[Socket] " + uri.GetLeftPart(UriPartial.Path) + ": " + e.Message);
                }
            }
            connection.Outgoing.Writer.TryComplete();
            if (sending != null)
            {
                await sending;
            }
            lock (connection)
            {
                if (connection.Opened && !connection.Closing)
                {
                    _received.Enqueue(new SocketIOEvent(SocketManager.ListenerEvent.disconnect.ToString(), "0", string.Empty, null));
                }
            }
            connection.Socket.Dispose();
        }

        private static async Task Send(Connection connection)
        {
            try
            {
                ChannelReader<string> reader = connection.Outgoing.Reader;
                while (await reader.WaitToReadAsync(connection.Cancel.Token))
                {
                    string text;
                    while (reader.TryRead(out text))
                    {
                        byte[] bytes = Encoding.UTF8.GetBytes(text);
                        await connection.Socket.SendAsync(new ArraySegment<byte>(bytes), WebSocketMessageType.Text, true, connection.Cancel.Token);
                    }
                }
                if (connection.Socket.State == WebSocketState.Open || connection.Socket.State == WebSocketState.CloseReceived)
                {
                    await connection.Socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, string.Empty, connection.Cancel.Token);
                }
            }
            catch (Exception)
            {
                // The socket is gone; Receive ends too.
            }
        }

        private async Task Receive(Connection connection)
        {
            byte[] buffer = new byte[8192];
            MemoryStream message = new MemoryStream();
            while (true)
            {
                WebSocketReceiveResult result = await connection.Socket.ReceiveAsync(new ArraySegment<byte>(buffer), connection.Cancel.Token);
                if (result.MessageType == WebSocketMessageType.Close)
                {
                    return;
                }
                message.Write(buffer, 0, result.Count);
                if (!result.EndOfMessage)
                {
                    continue;
                }
                if (result.MessageType == WebSocketMessageType.Text)
                {
                    Received(connection, Encoding.UTF8.GetString(message.GetBuffer(), 0, (int)message.Length));
                }
                message.SetLength(0);
            }
        }

        private void Received(Connection connection, string text)
        {
            JObject json;
            try
            {
                json = JObject.Parse(text);
            }
            catch (JsonException)
            {
                Debug.LogError("[Socket] Not a JSON object: " + text);
                return;
            }
            lock (connection)
            {
                if (!connection.Closing)
                {
                    _received.Enqueue(new SocketIOEvent(json.TryValue<string>("event"), json.TryValue<string>("status"),
                        json.TryValue<string>("message"), json.TryValue<JObject>("data")));
                }
            }
        }
    }
}
