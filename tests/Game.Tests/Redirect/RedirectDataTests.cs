/*
 * Checks how the where-to-get-it tables are read. RedirectData turns one reward's block of system
 * ids, sub-keys and entries into a route list, a battle list and time slots for each system.
 * RedirectSetting reads the whole table by reward type, looks entries up by type and key, and
 * indexes battles back to their reward. The last test reaches the shared setting through the test
 * server. It fetches once, keeps one instance and builds a new one after clearRedirectData.
 * Because of that shared state, the collection runs these tests one at a time.
 */
using System;
using System.Linq;
using SimpleJSON;
using UnityEngine;
using Xunit;

[CollectionDefinition("Redirect", DisableParallelization = true)]
public class RedirectCollection { }

// Where a reward can be earned: RedirectData's parse of one reward, RedirectSetting's store of them.
[Collection("Redirect")]
public class RedirectDataTests
{
	/// <summary>
	/// A date-bounded slot (type 3) with hours from 10:00 to 22:00; every non-battle entry below
	/// carries it.
	/// </summary>
	const string Slot = "{\"type\":3,\"start_datetime\":\"2020-01-01 00:00:00\",\"end_datetime\":\"2030-01-01 00:00:00\",\"start_time\":\"10:00:00\",\"end_time\":\"22:00:00\"}";
	const string Battle = "{\"chapter_id\":\"1\",\"stage_id\":\"1\",\"battle_id\":\"1003\",\"battle_type\":\"normal\"}";
	const string Tower = "{\"chapter_id\":\"997\",\"stage_id\":\"9701\",\"battle_id\":\"97001\",\"battle_type\":\"normal\"}";

	/// <summary>
	/// The stage name is "s" plus the id, which is the text the parsed slot data keeps as
	/// textValue.
	/// </summary>
	static string Entry(string id) { return "{\"id\":\"" + id + "\",\"stage_name\":\"s" + id + "\",\"timeslot_settings\":[" + Slot + "]}"; }

	// a pet fragment: battles (normal, genie mission, clock tower), summon, event shop, guild, and what is dropped
	static readonly string Pet = "{\"2\":{\"0\":[" + Battle + "],\"1\":[" + Battle.Replace("1003", "1004") + "],\"-1\":[" + Battle.Replace("1003", "1005") + "]},"
		+ "\"22\":{\"0\":[" + Tower + "]},\"11\":{\"1\":[" + Entry("1") + "],\"-1\":[" + Entry("9") + "]},"
		+ "\"30\":{\"0\":[" + Entry("9801") + "]},\"6\":{\"12\":[" + Entry("4") + "]},\"5\":{\"0\":[]}}";

	[Fact]
	public void RedirectData_ReadsRoutesAndTimeSlots()
	{
		var data = new RedirectData(RewardType.PetFragment, "1048", JSON.Parse(Pet));
		// The tower block joins the battle route rather than adding its own system, and the system
		// with an empty list adds no route at all.
		Assert.Equal(new[] { GameSystem.BATTLE, GameSystem.Summon, GameSystem.EventShop, GameSystem.GUILD }, data.systemIDList);
		// The -1 battle (1005) is left out, and the mission battle 1004 keeps its sub-key as
		// subSystem.
		Assert.Equal(new[] { "1003", "1004", "97001" }, data.redirectedBattleList.Select(b => b.battle_id));
		Assert.Equal("1", data.redirectedBattleList[1].subSystem);
		Assert.False(data.systemTimeSlot.ContainsKey(GameSystem.BATTLE));

		var summon = data.systemTimeSlot[GameSystem.Summon];
		// Under the summon only sub-key 1 is kept; its -1 entry is dropped.
		Assert.Equal(new[] { "1" }, summon.Keys);
		RedirectData.TimeSlotData ts = summon["1"].Single();
		Assert.Equal("s1", ts.textValue);
		Assert.Equal(new TimeSpan(10, 0, 0), ts.timeslot.Single().startTime);
		Assert.Equal(new DateTime(2030, 1, 1), ts.timeslot.Single().endDateTime);
		// an event shop slot ends a day later; a guild shop (12) is kept as the guild's "4"
		Assert.Equal(new DateTime(2030, 1, 2), data.systemTimeSlot[GameSystem.EventShop]["0"][0].timeslot[0].endDateTime);
		Assert.Equal("4", data.systemTimeSlot[GameSystem.GUILD]["4"][0].id);
	}

	[Fact]
	public void RedirectSetting_FindsByRewardTypeAndKey_AndIndexesBattles()
	{
		var setting = new RedirectSetting();
		// The top-level keys are reward types: 3 holds the pet fragment block, 5 an item, and 4 an
		// empty block.
		setting.Analysis(JSON.Parse("{\"3\":{\"1048\":" + Pet + "},\"5\":{\"7\":{\"14\":{\"1\":[" + Entry("1") + "]}}},\"4\":{\"1\":{}}}"));

		Assert.Contains(GameSystem.Summon, setting.getRedirectDataBy(RewardType.PetFragment, "1048").systemIDList);
		// Item 7's system 14 is read as the mall.
		Assert.Equal(new[] { GameSystem.Mall }, setting.getRedirectDataBy(RewardType.Item, "7").systemIDList);
		// an unknown key, or the same key under another type, is empty data, never null
		RedirectData none = setting.getRedirectDataBy(RewardType.GodFragment, "1048");
		Assert.Empty(none.systemIDList);
		Assert.Equal("1048", none.assetID);
		Assert.Empty(setting.getRedirectDataBy(RewardType.Item, "8").systemIDList);

		// battles map back to the reward: the genie mission (1) and the skipped (-1) are not indexed
		Assert.Equal(new[] { "1003" }, setting.Battle.Keys);
		Assert.Equal(new[] { "97001" }, setting.BattleMission.Keys);
		// Ids with no index, such as 1004, add nothing, so every hit points back to 1048.
		Assert.Equal("1048", setting.GetBattleReward("1003", "1004", "97001").Select(b => b.key).Distinct().Single());
	}

	[Fact]
	public void ClearRedirectData_NextAccessFetchesAgainFromTheServer()
	{
		GameServer server = ServerHost.Start();
		string dir = System.IO.Directory.CreateTempSubdirectory("redirect-test-").FullName;
		// The test gets a private data folder and a fresh engine and server, with the client aimed
		// at the test server.
		Environment.SetEnvironmentVariable("GAME_DATA_DIR", dir);
		Engine.Reset();
		server.Reset();
		APIRequester.Instance.ChangeTargetApiServer(server.BaseUrl + "/SVA/");

		RedirectSetting.clearRedirectData();
		RedirectSetting first = RedirectSetting.SharedSetting;
		// SharedSetting is built on first access and then kept.
		Assert.Same(first, RedirectSetting.SharedSetting);
		// The fetch is asynchronous, so the test steps up to 600 frames until the god fragment
		// table arrives.
		for (int i = 0; i < 600 && first.GodFragment.Count == 0; i++) Engine.Step();
		Assert.Equal(new[] { GameSystem.BATTLE, GameSystem.EventShop }, first.getRedirectDataBy(RewardType.GodFragment, "5001").systemIDList);
		Assert.Contains("1003", first.Battle.Keys);

		RedirectSetting.clearRedirectData();
		Assert.NotSame(first, RedirectSetting.SharedSetting);
		Engine.Reset();
		System.IO.Directory.Delete(dir, true);
	}
}
