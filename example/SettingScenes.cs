// The host's settings and profile prefabs (prefab files are not rebuilt): their buttons, sliders and inputs wired to
// the handlers the code has for them, as the prefabs have them. A prefab's wired handler runs on the copy its button
// belongs to (Unity maps a serialized handler's target to the copy). The settings page: its buttons, the fps switch's
// sprite, its volume sliders (each with the foreground a finger moves it along), and a button for each handler with
// no field of its own (battle options, notifications, item backpack, chat templates, volume reset, announcements, the
// game's web page); its account binding popup's icons and its credit page's close; the gift code page's claim button;
// the profile's info popup (rename, close, leader, item pack, progression) and rename popup (yes, confirm, no, random
// name, the name's rule on each edit).
using System;
using UnityEngine;

public static class SettingScenes
{
	public const string GiftCodePath = "Prefabs/Pages UI/Setting/GiftCodeInput";
	public const string CreditPath = "Prefabs/Pages UI/Setting/CreditPage";

	public static void Wire(GameObject settingPrefab, GameObject profilePrefab)
	{
		if (settingPrefab.transform.Find("BattleConfigButton") != null) return;   // wired at an earlier start
		SettingPage page = settingPrefab.GetComponent<SettingPage>();
		Scenes.OnTap<SettingPage>(page.PerformanceBtn, p => p.OnPerformanceChanged());
		Scenes.OnTap<SettingPage>(page.giftCodeButton, p => p.GiftCodeInput());
		Scenes.OnTap<SettingPage>(page.creditButton, p => p.onCreditClicked());
		Scenes.OnTap<SettingPage>(page.facebookGameRequestButton, p => p.FacebookSendGameRequest());
		Scenes.OnTap<SettingPage>(page.accountBindingButton, p => p.onAccountBindingClicked());
		Scenes.OnTap<SettingPage>(page.csButton, p => p.onCSClicked());
		Scenes.OnTap<SettingPage>(page.userCenterButton, p => p.onUserCenterClicked());
		Scenes.OnTap<SettingPage>(page.languageButton, p => p.OnClick_ChangeLanguage());
		page.PerformanceBtn.gameObject.AddMissingComponent<UISprite>();
		foreach (UISlider slider in new[] { page.MusicVolumeSlider, page.SoundVolumeSlider, page.voiceVolumeSlider })
			slider.foregroundWidget = Child(slider.gameObject, "Foreground").gameObject.AddComponent<UISprite>();
		EventDelegate.Set(page.MusicVolumeSlider.onChange, () => UIProgressBar.current.GetComponentInParent<SettingPage>(true).OnBGMChanged());
		EventDelegate.Set(page.SoundVolumeSlider.onChange, () => UIProgressBar.current.GetComponentInParent<SettingPage>(true).OnSFXChanged());
		EventDelegate.Set(page.voiceVolumeSlider.onChange, () => UIProgressBar.current.GetComponentInParent<SettingPage>(true).OnChange_Voice());
		Scenes.OnTap<SettingPage>(Child(settingPrefab, "BattleConfigButton"), p => p.OnBattleConfig());
		Scenes.OnTap<SettingPage>(Child(settingPrefab, "NotificationButton"), p => p.OnNotificationSetting());
		Scenes.OnTap<SettingPage>(Child(settingPrefab, "ItemBackpackButton"), p => p.onItemBackpackClicked());
		Scenes.OnTap<SettingPage>(Child(settingPrefab, "ChatTemplateButton"), p => p.onChatTemplateClicked());
		Scenes.OnTap<SettingPage>(Child(settingPrefab, "ResetVolumeButton"), p => p.OnClick_ResetVolumn());
		Scenes.OnTap<SettingPage>(Child(settingPrefab, "AnnouncementButton"), p => p.onAnnouncementClicked());
		Scenes.OnTap<SettingPage>(Child(settingPrefab, "GameWebPageButton"), p => p.onGameWebPageClicked());

		AccountBindingPopupPage binding = page.accountBindingPrefab.GetComponent<AccountBindingPopupPage>();
		Scenes.OnTap<AccountBindingPopupPage>(binding.googleGamesIcon, p => p.BindGoogleGames());
		Scenes.OnTap<AccountBindingPopupPage>(binding.facebookIcon, p => p.BindFacebook());
		Scenes.OnTap<AccountBindingPopupPage>(binding.gameCenterIcon, p => p.BingGameCenter());
		Scenes.OnTap<AccountBindingPopupPage>(binding.twitterIcon, p => p.BindTwitter());
		GameObject credit = Resources.Load<GameObject>(CreditPath);
		credit.GetComponent<CreditPage>();
		Scenes.OnTap<CreditPage>(Child(credit, "CloseButton"), p => p.ClosePage());
		GiftCodeInputPage gift = Resources.Load<GameObject>(GiftCodePath).GetComponent<GiftCodeInputPage>();
		Scenes.OnTap<GiftCodeInputPage>(gift.claimButton, p => p.ClaimGift());

		PlayerProfile profile = profilePrefab.GetComponent<PlayerProfile>();
		Scenes.OnTap<ProfileInfo>(Child(profile.info.gameObject, "RenameButton"), p => p.OnClick_Rename());
		Scenes.OnTap<ProfileInfo>(Child(profile.info.gameObject, "CloseButton"), p => p.OnClick_Close());
		Scenes.OnTap<ProfileInfo>(profile.info.btnChangeLeader, p => p.OnClick_Leader());
		Scenes.OnTap<ProfileInfo>(Child(profile.info.gameObject, "ItemPackButton"), p => p.OnClick_ItemPack());
		Scenes.OnTap<ProfileInfo>(Child(profile.info.gameObject, "ProgressButton"), p => p.ShowProgressPopup());
		ProfileRename rename = profile.rename;
		Scenes.OnTap<ProfileRename>(rename.btnRename, p => p.OnClick_Yes());
		Scenes.OnTap<ProfileRename>(rename.btnConfirm, p => p.OnClick_Confirm());
		Scenes.OnTap<ProfileRename>(Child(rename.gameObject, "NoButton"), p => p.OnClick_No());
		Scenes.OnTap<ProfileRename>(Child(rename.gameObject, "RandomNameButton"), p => p.OnClick_RandomName());
		EventDelegate.Set(rename.inputField.onChange, () => UIInput.current.GetComponentInParent<ProfileRename>(true).OnInputName());
	}

	static Transform Child(GameObject parent, string name)
	{
		GameObject go = new GameObject(name);
		go.transform.SetParent(parent.transform, false);
		return go.transform;
	}
}
