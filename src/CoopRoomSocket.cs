using SimpleJSON;
using SocketIO;
using UnityEngine;

/// <summary>
/// The co-op room the player is in, on the global socket: its lobby id, what the server said of
/// it when entered (RoomDetailNode, the room's message, password and rank option) and its members,
/// which come with each "room_update" (the first one marks the room loaded). Its battle starts with
/// "coop_start" (startNode: the battle, its seed, host and seats; onStart runs), and its moves come
/// as "coop_move", in the order the server hands them to every member (moves).
/// </summary>
public class CoopRoomSocket : MonoBehaviour
{
	static CoopRoomSocket instance;

	public int lobbyId = -1;
	public JSONNode RoomDetailNode;
	public string roomMessage = string.Empty;
	public string roomPass = string.Empty;
	public bool roomNear;

	/// <summary>True once the room's members have come.</summary>
	public bool roomLoaded;

	/// <summary>The members: {user_id, name, seat[, ready, team]} each.</summary>
	public JSONNode members;

	/// <summary>The room's battle as the owner started it; onStart runs when it comes.</summary>
	public JSONNode startNode;
	public System.Action onStart;

	/// <summary>The moves of the room's battle not played yet, oldest first.</summary>
	public readonly System.Collections.Generic.Queue<JSONNode> moves = new System.Collections.Generic.Queue<JSONNode>();

	/// <summary>The room, on the global socket's object.</summary>
	public static CoopRoomSocket Instance
	{
		get
		{
			if (instance == null)
			{
				GlobalSocket gs = GlobalSocket.Instance;
				instance = gs.GetComponent<CoopRoomSocket>();
				if (instance == null)
				{
					instance = gs.gameObject.AddComponent<CoopRoomSocket>();
					gs.socket.On("room_update", instance.OnRoomUpdate);
					gs.socket.On("coop_start", instance.OnCoopStart);
					gs.socket.On("coop_move", instance.OnCoopMove);
				}
			}
			return instance;
		}
	}

	void OnDestroy()
	{
		if (instance == this) instance = null;
	}

	/// <summary>Forgets the room.</summary>
	public void Clear()
	{
		lobbyId = -1;
		RoomDetailNode = null;
		roomMessage = string.Empty;
		roomPass = string.Empty;
		roomNear = false;
		roomLoaded = false;
		members = null;
		lastUpdate = null;
		startNode = null;
		onStart = null;
		moves.Clear();
	}

	/// <summary>The server's answer to an entry: {lobby_id, room, message}.</summary>
	public void Entered(JSONNode answer, string pass, bool near)
	{
		lobbyId = answer["lobby_id"].AsInt;
		RoomDetailNode = answer["room"];
		roomMessage = answer["message"].Value;
		roomPass = pass ?? string.Empty;
		roomNear = near;
		// the room's first update may come before the answer
		if (lastUpdate != null) Apply(lastUpdate);
	}

	JSONNode lastUpdate;

	void OnRoomUpdate(SocketIOEvent e)
	{
		lastUpdate = GlobalSocket.ToNode(e.data);
		if (lastUpdate != null) Apply(lastUpdate);
	}

	void Apply(JSONNode update)
	{
		if (update["lobby_id"].AsInt != lobbyId) return;
		members = update["members"];
		roomLoaded = true;
	}

	void OnCoopStart(SocketIOEvent e)
	{
		startNode = GlobalSocket.ToNode(e.data);
		moves.Clear();
		if (onStart != null) onStart();
	}

	void OnCoopMove(SocketIOEvent e)
	{
		JSONNode move = GlobalSocket.ToNode(e.data);
		if (move != null) moves.Enqueue(move);
	}

	/// <summary>Tells the room the player is ready (or not) with the pets of its team (their serials).</summary>
	public static void Ready(bool ready, JSONObject team)
	{
		JSONObject data = new JSONObject();
		data.AddField("ready", ready);
		data.AddField("team", team);
		GlobalSocket.Socket.Emit("room_ready", data);
	}

	/// <summary>The owner starts the room's battle with the pets of its team.</summary>
	public static void StartBattle(JSONObject team)
	{
		JSONObject data = new JSONObject();
		data.AddField("team", team);
		GlobalSocket.Socket.Emit("coop_start", data);
	}

	/// <summary>Hands a move of the room's battle to its members (this player's copy plays it when it comes back).</summary>
	public static void Move(JSONObject move)
	{
		GlobalSocket.Socket.Emit("coop_move", move);
	}

	/// <summary>Leaves the room the player is in.</summary>
	public static void Leave()
	{
		CoopRoomSocket room = Instance;
		if (room.lobbyId >= 0) GlobalSocket.Socket.Emit("leave_room", new JSONObject());
		room.Clear();
		CoopLobbySocket.Instance.isInRoom = false;
	}
}
