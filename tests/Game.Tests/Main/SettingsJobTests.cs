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

		// the music follows the slider at once; the setting is saved a second after the last change
		page.MusicVolumeSlider.value = 0.25f;
		page.OnBGMChanged();
		Assert.Equal(0.25f, SoundManger.SharedInstance._bgmAudioSource.volume);
		Engine.Run(1.5f);
		Assert.Equal(0.25f, SavedSetting[ConfigKey.kLocalSettingBGM].AsFloat, 3);

		// 60 fps and 30 fps in turn
		Config.CurrentSetting[ConfigKey.kLocalSettingFPS] = new JSONData(1);
		page.OnPerformanceChanged();
		Assert.Equal(30, Application.targetFrameRate);
		Assert.Equal("Switch_L", page.PerformanceBtn.normalSprite);
		page.OnPerformanceChanged();
		Assert.Equal(60, Application.targetFrameRate);

		// the credits come over the page and go after their fade
		page.onCreditClicked();
		Transform credits = page.transform.Find("CreditPage(Clone)");
		Engine.Run(1.2f);
		Assert.False(credits.GetComponent<CreditPage>().mask.activeSelf);
		credits.GetComponent<CreditPage>().ClosePage();
		Engine.Run(1.2f);
		Assert.Null(page.transform.Find("CreditPage(Clone)"));

		page.onItemBackpackClicked();
		Until(() => Pm._currentDisplayConetentLayer is ItemBackpackPage && !Pm.isChanging);
		Pm.OnBackButtonTapped();
		Until(() => Pm._currentDisplayConetentLayer == page);
	}

	[Fact]
	public void NotificationTogglesCancelTheirRemindersAndTheBattleOptionsSaveOnlyOnChange()
	{
		EnterMain();
		SettingPage page = OpenSettings();
		UTNotifications.Manager m = NotificationManager.UINM;
		Config.Notification_FREE_GACHA = true;
		Config.Notification_DAILY_LOGIN = true;
		m.Cancelled.Clear();
		Engine.Run(2.1f);	// the page's popups open two seconds apart at most

		// the free draw reminders off: saved, and their three reminders cancelled
		page.OnNotificationSetting();
		PushNotificationPopupPage notify = Popup<PushNotificationPopupPage>();
		Tap(notify._freeDrawSwitch.name);
		notify.OnClose();
		Engine.Step();
		Assert.False(Config.Notification_FREE_GACHA);
		Assert.False(SavedSetting["notification_free_gacha"].AsBool);
		Assert.Equal(new[] { 5, 6, 7 }, m.Cancelled.Where(id => id >= 5 && id <= 7));
		// the reminder keeper starts: the daily ones are scheduled, the free draw's is not
		Engine.Step();
		Assert.Contains(m.Scheduled, n => n.id >= 11 && n.id <= 17);
		Assert.DoesNotContain(m.Scheduled, n => n.id == 5);

		// the battle options: closed unchanged nothing is written; a change is saved
		File.Delete(Config.PersistentConfigPath);
		Engine.Run(2.1f);
		page.OnBattleConfig();
		BattleConfigurePopupPage options = Popup<BattleConfigurePopupPage>();
		options.OnClose();
		Engine.Step();
		Assert.False(File.Exists(Config.PersistentConfigPath));
		bool petAnimation = Config.Notification_SHOW_PET_SKILL_ANI;
		Engine.Run(2.1f);
		page.OnBattleConfig();
		options = Popup<BattleConfigurePopupPage>();
		Tap(options.btnSkipPetAni.name);
		options.OnClose();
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
		page.GiftCodeInput();
		Until(() => Pm._currentDisplayConetentLayer is GiftCodeInputPage && !Pm.isChanging);
		GiftCodeInputPage gift = (GiftCodeInputPage)Pm._currentDisplayConetentLayer;
		UIInput input = gift.GetComponentInChildren<UIInput>();
		input.value = "BADCODE";
		Assert.False(gift.claimButton.isEnabled);
		input.value = "BADCODE12345";
		Assert.Equal("BADCODE123", input.value);
		Assert.True(gift.claimButton.isEnabled);
		gift.ClaimGift();
		Until(() => Utility.lastAlert != null);
		Assert.Equal("The gift code is not valid", Utility.lastAlert.messageLabel.text);
		Assert.Equal("", input.value);
		Assert.False(gift.claimButton.isEnabled);
		Tap("okButton");
		Pm.OnBackButtonTapped();
		Until(() => Pm._currentDisplayConetentLayer == page && !Pm.isChanging);

		// a guest's account is not bound; binding Google shows it bound
		page.onAccountBindingClicked();
		AccountBindingPopupPage binding = Popup<AccountBindingPopupPage>();
		Assert.Equal("accountNotBind", binding.status.text);
		binding.BindGoogleGames();
		Assert.Equal("accountIsBind", binding.status.text);
		Assert.False(binding.facebookIcon.gameObject.activeSelf);
	}

	[Fact]
	public void TheProfileShowsThePlayerAndRenamesWithARandomNameButNotAnEmptyOne()
	{
		lock (Server.Lock) SeedUser["gems"] = 250;
		EnterMain();
		Tap("ProfileButton");
		PlayerProfile profile = Msc.pageProfile.GetComponent<PlayerProfile>();
		Assert.Equal("Seeker", profile.info.playerName.text);
		Assert.Equal("1001", profile.info.playerUID.text);
		Assert.Equal("PetIcon_1001", profile.info.leaderIcon.name);	// the leader, serial 2

		profile.info.OnClick_Rename();
		ProfileRename rename = profile.rename;
		Assert.Equal("Seeker", rename.inputField.value);

		// an empty name: the server refuses it, nothing is paid and the popup stays on its edit step
		rename.inputField.value = "";
		rename.OnClick_Yes();
		rename.OnClick_Confirm();
		Until(() => !APIRequester.Instance.isCalling);
		Engine.Step();
		Assert.True(rename.panelRename.gameObject.activeSelf);
		lock (Server.Lock) Assert.Equal("Seeker", (string)SeedUser["display_name"]);
		Tap("okButton");

		rename.OnClick_RandomName();
		string name = rename.inputField.value;
		Assert.False(string.IsNullOrEmpty(name));
		rename.OnClick_Yes();
		Assert.Equal(name, rename.newName.text);
		rename.OnClick_Confirm();
		Until(() => NavBar.shardedNavBar.navTopBar.playerName.text == name);
		Assert.Equal(name, profile.info.playerName.text);
		lock (Server.Lock)
		{
			Assert.Equal(name, (string)SeedUser["display_name"]);
			Assert.Equal(150, (int)SeedUser["gems"]);
		}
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

	[Fact]
	public void TheDownloadCoverShowsTheDownloadedPetsInTurn()
	{
		foreach (string id in new[] { "1001", "1012" })
		{
			string dir = Path.Combine(Application.persistentDataPath, "Assets", "pets", "Pet" + id);
			Directory.CreateDirectory(dir);
			File.WriteAllBytes(Path.Combine(dir, "Pet" + id + "_Big.png"), new byte[] { 137, 80, 78, 71 });
		}
		Directory.CreateDirectory(Path.Combine(Application.persistentDataPath, "Assets", "pets", "Pet1020"));

		DownloadCover cover = Engine.CreateObject("DownloadCover", typeof(DownloadCover)).GetComponent<DownloadCover>();
		Assert.Equal(2, cover.dots.Count);
		Assert.NotNull(cover.petImage.tex);
		int first = cover.showIdx;
		Assert.Equal("Dot_On", cover.dots[first].spriteName);
		cover.OnClick_Right();
		cover.OnClick_Right();
		Assert.Equal(first, cover.showIdx);
		cover.OnClick_Left();
		Assert.Equal(1 - first, cover.showIdx);
		Assert.Equal("Dot_Off", cover.dots[first].spriteName);
		Assert.EndsWith("Pet" + (cover.showIdx == 0 ? "1001" : "1012") + "_Big.png", cover.petImage.filePath);
	}
}
