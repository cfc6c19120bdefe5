using UnityEngine;

/// <summary>
/// The main tab's page (the home screen): its buttons open the chapter map, the mail, the PvP mode
/// choice, the rewards, the daily sign-in, the co-op lobby, the exploration, the secret shop and the
/// wheel, each a page pushed over this one (atWhichPage tells which) or a popup over it.
/// </summary>
public partial class MainPageController : PageControllerBase
{
	public enum whichPage
	{
		Main,
		Mail,
		PVP,
		Reward,
		Coop,
		Explore,
		Shop,
		Wheel,
	}

	public static MainPageController instance;

	[Header(" - Prefabs - ")]
	public GameObject prefabMail;
	public GameObject prefabReward;
	public GameObject prefabCoopLobby;
	public GameObject prefabExplore;
	public GameObject prefabSecretShop;
	public GameObject prefabWheel;
	public GameObject prefabWheelShop;
	public GameObject prefabClockTower;

	/// <summary>The new-mail badge on the mail button.</summary>
	public GameObject mailNotice;
	public GameObject onlineRewardButton;

	/// <summary>The PvP lock while PvP is still locked for the player (null once open).</summary>
	public BlockSysGuide PVPBlocker;

	/// <summary>Which of the main page's pages is on screen.</summary>
	public whichPage atWhichPage = whichPage.Main;

	/// <summary>The main page, or one of its own pages, is on screen (not a page of another tab).</summary>
	public bool atTopPage
	{
		get
		{
			PagesManager pm = MainGameController.RunningGame.pageManager;
			return pm != null && pm.RootContentLayer == this;
		}
	}

	/// <summary>The main scene's page manager.</summary>
	public new PagesManager pageManager { get { return MainGameController.RunningGame.pageManager; } }

	public override void Awake()
	{
		base.Awake();
		instance = this;
		isRootPage = true;
	}

	void OnDestroy()
	{
		if (instance == this) instance = null;
	}

	public override void pageSignature()
	{
		signature = PageSignature.MainPage;
	}

	public override void didAppear()
	{
		base.didAppear();
		atWhichPage = whichPage.Main;
		refreshLocks();
		UpdateOnlineRewardBtns();
	}

	public override void WillBeBack()
	{
		base.WillBeBack();
		atWhichPage = whichPage.Main;
		refreshLocks();
	}

	public override void Update()
	{
		if (mailNotice != null && MainGameController.RunningGame != null)
			mailNotice.SetActive(MainGameController.RunningGame.m_HasNewMail);
	}

	void refreshLocks()
	{
		var locks = MainGameController.RunningGame.dict_blockSysGuide;
		BlockSysGuide guide;
		PVPBlocker = locks != null && locks.TryGetValue(GameSystemBlocker.BlockedSystemType.PVP, out guide) ? guide : null;
	}

	// pushes the page of the prefab over this one
	PageControllerBase push(GameObject prefab, whichPage page)
	{
		if (prefab == null) return null;
		GameObject go = (GameObject)Instantiate(prefab);
		PageControllerBase pb = go.GetComponent<PageControllerBase>();
		atWhichPage = page;
		pageManager.PushNewNavPageLayer(pb, MainSceneController.Instance != null ? MainSceneController.Instance._controllerContainer.transform : null, true);
		return pb;
	}

	public void OnChapterClicked(GameObject sender)
	{
		SoundManger.PlaySound(SoundManger.SoundEffectType.btn_nonFooter);
		MainSceneController.LoadChapterMap(PlayerPrefs.GetString("last_visited_map", "0"));
	}

	/// <summary>Opens the mail: the new-mail badge goes and the mails are polled at once.</summary>
	public void onMailClick(GameObject sender)
	{
		SoundManger.PlaySound(SoundManger.SoundEffectType.btn_nonFooter);
		MainGameController.RunningGame.m_HasNewMail = false;
		MainSceneController.GetMails();
		push(prefabMail, whichPage.Mail);
	}

	public void OnRewardClick(GameObject sender)
	{
		SoundManger.PlaySound(SoundManger.SoundEffectType.btn_nonFooter);
		push(prefabReward, whichPage.Reward);
	}

	public void coopBattleClicked(GameObject sender)
	{
		SoundManger.PlaySound(SoundManger.SoundEffectType.btn_nonFooter);
		push(prefabCoopLobby, whichPage.Coop);
	}

	public void onMaterialStageClicked(GameObject sender)
	{
		var locks = MainGameController.RunningGame.dict_blockSysGuide;
		BlockSysGuide guide;
		if (locks != null && locks.TryGetValue(GameSystemBlocker.BlockedSystemType.Explore, out guide))
		{
			PopupAlert.ShowAlertMessage(guide.Tips, 2f, "eb3b1e", 10002, false);
			return;
		}
		push(prefabExplore, whichPage.Explore);
	}

	/// <summary>Today's sign-in popup (the daily sign-in event of the settings).</summary>
	public void onDailySigninClicked()
	{
		MainSceneController c = MainSceneController.Instance;
		if (c == null) return;
		foreach (string id in ServerSettingManager.SharedManager.dict_AllSignInEventInfo.Keys)
		{
			c.StartCoroutine(c.openDailySignin(id, MainGameController.RunningGame.playerInfo.MetaNode["sign_in_count"].Value));
			return;
		}
	}

	public void OnClick_SecretShopBtn()
	{
		push(prefabSecretShop, whichPage.Shop);
	}

	public void OpenWheelPage(string eventId)
	{
		push(prefabWheel, whichPage.Wheel);
	}

	public void OpenWheelShopPage(string eventId)
	{
		push(prefabWheelShop, whichPage.Wheel);
	}

	/// <summary>The online reward button shows while the player has online time counting.</summary>
	public void UpdateOnlineRewardBtns()
	{
		if (onlineRewardButton != null)
			onlineRewardButton.SetActive(MainGameController.RunningGame.playerInfo.MetaNode["online_reward"] != null);
	}

	/// <summary>The arena's page (PVPMainNavPage) and the PvP mode selection popup (PVPModeSelection).</summary>
	public GameObject _pvpMainPanelPrefab;
	public GameObject pvpModeSelectionPrefab;

	/// <summary>The PvP button: the mode selection (arena, tower, death match).</summary>
	public void OnPVPClicked(GameObject sender)
	{
		// while PvP is locked, the lock's tip
		refreshLocks();
		if (PVPBlocker != null)
		{
			SoundManger.PlaySound(SoundManger.SoundEffectType.btn_blocked);
			PopupAlert.ShowAlertMessage(PVPBlocker.Tips, 2f, "eb3b1e", 10002, false);
			return;
		}
		SoundManger.PlaySound(SoundManger.SoundEffectType.btn_nonFooter);
		GameObject prefab = pvpModeSelectionPrefab != null ? pvpModeSelectionPrefab : Resources.Load("Prefabs/Pages UI/PVP/PVPModeSelection") as GameObject;
		CommonMethod.ShowPopUpPage(prefab, true);
	}

	/// <summary>Opens the arena's page on its first tab.</summary>
	public void ToPVPArena(GameObject sender)
	{
		GameObject prefab = _pvpMainPanelPrefab != null ? _pvpMainPanelPrefab : Resources.Load("Prefabs/PageControllers/PVP/PVPMainNavPage") as GameObject;
		GameObject go = Instantiate(prefab) as GameObject;
		PVPMainNavPage page = go.GetComponent<PVPMainNavPage>();
		page.UpdateStartIndex(0);
		atWhichPage = whichPage.PVP;
		MainGameController.RunningGame.pageManager.PushNewNavPageLayer(page, null, true);
		GA.View("PVP_View");
		GA.PVPTab(0);
	}
}
