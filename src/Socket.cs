/*
 * Static front end to the shared WebSocketComponent client for the lobby, room and kick messages
 * of a multiplayer game. Each send method builds a JObject of string fields and emits it under the
 * name of a SendEvent member. ListenerEvent names are used the same way by On and Off.
 * EnterLobbyOrNot records lobby membership, so enter and leave are sent only when the state
 * actually changes.
 */
using Newtonsoft.Json.Linq;
using System;
using SocketIO;

public class SocketManager  {

	/// <summary>
	/// Set by EnterLobby and cleared by LeaveLobby.
	/// </summary>
	public static bool EnterLobbyOrNot;
	public static bool Disconnect;

	/// <summary>
	/// Member names are sent through ToString as the event names, so renaming a member changes the
	/// message the server receives.
	/// </summary>
	private enum SendEvent
	{
		enterLobby,		        //進入房間列表
		leaveLobby,				//離開房間列表

		searchRoom,				//房間搜尋		
		createRoom,				//創建房間
		joinRoom,				//加入房間
		leaveRoom,				//離開房間

		ready,					//準備
		startGame,              //遊戲開始

		startKick,              //遊戲中玩家已經開始踢球
		kicked,						//踢球結果
	}
	/// <summary>
	/// These names must match the server's incoming event names exactly, because On and Off
	/// register callbacks under ToString of the member.
	/// </summary>
	public enum ListenerEvent
	{
		connect,
		disconnect,

		roomlist,				//房間列表
		searchroom,				//房間搜尋結果	
		roomdetail,				//房間細節

		createroomresult,		//開創房間結果
		joinroomresult,			//加入房間結果

		leaveroom,				//離開房間結果
		startgame,				//遊戲開始

		startkick,				//等待對方踢完球

		kicked,						//踢球結果
		gameover,				//遊戲結束
	}

    /// <summary>進入房間列表</summary>
	public static void EnterLobby()
	{
		// A second call while already in the lobby sends nothing.
		if (EnterLobbyOrNot)
			return;

		EnterLobbyOrNot = true;
		
		SocketIO.WebSocketComponent.instance.Emit(SocketManager.SendEvent.enterLobby.ToString(), new JObject());
	}
    /// <summary>離開房間列表</summary>
    public static void LeaveLobby()
    {
		// Leaving without having entered sends nothing, and the flag is cleared only after the
		// leave message is emitted.
		if (!EnterLobbyOrNot)
			return;

		SocketIO.WebSocketComponent.instance.Emit(SocketManager.SendEvent.leaveLobby.ToString(),new JObject());
		EnterLobbyOrNot = false;
    }
    /// <summary>房間搜尋</summary>
    public static void Search(string number)
    {
		JObject jObject = new JObject();
		// The search text goes under the same number key that the room methods use for the room
		// id.
		jObject.Add("number",number);

		SocketIO.WebSocketComponent.instance.Emit(SocketManager.SendEvent.searchRoom.ToString(), jObject);
    }
    /// <summary>創建房間</summary>
    public static void CreateRoom(string room_category, string room_type, string room_custom_coin, string room_pw)
    {
		// Shows the loading dialog before the create request is emitted.
		DialogManager.instance.ShowLoading();
		JObject jObject = new JObject();
		jObject.Add("category",room_category);
		jObject.Add("type",room_type);
		jObject.Add("coin",room_custom_coin);
		jObject.Add("privatePw",room_pw);
		SocketIO.WebSocketComponent.instance.Emit(SocketManager.SendEvent.createRoom.ToString(), jObject);
    }
    /// <summary>加入房間</summary>
    public static void JoinRoom(string roomID,string room_pw)
    {
		// Shows the loading dialog before the join request is emitted.
		DialogManager.instance.ShowLoading();

		JObject jObject = new JObject();
		jObject.Add("number",roomID);
		jObject.Add("privatePw", room_pw);

		SocketIO.WebSocketComponent.instance.Emit(SocketManager.SendEvent.joinRoom.ToString(), jObject);
    }
    /// <summary>離開房間</summary>
    public static void LeaveRoom(string roomID)
    {
		JObject jObject = new JObject();
		jObject.Add("number", roomID);	

		SocketIO.WebSocketComponent.instance.Emit(SocketManager.SendEvent.leaveRoom.ToString(), jObject);
    }
    /// <summary>準備</summary>
    public static void Ready(string roomID, string ready)
    {
		JObject jObject = new JObject();
		jObject.Add("number", roomID);
		jObject.Add("ready",ready);
        SocketIO.WebSocketComponent.instance.Emit(SocketManager.SendEvent.ready.ToString(), jObject);
    }
    /// <summary>遊戲開始</summary>
    public static void StartGame(string roomID)
    {
		JObject jObject = new JObject();
		jObject.Add("number", roomID);

		SocketIO.WebSocketComponent.instance.Emit(SocketManager.SendEvent.startGame.ToString(), jObject);
    }
    /// <summary>遊戲中玩家已經開始踢球</summary>
    public static void StartKick(string roomID, string powerID, string angleID, string round)
    {
		JObject jObject = new JObject();
		// number carries the room id, as in the other room-scoped payloads.
		jObject.Add("number", roomID);
		jObject.Add("powerID", powerID);
		jObject.Add("angleID", angleID);
		jObject.Add("round", round);
        SocketIO.WebSocketComponent.instance.Emit(SocketManager.SendEvent.startKick.ToString(), jObject);
    }
    /// <summary>踢球結果</summary>
    public static void Kicked(string roomID, string distnce, string coin, bool stop_goal, string round)
    {
		JObject jObject = new JObject();
		jObject.Add("number", roomID);
		jObject.Add("distance", distnce);
		// The coin argument is sent under the plural key coins.
		jObject.Add("coins", coin);
		// The bool is encoded as a string like the other fields, so true is sent as "1" and false
		// as "0".
		jObject.Add("stop_goal", stop_goal?"1":"0");
        jObject.Add("round", round);

        SocketIO.WebSocketComponent.instance.Emit(SocketManager.SendEvent.kicked.ToString(), jObject);
    }
    /// <summary>連線</summary>
    public static void Connect()
    {
        SocketIO.WebSocketComponent.instance.Connect();
    }

    /// <summary>關閉</summary>
    public static void Close()
    {
        SocketIO.WebSocketComponent.instance.Close();
    }

    /// <summary>打開監聽</summary>
    public static void On(ListenerEvent ev ,System.Action<SocketIOEvent> callback)
    {
        // A callback is registered under the enum name; for example, ListenerEvent.roomlist
        // listens for the roomlist event.
        SocketIO.WebSocketComponent.instance.On(ev.ToString(), callback);
    }
    /// <summary>關閉監聽</summary>
    public static void Off(ListenerEvent ev, System.Action<SocketIOEvent> callback)
    {
        // Removes a callback by the same event name that On used.
        SocketIO.WebSocketComponent.instance.Off(ev.ToString(), callback);
    }
}
