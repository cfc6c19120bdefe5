// The chapter map's jobs, typed through the main scene as the example builds it, against the server stand-in.
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Server map settings and the User record are changed under Server.Lock before OpenMap, so the map
/// is built from the changed data.
/// </summary>
public class MapJobTests : MapTestBase
{
	public MapJobTests(LoginHost host) : base(host) { }

	[Fact]
	public void ChapterMapShowsStagesClearedCurrentLockedWithCrownsAndDropTips()
	{
		// With battles 1001 to 1003 won, stage 1 is cleared, stage 2 is current and stage 3 is
		// locked, with its collider off so it takes no tap.
		lock (Server.Lock) User["meta"]["completed_battle_id"] = JObject.Parse("{\"1001\":{\"completed\":\"True\"},\"1002\":{\"completed\":\"True\"},\"1003\":{\"completed\":\"True\"}}");
		ChapterMap map = OpenMap();

		Assert.Equal(new[] { StageSelectionStatus.StatusCleared, StageSelectionStatus.StatusCurrent, StageSelectionStatus.StatusLocked },
			map._stageIcons.Take(3).Select(i => i.Status));
		Assert.False(map._stageIcons[2].GetComponent<BoxCollider>().enabled);
		// the arrow waits on the current stage; stage 1 has one crown (not won yet), stage 2 none
		Assert.NotNull(map._stageIcons[1]._currentStageCursorObj);
		// Stage 1's mission count is colour-tagged as "0/1", and its crown sprite is off.
		Assert.Equal("[BFFF00]0[-]/1", map._stageIcons[0].missionCount.text);
		Assert.Equal("Crown_Off", map._stageIcons[0].missionCrown.spriteName);
		Assert.False(map._stageIcons[1].missionTab.activeSelf);
		Assert.Equal("0/1", map.chapterCrownProgress.progressLabel.text);
		// battle 1003 of stage 1 drops pet 1048's fragments
		Assert.True(map._stageIcons[0].dropTips.gameObject.activeSelf);
		// Only stage 1 shows drop tips, and they hold the single reward keyed 1048.
		Assert.Equal("1048", map._stageIcons[0].dropTips.rewards.Single().key);
		Assert.False(map._stageIcons[1].dropTips.gameObject.activeSelf);
	}

	[Fact]
	public void StageCellShowsItsDetailsThenItsMissionsWithTheirTextThenItsRestrictions()
	{
		OpenMap();
		BattleSelectionCell cell = Cell(OpenStage(1), "1001");
		// The cell shows its number, an AP cost of 5, and its first crown slot on and its second
		// off. The ticket label reads 12 from the server's items.
		Assert.Equal("1-1", cell.NumberLabel.text);
		Assert.Equal("5", cell.ApCostLabel.text);
		Assert.True(cell.Crowns[0].gameObject.activeSelf);
		Assert.False(cell.Crowns[1].gameObject.activeSelf);
		Assert.Equal("12", GameObject.Find("ticketLabel").GetComponent<UILabel>().text);

		// Each tap on the cell moves its panel on: details to missions (the battle button hides
		// and empty mission slots read "none"), then to restrictions, then back to details.
		Tap("Battle_1001");
		Assert.True(cell.MissionContainerObj.activeSelf);
		Assert.False(cell.battleButton.gameObject.activeSelf);
		Assert.Equal(new[] { "battle_mission_1", "none", "none" }, cell.MissionDescLabels.Select(l => l.text));
		Tap("Battle_1001");
		Assert.True(cell.PetRestrictionContainer.activeSelf);
		Tap("Battle_1001");
		Assert.True(cell.DetailContainerObj.activeSelf);
	}

	[Fact]
	public void WinningABattleWithItsMissionsDoneLightsItsCrownsAndOpensItsSweep()
	{
		// WeakWave replaces battle 1001's waves so that WinTheBattle can finish it.
		lock (Server.Lock) Server.MapSettings["battles"]["1001"]["waves"] = WeakWave;
		OpenMap();
		Assert.Equal("Crown_Off", Cell(OpenStage(1), "1001").Crowns[0].spriteName);

		WinTheBattle(EnterBattle("Battle_1001"));
		BattleSelectionCell cell = Cell(Page<StageSelectionLayer>(l => l.cells.Count == 3), "1001");
		// The server stores mission 10011 as done for battle 1001 under stage 1. The cell lights
		// its crown, turns its sprite to Clear and colours its sweep button white.
		lock (Server.Lock) Assert.Equal("10011", (string)User["meta"]["battle_mission"]["1"]["1001"].Single());
		Assert.Equal("Crown_On", cell.Crowns[0].spriteName);
		Assert.Equal("Clear", cell.stageSprite.spriteName);
		Assert.Equal(Color.white, cell.raidOneButton.defaultColor);
		Do("back");
		// Back on the map, stage 1's crown is lit too.
		ChapterMap map = Page<ChapterMap>(m => true);
		Assert.Equal("Crown_On", map._stageIcons[0].missionCrown.spriteName);
	}

	[Fact]
	public void AWonBattleIsSweptOnceThenTenTimesThenRefusedWithTooFewTickets()
	{
		OpenMap();
		OpenStage(1);
		Tap("Battle_1002/raidOneButton");
		Confirm();
		Until(() => Find<RaidResultPopup>()?.runs == 1);
		// One confirmed sweep of battle 1002 takes a ticket, from 12 to 11, on both server and
		// client, and leaves 55 AP.
		Assert.Equal(11, ServerItem("9004004"));
		Assert.Equal(11, Me.itemDict["9004004"].ItemQTY);
		Assert.Equal(55, Me.APAmount);
		Tap("closeButton");

		Tap("Battle_1002/raidTenButton");
		Confirm();
		// Ten sweeps take ten more tickets, from 11 to 1, and the server's count of item 7 reaches
		// 13.
		Until(() => Me.itemDict["9004004"].ItemQTY == 1);
		Assert.Equal(1, ServerItem("9004004"));
		Assert.Equal(13, ServerItem("7"));
		Assert.Equal("1", GameObject.Find("ticketLabel").GetComponent<UILabel>().text);
		Tap("closeButton");

		// one ticket left: ten sweeps are refused on the spot
		Tap("Battle_1002/raidTenButton");
		// The alert key is "raidWarnig" exactly as written, and the server count shows that no
		// ticket was taken.
		Assert.Equal("raidWarnig", GameObject.Find("PopupAlert").GetComponent<UILabel>().text);
		Assert.Equal(1, ServerItem("9004004"));
	}

	[Fact]
	public void AKeyLockedBattleIsUnlockedWithItsKey()
	{
		OpenMap();
		BattleSelectionCell cell = Cell(OpenStage(2), "1004");
		Assert.True(Shown("Battle_1004/LockLayer"));
		// Battle 1004 in stage 2 is locked and needs one key.
		Assert.Equal("x 1", cell.m_KeyLabel.text);

		Tap("Battle_1004/LockLayer");
		Confirm();
		Until(() => !Shown("Battle_1004/LockLayer"));
		// The unlock spends the only key, 9004001, on both sides, and the server marks the battle
		// unlocked.
		Assert.Equal(0, ServerItem("9004001"));
		Assert.Equal(0, Me.itemDict["9004001"].ItemQTY);
		lock (Server.Lock) Assert.False((bool)User["event_battles"]["1004"]["is_locked"]);
	}

	[Fact]
	public void WithoutKeysOrTicketsTheUnlockAndTheSweepAreRefused()
	{
		lock (Server.Lock) User["items"] = JArray.Parse("[ { \"item_id\": 9004001, \"count\": 0 }, { \"item_id\": 9004004, \"count\": 0 } ]");
		OpenMap();
		OpenStage(2);
		Tap("Battle_1004/LockLayer");
		// The unlock tap goes straight to the not-enough warning, with no confirm.
		Assert.Equal("asset_not_enough", GameObject.Find("messageLabel").GetComponent<UILabel>().text);
		Tap("okButton");
		Tap("Battle_1004/raidOneButton");
		Assert.Equal("raidWarnig", GameObject.Find("PopupAlert").GetComponent<UILabel>().text);
		Engine.Run(1f);
		Assert.True(Shown("Battle_1004/LockLayer"));
		// A second later the lock still shows, and no event_battles record for 1004 exists on the
		// server.
		lock (Server.Lock) Assert.Null(User["event_battles"]["1004"]);
	}

	// stage 1's battle 1002's expedition popup, once it shows its limit of five runs
	ExpeditionPopupPage OpenExpedition()
	{
		OpenMap();
		OpenStage(1);
		// Until waits for the limit label, so the popup has its data before it is returned.
		Tap("Battle_1002/AddCountButton");
		Until(() => Find<ExpeditionPopupPage>()?.LimitNumlabel.text == " / 05");
		return Find<ExpeditionPopupPage>();
	}

	[Fact]
	public void AnExpeditionOfTwoRunsIsStartedFromThePopupItsIconShowsAtOnceAndItIsClaimedWhenOver()
	{
		lock (Server.Lock) Server.MapSettings["expedition_time_per_ap"] = 0;   // over as soon as it starts
		ExpeditionPopupPage popup = OpenExpedition();
		// One tap of AddBtn raises the run count to two and the AP to 10, which is 5 per run.
		Assert.Equal("01", popup.CurrentNumlabel.text);
		Assert.Equal("5", popup.ExpectAplabel.text);	// the first run's AP, before any change
		Tap("AddBtn");
		Assert.Equal("02", popup.CurrentNumlabel.text);
		Assert.Equal("10", popup.ExpectAplabel.text);
		Tap("confirmButton");
		Until(() => Find<ExpeditionStatusPopupPage>() != null);
		Assert.Equal("2", Find<ExpeditionStatusPopupPage>().amountLabel.text);
		Assert.True(Me.IsExpedition);
		// The status popup shows the amount 2, and the server's AP now reads 50.
		lock (Server.Lock) Assert.Equal(50, (int)User["ap"]);

		Tap("closeButton");
		Do("back");
		Page<ChapterMap>(m => true);
		// With zero time per AP the expedition is already over, so the map icon opens the result
		// page instead of the status.
		Tap("ExpeditionMapIcon(Clone)");
		Until(() => Find<ExpeditonResultPage>() != null);
		ExpeditonResultPage result = Find<ExpeditonResultPage>();
		// One Step lets the result page fill in: 100 exp and two rewards of asset 7.
		Engine.Step();
		Assert.Equal(100, result.AddExpValue);
		Assert.Equal(new[] { "7", "7" }, result.rewards.Select(r => r.AssetId));
		lock (Server.Lock) Assert.False((bool)User["is_expedition"]);
		// Confirming clears the client's expedition flag and removes the map icon.
		Tap("ConfirmButton");
		Engine.Step();
		Assert.False(Me.IsExpedition);
		Assert.False(Shown("ExpeditionMapIcon(Clone)"));
	}

	[Fact]
	public void TheExpeditionPopupShowsTheSweepTicketsHeld_AndAStartTheServerRefusesOpensNoStatusOnClose()
	{
		ExpeditionPopupPage popup = OpenExpedition();
		// The held ticket count 12 shows after the slash, and the cost label is not red.
		Assert.Equal(" / 12", popup.itemValueLabel.text);
		Assert.NotEqual(Color.red, popup.costValueLabel.color);

		lock (Server.Lock) User["ap"] = 0;	// spent elsewhere: the server refuses the start
		Tap("confirmButton");
		Confirm();
		// The refused start leaves no expedition running, and closing then opens no status popup.
		Assert.False(Me.IsExpedition);
		Tap("closeButton");
		Engine.Run(0.5f);
		Assert.Null(Find<ExpeditionPopupPage>());
		Assert.Null(Find<ExpeditionStatusPopupPage>());
	}

	[Fact]
	public void AnExpeditionRunningAtLoginShowsItsIconWhichShowsItsStatus()
	{
		long now = System.DateTimeOffset.UtcNow.ToUnixTimeSeconds();
		lock (Server.Lock)
		{
			User["is_expedition"] = true;
			// The expedition record, ending 600 seconds after now, is put into the login sections,
			// so the map builds its icon straight away.
			User["sections"]["expedition/record"] = JObject.Parse("{\"expedition_record\":{\"battle_id\":\"1002\",\"amount\":3,\"start_time\":" + now
				+ ",\"end_time\":" + (now + 600) + ",\"status\":\"processing\"}}");
		}
		ChapterMap map = OpenMap();
		Assert.Equal("ExpeditionMapIcon(Clone)", map.expeditionButton.name);
		Tap("ExpeditionMapIcon(Clone)");
		Until(() => Find<ExpeditionStatusPopupPage>() != null);
		Engine.Step();
		Assert.Equal("3", Find<ExpeditionStatusPopupPage>().amountLabel.text);
		Assert.StartsWith("00:", Find<ExpeditionMapIcon>().TimeLabel.text);   // not over (its record came with the login)
		Tap("closeButton");
		Engine.Step();
		Assert.Null(Find<ExpeditionStatusPopupPage>());
		// Closing the status popup leaves the icon on the map.
		Assert.True(Shown("ExpeditionMapIcon(Clone)"));
	}

	[Fact]
	public void TheClockTowerPointOpensItsChapterWhoseBattleIsWonWithItsMission()
	{
		// Battle 97001 and battle 1001 both get WeakWave, so either can be won.
		lock (Server.Lock) Server.MapSettings["battles"]["97001"]["waves"] = Server.MapSettings["battles"]["1001"]["waves"] = WeakWave;
		OpenMap();
		Tap("_eventPoint");
		Page<ClockTowerChapter>(c => c.stageButtons.Count > 0);
		Tap("TabEvent");
		// The event tab shows stage 9801, and the daily tab shows stage 9701.
		Until(() => Shown("Stage_9801"));
		Tap("TabDaily");
		Until(() => Shown("Stage_9701"));
		Tap("Stage_9701");
		Page<ClockTowerStagePage>(p => p.cells.Count == 1);
		GameSystem_LinkMatch core = EnterBattle("Battle_97001");
		Assert.Equal("97001", core.Mode.battle.BattleId);
		WinTheBattle(core);
		// The event battle's mission is stored under event_battle_mission, keyed 997 and then by
		// battle, as "970011".
		lock (Server.Lock) Assert.Equal("970011", (string)User["meta"]["event_battle_mission"]["997"]["97001"].Single());
	}

	[Fact]
	public void ArrowsMoveBetweenChaptersAndTheWorldMapOpensOne()
	{
		ChapterMap map = OpenMap();
		// All of chapter 1's first three stages are cleared, and the first chapter has no left
		// arrow.
		Assert.True(map._stageIcons.Take(3).All(i => i.Status == StageSelectionStatus.StatusCleared));
		Assert.False(map.m_ArrowController.leftArrow.activeSelf);

		Tap("ChapterMap_1(Clone)/m_ArrowController/rightArrow");
		// The page is waited for until chapter 2's data has loaded. Its first stage is current,
		// and it shows no right arrow.
		map = Page<ChapterMap>(m => m.ChapterId == "2" && m.chapterData != null);
		Assert.Equal(StageSelectionStatus.StatusCurrent, map._stageIcons[0].Status);
		Assert.False(map.m_ArrowController.rightArrow.activeSelf);
		Tap("ChapterMap_2(Clone)/m_ArrowController/leftArrow");
		Page<ChapterMap>(m => m.ChapterId == "1");

		Tap("_worldMapBtn");
		WorldMap world = Page<WorldMap>(w => true);
		// The world map lists both chapter buttons in order, and tapping chapter 2 opens its map.
		Assert.Equal(new[] { "Chapter_1", "Chapter_2" }, world.chapterButtons.Select(b => b.name));
		Tap("Chapter_2");
		Page<ChapterMap>(m => m.ChapterId == "2");
	}
}
