// The host's settings and profile prefabs (prefab files are not rebuilt): their buttons, sliders and inputs wired to
// the handlers the code has for them, as the prefabs have them. A prefab's wired handler runs on the copy its button
// belongs to (Unity maps a serialized handler's target to the copy). The settings page: its buttons and volume
// sliders, and a button for each handler with no field of its own (battle options, notifications, item backpack,
// chat templates, volume reset, announcements, the game's web page); its account binding popup's icons and its
// credit page's close; the gift code page's claim button; the profile's info popup (rename, close, leader, item
// pack, progression) and rename popup (yes, confirm, no, random name, the name's rule on each edit).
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
		MainScenes.OnTap<SettingPage>(page.PerformanceBtn, p => p.OnPerformanceChanged());
		MainScenes.OnTap<SettingPage>(page.giftCodeButton, p => p.GiftCodeInput());
		MainScenes.OnTap<SettingPage>(page.creditButton, p => p.onCreditClicked());
		MainScenes.OnTap<SettingPage>(page.facebookGameRequestButton, p => p.FacebookSendGameRequest());
		MainScenes.OnTap<SettingPage>(page.accountBindingButton, p => p.onAccountBindingClicked());
		MainScenes.OnTap<SettingPage>(page.csButton, p => p.onCSClicked());
		MainScenes.OnTap<SettingPage>(page.userCenterButton, p => p.onUserCenterClicked());
		MainScenes.OnTap<SettingPage>(page.languageButton, p => p.OnClick_ChangeLanguage());
		EventDelegate.Set(page.MusicVolumeSlider.onChange, () => UIProgressBar.current.GetComponentInParent<SettingPage>(true).OnBGMChanged());
		EventDelegate.Set(page.SoundVolumeSlider.onChange, () => UIProgressBar.current.GetComponentInParent<SettingPage>(true).OnSFXChanged());
		EventDelegate.Set(page.voiceVolumeSlider.onChange, () => UIProgressBar.current.GetComponentInParent<SettingPage>(true).OnChange_Voice());
		MainScenes.OnTap<SettingPage>(Child(settingPrefab, "BattleConfigButton"), p => p.OnBattleConfig());
		MainScenes.OnTap<SettingPage>(Child(settingPrefab, "NotificationButton"), p => p.OnNotificationSetting());
		MainScenes.OnTap<SettingPage>(Child(settingPrefab, "ItemBackpackButton"), p => p.onItemBackpackClicked());
		MainScenes.OnTap<SettingPage>(Child(settingPrefab, "ChatTemplateButton"), p => p.onChatTemplateClicked());
		MainScenes.OnTap<SettingPage>(Child(settingPrefab, "ResetVolumeButton"), p => p.OnClick_ResetVolumn());
		MainScenes.OnTap<SettingPage>(Child(settingPrefab, "AnnouncementButton"), p => p.onAnnouncementClicked());
		MainScenes.OnTap<SettingPage>(Child(settingPrefab, "GameWebPageButton"), p => p.onGameWebPageClicked());

		AccountBindingPopupPage binding = page.accountBindingPrefab.GetComponent<AccountBindingPopupPage>();
		MainScenes.OnTap<AccountBindingPopupPage>(binding.googleGamesIcon, p => p.BindGoogleGames());
		MainScenes.OnTap<AccountBindingPopupPage>(binding.facebookIcon, p => p.BindFacebook());
		MainScenes.OnTap<AccountBindingPopupPage>(binding.gameCenterIcon, p => p.BingGameCenter());
		MainScenes.OnTap<AccountBindingPopupPage>(binding.twitterIcon, p => p.BindTwitter());
		GameObject credit = Resources.Load<GameObject>(CreditPath);
		credit.GetComponent<CreditPage>();
		MainScenes.OnTap<CreditPage>(Child(credit, "CloseButton"), p => p.ClosePage());
		GiftCodeInputPage gift = Resources.Load<GameObject>(GiftCodePath).GetComponent<GiftCodeInputPage>();
		MainScenes.OnTap<GiftCodeInputPage>(gift.claimButton, p => p.ClaimGift());

		PlayerProfile profile = profilePrefab.GetComponent<PlayerProfile>();
		MainScenes.OnTap<ProfileInfo>(Child(profile.info.gameObject, "RenameButton"), p => p.OnClick_Rename());
		MainScenes.OnTap<ProfileInfo>(Child(profile.info.gameObject, "CloseButton"), p => p.OnClick_Close());
		MainScenes.OnTap<ProfileInfo>(profile.info.btnChangeLeader, p => p.OnClick_Leader());
		MainScenes.OnTap<ProfileInfo>(Child(profile.info.gameObject, "ItemPackButton"), p => p.OnClick_ItemPack());
		MainScenes.OnTap<ProfileInfo>(Child(profile.info.gameObject, "ProgressButton"), p => p.ShowProgressPopup());
		ProfileRename rename = profile.rename;
		MainScenes.OnTap<ProfileRename>(rename.btnRename, p => p.OnClick_Yes());
		MainScenes.OnTap<ProfileRename>(rename.btnConfirm, p => p.OnClick_Confirm());
		MainScenes.OnTap<ProfileRename>(Child(rename.gameObject, "NoButton"), p => p.OnClick_No());
		MainScenes.OnTap<ProfileRename>(Child(rename.gameObject, "RandomNameButton"), p => p.OnClick_RandomName());
		EventDelegate.Set(rename.inputField.onChange, () => UIInput.current.GetComponentInParent<ProfileRename>(true).OnInputName());
	}

	static Transform Child(GameObject parent, string name)
	{
		GameObject go = new GameObject(name);
		go.transform.SetParent(parent.transform, false);
		return go.transform;
	}
}
