// The chat page (ChatGroupPage) on a logged-in main scene, against the server stand-in's sockets: its tabs with
// their unread marks and locks, sending on the private and guild channels, the preset phrases and emoji; and the
// rules of the channel cooldowns, the preset key and the emoji token.
using System;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

/// <summary>A logged-in main scene with its nav bar and page manager (made when the scene has none).</summary>
public abstract class MainSceneTestBase : LoginTestBase
{
	protected MainSceneTestBase(LoginHost host) : base(host) { }

	protected PlayerData Me { get { return MainGameController.RunningGame.playerInfo; } }

	protected void LogIn()
	{
		// the player is past the battles that open the friends (1006) and the guild (1013)
		lock (Server.Lock) Server.State["users"][0]["meta"]["completed_battle_id"] = JObject.Parse("{\"1006\":{\"completed\":\"True\"},\"1013\":{\"completed\":\"True\"}}");
		FormToQuickLogin();
		EnterGame();
		if (MainSceneController.Instance == null) Engine.Create<MainSceneController>();
		if (NavBar.shardedNavBar == null)
		{
			NavBar nav = Engine.Create<NavBar>();
			nav.navTitleBar = Engine.Create<NavTitleBar>();
			nav.sortFilterButton = Engine.Create<SortFilterButton>();
		}
		if (MainGameController.RunningGame.pageManager == null) Engine.Create<PagesManager>();
		if (GameTime.ServerUnix == 0) GameTime.ServerUnix = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
		if (Me.LeaderPetData == null) Me.LeaderPetData = new GameEngine_Pet.PetSerializedData_v2 { pet_id = "1001" };
		MessagerControllerPanel.globaltalkCoolDownCount = MessagerControllerPanel.privateTalkCoolDownCount = 0;
		MessagerControllerPanel.guildTalkCoolDownCount = MessagerControllerPanel.coopTalkCoolDownCount = 0;
		ChatSocket.hadNewGlobalMessage = ChatSocket.hadNewPrivateMessage = false;
		ChatSocket.Instance.Register();
	}

	/// <summary>A page made from a prefab (configured first, as its prefab would be), pushed on the page stack.</summary>
	protected T Push<T>(Action<T> configure = null) where T : PageControllerBase
	{
		GameObject prefab = Resources.Load<GameObject>("Prefabs/Test/" + typeof(T).Name + Guid.NewGuid().ToString("N"));
		if (configure != null) configure(prefab.GetComponent<T>());
		T page = UnityEngine.Object.Instantiate(prefab).GetComponent<T>();
		MainGameController.RunningGame.pageManager.PushNewNavPageLayer(page);
		Engine.Run(0.5f);
		return page;
	}

	/// <summary>True when an alert on screen tells the text.</summary>
	protected static bool Alerted(string text)
	{
		foreach (GameObject root in Engine.Roots())
			foreach (PopupAlert a in root.GetComponentsInChildren<PopupAlert>())
				if (a.label.text == text) return true;
		return false;
	}

	/// <summary>Frames until the condition holds; socket answers come in real time (10 s at most).</summary>
	protected static void Wait(Func<bool> condition)
	{
		DateTime end = DateTime.UtcNow.AddSeconds(10);
		while (!condition() && DateTime.UtcNow < end) { Engine.Step(); Thread.Sleep(5); }
		Assert.True(condition(), "condition not met in 10 s");
	}

	/// <summary>Another player on the server's socket.</summary>
	protected sealed class OtherPlayer : IDisposable
	{
		readonly ClientWebSocket ws = new ClientWebSocket();
		public readonly string Id;

		public OtherPlayer(GameServer server, string id, string name, int level = 20)
		{
			Id = id;
			ws.ConnectAsync(new Uri(server.BaseUrl.Replace("http://", "ws://") + "/SVA/socket.io/"), CancellationToken.None).Wait();
			Send("register", new JObject { ["user_id"] = id, ["name"] = name, ["level"] = level });
		}

		public void Send(string ev, JObject data)
		{
			string frame = new JObject { ["event"] = ev, ["data"] = data }.ToString();
			ws.SendAsync(new ArraySegment<byte>(Encoding.UTF8.GetBytes(frame)), WebSocketMessageType.Text, true, CancellationToken.None).Wait();
			Thread.Sleep(50);
		}

		public void Talk(string type, string text, string target = null)
		{
			Send("talk", new JObject { ["type"] = type, ["user_id"] = Id, ["name"] = "Other", ["message"] = text, ["target"] = target });
		}

		public void Dispose() { ws.Abort(); ws.Dispose(); }
	}
}

public class ChatPageTests : MainSceneTestBase
{
	public ChatPageTests(LoginHost host) : base(host) { }

	ChatGroupPage OpenChat()
	{
		LogIn();
		ChatGroupPage page = Push<ChatGroupPage>();
		Assert.Equal(ChatSocket.ChatType.GlobalChat, page.type);
		return page;
	}

	static UIInput Input(ChatGroupPage page) { return page.messageControl.GetComponentInChildren<UIInput>(true); }

	static void Submit(ChatGroupPage page, string text)
	{
		Input(page).value = text;
		page.messageControl.onSubmit();
	}

	[Fact]
	public void Tabs_ShowUnreadMarks_AndKeepLockedChannelsShut()
	{
		ChatGroupPage page = OpenChat();
		using (OtherPlayer other = new OtherPlayer(Server, "2002", "Other"))
		{
			// the global room shows a message as it comes
			other.Talk("GlobalChat", "hello all");
			Wait(() => page.chatRoom.GetComponentsInChildren<ChatBubble_Room>().Length == 1);
			Assert.Equal("hello all", page.chatRoom.GetComponentInChildren<ChatBubble_Room>().message);

			// no guild: the guild tab stays shut with its notice
			Engine.Run(1.1f);
			page.SwitchToGuildChannel();
			Assert.Equal(ChatSocket.ChatType.GlobalChat, page.type);
			Assert.True(Alerted("noGuild"));

			Engine.Run(1.1f);
			page.SwitchToPrivateChannel();
			Assert.Equal(ChatSocket.ChatType.FriendChat, page.type);
			Assert.True(page.prviatePage.gameObject.activeSelf);

			// on the private tab a global message lights the global mark; a private one shows in the room
			other.Talk("GlobalChat", "anyone?");
			Wait(() => page.newGlobalMessageTips.activeSelf);
			other.Talk("FriendChat", "psst", Me.UserID);
			Wait(() => page.prviatePage.friends.ContainsKey("2002"));
			Assert.False(page.newPrivateMessageTips.activeSelf);

			// back on global, the global mark goes; a private message now lights the private mark
			Engine.Run(1.1f);
			page.SwitchToGlobalChannel();
			Assert.False(page.newGlobalMessageTips.activeSelf);
			other.Talk("FriendChat", "are you there", Me.UserID);
			Wait(() => page.newPrivateMessageTips.activeSelf);

			// a locked friend system keeps the private tab shut
			MainSceneController.Instance.lockFriend = new BlockSysGuide(BlockSysGuide.BlockType.PlayerRank, 30, GameSystemBlocker.BlockedSystemType.Friend, "friends_locked", "");
			Engine.Run(1.1f);
			page.SwitchToPrivateChannel();
			Assert.Equal(ChatSocket.ChatType.GlobalChat, page.type);
			Assert.True(Alerted("friends_locked"));
		}
	}

	[Fact]
	public void PrivateAndGuildMessages_AreSent_WithTheirCooldowns()
	{
		ChatGroupPage page = OpenChat();
		using (OtherPlayer other = new OtherPlayer(Server, "2002", "Other"))
		{
			Engine.Run(1.1f);
			page.SwitchToPrivateChannel();
			// no friend chosen: the input stays shut
			Engine.Step();
			Assert.False(Input(page).GetComponent<BoxCollider>().enabled);

			other.Talk("FriendChat", "hi there", Me.UserID);
			Wait(() => page.prviatePage.friends.ContainsKey("2002"));
			Tap("Friend_2002");
			Assert.Equal("2002", ChatSocket.Instance.targetFriendUserId);
			Engine.Step();
			Assert.True(Input(page).GetComponent<BoxCollider>().enabled);

			Submit(page, "hello friend");
			long now = Utility.CurrentUnixTime();
			Assert.InRange(MessagerControllerPanel.privateTalkCoolDownCount, now + 4, now + 5);
			Wait(() => ChatSocket.Get(ChatSocket.ChatType.FriendChat).Exists(m => m.message == "hello friend" && m.uid == Me.UserID));
			Engine.Step();
			Assert.False(Input(page).GetComponent<BoxCollider>().enabled);
		}

		// the guild room sends through the server's guild chat and shows its log
		Engine.Run(1.1f);
		page.SetUp(ChatSocket.ChatType.GuildChat);
		Engine.Step();
		Submit(page, "guild hello");
		long at = Utility.CurrentUnixTime();
		Assert.InRange(MessagerControllerPanel.guildTalkCoolDownCount, at + 4, at + 5);
		GuildChatRoomPage room = page.messageControl.GetComponentInChildren<GuildChatRoomPage>(true);
		Wait(() => room.messages.Count == 1);
		Assert.Equal("guild hello", room.messages[0].message);
		lock (Server.Lock) Assert.Equal("guild hello", (string)Server.State["guild_chat"][0]["message"]);
		Assert.Equal("", Input(page).value);
	}

	[Fact]
	public void SavedPreset_AndEmoji_AreSentFromTheirCells()
	{
		ChatGroupPage page = OpenChat();
		ChatSystemConfig.saveTemplateString(2, "Good game all");
		page.messageControl.OnClick_TemplateMsg();
		Engine.Run(0.5f);
		Assert.Equal("Good game all", GameObject.Find("Preset_2").GetComponent<ChatTemplateDisplayButton>().Text);
		Tap("Preset_2");
		Wait(() => ChatSocket.Get(ChatSocket.ChatType.GlobalChat).Exists(m => m.message == "Good game all"));
		Assert.False(page.messageControl.IsOpenTemplate);

		MessagerControllerPanel.globaltalkCoolDownCount = 0;
		Engine.Step();
		page.messageControl.OnClick_Emoji();
		Engine.Run(0.5f);
		Tap("Emoji_7");
		Wait(() => ChatSocket.Get(ChatSocket.ChatType.GlobalChat).Exists(m => m.message == "$F007"));
	}
}

public class ChatRuleTests : MainSceneTestBase
{
	public ChatRuleTests(LoginHost host) : base(host) { }

	[Fact]
	public void Cooldown_IsThreeSecondsInTheLobby_AndNoneInBattle()
	{
		LogIn();
		MessagerControllerPanel panel = Engine.Create<MessagerControllerPanel>();
		panel.coopgame = null;
		UIInput input = panel.GetComponentInChildren<UIInput>(true);
		panel.DisplayModeUpdate(MessagerControllerPanel.DisplayMode.Lobby);
		input.value = "room hi";
		panel.onSubmit();
		long now = Utility.CurrentUnixTime();
		Assert.InRange(MessagerControllerPanel.coopTalkCoolDownCount, now + 2, now + 3);

		panel.DisplayModeUpdate(MessagerControllerPanel.DisplayMode.Battle);
		MessagerControllerPanel.privateTalkCoolDownCount = 0;
		Engine.Step();
		Assert.True(input.GetComponent<BoxCollider>().enabled);
	}

	[Fact]
	public void PresetKey_IsPerPlayer_AndFallsBackToTheDefault()
	{
		LogIn();
		ChatSystemConfig.saveTemplateString(3, "Ready?");
		Assert.Equal("Ready?", PlayerPrefs.GetString(Me.UserID + "_chat_template_03"));
		Assert.Equal("Ready?", ChatSystemConfig.loadTemplateString(3));
		ChatSystemConfig.saveTemplateString(3, "");
		Assert.False(PlayerPrefs.HasKey(Me.UserID + "_chat_template_03"));
		Assert.Equal(Localization.Get("chat_template_03"), ChatSystemConfig.loadTemplateString(3));
	}

	[Fact]
	public void EmojiToken_IsThreeDigits()
	{
		Assert.Equal("$F007", ChatSystemConfig.loadTemplateString(7, ChatTemplateDisplayController.TemplateMode.Emoji));
		Assert.Equal("$F112", ChatSystemConfig.loadTemplateString(112, ChatTemplateDisplayController.TemplateMode.Emoji));
		Assert.True(UIEmojiLabel.HasEmoji("gg $F012"));
		Assert.False(UIEmojiLabel.HasEmoji("$F12"));
	}
}
