using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The menu's navigation bar: the top bar (player info), the bottom bar (the tabs), the title bar
/// of the page on screen (its title and function buttons), the back and chat buttons. The page
/// manager sets it up for each page that appears (the page's startup modes and title).
/// </summary>
public partial class NavBar : MonoBehaviour
{
	/// <summary>Which bars show.</summary>
	public enum NavBarMode
	{
		_0Normal,
		_1HiddenBottomBar,
		_6FullScreen,
		_NoBars,
		ShowTopBarOtherHide,
	}

	/// <summary>Which function buttons of the title bar show.</summary>
	public enum TtileBarUIMode
	{
		_0HiddenAllFunButton,
		_1SortFilterButton,
		RightBtn,
	}

	/// <summary>The menu's navigation bar now on screen (null when none is).</summary>
	public static NavBar shardedNavBar;

	/// <summary>A full-screen cover that swallows taps while something must not be interrupted.</summary>
	public GameObject blocker;

	public NavTopBar navTopBar;
	public NavBottomBar navBottomBar;
	public NavTitleBar navTitleBar;
	public NavBackButton navBackButton;
	public NavChatButton navChatButton;
	public SortFilterButton sortFilterButton;
	/// <summary>The title of the page on screen (the title bar's label).</summary>
	public UILabel TitleLabel;
	/// <summary>The badge telling that a monthly reward of the shop can be claimed.</summary>
	public UISprite monthlyGetNoticeIcon;

	/// <summary>The title bar mode the next page pushed from a bottom tab starts with.</summary>
	public TtileBarUIMode _titleNextMode = TtileBarUIMode._0HiddenAllFunButton;

	/// <summary>A new message came in the guild chat while the chat was not open.</summary>
	public bool hadNewGuildChatMessage;

	/// <summary>The pet restrictions of the battle being prepared (shown over the team page).</summary>
	public List<object> petRestrictions = new List<object>();

	int blockCount;
	NavBarMode uiMode = NavBarMode._0Normal;

	void Awake()
	{
		shardedNavBar = this;
	}

	void OnDestroy()
	{
		if (shardedNavBar == this) shardedNavBar = null;
	}

	/// <summary>Covers the screen; each call needs its DisableBlocker.</summary>
	public void EnableBlocker()
	{
		blockCount++;
		if (blocker != null) blocker.SetActive(true);
	}

	/// <summary>Takes one cover away; the screen is free again once every EnableBlocker is matched.</summary>
	public void DisableBlocker()
	{
		if (blockCount > 0) blockCount--;
		if (blockCount == 0 && blocker != null) blocker.SetActive(false);
	}

	public bool isBlocking { get { return blockCount > 0; } }

	/// <summary>The bars mode now shown; setting it shows and hides the bars.</summary>
	public NavBarMode UIMode
	{
		get { return uiMode; }
		set { SetUIMode(value); }
	}

	/// <summary>Shows the bars of the mode: normal shows all, full screen and no bars hide them all.</summary>
	public void SetUIMode(NavBarMode mode, bool animated = true)
	{
		uiMode = mode;
		bool top = mode == NavBarMode._0Normal || mode == NavBarMode._1HiddenBottomBar || mode == NavBarMode.ShowTopBarOtherHide;
		bool bottom = mode == NavBarMode._0Normal;
		bool title = mode == NavBarMode._0Normal || mode == NavBarMode._1HiddenBottomBar;
		if (navTopBar != null) navTopBar.Visible(top, animated);
		if (navBottomBar != null) navBottomBar.Visible(bottom, animated);
		if (navTitleBar != null && !title) navTitleBar.Visible(false, animated);
		if (!title && navBackButton != null) navBackButton.Visible(false, animated);
	}

	/// <summary>
	/// Sets the title bar's function buttons: the sort/filter button (opening sortFilterPrefab's
	/// popup, its label the text), or the right button (labelled with the text).
	/// </summary>
	public void setupTitleBarMode(TtileBarUIMode mode, GameObject sortFilterPrefab, string text, bool showNotice = false)
	{
		if (navTitleBar == null) return;
		navTitleBar.mode = mode;
		// the sort button's label plays on the bar (playSortFilter) while the page sets up, before the bar slides in
		if (mode == TtileBarUIMode._1SortFilterButton) navTitleBar.gameObject.SetActive(true);
		navTitleBar.rightBtn.SetActive(mode == TtileBarUIMode.RightBtn);
		navTitleBar.rightBtn.shouldShow = mode == TtileBarUIMode.RightBtn;
		navTitleBar.sortBtn.SetActive(mode == TtileBarUIMode._1SortFilterButton);
		navTitleBar.sortBtn.shouldShow = mode == TtileBarUIMode._1SortFilterButton;
		if (mode == TtileBarUIMode.RightBtn)
		{
			navTitleBar.rightBtn.btnLabel.text = text;
			navTitleBar.rightBtn.ShowNotice(showNotice);
		}
		if (sortFilterButton != null)
		{
			sortFilterButton.gameObject.SetActive(mode == TtileBarUIMode._1SortFilterButton);
			sortFilterButton.popupPrefab = sortFilterPrefab;
			if (mode == TtileBarUIMode._1SortFilterButton) navTitleBar.sortBtn.btnLabel.text = text;
		}
		if (mode == TtileBarUIMode._0HiddenAllFunButton) navTitleBar.leftBtn.SetActive(false);
	}

	/// <summary>Changes the page's title; the title bar shows it when that page is on screen.</summary>
	public IEnumerator changeTitle(PageControllerBase page, string title)
	{
		if (page != null) page.title = title;
		PagesManager pm = MainGameController.RunningGame.pageManager;
		if (page == null || pm == null || pm._currentDisplayConetentLayer == page) SetTitleText(title);
		yield break;
	}

	/// <summary>Writes the title bar's title.</summary>
	public void SetTitleText(string title)
	{
		if (navTitleBar != null) navTitleBar.titleLabel.text = title ?? string.Empty;
		if (TitleLabel != null) TitleLabel.text = title ?? string.Empty;
	}

	/// <summary>Shows or hides the chat button.</summary>
	public void ShowChatButton(bool show = true, bool animated = false)
	{
		if (navChatButton != null) navChatButton.Visible(show, animated);
	}

	/// <summary>Shows the shop's monthly reward badge when a reward can be claimed.</summary>
	public void ShowShopMonthlyRewardNotice(bool canGet)
	{
		if (monthlyGetNoticeIcon != null) monthlyGetNoticeIcon.gameObject.SetActive(canGet);
	}

	/// <summary>Keeps the battle's pet restrictions for the team page.</summary>
	public void AddPetRestriction(IEnumerable restrictions)
	{
		petRestrictions.Clear();
		if (restrictions == null) return;
		foreach (object r in restrictions) petRestrictions.Add(r);
	}

	public void RemovePetRestriction()
	{
		petRestrictions.Clear();
	}
}
