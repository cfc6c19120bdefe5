using System.Collections;
using SimpleJSON;
using SocketIO;
using UnityEngine;

/// <summary>
/// The game's socket to its node server for the co-op lobby and rooms: made (and connected) on first
/// use, on the same address as the chat socket. Register names the player on it; the lobby
/// (CoopLobbySocket) and the room (CoopRoomSocket) sit on its object and speak through it.
/// </summary>
public class GlobalSocket : MonoBehaviour
{
	static GlobalSocket instance;

	/// <summary>The socket's connection.</summary>
	public SocketIOComponent socket;

	/// <summary>True once the server has taken the player's registration.</summary>
	public bool isRegistered;

	bool registering;

	/// <summary>The socket, made and connected on first use.</summary>
	public static GlobalSocket Instance
	{
		get
		{
			if (instance == null)
			{
				GameObject go = new GameObject("GlobalSocket");
				DontDestroyOnLoad(go);
				SocketIOComponent s = go.AddComponent<SocketIOComponent>();
				s.autoConnect = false;
				s.url = ChatSocket.NodeServerUrl;
				instance = go.AddComponent<GlobalSocket>();
				instance.socket = s;
				s.On("close", instance.OnClose);
				s.Connect();
			}
			return instance;
		}
	}

	/// <summary>The socket's connection (its sid is the server's name of this connection).</summary>
	public static SocketIOComponent Socket { get { return Instance.socket; } }

	/// <summary>The co-op room the player is in (or enters).</summary>
	public static CoopRoomSocket Room { get { return CoopRoomSocket.Instance; } }

	/// <summary>Names the signed-in player on the socket; isRegistered turns true when the server answers.</summary>
	public void Register()
	{
		if (isRegistered || registering) return;
		registering = true;
		socket.Connect();
		socket.Emit("register", ChatSocket.PlayerNode(), (ack) =>
		{
			registering = false;
			isRegistered = ack != null && ack["ok"] != null && ack["ok"].b;
		});
	}

	/// <summary>Registers when not yet registered, and waits for it (at most 10 s).</summary>
	public static IEnumerator WaitSocket()
	{
		GlobalSocket gs = Instance;
		gs.Register();
		float end = Time.time + 10f;
		while (!gs.isRegistered && gs.registering && Time.time < end) yield return null;
	}

	/// <summary>Closes the socket and drops it (with the lobby and the room); the next use makes a new one.</summary>
	public void SelfDestroy()
	{
		if (instance == this) instance = null;
		isRegistered = false;
		socket.Close();
		Destroy(gameObject);
	}

	/// <summary>A new socket, registered again (after the player's name changed).</summary>
	public void ReBuild()
	{
		SelfDestroy();
		Instance.Register();
	}

	void OnClose(SocketIOEvent e)
	{
		isRegistered = false;
		registering = false;
	}

	/// <summary>SocketIO data as a SimpleJSON node.</summary>
	public static JSONNode ToNode(JSONObject data)
	{
		return data == null ? null : JSON.Parse(data.ToString());
	}
}
