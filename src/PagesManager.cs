using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Members take values from their position starting at 0, so inserting or reordering a page changes
/// the number of every page after it.
/// </summary>
public enum PageSignature
{
    SummonPageController,
    PetDetailPage_v2,
    GuildPageCotorller,
    CreateGuildPanel,
    GodDetailPage,
    EventCooperationPage,
    Event_BurstMission,
    MainPage,
    CharacterBackpackPage,
    PetEvolutionPage,
    FriendPage,
    FriendSelectionPage,
    PetPickingLayer,
    RegistrationLayer,
    GodSelectionPage,
    GuildBossNavPage,
    GuildLobbyNavPage,
    GuildAltar,
    GuildShopNavPage,
    PVPEnemyInfoPage,
    PVPMainNavPage,
    PVPSeasonRewardList,
    LevelUpPageController,
    PetMenuControllerPage,
    StageSelectionLayer,
    TeamArrangementPage,
    MailBoxPage,
    GodDetailPage_v2,
    GodLevelUpPage,
    NormalShopPage,
    ChapterMap,
    WorldMap,
    GemShopController,
    SummonMultiResult,
    MissionMainPage,
    ChatTamplatePage,
    GuildChatRoomPage,
    ChatGroupPage,
    PlayerProfile,
    LevelRewardPage,
    ExploreMainPage,
    ExploreTeamArrangementPage,
    PackageListPage,
    WelfarePage,
    SwitchRootPage,
    LeaderBoardPage,
    SpiritRecyclePage,
    SevenDayQuestPage,
    StorePage,
    PVPTower,
    PVPTowerMemberEdit,
    PVPTowerShop,
    CarnivalMainPage,
    CarnivalShopPage,
    CollectAndExchangeItemPage,
    LimitedTimeQuest,
    NewbieQuest,
    DeathMatchTeamArrangementPage,
    DeathMatchMainPage,
    WheelPage,
};

/// <summary>
/// Black is 0 and therefore the default for an unset field of this type.
/// </summary>
public enum PagesManagerLayerMaskColor
{
    Black,
    White
}

/// <summary>
/// The main scene's page stack: pages pushed over each other (the nav bar's back button pops the
/// top one), root pages that start a new stack (the bottom tabs, the chapter map), and the popups
/// open over them. While a page changes, the touch blocker is up. It also holds the tutorial's
/// finger (TutorialControl) and the freeze layer that covers the pages.
/// </summary>
public partial class PagesManager : MonoBehaviour
{
	/// <summary>Swallows taps while a page is changing (the back key waits for it too).</summary>
	public GameObject _touchBlocker;

	/// <summary>A cover over the pages (the tutorial keeps the player on the finger's target with it).</summary>
	public GameObject freezeLayer;

	/// <summary>The tutorial's finger pointing at what to tap.</summary>
	public TutorialFingerControl TutorialControl;

	/// <summary>Where root pages go (the main scene's page container); the manager itself when unset.</summary>
	public Transform pageContainer;

	/// <summary>Where a page taken off the stack is kept, inactive, for the next push (unless destroyWhenPop).</summary>
	public Transform pageStore;

	/// <summary>While set, the back button does nothing.</summary>
	public bool disableBackButton;

	/// <summary>The stack of pages, the root first and the page on screen last.</summary>
	public List<PageControllerBase> navPagesList = new List<PageControllerBase>();

	/// <summary>The popups open, the top one last.</summary>
	public List<PopupPageContainer> popUpPageList = new List<PopupPageContainer>();

	int changing;

	/// <summary>The page on screen (the top of the stack); null before the first page.</summary>
	public PageControllerBase _currentDisplayConetentLayer
	{
		get { return navPagesList.Count > 0 ? navPagesList[navPagesList.Count - 1] : null; }
	}

	/// <summary>The root page of the stack; null before the first page.</summary>
	public PageControllerBase RootContentLayer
	{
		get { return navPagesList.Count > 0 ? navPagesList[0] : null; }
	}

	/// <summary>True while a page is changing.</summary>
	public bool isChanging { get { return changing > 0; } }

	void Awake()
	{
		MainGameController.RunningGame.pageManager = this;
		if (GetComponent<UIPanel>() == null) gameObject.AddComponent<UIPanel>();
		if (_touchBlocker == null) _touchBlocker = Child("_touchBlocker");
		if (freezeLayer == null) freezeLayer = Child("freezeLayer");
		if (TutorialControl == null) TutorialControl = Child("TutorialControl").AddComponent<TutorialFingerControl>();
		_touchBlocker.SetActive(false);
		freezeLayer.SetActive(false);
	}

	void OnDestroy()
	{
		if (MainGameController.RunningGame.pageManager == this) MainGameController.RunningGame.pageManager = null;
	}

	GameObject Child(string name)
	{
		GameObject go = new GameObject(name);
		go.transform.SetParent(transform, false);
		return go;
	}

	/// <summary>Hides the tutorial's finger (a tab or page change takes it away).</summary>
	public static void RecycleFinger()
	{
		PagesManager pm = MainGameController.RunningGame.pageManager;
		if (pm != null && pm.TutorialControl != null) pm.TutorialControl.Hide();
	}

	/// <summary>A tap on the nav bar's back button.</summary>
	public static void TapBackButton()
	{
		PagesManager pm = MainGameController.RunningGame.pageManager;
		if (pm != null) pm.OnBackButtonTapped();
	}

	/// <summary>Covers (or uncovers) the pages with the freeze layer.</summary>
	public void SetFreezeLayer(bool freeze)
	{
		freezeLayer.SetActive(freeze);
	}

	/// <summary>
	/// Puts the page on screen: under parent (the main scene's page container when null, or when
	/// parent is in a popup, as a redirect popup's cell: a page outlives the popup), over the
	/// page on screen, or, for a root page, in place of the whole stack. The page's steps run in
	/// order (loading and willAppear, then didAppear) while the touch blocker is up.
	/// </summary>
	public void PushNewNavPageLayer(PageControllerBase page, Transform parent = null, bool animated = true)
	{
		if (page == null) return;
		page.pageSignature();
		PageControllerBase previous = _currentDisplayConetentLayer;
		if (previous == page) return;

		if (parent == null || parent.GetComponentInParent<PopupPageContainer>() != null) parent = DefaultParent();
		if (page.transform.parent != parent)
		{
			page.transform.SetParent(parent, false);
			page.transform.localPosition = Vector3.zero;
			page.transform.localScale = Vector3.one;
		}

		List<PageControllerBase> removed = new List<PageControllerBase>();
		if (page.isRootPage)
		{
			for (int i = navPagesList.Count - 1; i >= 0; i--)
			{
				PageControllerBase old = navPagesList[i];
				if (old == null || old == page) continue;
				old.TitleBarBeforeOut();
				old.willDisappear(true, page);
				removed.Add(old);
			}
			navPagesList.Clear();
		}
		else if (previous != null)
		{
			previous.TitleBarBeforeOut();
			previous.willDisappear(true, page);
		}
		navPagesList.Remove(page);
		navPagesList.Add(page);
		page.gameObject.SetActive(true);
		StartCoroutine(appear(page, previous, removed, animated));
	}

	IEnumerator appear(PageControllerBase page, PageControllerBase previous, List<PageControllerBase> removed, bool animated)
	{
		changing++;
		_touchBlocker.SetActive(true);
		// a frame for the page's Start
		yield return null;
		if (page != null)
		{
			yield return StartCoroutine(page.RunLoading());
			yield return StartCoroutine(page.willAppear());
		}

		foreach (PageControllerBase old in removed)
		{
			if (old == null) continue;
			old.TitleBarAfterOut();
			old.didDisappear();
			takeAway(old);
		}
		if (previous != null && removed.Count == 0 && previous != page)
		{
			previous.TitleBarAfterOut();
			previous.didDisappear();
			if (page == null || !isUnder(page.transform, previous.transform)) previous.gameObject.SetActive(false);
		}

		if (page != null && _currentDisplayConetentLayer == page)
		{
			showBars(page, animated);
			page.didAppear();
		}
		changing--;
		if (changing == 0) _touchBlocker.SetActive(false);
	}

	static bool isUnder(Transform t, Transform parent)
	{
		for (; t != null; t = t.parent) if (t == parent) return true;
		return false;
	}

	// the nav bar as the page wants it: its bars, title, title bar buttons, and the back button for a page over another
	void showBars(PageControllerBase page, bool animated)
	{
		NavBar nav = NavBar.shardedNavBar;
		if (nav == null) return;
		// a page that set up its sort/filter button itself (its popup, its label) keeps it
		if (page.startupTitleUIMode != NavBar.TtileBarUIMode._1SortFilterButton || nav.navTitleBar == null || nav.navTitleBar.mode != page.startupTitleUIMode)
			nav.setupTitleBarMode(page.startupTitleUIMode, null, string.Empty);
		// the page's own set-up of the title bar (its buttons, its title) comes after the default mode
		page.TitleBarBeforeIn();
		nav.SetUIMode(page.startupUIMode, animated);
		bool titleBar = page.startupUIMode == NavBar.NavBarMode._0Normal || page.startupUIMode == NavBar.NavBarMode._1HiddenBottomBar;
		if (nav.navTitleBar != null) nav.navTitleBar.Visible(titleBar && !string.IsNullOrEmpty(page.title), animated);
		nav.SetTitleText(page.title);
		ForceSetBackButton();
		page.TitleBarAfterIn();
	}

	/// <summary>Shows the back button when the page on screen is over another one (or is not a root page).</summary>
	public void ForceSetBackButton()
	{
		NavBar nav = NavBar.shardedNavBar;
		PageControllerBase page = _currentDisplayConetentLayer;
		if (nav == null || nav.navBackButton == null) return;
		bool show = page != null && !page.isRootPage && navPagesList.Count > 1
			&& page.startupUIMode != NavBar.NavBarMode._NoBars && page.startupUIMode != NavBar.NavBarMode._6FullScreen;
		nav.navBackButton.Visible(show, false);
	}

	/// <summary>
	/// The back button: the page on screen handles it itself (HandleHwBack, its backButtonHandler),
	/// or is popped when it can close and is over another page.
	/// </summary>
	public void OnBackButtonTapped()
	{
		if (disableBackButton) return;
		PageControllerBase page = _currentDisplayConetentLayer;
		if (page == null) return;
		if (page.HandleHwBack()) return;
		if (page.backButtonHandler != null)
		{
			page.backButtonHandler();
			return;
		}
		if (navPagesList.Count <= 1 || !page.canCloseThisPage()) return;
		popTop(true);
	}

	/// <summary>Pops every page over the root.</summary>
	public void PopAllToRoot()
	{
		while (navPagesList.Count > 1) popTop(false);
	}

	// takes the top page away and shows the one under it again (it is back: WillBeBack, then didAppear as on a push)
	void popTop(bool animated)
	{
		PageControllerBase top = _currentDisplayConetentLayer;
		navPagesList.RemoveAt(navPagesList.Count - 1);
		PageControllerBase back = _currentDisplayConetentLayer;
		if (top != null)
		{
			top.TitleBarBeforeOut();
			top.willDisappear(false, back);
		}
		if (back != null)
		{
			back.gameObject.SetActive(true);
			back.WillBeBack();
		}
		if (top != null)
		{
			top.TitleBarAfterOut();
			top.didDisappear();
			takeAway(top);
		}
		if (back != null)
		{
			showBars(back, animated);
			back.didAppear();
		}
	}

	// a page off the stack: destroyed, or kept inactive in the main scene's page store
	void takeAway(PageControllerBase page)
	{
		if (page == null || navPagesList.Contains(page)) return;
		if (page.destroyWhenPop)
		{
			Destroy(page.gameObject);
			return;
		}
		if (pageStore != null) page.transform.SetParent(pageStore, false);
		page.gameObject.SetActive(false);
	}

	Transform DefaultParent()
	{
		return pageContainer != null ? pageContainer : transform;
	}

	/// <summary>Takes the popup out of the open popups (it closes by itself).</summary>
	public void removePopupPage(PopupPageContainer popup)
	{
		popUpPageList.Remove(popup);
	}

	/// <summary>Adds a popup that opened.</summary>
	public void addPopupPage(PopupPageContainer popup)
	{
		if (popup != null && !popUpPageList.Contains(popup)) popUpPageList.Add(popup);
	}
}
