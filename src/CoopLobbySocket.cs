using System;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using SocketIO;
using UnityEngine;

/// <summary>
/// The co-op lobby on the global socket: the open rooms (GetRooms fills roomList and runs
/// onGetRooms), and entering a room: creating one from a battle or joining one (EnterRoom).
/// </summary>
public class CoopLobbySocket : MonoBehaviour
{
	/// <summary>The rooms as the server lists them; it also reads as the plain object list the lobby's scroll list takes.</summary>
	public class RoomList : List<JSONNode>
	{
		public static implicit operator List<object>(RoomList rooms)
		{
			return rooms == null ? null : new List<object>(rooms);
		}
	}

	static CoopLobbySocket instance;

	/// <summary>The rooms of the last answer.</summary>
	public RoomList roomList = new RoomList();

	/// <summary>Runs when the rooms come.</summary>
	public Action onGetRooms;

	/// <summary>True while the player is in a room.</summary>
	public bool isInRoom;

	/// <summary>The lobby, on the global socket's object.</summary>
	public static CoopLobbySocket Instance
	{
		get
		{
			if (instance == null)
			{
				GameObject go = GlobalSocket.Instance.gameObject;
				instance = go.GetComponent<CoopLobbySocket>() ?? go.AddComponent<CoopLobbySocket>();
			}
			return instance;
		}
	}

	void OnDestroy()
	{
		if (instance == this) instance = null;
	}

	/// <summary>Asks the server for the open rooms.</summary>
	public static void GetRooms()
	{
		CoopLobbySocket lobby = Instance;
		GlobalSocket.Socket.Emit("get_rooms", new JSONObject(), (ack) =>
		{
			lobby.roomList.Clear();
			JSONNode answer = GlobalSocket.ToNode(ack);
			if (answer != null)
				foreach (JSONNode room in answer["rooms"].AsArray) lobby.roomList.Add(room);
			if (lobby.onGetRooms != null) lobby.onGetRooms();
		});
	}

	/// <summary>
	/// Creates a room from the battle (owner) with the password, or for players near the owner's
	/// rank, or joins the room with the password; waits for the answer (at most 10 s). isInRoom
	/// tells how it went, and the room (CoopRoomSocket) holds what the server said of it. A fake
	/// entry (a single-player try of the co-op battle) enters no room.
	/// </summary>
	public IEnumerator EnterRoom(JSONNode room, bool owner, string pass, bool near, bool fake)
	{
		isInRoom = false;
		if (fake) yield break;
		yield return StartCoroutine(GlobalSocket.WaitSocket());
		if (!GlobalSocket.Instance.isRegistered) yield break;

		CoopRoomSocket target = CoopRoomSocket.Instance;
		target.Clear();
		JSONObject data = new JSONObject();
		data.AddField("room", new JSONObject(room == null ? "{}" : room.ToString()));
		data.AddField("owner", owner);
		data.AddField("pass", pass ?? string.Empty);
		data.AddField("near", near);
		data.AddField("version_number", Config.BuildVersion);
		bool answered = false;
		GlobalSocket.Socket.Emit("enter_room", data, (ack) =>
		{
			answered = true;
			JSONNode answer = GlobalSocket.ToNode(ack);
			if (answer == null || !answer["ok"].AsBool) return;
			target.Entered(answer, pass, near);
			isInRoom = true;
		});
		float end = Time.time + 10f;
		while (!answered && Time.time < end) yield return null;
	}
}
