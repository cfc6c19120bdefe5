// The chat and co-op tests: each logs in to the main scene as the host builds it and types through the device. Another
// player is a client of the server stand-in (OtherPlayer): its socket, as a second copy of the game's would be, and
// its API with the seed's second account (Ally, 1002).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

public abstract class ChatTestBase : MainTestBase
{
	protected ChatTestBase(LoginHost host) : base(host)
	{
		MessagerControllerPanel.globaltalkCoolDownCount = MessagerControllerPanel.privateTalkCoolDownCount = 0;
		MessagerControllerPanel.guildTalkCoolDownCount = MessagerControllerPanel.coopTalkCoolDownCount = 0;
		ChatSocket.hadNewGlobalMessage = ChatSocket.hadNewPrivateMessage = false;
	}

	protected static PlayerData Me { get { return MainGameController.RunningGame.playerInfo; } }

	protected static T Top<T>() where T : PageControllerBase { return Pm._currentDisplayConetentLayer as T; }

	/// <summary>Frames until the page of that type is on screen (its steps done).</summary>
	protected static T Shows<T>() where T : PageControllerBase
	{
		Wait(() => Top<T>() != null && !Pm.isChanging);
		return Top<T>();
	}

	/// <summary>Frames until the condition holds; the server's answers come in real time (15 s at most unless told).</summary>
	protected static void Wait(Func<bool> condition, int seconds = 15)
	{
		DateTime end = DateTime.UtcNow.AddSeconds(seconds);
		while (!condition() && DateTime.UtcNow < end) { Engine.Step(); Thread.Sleep(5); }
		Assert.True(condition(), "condition not met in " + seconds + " s");
	}

	/// <summary>The texts of the chat bubbles a room shows, oldest first.</summary>
	protected static List<string> Bubbles(Component room)
	{
		return room.GetComponentsInChildren<ChatBubble_Room>().Select(b => b.message).ToList();
	}

	/// <summary>The chat page, opened by the nav bar's chat button (its channels switch a second after).</summary>
	protected ChatGroupPage OpenChat()
	{
		Tap("navChatButton");
		ChatGroupPage page = Shows<ChatGroupPage>();
		Do("wait 1.1");
		return page;
	}

	/// <summary>A co-op battle's room as a client sends it to create a room from.</summary>
	protected static JObject CoopRoom()
	{
		return new JObject
		{
			["battle_id"] = "10103", ["chapter_id"] = "1", ["number"] = "3", ["name"] = "Forest Gate", ["type"] = 3,
			["meta"] = new JObject { ["ap_require"] = 8, ["ap_cost"] = 8, ["difficulty"] = 2,
				["rewards"] = new JObject { ["coin"] = new JObject { ["asset_type"] = 0, ["asset_id"] = "coin", ["value"] = 100 } } },
		};
	}

	/// <summary>Another player on the server: its socket (the events it received are kept) and its API.</summary>
	protected sealed class OtherPlayer : IDisposable
	{
		readonly ClientWebSocket ws = new ClientWebSocket();
		readonly ConcurrentQueue<JObject> frames = new ConcurrentQueue<JObject>();
		readonly GameServer server;
		public readonly string Id;

		public OtherPlayer(GameServer server, string id = "1002", string name = "Ally")
		{
			this.server = server;
			Id = id;
			ws.ConnectAsync(new Uri(server.BaseUrl.Replace("http://", "ws://") + "/SVA/socket.io/"), CancellationToken.None).Wait();
			Task.Run(Receive);
			Send("register", new JObject { ["user_id"] = id, ["name"] = name, ["level"] = 20 });
		}

		async Task Receive()
		{
			byte[] buffer = new byte[8192];
			List<byte> message = new List<byte>();
			try
			{
				while (ws.State == WebSocketState.Open)
				{
					WebSocketReceiveResult r = await ws.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None);
					if (r.MessageType == WebSocketMessageType.Close) return;
					message.AddRange(new ArraySegment<byte>(buffer, 0, r.Count));
					if (!r.EndOfMessage) continue;
					frames.Enqueue(JObject.Parse(Encoding.UTF8.GetString(message.ToArray())));
					message.Clear();
				}
			}
			catch (Exception) { }
		}

		public void Send(string ev, JObject data)
		{
			string frame = new JObject { ["event"] = ev, ["data"] = data }.ToString();
			ws.SendAsync(new ArraySegment<byte>(Encoding.UTF8.GetBytes(frame)), WebSocketMessageType.Text, true, CancellationToken.None).Wait();
			Thread.Sleep(50);
		}

		public void Talk(string type, string text, string target = null)
		{
			Send("talk", new JObject { ["type"] = type, ["user_id"] = Id, ["name"] = "Ally", ["message"] = text, ["target"] = target });
		}

		/// <summary>The data of each event of that name received so far.</summary>
		public List<JToken> Got(string ev)
		{
			return frames.Where(f => (string)f["event"] == ev).Select(f => f["data"]).ToList();
		}

		/// <summary>The server's API as this player (signed in with a token set in the state): its answer.</summary>
		public JObject Api(string path, string query = "")
		{
			lock (server.Lock) server.State["users"].First(u => (string)u["user_id"] == Id)["token"] = "token" + Id;
			using (HttpClient http = new HttpClient())
				return JObject.Parse(http.GetStringAsync(server.BaseUrl + "/SVA/" + path + "?user_id=" + Id + "&token=token" + Id + "&" + query).Result);
		}

		public void Dispose() { ws.Abort(); ws.Dispose(); }
	}
}
