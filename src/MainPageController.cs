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
		SevenDay,
		Carnival,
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
	public GameObject prefabSevenDayMission;
	public GameObject prefabCarnivalShop;

	/// <summary>The event banners' carousel (the running banners of the battle banner setting).</summary>
	public MainPageEventMarquee eventMarquee;
	/// <summary>The chapter button (the tutorial's first finger points at it).</summary>
	public UIWidget chapterButton;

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

	public override void Start()
	{
		base.Start();
		// the profile load brought the online-time events before this page was there to show them
		if (ServerSettingManager.SharedManager.onlineEventStatus != null)
			OnlineRewardManager.instance.SetOnlineDuration(ServerSettingManager.SharedManager.onlineEventStatus);
		SetupEventMarquee();
	}

	public override void didAppear()
	{
		// the scene's first page: with no page to restore, the loading screen goes and the scene checks its locks and fingers
		bool first = !alreadyAppear;
		base.didAppear();
		if (first && MainGameController.RunningGame.RestorePageAction.PageId == RestorePageId.None && MainSceneController.Instance != null)
		{
			SceneLoading.Close();
			MainSceneController.Instance.RestorePageCheck();
		}
		else if (first) RestorePage();
		atWhichPage = whichPage.Main;
		refreshLocks();
		UpdateOnlineRewardBtns();
		NavBar.shardedNavBar.ShowChatButton(true, true);
		tutorialCheck();
	}

	/// <summary>
	/// Back from a battle: the page it was started from (a death match replay's next battle first). A stage battle goes
	/// back to its chapter's map, which shows the stage again, or (a retry) offers its battle again; a co-op battle to
	/// the co-op lobby.
	/// </summary>
	void RestorePage()
	{
		RestorePageAction restore = MainGameController.RunningGame.RestorePageAction;
		switch (restore.PageId)
		{
			case RestorePageId.PVP:
			case RestorePageId.PVP_Shop:
				if (DeathMatchGameInfo.Current != null && restore.Info != null && Equals(restore.Info["isReplay"], true))
				{
					DeathMatchManager.instance.ContinueReplay();
					if (DeathMatchGameInfo.Current != null) return;   // its next battle is loading
				}
				else ToPVPArena(null);
				break;
			case RestorePageId.PVP_Tower:
			case RestorePageId.PVP_Tower_Shop:
				PVPTowerManager.instance.SwithcToModeSelectPage();
				break;
			case RestorePageId.DeathMatch:
			case RestorePageId.DeathMatch_Shop:
				DeathMatchManager.instance.SwtichMainPage();
				break;
			case RestorePageId.Story:
				if (restore.Info != null && !Equals(restore.Info["isRetry"], true)) restore.Info.Remove("battle");
				// the retry's flag is read once: the battle retried ends back on its stage, as the first did
				if (restore.Info != null) restore.Info.Remove("isRetry");
				MainSceneController.LoadChapterMap(PlayerPrefs.GetString("last_battle_chapter", "0"));
				break;
			case RestorePageId.CoopEvent:
				MainGameController.RunningGame.RestorePageActionEnd();
				coopBattleClicked(null);
				break;
			default:
				break;
		}
		SceneLoading.Close();
	}

	public override void WillBeBack()
	{
		base.WillBeBack();
		atWhichPage = whichPage.Main;
		refreshLocks();
		NavBar.shardedNavBar.ShowChatButton(true, true);
	}

	/// <summary>The banners of the events not ended yet, one after the other in the carousel.</summary>
	void SetupEventMarquee()
	{
		if (eventMarquee == null) return;
		eventMarquee.Clear();
		foreach (BattleBannerSetting banner in BattleBannerSetting.Current(MainGameController.RunningGame.battleBannerSetting, GameTime.ServerUnixForCountDown))
			eventMarquee.Add(banner);
		// all banners stay in the wrap, in their order; the centred one is shown (its dot on) and the carousel turns from it
		eventMarquee.bannerWrap.SortAlphabetically();
		eventMarquee.wrapUiCenter.Recenter();
	}

	// a new player's first step: the finger on the chapter button (the chapter map points at the first stage next)
	void tutorialCheck()
	{
		if (chapterButton == null || TutorialManager.CurrentTutorial.CurrentTutorialStep() != TutorialStepID.Stage1Battle1) return;
		MainGameController.RunningGame.playerInfo.localSetting.CurrentTutorialID = 1;
		pageManager.TutorialControl.ShowFingerOnTarget(chapterButton, TutorialManager.TutorialMode.Forcibly);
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
		if (ShowLock(GameSystemBlocker.BlockedSystemType.CoopBattle)) return;
		SoundManger.PlaySound(SoundManger.SoundEffectType.btn_nonFooter);
		push(prefabCoopLobby, whichPage.Coop);
	}

	public void onMaterialStageClicked(GameObject sender)
	{
		if (ShowLock(GameSystemBlocker.BlockedSystemType.Explore)) return;
		push(prefabExplore, whichPage.Explore);
	}

	// a system still locked tells what opens it (true), else false
	static bool ShowLock(GameSystemBlocker.BlockedSystemType system)
	{
		var locks = MainGameController.RunningGame.dict_blockSysGuide;
		BlockSysGuide guide;
		if (locks == null || !locks.TryGetValue(system, out guide)) return false;
		PopupAlert.ShowAlertMessage(guide.Tips, 2f, "eb3b1e", 10002, false);
		return true;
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

	/// <summary>The wheel of the event (the running one when the id is empty).</summary>
	public void OpenWheelPage(string eventId)
	{
		WheelPage page = push(prefabWheel, whichPage.Wheel) as WheelPage;
		if (page != null) page.SetUp(eventId);
	}

	public void OpenWheelShopPage(string eventId)
	{
		push(prefabWheelShop, whichPage.Wheel);
	}

	/// <summary>The seven-day mission: its quests are read again, then its page shows the running event.</summary>
	public void OnClick_SevenDayMissionBtn()
	{
		SoundManger.PlaySound(SoundManger.SoundEffectType.btn_nonFooter);
		Utility.showLoadingIndicator();
		ManagerQuest.Instance.UpdateEventQuestData(() =>
		{
			Utility.hideHalfLoadingIndicator();
			QuestEventSetting sevenDay = ManagerQuest.Instance.CurrentSevenDayEvent;
			if (sevenDay == null || prefabSevenDayMission == null) return;
			GameObject go = (GameObject)Instantiate(prefabSevenDayMission);
			SevenDayMissionPage page = go.GetComponent<SevenDayMissionPage>();
			page.SetUp(sevenDay);
			atWhichPage = whichPage.SevenDay;
			pageManager.PushNewNavPageLayer(page, MainSceneController.Instance != null ? MainSceneController.Instance._controllerContainer.transform : null, true);
		});
	}

	/// <summary>The carnival (while it runs): its setting and the player's points are loaded, then its shop shows.</summary>
	public void OnClick_CarnivalBtn()
	{
		if (!CarnivalManager.instance.IsOpen()) return;
		SoundManger.PlaySound(SoundManger.SoundEffectType.btn_nonFooter);
		Utility.showLoadingIndicator();
		CarnivalManager.instance.GetSetting(() =>
		{
			CarnivalShopPage page = push(prefabCarnivalShop, whichPage.Carnival) as CarnivalShopPage;
			if (page != null) page.SetupShop(null);
			else Utility.hideHalfLoadingIndicator();
		});
	}

	/// <summary>The online reward button shows while a running online-time event has a step left.</summary>
	public void UpdateOnlineRewardBtns()
	{
		if (onlineRewardButton != null)
			onlineRewardButton.SetActive(RunningOnlineEvent() != null);
	}

	// the running online-time event with a step left to claim (null when none)
	static OnlineRewardEventSetting RunningOnlineEvent()
	{
		foreach (OnlineRewardEventSetting ev in ServerSettingManager.SharedManager.dict_OnlineRewardEventSetting.Values)
			if (ev.IsEventActive() && OnlineRewardManager.instance.GetEventStatus(ev.event_id).completedStep < ev.duration_list.Length) return ev;
		return null;
	}

	/// <summary>The online reward button: claims the next step of the running event (the server answers its rewards, or the time left).</summary>
	public void OnClick_OnlineRewardBtn()
	{
		OnlineRewardEventSetting ev = RunningOnlineEvent();
		if (ev != null) OnlineRewardManager.instance.ClaimOnlineReward(ev.event_id, OnlineRewardManager.instance.GetEventStatus(ev.event_id).completedStep);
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
