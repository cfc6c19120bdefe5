// The chat's jobs through the host's main scene: a preset edited in the settings and sent from the chat panel, a
// private chat with a friend of the friend list, the guild room of two of a guild's members (the seed's Warden and Ally).
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

public class ChatJobTests : ChatTestBase
{
	public ChatJobTests(LoginHost host) : base(host) { }

	[Fact]
	public void Preset_IsEditedInTheSettings_AndSentFromTheChatPanel()
	{
		EnterMain();
		Tap("SettingButton");
		Shows<SettingPage>();
		Tap("ChatTemplateButton");
		Shows<ChatTemplatePage>();
		Type("Phrase_3", "Ready when you are");
		Do("back");
		Shows<SettingPage>();
		// the page saved the phrase changed as the chat panel keeps its presets, and no other
		Assert.Equal("Ready when you are", ChatSystemConfig.loadTemplateString(3));
		Assert.False(PlayerPrefs.HasKey(Me.UserID + "_chat_template_01"));

		Do("back");
		ChatGroupPage page = OpenChat();
		Tap("TemplateButton");
		Do("wait 0.5");
		Tap("Preset_3");
		Wait(() => Bubbles(page.chatRoom).Contains("Ready when you are"));
	}

	[Fact]
	public void PrivateChat_ShowsBothSides_WithAFriendOfTheFriendList()
	{
		EnterMain();
		using (OtherPlayer ally = new OtherPlayer(Server))
		{
			ChatGroupPage page = OpenChat();
			Tap("privateTab");
			// Ally is offered before writing: the friend list the game has
			Tap("Friend_1002");
			Type("inputField", "hi Ally");
			Wait(() => Bubbles(page.prviatePage).Count == 1);
			ally.Talk("FriendChat", "hello Seeker", Me.UserID);
			Wait(() => Bubbles(page.prviatePage).Count == 2);
			Assert.Equal(new[] { "hi Ally", "hello Seeker" }, Bubbles(page.prviatePage));
			Assert.Contains(ally.Got("talk"), t => (string)t["message"] == "hi Ally" && (string)t["target"] == "1002");
		}
	}

	[Fact]
	public void GuildRoom_ShowsTheMembersMessagesAlone_AndMarksANewOne()
	{
		EnterMain("player3", "secret3");	// Warden, Ally's fellow member of Moonlit
		using (OtherPlayer ally = new OtherPlayer(Server))
		{
			// each tab shows its own room alone
			ChatGroupPage page = OpenChat();
			Type("inputField", "hi all");
			Wait(() => Bubbles(page).SequenceEqual(new[] { "hi all" }));
			Do("wait 1.1");
			Tap("guildTab");
			Wait(() => Bubbles(page).SequenceEqual(new[] { "Welcome to Moonlit!" }));
			Type("inputField", "hello guild");
			Wait(() => Bubbles(page.guildChatRoopm).Count == 2);
			Assert.Equal("hello guild", Bubbles(page.guildChatRoopm)[1]);

			// on the global tab a guild member's message lights the guild mark; the guild room shows it
			Do("wait 1.1");
			Tap("globalTab");
			Wait(() => Bubbles(page).SequenceEqual(new[] { "hi all" }));
			Assert.Equal(0, (int)ally.Api("guild/chat/send", "message=hi+Warden")["code"]);
			Wait(() => page.newGuildMessageTips.activeSelf);
			Do("wait 1.1");
			Tap("guildTab");
			Wait(() => Bubbles(page.guildChatRoopm).LastOrDefault() == "hi Warden");
			Assert.False(NavBar.shardedNavBar.hadNewGuildChatMessage);
		}
		lock (Server.Lock) Assert.Equal(3, ((JArray)Server.State["guild_chat"]["G1"]).Count);
	}
}
