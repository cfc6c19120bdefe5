// The rules the chat and co-op jobs rest on: the world channel's level, its cooldown (the input takes no typing), the
// preset key and the emoji token; the server's guild chat kept to each guild's members, its room entry (password, a
// full or started room), its battle start (the owner's, once the others are ready) and a battle's end posted once by
// each member.
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

public class ChatRuleTests : ChatTestBase
{
	public ChatRuleTests(LoginHost host) : base(host) { }

	[Fact]
	public void WorldMessage_BelowLevelTen_IsNotSent()
	{
		EnterMain();
		ChatGroupPage page = OpenChat();
		// The level is lowered after the chat is already open, so the refusal comes from the check
		// made when sending. A refused send also leaves globaltalkCoolDownCount at zero, so no
		// cooldown starts.
		Me.Level = 9;
		Type("inputField", "hi all");
		Assert.True(Alerted("unlock_require_18"));
		Assert.Equal(0, MessagerControllerPanel.globaltalkCoolDownCount);
		// Half a second gives a message that did get through time to come back as a bubble, so the
		// empty list shows that nothing was sent rather than that nothing was shown yet.
		Do("wait 0.5");
		Assert.Empty(Bubbles(page.chatRoom));
	}

	[Fact]
	public void Input_DuringTheCooldown_TakesNoTyping()
	{
		EnterMain();
		ChatGroupPage page = OpenChat();
		Type("inputField", "one");
		// Waiting for the first bubble makes sure the first send has finished and its cooldown is
		// running before the second typing attempt.
		Wait(() => Bubbles(page.chatRoom).Count == 1);
		// Do returns its report as text. While the cooldown runs, the input's collider is off, so
		// the typing is turned away before any text reaches the field.
		Assert.EndsWith("(its collider is off)", Do("type inputField two").Trim());
		Do("wait 0.5");
		// Only the first message is left, so the second text was neither typed nor sent.
		Assert.Equal(new[] { "one" }, Bubbles(page.chatRoom));
	}

	[Fact]
	public void PresetKey_IsPerPlayer_AndFallsBackToTheDefault()
	{
		EnterMain();
		// A preset is stored under the player's user ID plus a two-digit slot, so slot 3 lands at
		// "<UserID>_chat_template_03". One player's presets therefore never show for another
		// player.
		ChatSystemConfig.saveTemplateString(3, "Ready?");
		Assert.Equal("Ready?", PlayerPrefs.GetString(Me.UserID + "_chat_template_03"));
		// Saving an empty string deletes the key instead of storing an empty value, so the load
		// falls back to the localized text under the same slot key.
		ChatSystemConfig.saveTemplateString(3, "");
		Assert.False(PlayerPrefs.HasKey(Me.UserID + "_chat_template_03"));
		Assert.Equal(Localization.Get("chat_template_03"), ChatSystemConfig.loadTemplateString(3));
		// In emoji mode, slot 7 gives the token "$F007": "$F" followed by three digits. HasEmoji
		// accepts that shape, so "$F12", with only two digits, is not an emoji.
		Assert.Equal("$F007", ChatSystemConfig.loadTemplateString(7, ChatTemplateDisplayController.TemplateMode.Emoji));
		Assert.True(UIEmojiLabel.HasEmoji("gg $F012"));
		Assert.False(UIEmojiLabel.HasEmoji("$F12"));
	}

	[Fact]
	public void GuildChat_IsKeptToEachGuildsMembers()
	{
		using (OtherPlayer ally = new OtherPlayer(Server))
		using (OtherPlayer seeker = new OtherPlayer(Server, "1001", "Seeker"))
		{
			// The ally's guild log already holds a welcome line as its first message.
			Assert.Equal("Welcome to Moonlit!", (string)ally.Api("guild/chat/list", "log_id=-1")["data"]["message"][0]["message"]);
			// no guild: refused; another guild: its own log
			Assert.Equal(GameServer.NotInGuild, (int)seeker.Api("guild/chat/send", "message=hi")["code"]);
			// users[0] is the record the seeker signs in as (1001). Giving it guild G2 directly in
			// the server state puts it in a guild without any join step.
			lock (Server.Lock) Server.State["users"][0]["sections"]["guild/user"]["guild"] = new JObject { ["guild_id"] = "G2" };
			seeker.Api("guild/chat/send", "message=hi");
			// The seeker's G2 log holds only its own "hi", and the ally's log still holds only the
			// welcome line, so each guild reads its own log.
			Assert.Single(seeker.Api("guild/chat/list", "log_id=-1")["data"]["message"]);
			Assert.Single(ally.Api("guild/chat/list", "log_id=-1")["data"]["message"]);
			// Got returns the pushes a player has received. The ally never gets a "talk" push
			// carrying the other guild's message.
			Assert.DoesNotContain(ally.Got("talk"), t => (string)t["message"] == "hi");
		}
	}

	[Fact]
	public void Room_IsEnteredWithItsPassword_AndStartedByItsOwnerOnceTheOthersAreReady()
	{
		using (OtherPlayer owner = new OtherPlayer(Server, "3001", "Owner"))
		using (OtherPlayer ally = new OtherPlayer(Server))
		using (OtherPlayer late = new OtherPlayer(Server, "3003", "Late"))
		{
			// The owner opens the room with password "1234". The room object built next carries
			// only lobby_id 1, and the others use it to name that same room.
			owner.Send("enter_room", new JObject { ["owner"] = true, ["room"] = CoopRoom(), ["pass"] = "1234" });
			JObject room = new JObject { ["lobby_id"] = 1 };
			ally.Send("enter_room", new JObject { ["room"] = room, ["pass"] = "9999" });
			// The wrong password "9999" leaves the owner as the only member.
			Assert.Single(Members());
			ally.Send("enter_room", new JObject { ["room"] = room, ["pass"] = "1234" });
			Assert.Equal(2, Members().Count());

			// the owner only, and only when the others are ready
			ally.Send("coop_start", new JObject());
			// The ally's earlier start changes nothing because it is not the owner. This first
			// start by the owner fails as well, because the ally is not ready yet, so no
			// coop_start comes back.
			owner.Send("coop_start", new JObject());
			Assert.Empty(owner.Got("coop_start"));
			ally.Send("room_ready", new JObject { ["ready"] = true });
			owner.Send("coop_start", new JObject());
			// Once the ally is ready, the owner's start reaches the ally with the owner's ID as
			// host, run C1 and its waves.
			Wait(() => ally.Got("coop_start").Count == 1);
			JToken start = ally.Got("coop_start")[0];
			Assert.Equal("3001", (string)start["host"]);
			Assert.Equal("C1", (string)start["battle"]["meta"]["battle_coop_id"]);
			Assert.NotEmpty(start["battle"]["waves"]);

			// a started room takes no one more; its moves go to its members
			late.Send("enter_room", new JObject { ["room"] = room, ["pass"] = "1234" });
			// The late player has the right password, but the room has started, so the member
			// count stays at two.
			Assert.Equal(2, Members().Count());
			ally.Send("coop_move", new JObject { ["seat"] = 1, ["blocks"] = new JArray() });
			// The move comes back to both members, the sender included, and never reaches the
			// player outside the room.
			Wait(() => owner.Got("coop_move").Count == 1 && ally.Got("coop_move").Count == 1);
			Assert.Empty(late.Got("coop_move"));
		}
	}

	/// <summary>
	/// Returns a copy of the first room's member list taken under the lock, so the assertions read
	/// a snapshot that later server changes cannot alter.
	/// </summary>
	JToken Members()
	{
		lock (Server.Lock) return Server.State["coop_rooms"][0]["members"].DeepClone();
	}

	[Fact]
	public void CoopBattleEnd_IsPostedOnceByEachMember_AndRewardsAWin()
	{
		// Run C9 lists only user 1002 as a member and starts with no posts. The ally's end is
		// accepted, while the seeker (1001) is refused.
		lock (Server.Lock)
			Server.State["coop_runs"] = new JObject { ["C9"] = new JObject { ["battle_id"] = "10103", ["meta"] = CoopRoom()["meta"], ["posted"] = new JArray(), ["members"] = new JArray("1002") } };
		using (OtherPlayer ally = new OtherPlayer(Server))
		using (OtherPlayer stranger = new OtherPlayer(Server, "1001", "Seeker"))
		{
			// The end's JSON goes through ThreadSave.SetValue and is then URL-escaped, because it
			// travels as the form field e.
			string end = System.Uri.EscapeDataString(ThreadSave.SetValue("{\"battle_coop_id\":\"C9\",\"win\":true}"));
			JObject answer = ally.Api("coop/battle_end", "e=" + end);
			// The first posted win answers with 100 coins and 52 AP. The same payload posted a
			// second time, or posted by a non-member, is refused with BattleLogUnknown.
			Assert.Equal(100, (int)answer["data"]["coins"]);
			Assert.Equal(52, (int)answer["data"]["ap"]);
			Assert.Equal(GameServer.BattleLogUnknown, (int)ally.Api("coop/battle_end", "e=" + end)["code"]);
			Assert.Equal(GameServer.BattleLogUnknown, (int)stranger.Api("coop/battle_end", "e=" + end)["code"]);
			// The win also marks the run's battle_id 10103 as completed in users[1]'s meta, using
			// the string "True".
			lock (Server.Lock) Assert.Equal("True", (string)Server.State["users"][1]["meta"]["completed_battle_id"]["10103"]["completed"]);
		}
	}
}
