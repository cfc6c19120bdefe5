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

	[Fact]
	public void BottomTabsKeepTheirLocksAndARepeatTapGoesBackToTheRoot()
	{
		// a player still in the tutorial: the main tab is locked once no step is left
		lock (Server.Lock)
		{
			((JObject)SeedUser["meta"]["completed_battle_id"]).Remove("14");
			SeedUser["meta"]["tutorial_step_record"] = "{}";
		}
		EnterMain();
		Until(() => (int?)SeedUser["login_complete_count"] == 1);

		// summon waits for the first battle: its tab tells why
		Tap("SummonTab");
		Assert.Equal(MenuPageEnum.Main, Msc.currentPage);
		Assert.Equal(Msc.lockSummon.Tips, GameObject.Find("PopupAlert").GetComponent<UILabel>().text);

		MainGameController.RunningGame.playerInfo.MetaNode["completed_battle_id"]["14"]["completed"] = "True";
		Msc.UpdateBottomButton();
		Tap("SummonTab");
		Until(() => !Pm.isChanging);
		Assert.Equal(MenuPageEnum.Summon, Msc.currentPage);
		Assert.Same(Msc.pageSummon, Pm.RootContentLayer.gameObject);
		Assert.False(Msc.pageMain.activeSelf);

		// a page over the main page: the main tab again pops back to it
		Tap("MainTab");
		Until(() => !Pm.isChanging);
		PageControllerBase over = new GameObject("Over").AddComponent<PageControllerBase>();
		Pm.PushNewNavPageLayer(over);
		Until(() => !Pm.isChanging);
		Tap("MainTab");
		Assert.IsType<MainPageController>(Pm._currentDisplayConetentLayer);
		Assert.Single(Pm.navPagesList);
	}

	[Fact]
	public void BackKeyClosesWhatIsOnTopThenAsksToQuit()
	{
		EnterMain();
		PageControllerBase over = new GameObject("Over").AddComponent<PageControllerBase>();
		Pm.PushNewNavPageLayer(over);
		Until(() => !Pm.isChanging);

		Engine.PressBack();
		Engine.Step();
		Assert.IsType<MainPageController>(Pm._currentDisplayConetentLayer);

		Engine.PressBack();
		Engine.Step();
		Assert.NotNull(Utility.lastAlert);
		Engine.PressBack();
		Engine.Step();
		Assert.Null(Utility.lastAlert);
		Assert.False(Application.quitRequested);
	}

	[Fact]
	public void BackKeySkipsTheStoryThenClosesTheAlertThenTheProfileThenThePopup()
	{
		EnterMain();
		GameObject popup = Resources.Load<GameObject>("Prefabs/Test/BackKeyPopup");
		popup.GetComponent<PopupPageContainer>();
		CommonMethod.ShowPopUpPage(popup, false);
		Engine.Step();
		Msc.ShowProfile();
		Utility.ShowAlertMessageBox("t", "m");
		// a story over the menus, as the chapter map plays one: the key skips it whole, then what it waited for runs
		bool after = false;
		Msc.storyPlayer.SetAfter(() => after = true);
		Msc.storyPlayer.Show(JSON.Parse("{\"pages\":[{\"text\":\"one\"},{\"text\":\"two\"}]}"));
		Assert.True(StoryPlayer.isShow && Msc.storyPlayer.gameObject.activeSelf);
		Engine.PressBack();
		Engine.Step();
		Assert.True(after);
		Assert.False(StoryPlayer.isShow || Msc.storyPlayer.gameObject.activeSelf);
		Assert.NotNull(Utility.lastAlert);
		Engine.PressBack();
		Engine.Step();
		Assert.Null(Utility.lastAlert);
		Assert.Single(Pm.popUpPageList);
		Engine.PressBack();
		Engine.Step();
		Assert.Single(Pm.popUpPageList);   // the profile went first
		Engine.PressBack();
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

		MainSceneController.GetMails();
		Engine.Run(2f);
		Assert.Single(me.MailAttachments[7]);
	}

	[Fact]
	public void DayChangeAsksToLogInAgain()
	{
		EnterMain();
		GameTime.Instance.nextDayLogin = true;
		Engine.Step();
		Assert.True(MainSceneController.goRelogin);
		Tap("okButton");
		Until(() => ActiveScene == LoginScenes.Login);
		Assert.False(MainSceneController.goRelogin);
		Assert.True(LoginManager.AUTO_LOGIN);
		LoginManager.AUTO_LOGIN = false;
	}
}
