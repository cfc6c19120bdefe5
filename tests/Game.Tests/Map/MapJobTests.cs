// The chapter map's jobs through its pages, on a logged-in player, against the server stand-in.
using System.Linq;
using UnityEngine;
using Xunit;

public class MapJobTests : MapTestBase
{
	public MapJobTests(LoginHost host) : base(host) { }

	[Fact]
	public void ChapterMapShowsStagesClearedCurrentLockedWithCrownsAndDropTips()
	{
		LoggedIn();
		Until(() => RedirectSetting.SharedSetting.Battle.ContainsKey("1003"));
		ChapterMap map = OpenChapter1();

		Assert.Equal(new[] { StageSelectionStatus.StatusCleared, StageSelectionStatus.StatusCurrent, StageSelectionStatus.StatusLocked },
			map._stageIcons.Select(i => i.Status));
		Assert.False(map._stageIcons[2].GetComponent<BoxCollider>().enabled);
		// the arrow waits on the current stage; stage 1 has one crown (not won yet), stage 2 none
		Assert.NotNull(map._stageIcons[1]._currentStageCursorObj);
		Assert.Equal("[BFFF00]0[-]/1", map._stageIcons[0].missionCount.text);
		Assert.Equal("Crown_Off", map._stageIcons[0].missionCrown.spriteName);
		Assert.False(map._stageIcons[1].missionTab.activeSelf);
		Assert.Equal("0/1", map.chapterCrownProgress.progressLabel.text);
		// battle 1003 of stage 1 drops pet 1048's fragments
		Assert.True(map._stageIcons[0].dropTips.gameObject.activeSelf);
		Assert.Equal("1048", map._stageIcons[0].dropTips.rewards.Single().key);
		Assert.False(map._stageIcons[1].dropTips.gameObject.activeSelf);
	}

	[Fact]
	public void StageCellsShowDetailsMissionsAndRestrictions()
	{
		LoggedIn();
		StageSelectionLayer layer = OpenStage(OpenChapter1(), 0);
		BattleSelectionCell cell = Cell(layer, "1001");
		Assert.Equal("1-1", cell.NumberLabel.text);
		Assert.Equal("5", cell.ApCostLabel.text);
		Assert.True(cell.Crowns[0].gameObject.activeSelf);
		Assert.False(cell.Crowns[1].gameObject.activeSelf);
		Assert.Equal("12", layer.ticketLabel.text);

		TapOn(cell.gameObject);
		Assert.True(cell.MissionContainerObj.activeSelf);
		Assert.False(cell.battleButton.gameObject.activeSelf);
		TapOn(cell.gameObject);
		Assert.True(cell.PetRestrictionContainer.activeSelf);
		TapOn(cell.gameObject);
		Assert.True(cell.DetailContainerObj.activeSelf);
	}

	[Fact]
	public void SweepOnceThenTenTimesThenTooFewTickets()
	{
		LoggedIn();
		StageSelectionLayer layer = OpenStage(OpenChapter1(), 0);
		BattleSelectionCell cell = Cell(layer, "1002");

		TapOn(cell.raidOneButton.gameObject);
		Confirm();
		Until(() => Shown<RaidResultPopup>() != null);
		Assert.Equal(11, ServerItem("9004004"));
		Assert.Equal(11, Me.itemDict["9004004"].ItemQTY);
		Assert.Equal(195, Me.APAmount);
		Assert.Equal(1, Shown<RaidResultPopup>().runs);
		Shown<RaidResultPopup>().OnClose();
		Engine.Step();

		TapOn(cell.raidTenButton.gameObject);
		Confirm();
		Until(() => Me.itemDict["9004004"].ItemQTY == 1);
		Assert.Equal(1, ServerItem("9004004"));
		Assert.Equal(13, ServerItem("7"));

		// one ticket left: ten sweeps are refused on the spot
		TapOn(cell.raidTenButton.gameObject);
		Assert.True(Shown("PopupAlert"));
		Assert.Equal(1, ServerItem("9004004"));
	}

	[Fact]
	public void KeyLockedBattleUnlocksWithItsKey()
	{
		LoggedIn();
		StageSelectionLayer layer = OpenStage(OpenChapter1(), 1);
		BattleSelectionCell cell = Cell(layer, "1004");
		GameObject lockLayer = cell.m_LockSprite.transform.parent.gameObject;
		Assert.True(lockLayer.activeSelf);
		Assert.Equal("x 1", cell.m_KeyLabel.text);

		TapOn(lockLayer);
		Confirm();
		Until(() => !lockLayer.activeSelf);
		Assert.Equal(0, ServerItem("9004001"));
		Assert.Equal(0, Me.itemDict["9004001"].ItemQTY);
	}

	[Fact]
	public void ExpeditionStartsCountsDownAndIsClaimed()
	{
		LoggedIn();
		ServerSettingManager.SharedManager.dict_ProgressionSetting[Me.progressionLevel] = new ProgressionSetting(SimpleJSON.JSON.Parse("{\"total_expeditions\":5}"));
		StageSelectionLayer layer = OpenStage(OpenChapter1(), 0);
		ExpeditionPopupPage popup = layer.OpenExpedition(Cell(layer, "1002"));
		Wire(popup);
		Engine.Step();
		Assert.Equal(" / 05", popup.LimitNumlabel.text);

		popup.AddExpeditionFreq();
		Assert.Equal("02", popup.CurrentNumlabel.text);
		Assert.Equal("10", popup.ExpectAplabel.text);
		Assert.Equal("00:01:00", popup.Countdownlabel.text);

		popup.StartExpedition();
		Until(() => Shown<ExpeditionStatusPopupPage>() != null);
		ExpeditionStatusPopupPage status = Shown<ExpeditionStatusPopupPage>();
		Assert.Equal("2", status.amountLabel.text);
		Assert.Equal(60, Me.ExpeditionRecord.endTime - ((ExpeditionData)Me.ExpeditionRecord).startTime);
		Assert.NotEqual("finish!", status.countdownLabel.text);
		Assert.Equal("1002", Me.ExpeditionRecord.battleID);
		Assert.Equal(190, (int)User["ap"]);

		// its time over (the server's clock), the map's icon claims it
		lock (Server.Lock) User["sections"]["expedition/record"]["expedition_record"]["end_time"] = 0;
		Me.ExpeditionRecord.endTime = GameTime.ServerUnixForCountDown - 1;
		MainScene();
		ExpeditionMapIcon icon = Engine.Create<ExpeditionMapIcon>("ExpeditionMapIcon");
		Engine.Run(0.5f);
		icon.UpdateFinishTime();
		Assert.Equal("finish!", icon.TimeLabel.text);
		icon.PopUpExpedition();
		Transform beside = MainSceneController.Instance._controllerContainer.transform.parent;   // beside the page container
		Until(() => beside.GetComponentInChildren<ExpeditonResultPage>() != null);
		ExpeditonResultPage result = beside.GetComponentInChildren<ExpeditonResultPage>();
		Engine.Step();
		Assert.Equal(100, result.AddExpValue);
		Assert.Equal(new[] { "7", "7" }, result.rewards.Select(r => r.AssetId));
		Assert.False((bool)User["is_expedition"]);
		result.OnConfirm();
		Assert.Null(Me.ExpeditionRecord);
	}

	[Fact]
	public void RedirectRoutesOpenTheirPagesAndAClosedSlotIsRefused()
	{
		LoggedIn();
		Until(() => RedirectSetting.SharedSetting.Item.ContainsKey("7"));
		foreach (string battle in new[] { "14", "1006" }) Me.MetaNode["completed_battle"][battle]["completed"] = "True";
		Me.Level = 20;
		MainSceneController.Instance.UpdateBottomButton();   // summon, shop and explore open
		RedirectCell Route(RewardType type, string id, GameSystem system)
		{
			RedirectPopup popup = CommonMethod.ShowPopUpPage(Resources.Load<GameObject>("Prefabs/Pages UI/RedirectSys/ItemRedirectPopup"), false).GetComponent<RedirectPopup>();
			popup.setupPopup(RedirectSetting.SharedSetting.getRedirectDataBy(type, id));
			return popup.GetComponentsInChildren<RedirectCell>(true).Single(c => c.targetSystem == system);
		}
		Route(RewardType.PetFragment, "1048", GameSystem.Summon).clicked();
		Until(() => Pages._currentDisplayConetentLayer is SummonPageController);
		RedirectCell shop = Route(RewardType.GodFragment, "5001", GameSystem.EventShop);   // shut with the clock tower (battle 1012)
		Assert.True(shop.transform.Find("blockedLayerContainer").gameObject.activeSelf);
		Route(RewardType.Item, "7", GameSystem.Mall).clicked();
		Until(() => Pages._currentDisplayConetentLayer is ShopController);
		// the item's explore route is open at 10:00 (08:00-20:00); a slot closed since is refused on the tap
		GameTime.ServerUnix = new System.DateTimeOffset(System.DateTime.Today.AddHours(10)).ToUnixTimeSeconds();
		RedirectCell explore = Route(RewardType.Item, "7", GameSystem.Explore);
		Assert.False(explore.transform.Find("blockedLayerContainer").gameObject.activeSelf);
		explore.timeSlotList[0] = new RedirectTimeSlot(SimpleJSON.JSON.Parse("{\"type\":3,\"start_datetime\":\"2020-01-01 00:00:00\",\"end_datetime\":\"2020-01-02 00:00:00\"}"));
		explore.clicked();
		Engine.Run(0.3f);
		Assert.True(explore.transform.Find("blockedLayerContainer").gameObject.activeSelf);
	}

	[Fact]
	public void ArrowsMoveBetweenChaptersAndTheWorldMapOpensOne()
	{
		// the seed's player1 won all of chapter 1 (chapter 2 opens, and the world map); the main scene as the example builds it
		GameTime.Timezone = 0;
		GameTime.ServerUnix = System.DateTimeOffset.UtcNow.ToUnixTimeSeconds();
		MainGameController.RunningGame.dict_oriBlockSysGuide = null;
		MainGameController.RunningGame.dict_Chapters.Clear();   // the chapters an earlier test's player loaded
		FormToQuickLogin();
		EnterGame();
		Until(() => MainGameController.RunningGame.pageManager?._currentDisplayConetentLayer is MainPageController);
		Pages = MainGameController.RunningGame.pageManager;
		Tap("chapterButton");
		ChapterMap map = MapOf("1");
		Assert.True(map._stageIcons.Take(3).All(i => i.Status == StageSelectionStatus.StatusCleared));
		Assert.False(map.m_ArrowController.leftArrow.activeSelf);

		TapOn(map.m_ArrowController.rightArrow);
		map = MapOf("2");
		Assert.Equal(StageSelectionStatus.StatusCurrent, map._stageIcons[0].Status);
		Assert.False(map.m_ArrowController.rightArrow.activeSelf);
		TapOn(map.m_ArrowController.leftArrow);
		map = MapOf("1");

		TapOn(map._worldMapBtn.gameObject);
		Until(() => Pages._currentDisplayConetentLayer is WorldMap && !Pages.isChanging);
		WorldMap world = (WorldMap)Pages._currentDisplayConetentLayer;
		Assert.Equal(new[] { "Chapter_1", "Chapter_2" }, world.chapterButtons.Select(b => b.name));
		TapOn(world.chapterButtons[1]);
		MapOf("2");
	}

	ChapterMap MapOf(string chapterId)
	{
		Until(() => Pages._currentDisplayConetentLayer is ChapterMap m && m.ChapterId == chapterId && m.chapterData != null && !Pages.isChanging);
		Engine.Run(0.5f);
		return (ChapterMap)Pages._currentDisplayConetentLayer;
	}
}
