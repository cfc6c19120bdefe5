/*
 * Shows the settings menu and reacts to its buttons. Volume sliders and the FPS switch write into
 * Config.CurrentSetting and apply the change at once; saving to storage is debounced by one shared
 * coroutine, so quick changes produce a single save. Other buttons open popups, push pages onto
 * the navigation stack, or call external service helpers. didAppear and didDisappear set and clear
 * MainSceneController's isShowingSetting flag.
 */
using UnityEngine;
using System.Collections;
using SimpleJSON;
using System.Collections.Generic;
using LitJson;

public class SettingPage : PageControllerBase
{
	
	public UISlider MusicVolumeSlider;
	public UISlider SoundVolumeSlider;
	public UISlider voiceVolumeSlider;
	public UIButton PerformanceBtn;
	[SerializeField]
	private GameObject _battleConfigPrefab;
	[SerializeField]
	private GameObject _notificationSettingPrefab;
	[SerializeField]
	private GameObject itemBackpackPrefab;
	[SerializeField]
	private GameObject chatTemplateSettingPrefab;

	public UIButton giftCodeButton;
	public UIButton creditButton;
	public UIButton facebookGameRequestButton;
	public UIButton accountBindingButton;
	public UIButton csButton;
	public UIButton userCenterButton;
	public GameObject accountBindingPrefab;

	public UIButton languageButton;

	/// <summary>
	/// Holds the pending delayed save so that a newer change can stop it and start a fresh one.
	/// </summary>
	private IEnumerator _saveSettingCorouting;
	/// <summary>
	/// Time of the last popup opened by the battle-config or notification button. Both buttons
	/// share it, so a tap on either is ignored within two seconds of the other.
	/// </summary>
	private float popupTime = 0f;
	public override void pageSignature ()
	{
		signature = PageSignature.StageSelectionLayer;
	}

	public override void Start ()
	{
		base.Start ();
		// The gift code button shows only when the server settings enable it, and the language
		// button only when Config allows a change.
		giftCodeButton.gameObject.SetActive(ServerSettingManager.SharedManager.showGiftCodeInput);
		languageButton.gameObject.SetActive (Config.LangAbleChange);
		title = Localization.Get ("menu_title");

		MusicVolumeSlider.value = Config.CurrentSetting [ConfigKey.kLocalSettingBGM].AsFloat;
		SoundVolumeSlider.value = Config.CurrentSetting [ConfigKey.kLocalSettingSFX].AsFloat;
		voiceVolumeSlider.value = Config.CurrentSetting [ConfigKey.kLocalSettingVoice].AsFloat;
		updateSwitchBtn ();

	

	}

	public override void didAppear ()
	{
		base.didAppear ();
		MainSceneController c= MainSceneController.Instance;
		if (c != null) {
			c.isShowingSetting =true;
		}

		NavBar.shardedNavBar.navChatButton.Visible (true);
	}

	public override void willDisappear (bool isPageIn, PageControllerBase nextPage = null)
	{
		base.willDisappear (isPageIn, nextPage);
		// The chat button is hidden only when the next page is a WelfarePage.
		if (nextPage is WelfarePage) {
			NavBar.shardedNavBar.navChatButton.Visible (false);
		}

	}

	public override void didDisappear ()
	{
		base.didDisappear ();
		MainSceneController c= MainSceneController.Instance;
		if (c != null) {
			c.isShowingSetting =false;
		}
	}




	/// <summary>
	/// A stored FPS value of 1 (60 fps) shows "Switch_R"; any other value shows "Switch_L".
	/// </summary>
	private void updateSwitchBtn ()
	{
		if (Config.CurrentSetting [ConfigKey.kLocalSettingFPS].AsInt == 1) {
			PerformanceBtn.normalSprite = "Switch_R";
		} else {
			PerformanceBtn.normalSprite = "Switch_L";
		}
	}

	#region Audio
	private IEnumerator saveSettingAfterDelay ()
	{
		yield return new WaitForSeconds (1);
		Config.saveCurrentSetting ();
	}

	/// <summary>
	/// Debounce: each call cancels the pending save and starts a new one-second wait. Example:
	/// slider changes at 0.0 s, 0.4 s and 0.8 s give one save at about 1.8 s.
	/// </summary>
	private void saveSetting ()
	{
		if (_saveSettingCorouting != null) {
			StopCoroutine (_saveSettingCorouting);
			_saveSettingCorouting = null;
		}

		_saveSettingCorouting = saveSettingAfterDelay ();
		StartCoroutine (_saveSettingCorouting);
	}

	public void OnBGMChanged ()
	{
		// Clamping keeps the stored and applied volume within 0 to 1.
		float v = Mathf.Clamp01 (MusicVolumeSlider.value);
		Config.CurrentSetting [ConfigKey.kLocalSettingBGM] = new JSONData (v);
		Utility.Log ("BGM: " + v);
		SoundManger.SharedInstance._bgmAudioSource.volume = v;
		saveSetting ();
	}

	public void OnSFXChanged ()
	{
		float v = Mathf.Clamp01 (SoundVolumeSlider.value);
		Config.CurrentSetting [ConfigKey.kLocalSettingSFX] = new JSONData (v);
		Utility.Log ("SFX: " + v);
		SoundManger.SharedInstance._sfxAudioSource.volume = v;
		saveSetting ();
	}
	public void OnChange_Voice ()
	{
		float v = Mathf.Clamp01 (voiceVolumeSlider.value);
		Config.CurrentSetting [ConfigKey.kLocalSettingVoice] = new JSONData (v);
		Utility.Log ("Voice: " + v);
		SoundManger.SharedInstance.voiceSource.volume = v;
		saveSetting ();
	}

	/// <summary>
	/// The chained assignments set each slider and its audio source to the same reset value. The
	/// reset also forces FPS back to 60 and refreshes the switch sprite.
	/// </summary>
	public void OnClick_ResetVolumn ()
	{
		JSONNode volumNode = Config.ResetVolumn ();
		MusicVolumeSlider.value  = SoundManger.SharedInstance._bgmAudioSource.volume = volumNode [ConfigKey.kLocalSettingBGM].AsFloat;
		SoundVolumeSlider.value  = SoundManger.SharedInstance._sfxAudioSource.volume = volumNode [ConfigKey.kLocalSettingSFX].AsFloat;
		voiceVolumeSlider.value = SoundManger.SharedInstance.voiceSource.volume = volumNode [ConfigKey.kLocalSettingVoice].AsFloat;
		Config.CurrentSetting [ConfigKey.kLocalSettingFPS] = new JSONData (1);
		Config.targetFPS60 = true;
		Application.targetFrameRate = Config.targetFPS60 ? 60 : 30;
		saveSetting ();
		updateSwitchBtn ();
	}

	public void OnPerformanceChanged ()
	{
		SoundManger.PlaySound (SoundManger.SoundEffectType.btn_nonFooter);
		// Toggles between 1 (60 fps) and 0 (30 fps); any stored value other than 1 switches to 1.
		if (Config.CurrentSetting [ConfigKey.kLocalSettingFPS].AsInt == 1) {
			Config.CurrentSetting [ConfigKey.kLocalSettingFPS] = new JSONData (0);
			Config.targetFPS60 = false;
		} else {
			Config.CurrentSetting [ConfigKey.kLocalSettingFPS] = new JSONData (1);
			Config.targetFPS60 = true;
		}
		Application.targetFrameRate = Config.targetFPS60 ? 60 : 30;
		saveSetting ();
		updateSwitchBtn ();
	}
	#endregion

	#region BattleConfig
	public void OnBattleConfig ()
	{
		SoundManger.PlaySound (SoundManger.SoundEffectType.btn_nonFooter);

		// popupTime starts at 0, so the first tap works once more than two seconds of game time
		// have passed; a second tap 1.5 s after an opening is ignored.
		if (Time.time - popupTime > 2f) {
			CommonMethod.ShowPopUpPage (_battleConfigPrefab);
			popupTime = Time.time;
		}
	}
	#endregion

	#region NotificationSetting
	public void OnNotificationSetting ()
	{
		SoundManger.PlaySound (SoundManger.SoundEffectType.btn_nonFooter);

		if (Time.time - popupTime > 2f)
			{
			CommonMethod.ShowPopUpPage (_notificationSettingPrefab);

			popupTime = Time.time;
		}
	}
	#endregion



	public void onAnnouncementClicked ()
	{
		SoundManger.PlaySound (SoundManger.SoundEffectType.btn_nonFooter);
	}

	public void onGameWebPageClicked ()
	{
		SoundManger.PlaySound (SoundManger.SoundEffectType.btn_nonFooter);
	}

	public void onCSClicked ()
	{		
		SoundManger.PlaySound (SoundManger.SoundEffectType.btn_nonFooter);
		// Passes the player's name, level as a string and server prefix to the FAQ view.
		QuasaRiaDK.instance.ShowFAQs (MainGameController.RunningGame.playerInfo.PlayerName
			, MainGameController.RunningGame.playerInfo.Level.ToString ()
			, MainGameController.RunningGame.playerInfo.ServerPrefix);
	}

	public void onUserCenterClicked ()
	{
		SoundManger.PlaySound (SoundManger.SoundEffectType.btn_nonFooter);
	}

	public void onItemBackpackClicked ()
	{
		SoundManger.PlaySound (SoundManger.SoundEffectType.btn_nonFooter);

		// With no prefab assigned, the tap only plays the sound.
		if (itemBackpackPrefab != null) {
			var go = GameObject.Instantiate (itemBackpackPrefab) as GameObject;
			var itemBackpackPage = go.GetComponent<ItemBackpackPage> ();
			itemBackpackPage.setupItemBackPack ();
			MainGameController.RunningGame.pageManager.PushNewNavPageLayer (itemBackpackPage, null, true);
		}

	}

	public void onChatTemplateClicked ()
	{
		SoundManger.PlaySound (SoundManger.SoundEffectType.btn_nonFooter);

		if (chatTemplateSettingPrefab != null) {
			var go = GameObject.Instantiate (chatTemplateSettingPrefab) as GameObject;
			var item = go.GetComponent<ChatTemplatePage> ();
			MainGameController.RunningGame.pageManager.PushNewNavPageLayer (item, null, true);
		}
	}

	public void OnClick_ChangeLanguage ()
	{
		// On confirm, clears the language in both Config and PlayerPrefs, then calls ReloginUser.
		Utility.ShowAlertWithCancel (Localization.Get ("notice"), Localization.Get ("Language_Change_Message"), delegate {
			
			Config.Language = "";
			PlayerPrefs.DeleteKey("Language");
			MainGameController.ReloginUser(false);

		});
	}

	public void onCreditClicked ()
	{
		SoundManger.PlaySound (SoundManger.SoundEffectType.btn_nonFooter);
		// The page is created as a child of this page's transform; CreditPage destroys itself when
		// it closes.
		GameObject c = Instantiate (Resources.Load ("Prefabs/Pages UI/Setting/CreditPage") as GameObject, this.transform);
	}

	public void onAccountBindingClicked ()
	{
		SoundManger.PlaySound (SoundManger.SoundEffectType.btn_nonFooter);
		CommonMethod.ShowPopUpPage (accountBindingPrefab);
	}


	public void FacebookSendGameRequest ()
	{
		SoundManger.PlaySound (SoundManger.SoundEffectType.btn_nonFooter);
		// The callback only shows a success notice; there is no failure handler here.
		QuasaRiaDK.instance.FacebookDoGameRequest (Localization.Get ("gameRequestMessage"), "", delegate(string msg1) {					
			Utility.ShowAlertMessageBox (Localization.Get ("notice"), Localization.Get ("facebookGameRequestSuccess"));
		});
	}

	public void GiftCodeInput ()
	{
		SoundManger.PlaySound (SoundManger.SoundEffectType.btn_nonFooter);
		// Loaded from Resources by path; if the load returns null, nothing is shown beyond the
		// sound.
		GameObject giftCodeInputPref = Resources.Load ("Prefabs/Pages UI/Setting/GiftCodeInput") as GameObject;
		if (giftCodeInputPref != null) {
			GameObject go = GameObject.Instantiate (giftCodeInputPref) as GameObject;
			GiftCodeInputPage giftCode = go.GetComponent<GiftCodeInputPage> ();
			MainGameController.RunningGame.pageManager.PushNewNavPageLayer (giftCode, null, true);
		}
	}
}
