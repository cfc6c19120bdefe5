// The welfare events on a logged-in main scene, through the device against the server stand-in: the welfare page
// and each of its sub-pages (first-week sign-in, growing pack with its purchase and its pack buyers' tiers, daily
// top-up, item exchange, double exp hidden), the seven-day mission, the main page's event banners, the
// online-time reward and the wheel of fortune.
using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using SimpleJSON;
using UniRx;
using UnityEngine;
using Xunit;

/// <summary>
/// The welfare events' tests: each logs in to the main scene as the example builds it and reaches the event pages
/// as a player does, through the device (the main page's banners and buttons).
/// </summary>
public abstract class WelfareTestBase : MainTestBase
{
	protected WelfareTestBase(LoginHost host) : base(host) { }

	protected static PlayerData Me { get { return MainGameController.RunningGame.playerInfo; } }

	protected JObject User { get { return (JObject)Server.State["users"].First(u => (string)u["user_id"] == "1001"); } }

	protected int ServerGems { get { lock (Server.Lock) return (int?)User["gems"] ?? 0; } }

	/// <summary>A tap on that object (by its path).</summary>
	protected static void Tap(Component c)
	{
		string path = c.name;
		for (Transform t = c.transform.parent; t != null; t = t.parent) path = t.name + "/" + path;
		Tap(path);
	}

	/// <summary>Taps the welfare banner of the main page: the welfare page, on its first page with news.</summary>
	protected WelfarePage OpenWelfare()
	{
		Tap("Marquee(Clone)1");
		WelfarePage page = null;
		Until(() => (page = Pm._currentDisplayConetentLayer as WelfarePage) != null && page.which != null && page.catalogBox.enabled && !Pm.isChanging);
		Engine.Run(0.5f);
		return page;
	}

	/// <summary>Opens the welfare page until it opens on the sub-page of that type (each is news until seen, in the bar's order).</summary>
	protected T OpenWelfareOn<T>() where T : WelfareSub
	{
		for (WelfarePage page = OpenWelfare(); ; page = OpenWelfare())
		{
			if (page.which is T) return (T)page.which;
			Do("back");
			Until(() => Pm._currentDisplayConetentLayer is MainPageController && !Pm.isChanging);
		}
	}

	/// <summary>Taps the main page's seven-day mission button: its page with the first day's quests.</summary>
	protected SevenDayMissionPage OpenSevenDay()
	{
		EnterMain();
		Tap("SevenDayMissionButton");
		SevenDayMissionPage page = null;
		Until(() => (page = Pm._currentDisplayConetentLayer as SevenDayMissionPage) != null && page.MissionGrid.transform.childCount > 0);
		return page;
	}

	/// <summary>The text of the alert box, then a tap on its OK button.</summary>
	protected static string Ok()
	{
		Until(() => Utility.lastAlert != null);
		string text = Utility.lastAlert.messageLabel.text;
		Tap("okButton");
		return text;
	}
}

public class WelfareJobTests : WelfareTestBase
{
	// the seed's player starts these jobs with no gems (their counts are read from 0)
	public WelfareJobTests(LoginHost host) : base(host) { lock (Server.Lock) Server.State["users"][0]["gems"] = 0; }

	[Fact]
	public void WelfarePage_OpensOnTheFirstPageWithNews_DoubleExpStaysHidden()
	{
		EnterMain();
		Assert.IsType<Welfare_FirstWeek>(OpenWelfare().which);
		Do("back");
		WelfarePage page = OpenWelfare();	// the first week was seen: the growing pack is the first news

		Assert.IsType<Welfare_GrowingPack>(page.which);
		Assert.Equal(new[] { "Welfare_FirstWeek", "Welfare_GrowingPack", "Welfare_DailyTopup", "Welfare_ExchangeItem" }, page.catalogActive.Select(c => c.GetType().Name));
		Assert.Equal(8, page.catalogButtons.Count);	// cloned round to fill the looping bar
		Assert.Equal(page.catalogButtons[0].which, page.catalogButtons[4].which);
		Assert.True(PlayerPrefs.HasKey("Welfare2"));
	}

	[Fact]
	public void Catalog_ATapOnANeighbourOrAnArrowStepsTheBar_AcrossTheSeamToo_AndShowsThatSubPage()
	{
		EnterMain();
		WelfarePage page = OpenWelfare();
		// first the seam, from the first slot to the last (HBtn, the exchange's second button) and back
		foreach (var step in new[] { Tuple.Create("HBtn", typeof(Welfare_ExchangeItem)), Tuple.Create("ABtn", typeof(Welfare_FirstWeek)),
			Tuple.Create("BBtn", typeof(Welfare_GrowingPack)), Tuple.Create("CBtn", typeof(Welfare_DailyTopup)),
			Tuple.Create("CatLeftButton", typeof(Welfare_GrowingPack)), Tuple.Create("ABtn", typeof(Welfare_FirstWeek)) })
		{
			Tap(step.Item1);
			Until(() => page.which.GetType() == step.Item2 && page.catalogBox.enabled);
		}
	}

	[Fact]
	public void FirstWeek_SignsTheNextDay_OnceADay()
	{
		EnterMain();
		Welfare_FirstWeek week = OpenWelfareOn<Welfare_FirstWeek>();
		SignRewardElement[] rows = week.GetComponentsInChildren<SignRewardElement>();
		Assert.Equal(8, rows.Length);	// seven days and the final reward
		SignRewardElement next = rows.Single(r => r.data.isNext);
		Assert.Equal(1, next.data.day.Value);
		Assert.True(Welfare_FirstWeek.HadNew());

		Tap(next.m_BtnModule.Btn);
		Until(() => Me.signInRecord["99"].count == "1");

		rows = week.GetComponentsInChildren<SignRewardElement>();
		Assert.Equal(new[] { 2, 3, 4, 5, 6, 7, 8, 1 }, rows.Select(r => r.data.day.Value));	// claimed days go last
		Assert.True(rows.Last().data.isClaimed);
		Assert.DoesNotContain(rows, r => r.data.isNext);	// signed today
		Assert.False(Welfare_FirstWeek.HadNew());
		Assert.Equal(10, ServerGems);
	}

	[Fact]
	public void GrowingPack_UnpaidPurchaseIsCancelled_APaidOneLetsReachedLevelsBeClaimed()
	{
		EnterMain();
		Welfare_GrowingPack pack = OpenWelfareOn<Welfare_GrowingPack>();
		LevelRewardElement[] rows = pack.GetComponentsInChildren<LevelRewardElement>();
		Assert.Equal(new[] { 5, 10, 20, 40 }, rows.Select(r => r.data.TotalCount));
		Assert.Equal(new[] { true, true, false, false }, rows.Select(r => r.m_BtnModule.Btn.isEnabled));
		Tap(rows[0].m_BtnModule.Btn);
		Assert.Equal("packageGrowBuy", Ok());	// not bought: a notice, no claim

		Tap("buyButton");
		Assert.True(pack.isPurchase);
		Until(() => !pack.isPurchase, 20f);
		lock (Server.Lock) Assert.Equal("cancelled", (string)Server.State["orders"].Single()["status"]);
		Assert.False(pack.hasPurchase);

		QuasaRiaDK.TestAnswerPaid = true;
		try
		{
			Tap("buyButton");
			Until(() => pack.hasPurchase, 20f);
		}
		finally { QuasaRiaDK.TestAnswerPaid = false; }
		Until(() => pack.page.which == pack && pack.page.catalogBox.enabled);
		Engine.Run(0.5f);
		Assert.False(pack.buyButton.gameObject.activeSelf);

		Tap(pack.GetComponentsInChildren<LevelRewardElement>().First(r => r.data.TotalCount == 10).m_BtnModule.Btn);
		Until(() => pack.GetComponentsInChildren<LevelRewardElement>().Any(r => r.data.Status == LevelMissionData.MissionStatus.Collected));
		lock (Server.Lock) Assert.Equal("2", (string)User["sections"]["package/growth_record"]["user_package_growth_record"]["reward_data_1"]);
		Assert.Equal(1000, ServerGems);
		Assert.Equal(new[] { 5, 20, 40, 10 }, pack.GetComponentsInChildren<LevelRewardElement>().Select(r => r.data.TotalCount));
	}

	[Fact]
	public void GrowingPack_BuyersTiers_ShowTheCountAndClaimAReachedTier()
	{
		EnterMain();
		Welfare_GrowingPack pack = OpenWelfareOn<Welfare_GrowingPack>();
		Until(() => pack.ServerBounesBtnGroup.gameObject.activeSelf);
		Tap("ShowServerBounesBtn");
		SpendingRewardElement[] tiers = pack.ServerBounesScrollModule.GetComponentsInChildren<SpendingRewardElement>();
		Assert.Equal(new[] { 10, 100, 1000 }, tiers.Select(t => t.data.howMuch.Value));
		Assert.All(tiers, t => Assert.Equal(120, t.data.paid));
		Assert.Equal(new[] { true, true, false }, tiers.Select(t => t.m_BtnModule.Btn.isEnabled));

		Tap(tiers[1].m_BtnModule.Btn);
		Until(() => pack.ServerBounesScrollModule.GetComponentsInChildren<SpendingRewardElement>().Last().data.isClaimed);
		Assert.Equal(new[] { 10, 1000, 100 }, pack.ServerBounesScrollModule.GetComponentsInChildren<SpendingRewardElement>().Select(t => t.data.howMuch.Value));
		Assert.Equal(2u, Me.globalRewardProgress[5].progress1);
		Assert.Equal(100, ServerGems);
		Assert.Equal(100, Me.GemsAmount);
	}

	[Fact]
	public void DailyTopup_ShowsTheDaysReached_AndClaimsAReachedOne()
	{
		EnterMain();
		Welfare_DailyTopup topup = OpenWelfareOn<Welfare_DailyTopup>();
		Assert.Equal(new[] { RewardBoxModule.RewardBoxState.Opened, RewardBoxModule.RewardBoxState.Reached, RewardBoxModule.RewardBoxState.Closed, RewardBoxModule.RewardBoxState.Closed, RewardBoxModule.RewardBoxState.Closed },
			topup.rewardBoxes.Select(b => b.BoxState));
		Assert.Equal("dailyTopup_today", topup.selectedQuestTitle.text);	// today is day 2 (topped up already)
		Assert.Equal("1/01 00:00 - 12/31 00:00", topup.timeSlot.text);
		Assert.Equal(new[] { "100/100", "150/500" }, topup.topupMissions.Select(m => m.m_Progress.text));

		Tap("claimBtn");
		Until(() => topup.rewardBoxes[1].BoxState == RewardBoxModule.RewardBoxState.Opened);
		Assert.True(topup.claimedIcon.gameObject.activeSelf);
		Assert.False(topup.claimBtn.activeSelf);
		Assert.True(topup.HadNewNotification());	// the first total target is reached

		Tap(topup.topupMissions[0].m_BtnModule.Btn);
		Until(() => topup.topupMissions[0].data.isClaimed);
		Assert.False(topup.HadNewNotification());
		Assert.Equal(160, ServerGems);
	}

	[Fact]
	public void ExchangeItem_TakesTheCostItems_UpToItsLimit()
	{
		EnterMain();
		Welfare_ExchangeItem exchange = OpenWelfareOn<Welfare_ExchangeItem>();
		ExchangeItemElement[] rows = exchange.GetComponentsInChildren<ExchangeItemElement>();
		Assert.Equal(new[] { 1, 2 }, rows.Select(r => r.data.SettingId));	// the one with enough items first
		Assert.Equal("2/2", rows[0].m_Cost.text);
		Assert.False(rows[1].m_BtnModule.Btn.isEnabled);	// 5 of 10 items
		Assert.True(Welfare_ExchangeItem.HadNew());

		Tap(rows[0].m_BtnModule.Btn);
		Until(() => exchange.GetComponentsInChildren<ExchangeItemElement>().Any(r => r.data.IsClaimed()));
		Assert.Equal(new[] { 2, 1 }, exchange.GetComponentsInChildren<ExchangeItemElement>().Select(r => r.data.SettingId));	// done goes last
		Assert.False(Welfare_ExchangeItem.HadNew());
		lock (Server.Lock) Assert.Equal(0, (int)User["items"].First(i => (int)i["item_id"] == 7)["count"]);
		Assert.Equal(0, Me.itemDict["7"].ItemQTY);	// as the item backpack shows it
		Assert.Equal(50, ServerGems);
	}

	static SevenDayQuestCell_v2[] Quests(SevenDayMissionPage page) { return page.MissionGrid.GetComponentsInChildren<SevenDayQuestCell_v2>(); }

	[Fact]
	public void SevenDayMission_ClaimsADaysQuest_ADayIsChosen_ALockedDaysClaimIsRefused()
	{
		SevenDayMissionPage page = OpenSevenDay();
		Assert.Equal("1/7", page.claimAllProgressLabel.text);
		Assert.False(page.claimAllMissionDoneButton.isEnabled);
		SevenDayQuestCell_v2[] cells = Quests(page);
		Assert.Equal(2, cells.Length);
		Assert.True(page.DayNotice[0].gameObject.activeSelf);

		Tap(cells[1].m_ClaimBtnModule.Btn);	// the cells share a name: a tap reaches the last one showing its claim button
		Until(() => !cells[1].m_ClaimBtnModule.gameObject.activeSelf);
		Tap(cells[0].m_ClaimBtnModule.Btn);
		Until(() => !cells[0].m_ClaimBtnModule.gameObject.activeSelf);
		Assert.True(cells[0].finishIcon.gameObject.activeSelf);
		Assert.Equal(20, ServerGems);

		Tap("1");	// day 2
		Until(() => Quests(page).All(c => c != cells[1]));
		Assert.False(page.DaySelectButtons[1].isEnabled);
		Assert.Equal(new[] { "1/2", "0/1" }, Quests(page).Select(c => c.m_Progress.text));
		Assert.DoesNotContain(Quests(page), c => c.m_ClaimBtnModule.gameObject.activeSelf);

		Tap("3");	// day 4 opens tomorrow: its quest reached already, but not claimed yet
		Assert.True(page.DaySelectMask[3].gameObject.activeSelf);
		Until(() => Quests(page).Any(c => c.m_ClaimBtnModule.gameObject.activeSelf));
		Tap(Quests(page).First(c => c.m_ClaimBtnModule.gameObject.activeSelf).m_ClaimBtnModule.Btn);
		Assert.Equal("The day is not open yet", Ok());
		Assert.Equal(20, ServerGems);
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
		SevenDayMissionPage page = OpenSevenDay();
		Assert.Equal("claim_reward", page.claimAllProgressLabel.text);
		Assert.True(page.claimAllMissionDoneButton.isEnabled);

		Tap("claimAllMissionDoneButton");
		Until(() => page.claimAllCollectedIcon.gameObject.activeSelf);
		Assert.False(page.claimAllMissionDoneButton.isEnabled);
		lock (Server.Lock) Assert.Equal(1, (int)User["welfare"]["event_quest"]["700"]["status"]);
	}

	[Fact]
	public void EventBanners_TurnEveryFiveSeconds_TheWelfareAndSummonBannersOpenTheirPages()
	{
		EnterMain();
		MainPageEventMarquee m = Msc.pageMain.GetComponent<MainPageController>().eventMarquee;
		Assert.Equal(3, m.marquees.Count);
		Assert.All(m.marquees, b => Assert.True(b.gameObject.activeSelf));
		Assert.Equal("Dot_On", m.points[0].spriteName);
		Assert.StartsWith("battleBeforeEndTime", m.marquees[0].timer.text);
		Engine.Run(5.5f);
		Assert.Equal("Dot_On", m.points[1].spriteName);
		Engine.Run(5f);
		Assert.Equal("Dot_On", m.points[2].spriteName);

		Assert.IsType<Welfare_FirstWeek>(OpenWelfare().which);
		Do("back");
		Until(() => Pm._currentDisplayConetentLayer is MainPageController && !Pm.isChanging);
		Tap("Marquee(Clone)2");
		Until(() => Pm._currentDisplayConetentLayer is SummonPageController && !Pm.isChanging);
	}

	[Fact]
	public void MallBanner_OpensTheGemShop()
	{
		EnterMain();
		Tap("Marquee(Clone)3");
		ShopController shop = Msc.pageShop.GetComponent<ShopController>();
		Until(() => Pm._currentDisplayConetentLayer == shop && !Pm.isChanging && shop.coSwap == null);
		Assert.False(shop.atShopMenu);
		Assert.Equal(-640f, shop.contentContainer.transform.localPosition.x);
	}

	/// <summary>Runs frames in real time until the condition holds (an answer on the socket).</summary>
	static void UntilAnswered(Func<bool> condition)
	{
		for (int i = 0; i < 300 && !condition(); i++) { System.Threading.Thread.Sleep(20); Engine.Step(); }
		Assert.True(condition(), "no answer on the socket");
	}

	[Fact]
	public void OnlineReward_IsClaimedWhenDue_AndRefusedEarlyWithTheTimeLeft()
	{
		EnterMain();
		GameObject button = Msc.pageMain.GetComponent<MainPageController>().onlineRewardButton;
		Assert.True(button.activeSelf);
		Tap("onlineRewardButton");	// 15 of 10 minutes online
		UntilAnswered(() => OnlineRewardManager.instance.GetEventStatus("1").completedStep == 1);
		Assert.Equal(5, Me.GemsAmount);
		Assert.Equal(5, ServerGems);
		Ok();

		Tap("onlineRewardButton");	// the next step takes 30 minutes
		UntilAnswered(() => Engine.Roots().SelectMany(r => r.GetComponentsInChildren<PopupAlert>()).Any());
		Assert.Matches("^remain:00:(30:00|29:5\\d)$", Engine.Roots().SelectMany(r => r.GetComponentsInChildren<PopupAlert>()).Last().label.text);
		Assert.Equal(1, OnlineRewardManager.instance.GetEventStatus("1").completedStep);
		Assert.Equal(5, ServerGems);

		lock (Server.Lock)	// half an hour on
		{
			JToken status = User["welfare"]["online_status"]["1"];
			status["counted_at"] = (long)status["counted_at"] - 1800;
			User["signed_in_at"] = (long)User["signed_in_at"] - 1800;
		}
		Tap("onlineRewardButton");
		UntilAnswered(() => OnlineRewardManager.instance.GetEventStatus("1").completedStep == 2);
		Assert.Equal(15, ServerGems);
	}

	/// <summary>The where-to-get list of the pet's fragments (its detail from the team tab's pets): a tap on its one route, the page it opens.</summary>
	T FollowPetsRoute<T>(string petId) where T : PageControllerBase
	{
		Until(() => RedirectSetting.SharedSetting.PetFragment.ContainsKey(petId));
		Tap("TeamTab");
		Until(() => Shown("SummonButton"));
		Tap("SummonButton");
		Until(() => Shown("PetIcon_" + petId));
		Tap("PetIcon_" + petId);
		Until(() => Shown("btn_getWay"));
		Tap("btn_getWay");
		Tap("[Z]");
		T page = null;
		Until(() => (page = Pm._currentDisplayConetentLayer as T) != null && !Pm.isChanging && !APIRequester.Instance.isCalling);
		Tap("PetRedirectPopup/closeButton");
		return page;
	}

	int ServerWheelCoins { get { lock (Server.Lock) return (int)User["welfare"]["wheel_record"]["1"]["coin"]; } }

	[Fact]
	public void Wheel_ARouteOpensIt_ItsSpinsTakeTheirCoins_ASpinWithTooFewIsRefused()
	{
		EnterMain();
		WheelPage wheel = FollowPetsRoute<WheelPage>("1012");
		Assert.Equal("10", wheel.coinLabel.text);
		Tap("SpinButton");
		Until(() => wheel.coinLabel.text == "9");
		Ok();	// the reward won
		Tap("MultiSpinButton");
		Until(() => wheel.coinLabel.text == "0");
		Assert.Equal(10, Ok().Split('\n').Length);	// ten rewards
		Tap("SpinButton");
		Assert.True(Alerted("notEnough"));
		lock (Server.Lock) Assert.Equal(11, (int)User["welfare"]["wheel_record"]["1"]["spin_count"]);
	}

	[Fact]
	public void WheelShop_ARouteOpensIt_APackIsBoughtWithGemsUpToItsLimit_TooFewGemsAreRefused()
	{
		lock (Server.Lock) User["gems"] = 42;
		EnterMain();
		WheelShopPage shop = FollowPetsRoute<WheelShopPage>("1001");
		Until(() => Shown("Cell1"));
		Tap("Cell1");	// 10 coins for 40 gems, once
		Ok();
		Until(() => shop.coinLabel.text == "20");
		Assert.Equal(2, ServerGems);
		Assert.Equal(2, Me.GemsAmount);
		Assert.Equal(20, ServerWheelCoins);

		Tap("Cell1");
		Until(() => Alerted("sellout"));
		Tap("Cell0");	// 1 coin for 5 gems
		Ok();
		Assert.Equal("gemNotEnough", Ok());
		Assert.Equal(20, ServerWheelCoins);
	}
}
