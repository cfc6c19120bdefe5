// Stands in for the game's server: chat. The game's sockets (the SocketIO client) reach it as WebSocket
// connections on any path (the chat socket uses /PREFIX/socket.io/); Serve hands each upgrade request to
// AcceptWebSocket. Frames are JSON text: the client sends {"event":NAME,"data":DATA[,"id":N]}, the server
// first sends {"event":"connect","data":{"sid":...}}, then events {"event":NAME,"data":DATA} and, for a
// frame with an id, the ack {"ack":N,"data":DATA}. Socket events are methods marked [SocketEvent("name")]
// (any area file may add some); "talk" hands a chat message to the listeners of its channel. The guild
// chat room is an API call: it keeps each guild's log in the state ("guild_chat", by guild id), read and
// written by the guild's members only (a user's guild is its "guild/user" section's); a message sent there
// is told to the members' connections as a "talk" of the GuildChat channel.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.WebSockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public partial class GameServer
{
	[AttributeUsage(AttributeTargets.Method)]
	public class SocketEventAttribute : Attribute
	{
		public readonly string Name;
		public SocketEventAttribute(string name) { Name = name; }
	}

	/// <summary>One socket connection: who talks on it (known from its frames) and the co-op room and seat it sits in.</summary>
	public class SocketClient
	{
		public string Sid;
		public string UserId;
		public string Room;
		public int Seat;
		internal WebSocket Socket;
		internal readonly SemaphoreSlim SendLock = new SemaphoreSlim(1, 1);
	}

	readonly List<SocketClient> socketClients = new List<SocketClient>();
	Dictionary<string, Func<SocketClient, JToken, JToken>> socketEvents;
	int nextSid;

	/// <summary>Takes a WebSocket upgrade request; the connection runs on its own task, so this returns at once.</summary>
	void AcceptWebSocket(HttpListenerContext ctx)
	{
		Task.Run(() => RunSocket(ctx));
	}

	async Task RunSocket(HttpListenerContext ctx)
	{
		WebSocket socket;
		try { socket = (await ctx.AcceptWebSocketAsync(null)).WebSocket; }
		catch (Exception)
		{
			ctx.Response.StatusCode = 400;
			ctx.Response.Close();
			return;
		}
		SocketClient client = new SocketClient { Socket = socket, Sid = "sid" + Interlocked.Increment(ref nextSid) };
		lock (Lock) socketClients.Add(client);
		await SendFrame(client, new JObject { ["event"] = "connect", ["data"] = new JObject { ["sid"] = client.Sid } });
		byte[] buffer = new byte[8192];
		List<byte> message = new List<byte>();
		try
		{
			while (socket.State == WebSocketState.Open)
			{
				WebSocketReceiveResult r = await socket.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None);
				if (r.MessageType == WebSocketMessageType.Close) break;
				message.AddRange(new ArraySegment<byte>(buffer, 0, r.Count));
				if (!r.EndOfMessage) continue;
				string text = Encoding.UTF8.GetString(message.ToArray());
				message.Clear();
				await OnFrame(client, text);
			}
			if (socket.State == WebSocketState.CloseReceived)
				await socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None);
		}
		catch (Exception) { }
		lock (Lock)
		{
			socketClients.Remove(client);
			// a player gone from the server (no connection left) gives up its seat
			if (client.Room != null && !socketClients.Any(c => c.UserId == client.UserId)) LeaveRoom(client, null);
		}
		socket.Dispose();
	}

	async Task OnFrame(SocketClient client, string text)
	{
		JObject frame;
		try { frame = JObject.Parse(text); }
		catch (JsonException) { return; }
		string name = (string)frame["event"];
		JToken result = null;
		lock (Lock)
		{
			Func<SocketClient, JToken, JToken> handler;
			if (name != null && SocketEvents.TryGetValue(name, out handler)) result = handler(client, frame["data"]);
		}
		if (frame["id"] != null && frame["id"].Type == JTokenType.Integer)
			await SendFrame(client, new JObject { ["ack"] = frame["id"], ["data"] = result ?? new JObject() });
	}

	Dictionary<string, Func<SocketClient, JToken, JToken>> SocketEvents
	{
		get
		{
			if (socketEvents == null)
			{
				socketEvents = new Dictionary<string, Func<SocketClient, JToken, JToken>>();
				foreach (MethodInfo m in GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				{
					SocketEventAttribute ev = m.GetCustomAttribute<SocketEventAttribute>();
					if (ev != null) socketEvents[ev.Name] = (Func<SocketClient, JToken, JToken>)m.CreateDelegate(typeof(Func<SocketClient, JToken, JToken>), this);
				}
			}
			return socketEvents;
		}
	}

	/// <summary>Sends the event to each client given (off the caller's thread, in order for each client).</summary>
	void Emit(IEnumerable<SocketClient> to, string name, JToken data)
	{
		JObject frame = new JObject { ["event"] = name, ["data"] = data };
		foreach (SocketClient c in to.ToList()) _ = SendFrame(c, frame);
	}

	static async Task SendFrame(SocketClient client, JObject frame)
	{
		byte[] bytes = Encoding.UTF8.GetBytes(frame.ToString(Formatting.None));
		await client.SendLock.WaitAsync();
		try
		{
			if (client.Socket.State == WebSocketState.Open)
				await client.Socket.SendAsync(new ArraySegment<byte>(bytes), WebSocketMessageType.Text, true, CancellationToken.None);
		}
		catch (Exception) { }
		finally { client.SendLock.Release(); }
	}

	// ----- chat on the socket -----

	/// <summary>
	/// A chat message {type, user_id, name, message, icon[, target]}: GlobalChat goes to every connection,
	/// FriendChat to the target user's connections and the sender's (with its target), LobbyChat and Battle
	/// to the connections of the sender's co-op room (only the sender when it sits in none).
	/// </summary>
	[SocketEvent("talk")]
	JToken Talk(SocketClient client, JToken data)
	{
		if (data == null || data.Type != JTokenType.Object) return null;
		string type = (string)data["type"] ?? "";
		client.UserId = (string)data["user_id"] ?? client.UserId;
		JObject msg = new JObject
		{
			["type"] = type,
			["user_id"] = client.UserId,
			["name"] = data["name"] ?? "",
			["message"] = data["message"] ?? "",
			["icon"] = data["icon"] ?? "",
			["seat"] = client.Seat,
			["time"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds(),
		};
		IEnumerable<SocketClient> to;
		switch (type)
		{
			case "GlobalChat":
				to = socketClients;
				break;
			case "FriendChat":
				string target = (string)data["target"];
				msg["target"] = target;
				to = socketClients.Where(c => c == client || (target != null && c.UserId == target));
				break;
			case "LobbyChat":
			case "Battle":
				to = socketClients.Where(c => c == client || (client.Room != null && c.Room == client.Room));
				break;
			default:
				return null;
		}
		Emit(to, "talk", msg);
		return null;
	}

	// ----- the guild chat room (API) -----

	public const int NotInGuild = 5001;

	/// <summary>
	/// Adds the message to the guild's log (with the next log id), tells the guild's members, and answers
	/// {"message":[...]}: the log's messages after log_id, each {log_id, user_id, name, message, time}.
	/// </summary>
	[Api("guild/chat/send")]
	JToken GuildChatSend(Request req)
	{
		JObject user = SignedUser(req);
		string text = req.Need("message");
		JArray log = GuildLog(user);
		int next = log.Count == 0 ? 1 : (int)log.Last["log_id"] + 1;
		JObject msg = new JObject
		{
			["log_id"] = next,
			["user_id"] = user["user_id"],
			["name"] = user["display_name"],
			["message"] = text,
			["time"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds(),
		};
		log.Add(msg);
		JObject told = (JObject)msg.DeepClone();
		told["type"] = "GuildChat";
		string guild = GuildOf(user);
		Emit(socketClients.Where(c => GuildOf(Users.FirstOrDefault(u => (string)u["user_id"] == c.UserId)) == guild), "talk", told);
		return GuildChatAfter(req, log);
	}

	/// <summary>{"message":[...]}: the guild's chat log after log_id.</summary>
	[Api("guild/chat/list")]
	JToken GuildChatList(Request req)
	{
		return GuildChatAfter(req, GuildLog(SignedUser(req)));
	}

	static JObject GuildChatAfter(Request req, JArray log)
	{
		int after;
		if (!int.TryParse(req["log_id"], out after)) after = -1;
		return new JObject { ["message"] = new JArray(log.Where(m => (int)m["log_id"] > after)) };
	}

	/// <summary>The guild the user is in (its "guild/user" section's guild id); null when none.</summary>
	static string GuildOf(JToken user)
	{
		JObject guild = user == null ? null : user.SelectToken("sections['guild/user'].guild") as JObject;
		return guild == null ? null : (string)guild["guild_id"];
	}

	/// <summary>The chat log of the user's guild; a user in no guild is refused.</summary>
	JArray GuildLog(JObject user)
	{
		string guild = GuildOf(user);
		if (guild == null) throw new ApiError(NotInGuild, "Not in a guild");
		JObject logs = State["guild_chat"] as JObject;
		if (logs == null) State["guild_chat"] = logs = new JObject();
		JArray log = logs[guild] as JArray;
		if (log == null) logs[guild] = log = new JArray();
		return log;
	}
}
