// The rules the map's jobs rest on: when a "where to get it" route is open, the order of the routes, an
// expedition's limit (from the battle's caps, else the player's progression level) and step, and when a battle
// can be swept.
using System;
using System.Collections.Generic;
using System.Linq;
using GameEngine_Battle;
using SimpleJSON;
using UnityEngine;
using Xunit;

public class MapRuleTests : MapTestBase
{
	public MapRuleTests(LoginHost host) : base(host) { }

	/// <summary>
	/// Reads the wall-clock time in the machine's time zone and returns its Unix seconds, so the
	/// slots, which are read in local time, see the intended hour.
	/// </summary>
	static long LocalUnix(int y, int mo, int d, int h, int mi)
	{
		return new DateTimeOffset(new DateTime(y, mo, d, h, mi, 0, DateTimeKind.Local)).ToUnixTimeSeconds();
	}

	/// <summary>
	/// The from and to dates default to the zero date, which a slot reads as no bound, so a daily
	/// or weekly slot is limited only by its hours.
	/// </summary>
	static RedirectTimeSlot Slot(int type, int day, string start, string end, string from = "0000-00-00 00:00:00", string to = "0000-00-00 00:00:00")
	{
		return new RedirectTimeSlot(JSON.Parse("{\"type\":" + type + ",\"regular_day\":" + day + ",\"start_time\":\"" + start + "\",\"end_time\":\"" + end
			+ "\",\"start_datetime\":\"" + from + "\",\"end_datetime\":\"" + to + "\"}"));
	}

	[Fact]
	public void RedirectCellIsOpenInItsDailyWeeklyOrDateSlots()
	{
		RedirectCell cell = Engine.Create<RedirectCell>();
		cell.timeSlotList = new List<RedirectTimeSlot>();
		// With no slots at all, the route counts as open.
		Assert.True(cell.IsOpenTime());

		// Saturday 4 May 2024
		cell.timeSlotList.Add(Slot(1, 0, "10:00:00", "12:00:00"));
		// Type 1 repeats daily, and 11:00 falls inside 10:00 to 12:00.
		GameTime.ServerUnix = LocalUnix(2024, 5, 4, 11, 0);
		Assert.True(cell.IsOpenTime());
		// At exactly 12:00 the slot is closed, so the end time is not included.
		GameTime.ServerUnix = LocalUnix(2024, 5, 4, 12, 0);
		Assert.False(cell.IsOpenTime());

		// A weekly (type 2) slot for regular_day 0 is closed on this Saturday.
		cell.timeSlotList[0] = Slot(2, 0, "00:00:00", "00:00:00");
		Assert.False(cell.IsOpenTime());
		// The regular_day 6 slot from 08:00 opens the route at noon. One open slot is enough, and
		// an end of 00:00 does not close the day early.
		cell.timeSlotList.Add(Slot(2, 6, "08:00:00", "00:00:00"));
		Assert.True(cell.IsOpenTime());

		GameTime.ServerUnix = LocalUnix(2024, 5, 4, 11, 0);
		// Type 3 is bounded by dates alone, with empty hours; its end at 12:00 on the last day
		// closes it just as a daily end does.
		cell.timeSlotList = new List<RedirectTimeSlot> { Slot(3, 0, "", "", "2024-05-01 00:00:00", "2024-05-04 12:00:00") };
		Assert.True(cell.IsOpenTime());
		GameTime.ServerUnix = LocalUnix(2024, 5, 4, 12, 0);
		Assert.False(cell.IsOpenTime());
	}

	[Fact]
	public void RedirectRoutesSortSummonShopsBattlesThenOthers()
	{
		EnterMain();
		RedirectPopup popup = CommonMethod.ShowPopUpPage(Resources.Load<GameObject>("Prefabs/Pages UI/RedirectSys/ItemRedirectPopup")).GetComponent<RedirectPopup>();
		// The two battle routes differ only in chapter, type and id.
		RedirectBattleInfo Battle(string chapter, string type, string id) { return new RedirectBattleInfo(JSON.Parse("{\"chapter_id\":\"" + chapter + "\",\"battle_id\":\"" + id + "\",\"battle_type\":\"" + type + "\",\"stage_position\":\"2\",\"position\":\"3\",\"pre_battle_id\":\"-1\"}"), "0"); }
		popup.AddCell(GameSystem.PvP);
		popup.AddCell(GameSystem.BATTLE, null, Battle("1", "story", "1003"));
		popup.AddCell(GameSystem.BATTLE, null, Battle("998", "coop", "99801"));
		popup.AddCell(GameSystem.Mall);
		popup.AddCell(GameSystem.EventShop);
		popup.AddCell(GameSystem.Summon);
		popup.AddCell(GameSystem.BATTLE);

		// Inactive cells are included so every added route is counted. The battle cells' names end
		// in their battle ids.
		List<string> names = popup.GetComponentsInChildren<RedirectCell>(true).Select(c => c.name).ToList();
		Assert.Contains("[N]010002000300001003", names);
		Assert.Contains("[KL]9980002000300099801", names);
		// An ordinal sort of the names gives the display order, which the bracketed prefix
		// carries: seven cells, one per AddCell call.
		names.Sort(string.CompareOrdinal);
		Assert.Equal(new[] { "[A]", "[B]", "[C]", "[KL]9980002000300099801", "[M]", "[N]010002000300001003", "[Z]" }, names);
	}

	static BattleObject Battle(string json)
	{
		return new BattleObject(JSON.Parse("{\"battle_id\":\"1002\",\"chapter_id\":\"1\",\"stage_id\":\"1\",\"meta\":" + json + "}"));
	}

	/// <summary>
	/// Shows a fresh popup for the battle and runs the engine a tenth of a second so its labels are
	/// filled before the test reads them.
	/// </summary>
	ExpeditionPopupPage Expedition(BattleObject battle)
	{
		GameObject go = CommonMethod.ShowPopUpPage(Resources.Load<GameObject>(StageSelectionLayer.ExpeditionPopupPath), false);
		ExpeditionPopupPage popup = go.GetComponent<ExpeditionPopupPage>();
		popup.SetBattle(battle);
		Engine.Run(0.1f);
		return popup;
	}

	[Fact]
	public void ExpeditionLimitComesFromTheBattlesCapsElseTheProgression()
	{
		// The progression setting is changed under the server's lock before EnterMain, so the
		// client starts with 8 expeditions allowed.
		lock (Server.Lock) Server.MapSettings["progression_setting"][0]["total_expeditions"] = 8;
		EnterMain();
		Assert.Equal(" / 08", Expedition(Battle("{\"ap_cost\":5}")).LimitNumlabel.text);
		// need_unlock caps the battle at a single run.
		Assert.Equal(" / 01", Expedition(Battle("{\"ap_cost\":5,\"need_unlock\":1}")).LimitNumlabel.text);
		Me.DataEventBattleList["1002"] = new DataEventBattle(JSON.Parse("{\"battle_id\":\"1002\",\"complete_count\":2,\"daily_complete_count\":1}"));
		// With 2 runs done in total, the completion cap of 5 leaves 3.
		Assert.Equal(" / 03", Expedition(Battle("{\"ap_cost\":5,\"stage_completion_limit\":5}")).LimitNumlabel.text);
		// With 1 run done today, the daily cap of 3 leaves 2.
		Assert.Equal(" / 02", Expedition(Battle("{\"ap_cost\":5,\"daily_entering\":3}")).LimitNumlabel.text);
	}

	[Fact]
	public void ExpeditionStepsOneRunAtATimeWithItsAPAndTime()
	{
		EnterMain();
		ExpeditionPopupPage popup = Expedition(Battle("{\"ap_cost\":10}"));
		// Halfway on the slider gives 3 runs, which at 10 AP each is 30 AP, and the 3 minutes show
		// one minute per run.
		popup.slider.value = 0.5f;
		Assert.Equal("03", popup.CurrentNumlabel.text);
		Assert.Equal("30", popup.ExpectAplabel.text);
		Assert.Equal("00:03:00", popup.Countdownlabel.text);
		// MaxFreq jumps to the top, 5 runs here, and the add button is turned off there.
		popup.MaxFreq();
		Assert.Equal("05", popup.CurrentNumlabel.text);
		Assert.False(popup.AddBtn.isEnabled);
		popup.PrevExpeditionFreq();
		Assert.Equal("04", popup.CurrentNumlabel.text);
		// more runs than the AP held: shown in red
		Me.APAmount = 30;
		// Going back up to 5 runs costs 50 AP against the 30 the player holds.
		popup.AddExpeditionFreq();
		Assert.Equal(Color.red, popup.ExpectAplabel.color);
	}

	[Fact]
	public void SweepNeedsEveryCrownAndOneTicketARun()
	{
		EnterMain();
		GameObject prefab = Resources.Load<GameObject>(StageSelectionLayer.CellPrefabPath);
		// Sets the tickets (item 9004004) and the mission record before building a fresh cell. The
		// record ties serial 10021 to battle 1002, which is the battle's only mission.
		BattleSelectionCell Cell(int tickets, bool missionDone)
		{
			Me.itemDict["9004004"].ItemQTY = tickets;
			Me.MetaNode["battle_mission"] = JSON.Parse(missionDone ? "{\"1\":{\"1002\":[\"10021\"]}}" : "{}");
			BattleSelectionCell cell = UnityEngine.Object.Instantiate(prefab).GetComponent<BattleSelectionCell>();
			cell.gameObject.SetActive(true);
			cell.hasRaidFunction = true;
			cell.BattleObj = Battle("{\"ap_cost\":5,\"missions\":[{\"mission_id\":\"1\",\"serial\":\"10021\"}]}");
			Engine.Step();
			return cell;
		}
		Color grey = new Color(0.5f, 0.5f, 0.5f, 1);

		BattleSelectionCell c = Cell(12, false);
		Assert.Equal(grey, c.raidOneButton.defaultColor);
		c = Cell(0, true);
		Assert.Equal(grey, c.raidOneButton.defaultColor);
		// 9 tickets allow the single sweep but not the ten-run one, which needs a ticket per run.
		c = Cell(9, true);
		Assert.Equal(Color.white, c.raidOneButton.defaultColor);
		Assert.Equal(grey, c.raidTenButton.defaultColor);
		// At 10 tickets the ten-run sweep opens. The lit crown and the Clear sprite show the
		// mission done.
		c = Cell(10, true);
		Assert.Equal(Color.white, c.raidTenButton.defaultColor);
		Assert.Equal("Crown_On", c.Crowns[0].spriteName);
		Assert.Equal("Clear", c.stageSprite.spriteName);
	}
}
