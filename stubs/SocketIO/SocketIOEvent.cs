// Working replacement of the socket plug-in's SocketIOEvent (as this project changed it) for running the game outside Unity.
using Newtonsoft.Json.Linq;

// In no namespace: the game's scripts name it without a using of SocketIO.
// One event from the server: {"event", "status", "message", "data"}.
public class SocketIOEvent
{
    public string name { get; set; }
    public string status { get; set; }
    public string message { get; set; }
    public JObject data { get; set; }

    public SocketIOEvent(string name, string status, string message, JObject data)
    {
        this.name = name;
        this.status = status;
        this.message = message;
        this.data = data;
    }
}
