// The settings, profile and system jobs of the main scene, each from a login through the pages the scene opens.
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using SimpleJSON;
using UnityEngine;
using Xunit;

public class SettingsJobTests : MainTestBase
{
	public SettingsJobTests(LoginHost host) : base(host) { }

	JObject SeedUser { get { return (JObject)Server.State["users"][0]; } }

	SettingPage OpenSettings()
	{
		Tap("SettingButton");
		Until(() => Pm._currentDisplayConetentLayer is SettingPage && !Pm.isChanging);
		return (SettingPage)Pm._currentDisplayConetentLayer;
	}

	static T Popup<T>() where T : PopupPageContainer
	{
		T popup = Pm.popUpPageList.OfType<T>().LastOrDefault();
		Engine.Step();
		return popup;
	}

	static JSONNode SavedSetting { get { return JSON.Parse(File.ReadAllText(Config.PersistentConfigPath)); } }

	[Fact]
	public void SettingsChangeVolumesAndFpsShowCreditsAndOpenTheItemBackpack()
	{
		EnterMain();
		SettingPage page = OpenSettings();
		Assert.True(Msc.isShowingSetting);

		// a finger at 0.35 along the music slider: the music follows at once; the setting is saved a second after the
		// last change (after the login's music fade, which ends at the volume it began with)
		Engine.Run(1f);
		Tap("MusicVolumeSlider 0.35");
		Assert.Equal(0.35f, SoundManger.SharedInstance._bgmAudioSource.volume, 3);
		Engine.Run(1.5f);
		Assert.Equal(0.35f, SavedSetting[ConfigKey.kLocalSettingBGM].AsFloat, 3);

		// 60 fps (a new player's) and 30 fps in turn, the switch showing its side
		Tap("PerformanceBtn");
		Assert.Equal(30, Application.targetFrameRate);
		Assert.Equal("Switch_L", page.PerformanceBtn.GetComponent<UISprite>().spriteName);

		// the credits come over the page and go after their fade
		Tap("creditButton");
		Transform credits = page.transform.Find("CreditPage(Clone)");
		Engine.Run(1.2f);
		Assert.False(credits.GetComponent<CreditPage>().mask.activeSelf);
		Tap("CreditPage(Clone)/CloseButton");
		Engine.Run(1.2f);
		Assert.Null(page.transform.Find("CreditPage(Clone)"));

		Tap("ItemBackpackButton");
		Until(() => Pm._currentDisplayConetentLayer is ItemBackpackPage && !Pm.isChanging);
		Do("back");
		Until(() => Pm._currentDisplayConetentLayer == page);

		// opened again the page shows both kept; a second tap, then the reset, turn the switch back; the reset's music
		Tap("MainTab");
		page = OpenSettings();
		Assert.Equal(0.35f, page.MusicVolumeSlider.value, 3);
		UISprite fps = page.PerformanceBtn.GetComponent<UISprite>();
		Assert.Equal("Switch_L", fps.spriteName);
		Tap("PerformanceBtn");
		Assert.Equal("Switch_R", fps.spriteName);
		Assert.Equal(60, Application.targetFrameRate);
		Tap("PerformanceBtn");
		Tap("ResetVolumeButton");
		Assert.Equal("Switch_R", fps.spriteName);
		Assert.Equal(0.8f, page.MusicVolumeSlider.value, 3);
	}

	[Fact]
	public void NotificationTogglesCancelTheirRemindersAndTheBattleOptionsSaveOnlyOnChange()
	{
		EnterMain();
		OpenSettings();
		UTNotifications.Manager m = NotificationManager.UINM;
		Config.Notification_FREE_GACHA = true;
		Config.Notification_DAILY_LOGIN = true;
		Config.Notification_END_EXPLORE = true;
		m.Cancelled.Clear();
		Engine.Run(2.1f);	// the page's popups open two seconds apart at most

		// the free draw and explore reminders off: saved, and their reminders cancelled
		Tap("NotificationButton");
		PushNotificationPopupPage notify = Popup<PushNotificationPopupPage>();
		Tap(notify._freeDrawSwitch.name);
		Tap(notify._exploreSwitch.name);
		Tap("closeButton");
		Engine.Step();
		Assert.False(Config.Notification_FREE_GACHA);
		Assert.False(SavedSetting["notification_free_gacha"].AsBool);
		Assert.Equal(new[] { 5, 6, 7 }, m.Cancelled.Where(id => id >= 5 && id <= 7).Take(3));
		Assert.Contains(29, m.Cancelled);	// the explore reminder's id
		// the reminder keeper starts: the daily ones are scheduled, the free draw's is not
		Engine.Step();
		Assert.Contains(m.Scheduled, n => n.id >= 11 && n.id <= 17);
		Assert.DoesNotContain(m.Scheduled, n => n.id == 5);

		// the battle options: closed unchanged nothing is written; a change is saved
		File.Delete(Config.PersistentConfigPath);
		Engine.Run(2.1f);
		Tap("BattleConfigButton");
		Popup<BattleConfigurePopupPage>();
		Tap("closeButton");
		Engine.Step();
		Assert.False(File.Exists(Config.PersistentConfigPath));
		bool petAnimation = Config.Notification_SHOW_PET_SKILL_ANI;
		Engine.Run(2.1f);
		Tap("BattleConfigButton");
		BattleConfigurePopupPage options = Popup<BattleConfigurePopupPage>();
		Tap(options.btnSkipPetAni.name);
		Tap("closeButton");
		Engine.Step();
		Assert.Equal(!petAnimation, Config.Notification_SHOW_PET_SKILL_ANI);
		Assert.True(File.Exists(Config.PersistentConfigPath));
	}

	[Fact]
	public void ABadGiftCodeIsRefusedAndAGuestBindsAnAccount()
	{
		GuestToQuickLogin();
		EnterGame();
		Until(() => Msc != null && Pm != null && Pm._currentDisplayConetentLayer is MainPageController && !Pm.isChanging);
		SettingPage page = OpenSettings();

		// the code needs its ten characters; the server refuses an unknown one and the field is cleared
		Tap("giftCodeButton");
		Until(() => Pm._currentDisplayConetentLayer is GiftCodeInputPage && !Pm.isChanging);
		Type("_inputField", "BADCODE");
		Assert.StartsWith("nothing to touch", Do("tap claimButton"));
		Type("_inputField", "BADCODE12345");
		Assert.Equal("BADCODE123", GameObject.Find("_inputField").GetComponent<UIInput>().value);
		Tap("claimButton");
		Until(() => Utility.lastAlert != null);
		Assert.Equal("The gift code is not valid", Utility.lastAlert.messageLabel.text);
		Assert.Equal("", GameObject.Find("_inputField").GetComponent<UIInput>().value);
		Tap("okButton");
		Assert.StartsWith("nothing to touch", Do("tap claimButton"));
		Do("back");
		Until(() => Pm._currentDisplayConetentLayer == page && !Pm.isChanging);

		// a guest's account is not bound; binding Google shows it bound
		Tap("accountBindingButton");
		AccountBindingPopupPage binding = Popup<AccountBindingPopupPage>();
		Assert.Equal("accountNotBind", binding.status.text);
		Tap("googleGamesIcon");
		Assert.Equal("accountIsBind", binding.status.text);
		Assert.False(binding.facebookIcon.gameObject.activeSelf);
	}

	[Fact]
	public void TheProfileShowsThePlayerAndRenamesWithARandomNameButNotAnEmptyOrOversizedOne()
	{
		EnterMain();
		int gems = MainGameController.RunningGame.playerInfo.GemsAmount;
		Tap("ProfileButton");
		PlayerProfile profile = Msc.pageProfile.GetComponent<PlayerProfile>();
		Assert.Equal("Seeker", profile.info.playerName.text);
		Assert.Equal("1001", profile.info.playerUID.text);
		Assert.Equal("PetIcon_1001", profile.info.leaderIcon.name);	// the leader, serial 2

		Tap("RenameButton");
		ProfileRename rename = profile.rename;
		Assert.Equal("Seeker", rename.inputField.value);

		// an empty name: the server refuses it, nothing is paid and the popup stays on its edit step
		Type("inputField", "");
		Tap("btnRename");
		Tap("btnConfirm");
		Until(() => !APIRequester.Instance.isCalling);
		Engine.Step();
		Assert.True(rename.panelRename.gameObject.activeSelf);
		lock (Server.Lock) Assert.Equal("Seeker", (string)SeedUser["display_name"]);
		Tap("okButton");

		Tap("RandomNameButton");
		string name = rename.inputField.value;
		Assert.False(string.IsNullOrEmpty(name));
		Tap("btnRename");
		Assert.Equal(name, rename.newName.text);
		Tap("btnConfirm");
		Until(() => NavBar.shardedNavBar.navTopBar.playerName.text == name);
		Assert.Equal(name, profile.info.playerName.text);
		Assert.Equal(gems - GameServer.RenameCost, MainGameController.RunningGame.playerInfo.GemsAmount);
		lock (Server.Lock)
		{
			Assert.Equal(name, (string)SeedUser["display_name"]);
			Assert.Equal(gems - GameServer.RenameCost, (int)SeedUser["gems"]);
		}

		// the profile opened again says the new name, and a second rename starts at its edit step
		Until(() => !rename.gameObject.activeSelf);
		Tap("CloseButton");
		Tap("ProfileButton");
		Assert.Equal(name, profile.info.playerName.text);
		Tap("RenameButton");
		Assert.Equal(name, rename.inputField.value);
		Assert.True(Shown("btnRename"));
		Assert.False(Shown("btnConfirm"));

		// a name too long is not sent (not the earlier name again, for its gems): back to the edit step
		Type("inputField", "ABCDEFGHIJKLMNOPQ");
		Tap("btnRename");
		Tap("btnConfirm");
		Engine.Step();
		Assert.True(rename.panelRename.gameObject.activeSelf);
		lock (Server.Lock) Assert.Equal(gems - GameServer.RenameCost, (int)SeedUser["gems"]);
	}

	[Fact]
	public void AnErrorIsKeptForTheNextStartWhichUploadsIt()
	{
		EnterMain();
		GameLog log = GameLog.Instance;
		Until(() => !log.isUploading);
		Debug.LogError("boom in the menu");
		Assert.True(File.Exists(log.fileException));

		// the next start sends the kept log with the account it was written for, then drops the file
		UnityEngine.Object.Destroy(log.gameObject);
		Engine.Step();
		log = GameLog.Instance;
		Until(() => Logs("log/crash").Count == 1 && !log.isUploading);
		JSONNode sent = JSON.Parse((string)Logs("log/crash")[0]["log"]);
		Assert.Equal("1001", sent["user_id"].Value);
		Assert.Equal("SVA", sent["prefix"].Value);
		Assert.Contains("boom in the menu", sent["error_msg"].Value);
		Assert.False(File.Exists(log.fileException));
	}
}
