using SimpleJSON;
using SocketIO;
using UnityEngine;

/// <summary>
/// The co-op room the player is in, on the global socket: its lobby id, what the server said of
/// it when entered (RoomDetailNode, the room's message, password and rank option) and its members,
/// which come with each "room_update" (the first one marks the room loaded).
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

	/// <summary>The members: {user_id, name, seat} each.</summary>
	public JSONNode members;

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

	/// <summary>Leaves the room the player is in.</summary>
	public static void Leave()
	{
		CoopRoomSocket room = Instance;
		if (room.lobbyId >= 0) GlobalSocket.Socket.Emit("leave_room", new JSONObject());
		room.Clear();
		CoopLobbySocket.Instance.isInRoom = false;
	}
}
