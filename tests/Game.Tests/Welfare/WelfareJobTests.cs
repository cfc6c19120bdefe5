// The welfare events on a logged-in main scene, against the server stand-in: the welfare page and each of its
// sub-pages (first-week sign-in, growing pack with its purchase and its pack buyers' tiers, daily top-up, item
// exchange, double exp hidden), the seven-day mission, the main page's event banners, the online-time reward
// and the wheel of fortune.
using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using SimpleJSON;
using UniRx;
using UnityEngine;
using Xunit;

/// <summary>A logged-in main scene (its parts made when the scene has none) with the welfare settings loaded.</summary>
public abstract class WelfareTestBase : LoginTestBase
{
	protected WelfareTestBase(LoginHost host) : base(host) { }

	protected static PlayerData Me { get { return MainGameController.RunningGame.playerInfo; } }

	protected JObject User { get { return (JObject)Server.State["users"].First(u => (string)u["user_id"] == "1001"); } }

	protected void LogIn()
	{
		FormToQuickLogin();
		EnterGame();
		if (MainSceneController.Instance == null) Engine.Create<MainSceneController>();
		if (MainPageController.instance == null) Engine.Create<MainPageController>();
		if (NavBar.shardedNavBar == null) Engine.Create<NavBar>().navTitleBar = Engine.Create<NavTitleBar>();
		if (MainGameController.RunningGame.pageManager == null) Engine.Create<PagesManager>();
		GameTime.Timezone = 0;
		GameTime.ServerUnix = (long)(DateTime.Now - new DateTime(1970, 1, 1)).TotalSeconds;
		ServerSettingManager.sharedSettingManager = null;
		ConsecutiveEventManager.userProgress = null;
		MainGameController.RunningGame.battleBannerSetting = null;
		// what the login loads (once the seed carries the welfare sections the login's own loads bring them)
		MainGameController.GetWelfareSettings();
		Until(() => ServerSettingManager.SharedManager.dict_AllSignInEventInfo.Count > 0);
		MainGameController.GetBattleBannerSetting();
		MainGameController.GetUserPackageGrowthRecord();
		MainSceneController.Instance.StartCoroutine(ConsecutiveEventManager.QueryUserProgress());
		Until(() => ConsecutiveEventManager.userProgress != null && MainGameController.RunningGame.battleBannerSetting != null);
		WelfareScenes.WelfarePage();
		lock (Server.Lock) ServerSettingManager.SharedManager.dict_MallPackageSetting[GameServer.GrowingPackId] = new MallPackageSetting(JSON.Parse(Server.Welfare["growing_pack"].ToString()));
	}

	protected static void Click(GameObject go)
	{
		go.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
		Engine.Step();
	}

	protected WelfarePage OpenWelfare()
	{
		WelfarePage page = UnityEngine.Object.Instantiate(WelfareScenes.WelfarePage()).GetComponent<WelfarePage>();
		MainGameController.RunningGame.pageManager.PushNewNavPageLayer(page);
		Until(() => page.which != null && page.catalogBox.enabled);
		return page;
	}

	protected static T Show<T>(WelfarePage page) where T : WelfareSub
	{
		T sub = page.GetComponentInChildren<T>(true);
		page.ShowCatalog(sub);
		Until(() => page.which == sub && page.catalogBox.enabled);
		Engine.Run(0.5f);
		return sub;
	}

	protected static bool Popped(string text)
	{
		return Engine.Roots().Any(r => r.GetComponentsInChildren<PopupAlert>().Any(a => a.label.text == text));
	}

	protected static string AlertText { get { return Utility.lastAlert != null ? Utility.lastAlert.messageLabel.text : null; } }
}

public class WelfareJobTests : WelfareTestBase
{
	// the seed's player starts these jobs with no gems (their counts are read from 0)
	public WelfareJobTests(LoginHost host) : base(host) { lock (Server.Lock) Server.State["users"][0]["gems"] = 0; }

	[Fact]
	public void WelfarePage_OpensOnTheFirstPageWithNews_DoubleExpStaysHidden()
	{
		LogIn();
		PlayerPrefs.SetString("Welfare3", "1");	// the first week was seen: the growing pack is the first news
		WelfarePage page = OpenWelfare();

		Assert.IsType<Welfare_GrowingPack>(page.which);
		Assert.Equal(new[] { "Welfare_FirstWeek", "Welfare_GrowingPack", "Welfare_DailyTopup", "Welfare_ExchangeItem" }, page.catalogActive.Select(c => c.GetType().Name));
		Assert.Equal(8, page.catalogButtons.Count);	// cloned round to fill the looping bar
		Assert.Equal(page.catalogButtons[0].which, page.catalogButtons[4].which);
		Assert.True(PlayerPrefs.HasKey("Welfare2"));
	}

	[Fact]
	public void FirstWeek_SignsTheNextDay_OnceADay()
	{
		LogIn();
		WelfarePage page = OpenWelfare();
		Welfare_FirstWeek week = Show<Welfare_FirstWeek>(page);
		SignRewardElement[] rows = week.GetComponentsInChildren<SignRewardElement>();
		Assert.Equal(8, rows.Length);	// seven days and the final reward
		SignRewardElement next = rows.Single(r => r.data.isNext);
		Assert.Equal(1, next.data.day.Value);
		Assert.True(Welfare_FirstWeek.HadNew());

		Click(next.m_BtnModule.Btn.gameObject);
		Until(() => Me.signInRecord["99"].count == "1");

		rows = week.GetComponentsInChildren<SignRewardElement>();
		Assert.Equal(new[] { 2, 3, 4, 5, 6, 7, 8, 1 }, rows.Select(r => r.data.day.Value));	// claimed days go last
		Assert.True(rows.Last().data.isClaimed);
		Assert.DoesNotContain(rows, r => r.data.isNext);	// signed today
		Assert.False(Welfare_FirstWeek.HadNew());
		lock (Server.Lock) Assert.Equal(10, (int)User["gems"]);
	}

	[Fact]
	public void GrowingPack_UnpaidPurchaseIsCancelled_APaidOneLetsReachedLevelsBeClaimed()
	{
		LogIn();
		WelfarePage page = OpenWelfare();
		Welfare_GrowingPack pack = Show<Welfare_GrowingPack>(page);
		LevelRewardElement[] rows = pack.GetComponentsInChildren<LevelRewardElement>();
		Assert.Equal(new[] { 5, 10, 20, 40 }, rows.Select(r => r.data.TotalCount));
		Assert.Equal(new[] { true, true, false, false }, rows.Select(r => r.m_BtnModule.Btn.isEnabled));
		Click(rows[0].m_BtnModule.Btn.gameObject);
		Assert.Equal("packageGrowBuy", AlertText);	// not bought: a notice, no claim

		pack.OnClick_BuyPack();
		Assert.True(pack.isPurchase);
		Until(() => !pack.isPurchase, 20f);
		lock (Server.Lock) Assert.Equal("cancelled", (string)Server.State["orders"].Single()["status"]);
		Assert.False(pack.hasPurchase);

		QuasaRiaDK.TestAnswerPaid = true;
		try
		{
			pack.OnClick_BuyPack();
			Until(() => pack.hasPurchase, 20f);
		}
		finally { QuasaRiaDK.TestAnswerPaid = false; }
		Until(() => page.which == pack && page.catalogBox.enabled);
		Engine.Run(0.5f);

		rows = pack.GetComponentsInChildren<LevelRewardElement>();
		Click(rows.First(r => r.data.TotalCount == 10).m_BtnModule.Btn.gameObject);
		Until(() => pack.GetComponentsInChildren<LevelRewardElement>().Any(r => r.data.Status == LevelMissionData.MissionStatus.Collected));
		lock (Server.Lock)
		{
			Assert.Equal("2", (string)User["sections"]["package/growth_record"]["user_package_growth_record"]["reward_data_1"]);
			Assert.Equal(1000, (int)User["gems"]);
		}
		Assert.Equal(new[] { 5, 20, 40, 10 }, pack.GetComponentsInChildren<LevelRewardElement>().Select(r => r.data.TotalCount));
	}

	[Fact]
	public void GrowingPack_BuyersTiers_ShowTheCountAndClaimAReachedTier()
	{
		LogIn();
		WelfarePage page = OpenWelfare();
		Welfare_GrowingPack pack = Show<Welfare_GrowingPack>(page);
		Until(() => pack.ServerBounesBtnGroup.gameObject.activeSelf);
		pack.ToServerBounes();
		SpendingRewardElement[] tiers = pack.ServerBounesScrollModule.GetComponentsInChildren<SpendingRewardElement>();
		Assert.Equal(new[] { 10, 100, 1000 }, tiers.Select(t => t.data.howMuch.Value));
		Assert.All(tiers, t => Assert.Equal(120, t.data.paid));
		Assert.Equal(new[] { true, true, false }, tiers.Select(t => t.m_BtnModule.Btn.isEnabled));

		Click(tiers[1].m_BtnModule.Btn.gameObject);
		Until(() => pack.ServerBounesScrollModule.GetComponentsInChildren<SpendingRewardElement>().Last().data.isClaimed);
		Assert.Equal(new[] { 10, 1000, 100 }, pack.ServerBounesScrollModule.GetComponentsInChildren<SpendingRewardElement>().Select(t => t.data.howMuch.Value));
		Assert.Equal(2u, Me.globalRewardProgress[5].progress1);
		lock (Server.Lock) Assert.Equal(100, (int)User["gems"]);
	}

	[Fact]
	public void DailyTopup_ShowsTheDaysReached_AndClaimsAReachedOne()
	{
		LogIn();
		WelfarePage page = OpenWelfare();
		Welfare_DailyTopup topup = Show<Welfare_DailyTopup>(page);
		Assert.Equal(new[] { RewardBoxModule.RewardBoxState.Opened, RewardBoxModule.RewardBoxState.Reached, RewardBoxModule.RewardBoxState.Closed, RewardBoxModule.RewardBoxState.Closed, RewardBoxModule.RewardBoxState.Closed },
			topup.rewardBoxes.Select(b => b.BoxState));
		Assert.Equal("dailyTopup_today", topup.selectedQuestTitle.text);	// today is day 2 (topped up already)
		Assert.True(topup.claimBtn.activeSelf);
		Assert.Equal(new[] { "100/100", "150/500" }, topup.topupMissions.Select(m => m.m_Progress.text));

		topup.ClaimBtnClick();
		Until(() => topup.rewardBoxes[1].BoxState == RewardBoxModule.RewardBoxState.Opened);
		Assert.True(topup.claimedIcon.gameObject.activeSelf);
		Assert.True(topup.HadNewNotification());	// the first total target is reached

		Click(topup.topupMissions[0].m_BtnModule.Btn.gameObject);
		Until(() => topup.topupMissions[0].data.isClaimed);
		Assert.False(topup.HadNewNotification());
		lock (Server.Lock) Assert.Equal(160, (int)User["gems"]);
	}

	[Fact]
	public void ExchangeItem_TakesTheCostItems_UpToItsLimit()
	{
		LogIn();
		WelfarePage page = OpenWelfare();
		Welfare_ExchangeItem exchange = Show<Welfare_ExchangeItem>(page);
		ExchangeItemElement[] rows = exchange.GetComponentsInChildren<ExchangeItemElement>();
		Assert.Equal(new[] { 1, 2 }, rows.Select(r => r.data.SettingId));	// the one with enough items first
		Assert.Equal("2/2", rows[0].m_Cost.text);
		Assert.True(rows[0].m_BtnModule.Btn.isEnabled);
		Assert.False(rows[1].m_BtnModule.Btn.isEnabled);	// 5 of 10 items
		Assert.True(Welfare_ExchangeItem.HadNew());

		Click(rows[0].m_BtnModule.Btn.gameObject);
		Until(() => exchange.GetComponentsInChildren<ExchangeItemElement>().Any(r => r.data.IsClaimed()));
		Assert.Equal(new[] { 2, 1 }, exchange.GetComponentsInChildren<ExchangeItemElement>().Select(r => r.data.SettingId));	// done goes last
		Assert.False(Welfare_ExchangeItem.HadNew());
		lock (Server.Lock)
		{
			Assert.Equal(0, (int)User["items"].First(i => (int)i["item_id"] == 7)["count"]);
			Assert.Equal(50, (int)User["gems"]);
		}
	}

	SevenDayMissionPage OpenSevenDay()
	{
		bool loaded = false;
		ManagerQuest.Instance.UpdateEventQuestData(() => loaded = true);
		Until(() => loaded);
		SevenDayMissionPage page = UnityEngine.Object.Instantiate(WelfareScenes.SevenDayPage()).GetComponent<SevenDayMissionPage>();
		page.SetUp(ManagerQuest.Instance.CurrentSevenDayEvent);
		MainGameController.RunningGame.pageManager.PushNewNavPageLayer(page);
		Until(() => page.MissionGrid.transform.childCount > 0);
		return page;
	}

	[Fact]
	public void SevenDayMission_ShowsTheOpenDays_ClaimsAQuest()
	{
		LogIn();
		SevenDayMissionPage page = OpenSevenDay();
		Assert.Equal("1/7", page.claimAllProgressLabel.text);
		Assert.False(page.claimAllMissionDoneButton.isEnabled);
		SevenDayQuestCell_v2[] cells = page.MissionGrid.GetComponentsInChildren<SevenDayQuestCell_v2>();
		Assert.Equal(2, cells.Length);
		Assert.True(page.DayNotice[0].gameObject.activeSelf);

		Click(cells[0].m_ClaimBtnModule.Btn.gameObject);
		Until(() => !cells[0].m_ClaimBtnModule.gameObject.activeSelf);
		Assert.True(cells[0].finishIcon.gameObject.activeSelf);
		lock (Server.Lock) Assert.Equal(20, (int)User["gems"]);

		page.SelectDay(page.DaySelectButtons[1].gameObject);
		Until(() => page.MissionGrid.GetComponentsInChildren<SevenDayQuestCell_v2>().All(c => c != cells[1]));
		Assert.False(page.DaySelectButtons[1].isEnabled);
		Assert.Equal(2, page.MissionGrid.GetComponentsInChildren<SevenDayQuestCell_v2>().Length);
		Assert.DoesNotContain(page.MissionGrid.GetComponentsInChildren<SevenDayQuestCell_v2>(), c => c.m_ClaimBtnModule.gameObject.activeSelf);
	}

	[Fact]
	public void SevenDayMission_FinalReward_OnceEveryDayIsDone()
	{
		lock (Server.Lock)
		{
			JObject w = Server.Welfare;
			DateTime from = DateTime.Now.Date.AddDays(-6);
			w["quest_event"][0]["timeslot_detail"][0]["start_datetime"] = from.ToString("yyyy-MM-dd HH:mm:ss");
			w["user"]["event_quest"] = new JObject(w["event_quest"].Where(q => (int)q["event_cat"] > 0)
				.Select(q => new JProperty((string)q["id"], new JObject { ["count"] = q["total_count"], ["status"] = 0 })));
		}
		LogIn();
		SevenDayMissionPage page = OpenSevenDay();
		Assert.Equal("claim_reward", page.claimAllProgressLabel.text);
		Assert.True(page.claimAllMissionDoneButton.isEnabled);

		page.OnFinalFinshClaim();
		Until(() => page.claimAllCollectedIcon.gameObject.activeSelf);
		Assert.False(page.claimAllMissionDoneButton.isEnabled);
		lock (Server.Lock) Assert.Equal(1, (int)User["welfare"]["event_quest"]["700"]["status"]);
	}

	[Fact]
	public void EventBanners_TurnEveryFiveSeconds_AndEachOpensItsPage()
	{
		LogIn();
		MainPageEventMarquee m = UnityEngine.Object.Instantiate(WelfareScenes.MainPageMarquee()).GetComponent<MainPageEventMarquee>();
		foreach (BattleBannerSetting b in BattleBannerSetting.Current(MainGameController.RunningGame.battleBannerSetting, GameTime.ServerUnixForCountDown)) m.Add(b);
		Engine.Step();
		Assert.Equal(3, m.marquees.Count);
		Assert.Equal("Dot_On", m.points[0].spriteName);
		Assert.StartsWith("battleBeforeEndTime", m.marquees[0].timer.text);

		Engine.Run(4.5f);
		Assert.Equal("Dot_On", m.points[0].spriteName);
		Engine.Run(1f);
		Assert.Equal("Dot_On", m.points[1].spriteName);
		m.marquees[1].OnPress();
		Engine.Run(6f);
		Assert.Equal("Dot_On", m.points[1].spriteName);	// held: no turn
		m.marquees[1].OnRelease();

		m.marquees[0].OnClick_Marquee();
		WelfarePage welfare = null;
		Until(() => (welfare = MainGameController.RunningGame.pageManager._currentDisplayConetentLayer as WelfarePage) != null && welfare.which != null);
		var locks = MainGameController.RunningGame.dict_blockSysGuide;
		locks[GameSystemBlocker.BlockedSystemType.Summon] = new BlockSysGuide(BlockSysGuide.BlockType.PlayerRank, 30, GameSystemBlocker.BlockedSystemType.Summon, "summon_locked", "");
		locks[GameSystemBlocker.BlockedSystemType.Shop] = new BlockSysGuide(BlockSysGuide.BlockType.PlayerRank, 30, GameSystemBlocker.BlockedSystemType.Shop, "shop_locked", "");
		m.marquees[1].OnClick_Marquee();
		m.marquees[2].OnClick_Marquee();
		Assert.True(Popped("summon_locked") && Popped("shop_locked"));
		Assert.Same(welfare, MainGameController.RunningGame.pageManager._currentDisplayConetentLayer);
	}

	[Fact]
	public void OnlineReward_ClaimsADueStep_OnTheSocket()
	{
		LogIn();
		OnlineRewardManager.instance.SetOnlineDuration(ServerSettingManager.SharedManager.onlineEventStatus);
		OnlineRewardEventSetting ev = ServerSettingManager.SharedManager.dict_OnlineRewardEventSetting["1"];
		Assert.True(ev.IsEventActive());
		Assert.True(ev.GetNextRewardTime() <= GameTime.ServerTime);	// 15 of 10 minutes online

		OnlineRewardManager.instance.ClaimOnlineReward("1", 0);
		for (int i = 0; i < 300 && OnlineRewardManager.instance.GetEventStatus("1").completedStep == 0; i++) { System.Threading.Thread.Sleep(20); Engine.Step(); }

		Assert.Equal(1, OnlineRewardManager.instance.GetEventStatus("1").completedStep);
		Assert.Equal(5, Me.GemsAmount);
		Assert.True(ev.GetNextRewardTime() > GameTime.ServerTime.AddMinutes(29));
		lock (Server.Lock) Assert.Equal(5, (int)User["gems"]);
	}

	[Fact]
	public void Wheel_SpinTakesItsCost_AndAnswersTheRewards()
	{
		LogIn();
		WheelEventSetting wheel = WheelEventManager.Instance.GetCurrentEvent();
		Assert.Equal("1", wheel.id);
		SpinResult? result = null;
		WheelService.instance.Spin(false, int.Parse(wheel.id), wheel.cost).Subscribe(r => result = r);
		Until(() => result.HasValue);

		Assert.Single(result.Value.rewards);
		Assert.Contains(result.Value.rewards[0], wheel.rewards.Keys);
		Assert.Equal(9, result.Value.record.coin.Value);
		Assert.Equal(1, result.Value.record.spinCount);
		lock (Server.Lock) Assert.Equal(9, (int)User["welfare"]["wheel_record"]["1"]["coin"]);
	}
}
