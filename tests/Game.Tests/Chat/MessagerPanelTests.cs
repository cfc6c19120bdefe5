// The chat input panel (MessagerControllerPanel) through the real class: the world-chat level and
// cooldown, the preset/emoji panel switching and an empty message, against the server stand-in's socket.
using System;
using System.IO;
using UnityEngine;
using Xunit;

[Collection("Login")]
public class MessagerPanelTests : IDisposable
{
	readonly GameServer server;
	readonly string dataDir;
	readonly MessagerControllerPanel panel;
	readonly UIInput input;

	public MessagerPanelTests()
	{
		server = ServerHost.Start();
		dataDir = Path.Combine(Path.GetTempPath(), "chat-test-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dataDir);
		Environment.SetEnvironmentVariable("GAME_DATA_DIR", dataDir);
		Engine.Reset();
		server.Reset();
		APIRequester.Instance.ChangeTargetApiServer(server.BaseUrl + "/SVA/");
		PlayerData player = MainGameController.RunningGame.playerInfo;
		player.UserID = "1001";
		player.PlayerName = "Seeker";
		player.Level = 12;
		MessagerControllerPanel.globaltalkCoolDownCount = 0;
		GameTime clock = GameTime.Instance; // the game's clock runs from the start
		Engine.Step();
		panel = Engine.Create<MessagerControllerPanel>();
		panel.coopgame = null;
		input = panel.GetComponentInChildren<UIInput>(true);
		panel.DisplayModeUpdate(MessagerControllerPanel.DisplayMode.Global);
		Engine.Step();
	}

	public void Dispose()
	{
		Engine.Reset();
		try { Directory.Delete(dataDir, true); } catch (IOException) { }
	}

	bool InputOpen { get { return input.GetComponent<BoxCollider>().enabled; } }

	// Socket events arrive in real time: frames run until the condition holds (5 s at most).
	static void Until(Func<bool> condition)
	{
		var end = DateTime.UtcNow.AddSeconds(5);
		while (!condition() && DateTime.UtcNow < end) { Engine.Step(); System.Threading.Thread.Sleep(5); }
		Assert.True(condition(), "condition not met in 5 s");
	}

	[Fact]
	public void WorldMessage_IsBroadcast_AndLocksInputForFiveSeconds()
	{
		Assert.True(InputOpen);
		input.value = "hello world";
		panel.onSubmit();
		long now = Utility.CurrentUnixTime();
		Assert.InRange(MessagerControllerPanel.globaltalkCoolDownCount, now + 4, now + 5);
		Assert.Equal("", input.value);

		Engine.Step();
		Assert.False(InputOpen);
		Assert.EndsWith(")", input.defaultText);

		var list = ChatSocket.Instance[ChatSocket.ChatType.GlobalChat];
		Until(() => list.Count == 1);
		Assert.Equal("hello world", list[0].message);
		Assert.Equal("1001", list[0].uid);
		Assert.Equal("Seeker", list[0].who);

		// Still locked while the unlock time is now; open the first second after it.
		MessagerControllerPanel.globaltalkCoolDownCount = Utility.CurrentUnixTime() + 1;
		Engine.Step();
		Assert.False(InputOpen);
		MessagerControllerPanel.globaltalkCoolDownCount = Utility.CurrentUnixTime() - 1;
		Engine.Step();
		Assert.True(InputOpen);
		Assert.Equal(Localization.Get("chat_limit50"), input.defaultText);
	}

	[Fact]
	public void WorldMessage_BelowLevelTen_IsNotSent_AndSetsNoCooldown()
	{
		MainGameController.RunningGame.playerInfo.Level = 9;
		input.value = "hi";
		panel.onSubmit();
		Assert.Equal(0, MessagerControllerPanel.globaltalkCoolDownCount);
		Engine.Run(0.5f);
		Assert.Empty(ChatSocket.Instance[ChatSocket.ChatType.GlobalChat]);
	}

	[Fact]
	public void BlankMessage_SendsNothing()
	{
		input.value = "   ";
		panel.onSubmit();
		Assert.Equal(0, MessagerControllerPanel.globaltalkCoolDownCount);
		Assert.Equal("   ", input.value);
		Engine.Step();
		Assert.True(InputOpen);
	}

	[Fact]
	public void TemplateButtons_OpenSwitchAndClose()
	{
		var templates = panel.GetComponentInChildren<ChatTemplateDisplayController>(true);
		panel.OnClick_Emoji();
		Engine.Run(0.5f);
		Assert.True(panel.IsOpenTemplate);
		Assert.Equal(ChatTemplateDisplayController.TemplateMode.Emoji, templates.CurrentMode);

		panel.OnClick_TemplateMsg();
		Engine.Run(0.5f);
		Assert.True(panel.IsOpenTemplate);
		Assert.Equal(ChatTemplateDisplayController.TemplateMode.PresetMsg, templates.CurrentMode);

		panel.OnClick_TemplateMsg();
		Engine.Run(0.5f);
		Assert.False(panel.IsOpenTemplate);

		// A picked phrase is sent on the world channel and closes the panel.
		panel.OnClick_TemplateMsg();
		Engine.Run(0.5f);
		templates.OnSendMessage("$F007");
		Assert.True(MessagerControllerPanel.globaltalkCoolDownCount > 0);
		Engine.Run(0.5f);
		Assert.False(panel.IsOpenTemplate);
		Until(() => ChatSocket.Instance[ChatSocket.ChatType.GlobalChat].Count == 1);
		Assert.True(UIEmojiLabel.HasEmoji(ChatSocket.Instance[ChatSocket.ChatType.GlobalChat][0].message));
	}
}
