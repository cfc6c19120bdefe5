// The main scene's jobs, each from a login through MainSceneController as the example joins it.
using System;
using Newtonsoft.Json.Linq;
using SimpleJSON;
using UnityEngine;
using Xunit;

public class MainJobTests : MainTestBase
{
	public MainJobTests(LoginHost host) : base(host) { }

	JObject SeedUser { get { return (JObject)Server.State["users"][0]; } }

	PlayerData Me { get { return MainGameController.RunningGame.playerInfo; } }

	void UntilPage<T>() { Until(() => Pm._currentDisplayConetentLayer is T && !Pm.isChanging); }

	[Fact]
	public void ALockedTabTellsWhy()
	{
		// summon waits for the first battle
		lock (Server.Lock) ((JObject)SeedUser["meta"]["completed_battle_id"]).Remove("14");
		EnterMain();
		Tap("SummonTab");
		Assert.Equal(MenuPageEnum.Main, Msc.currentPage);
		Assert.Equal(Msc.lockSummon.Tips, GameObject.Find("PopupAlert").GetComponent<UILabel>().text);
	}

	[Fact]
	public void TheMainTabAndTheBackKeyLeadToTheMainPage()
	{
		EnterMain();
		// from another tab's page by the main tab, and by the back key
		Tap("TeamTab");
		Until(() => Msc.currentPage == MenuPageEnum.Team && !Pm.isChanging);
		Tap("MainTab");
		UntilPage<MainPageController>();
		Tap("TeamTab");
		Until(() => Msc.currentPage == MenuPageEnum.Team && !Pm.isChanging);
		Do("back");
		UntilPage<MainPageController>();

		// a page over the main page: the main tab again pops back to it
		Tap("MailButton");
		UntilPage<MailBoxPage>();
		Tap("MainTab");
		UntilPage<MainPageController>();
		Assert.Single(Pm.navPagesList);
	}

	[Fact]
	public void AtTheEliteBattleStepTheMainTabStaysLocked()
	{
		lock (Server.Lock) SeedUser["meta"]["tutorial_step_record"] = ((string)SeedUser["meta"]["tutorial_step_record"]).Replace("\"Stage3EliteBattle\":\"True\",", "");
		EnterMain();
		Assert.Equal(TutorialStepID.Stage3EliteBattle, TutorialManager.CurrentTutorial.CurrentTutorialStep());
		Tap("TeamTab");
		Until(() => Msc.currentPage == MenuPageEnum.Team && !Pm.isChanging);
		Tap("MainTab");
		Assert.Equal(MenuPageEnum.Team, Msc.currentPage);
	}

	[Fact]
	public void BackKeyClosesWhatIsOnTopThenAsksToQuit()
	{
		EnterMain();
		Tap("MailButton");
		UntilPage<MailBoxPage>();

		Do("back");
		Assert.IsType<MainPageController>(Pm._currentDisplayConetentLayer);

		Do("back");
		Assert.NotNull(Utility.lastAlert);
		Assert.StartsWith("no such object", Do("tap rewardIcon"));   // an alert with no reward shows none
		Do("back");
		Assert.Null(Utility.lastAlert);
		Assert.False(Application.quitRequested);
	}

	[Fact]
	public void BackKeySkipsTheStoryThenClosesTheAlertThenTheProfileThenThePopup()
	{
		EnterMain();
		Tap("ProfileButton");
		Tap("ProgressButton");
		Until(() => Pm.popUpPageList.Count == 1);
		Utility.ShowAlertMessageBox("t", "m");
		// a story over the menus, as the chapter map plays one: the key skips it whole, then what it waited for runs
		bool after = false;
		Msc.storyPlayer.SetAfter(() => after = true);
		Msc.storyPlayer.Show(JSON.Parse("{\"pages\":[{\"text\":\"one\"},{\"text\":\"two\"}]}"));
		Assert.True(StoryPlayer.isShow && Msc.storyPlayer.gameObject.activeSelf);
		Do("back");
		Assert.True(after);
		Assert.False(StoryPlayer.isShow || Msc.storyPlayer.gameObject.activeSelf);
		Assert.NotNull(Utility.lastAlert);
		Do("back");
		Assert.Null(Utility.lastAlert);
		Assert.Single(Pm.popUpPageList);
		Do("back");
		Assert.Single(Pm.popUpPageList);   // the profile went first
		Do("back");
		Until(() => Pm.popUpPageList.Count == 0);
	}

	[Fact]
	public void NewPlayersFirstFingerPointsAtTheChapterThenTheMapTakesOver()
	{
		lock (Server.Lock) SeedUser["meta"]["completed_battle_id"] = new JObject();
		EnterMain();
		MainPageController main = (MainPageController)Pm._currentDisplayConetentLayer;
		Assert.Same(main.chapterButton, Pm.TutorialControl.Target);
		Assert.Equal(1, MainGameController.RunningGame.playerInfo.localSetting.CurrentTutorialID);

		Tap("chapterButton");
		Until(() => Pm._currentDisplayConetentLayer is ChapterMap && !Pm.isChanging);
		ChapterMap map = (ChapterMap)Pm._currentDisplayConetentLayer;
		Until(() => map._stageIcons[0].transform.Find("_iconSprite").GetComponent<UISprite>().spriteName == "Button_MapPoint");   // the map's own step: its first stage
		Assert.Same(map._stageIcons[0].GetComponent<UIWidget>(), Pm.TutorialControl.Target);
	}

	[Fact]
	public void MailPollAddsOnlyNewMails()
	{
		EnterMain();
		JObject mail = new JObject { ["mail_id"] = 7, ["title"] = "Hello", ["attachment_list"] = new JArray(new JObject { ["asset_type"] = 1, ["asset_id"] = "gem", ["value"] = 50 }) };
		lock (Server.Lock) SeedUser["sections"]["mail/new"] = new JObject { ["new_mail_list"] = new JArray(mail) };

		Engine.Run(180f);
		PlayerData me = MainGameController.RunningGame.playerInfo;
		Until(() => me.MailList.ContainsKey(7));
		Assert.True(MainGameController.RunningGame.m_HasNewMail);
		Assert.Single(me.MailAttachments[7]);

		Tap("MailButton");
		Engine.Run(2f);
		Assert.Single(me.MailAttachments[7]);
	}

	[Fact]
	public void AGiftCodeTypedInFullComesAsAMailWhoseRewardIsClaimedInTheMailbox()
	{
		EnterMain();
		int gems = Me.GemsAmount;
		Tap("SettingButton");
		UntilPage<SettingPage>();
		Tap("giftCodeButton");
		UntilPage<GiftCodeInputPage>();
		Type("_inputField", "WELCOME100");
		Tap("claimButton");
		Until(() => Utility.lastAlert != null);
		Assert.Equal("claimGiftSuccess", Utility.lastAlert.messageLabel.text);
		Tap("okButton");
		// the poll brings the gift's mail: the mailbox lists it with its reward, and a claim brings the gems
		Until(() => Me.MailList.Count == 1);
		Do("back");
		Do("back");
		UntilPage<MainPageController>();
		Tap("MailButton");
		UntilPage<MailBoxPage>();
		Assert.StartsWith("Welcome gift", GameObject.Find("Mail_1").GetComponent<UILabel>().text);
		Tap("Mail_1/claimButton");
		Until(() => Me.GemsAmount == gems + 100);
		Engine.Step();
		Assert.Empty(Me.MailList);
		Assert.False(Shown("Mail_1"));
		Assert.True(Shown("emptyLabel"));
		lock (Server.Lock)
		{
			Assert.Empty(SeedUser["sections"]["mail/new"]["new_mail_list"]);
			Assert.Equal(gems + 100, (int)SeedUser["gems"]);
		}
	}

	[Fact]
	public void DayChangeAsksToLogInAgainAndAStoryLeftOpenGoesWithTheScene()
	{
		EnterMain();
		// a story over the menus (as the chapter map plays one) when the day changes
		Msc.storyPlayer.Show(JSON.Parse("{\"pages\":[{\"text\":\"one\"}]}"));
		GameTime.Instance.nextDayLogin = true;
		Engine.Step();
		Assert.True(MainSceneController.goRelogin);
		Tap("okButton");
		Until(() => ActiveScene == LoginScenes.Login);
		Assert.False(MainSceneController.goRelogin);
		Assert.True(LoginManager.AUTO_LOGIN);
		// the login goes on by itself; the new main scene opens its main page
		Until(() => Msc != null && Pm != null && Pm._currentDisplayConetentLayer is MainPageController, 20f);
		LoginManager.AUTO_LOGIN = false;
	}
}
