/*
 * Runs the arena page's three tabs. Loading initialises the battle page before the base loading
 * runs. OnTabClicked shows one panel at a time, copies the tab's label into the page title and
 * loads tab data on demand. Season rewards load once, while the exchange list is fetched on every
 * visit and reuses its rows. The honour label reads the player's stored honour count, which the
 * exchange response updates.
 */
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

/// <summary>
/// The arena's page: its tabs are the arena itself (PVPBattlePage: standing, opponents, records),
/// the season's rewards a rank, and the honour exchange (PvPRewardExchangeElement rows).
/// </summary>
public class PVPMainNavPage : PageControllerBase
{
	public const int TAB_ARENA = 0;
	public const int TAB_SEASON_REWARD = 1;
	public const int TAB_EXCHANGE = 2;

	public TabBar m_TabBar;
	public PVPBattlePage m_BattlePage;
	public GameObject m_SeasonRewardPanel;
	public UIGrid m_SeasonRewardGrid;
	public PvPSeasonRewardEle m_SeasonRewardElePrefab;
	public GameObject m_ExchangePanel;
	public UIGrid m_ExchangeGrid;
	public PvPRewardExchangeElement m_ExchangeElePrefab;
	public UILabel m_HonorLabel;

	/// <summary>
	/// Exchange rows created so far, reused by index on each fetch.
	/// </summary>
	public readonly List<PvPRewardExchangeElement> exchangeElements = new List<PvPRewardExchangeElement>();
	public readonly List<PvPSeasonRewardEle> seasonRewardElements = new List<PvPSeasonRewardEle>();

	/// <summary>
	/// Starts at -1 so that the first click on any tab, including tab 0, passes the same-tab check.
	/// </summary>
	int currentTab = -1;

	public int CurrentTab { get { return currentTab; } }

	public override void pageSignature()
	{
		signature = PageSignature.PVPMainNavPage;
	}

	/// <summary>The tab the page opens on (0 arena, 1 season rewards, 2 honour exchange).</summary>
	public void UpdateStartIndex(int index)
	{
		m_TabBar.defaultClickIndex = index;
	}

	public override void Start()
	{
		base.Start();
		m_TabBar.TabBtns[TAB_ARENA].TitleLabel.text = Localization.Get("pvpArena");
		m_TabBar.TabBtns[TAB_SEASON_REWARD].TitleLabel.text = Localization.Get("pvpSeasonReward");
		m_TabBar.TabBtns[TAB_EXCHANGE].TitleLabel.text = Localization.Get("exchangeReward");
		// Titles are set before the handler is attached, because OnTabClicked copies the selected
		// tab's label text into the page title.
		m_TabBar.OnTabBarSelected = OnTabClicked;
	}

	protected override IEnumerator loading()
	{
		m_BattlePage.NavigationPageController = pageManager;
		yield return StartCoroutine(m_BattlePage.Init());
		yield return base.loading();
	}

	public override void didAppear()
	{
		base.didAppear();
		// Ends a pending page restore that targeted the arena or its shop, since this page is now
		// showing.
		if (MainGameController.RunningGame.RestorePageAction.PageId == RestorePageId.PVP || MainGameController.RunningGame.RestorePageAction.PageId == RestorePageId.PVP_Shop)
			MainGameController.RunningGame.RestorePageActionEnd();
		m_BattlePage.TutorialCheck();
	}

	public override void WillBeBack()
	{
		base.WillBeBack();
		m_BattlePage.refreshMyPVPInfo();
	}

	public void OnTabClicked(int index)
	{
		// Clicking the current tab again does nothing, so no data is fetched again.
		if (index == currentTab) return;
		currentTab = index;
		m_BattlePage.gameObject.SetActive(index == TAB_ARENA);
		m_SeasonRewardPanel.SetActive(index == TAB_SEASON_REWARD);
		m_ExchangePanel.SetActive(index == TAB_EXCHANGE);
		Title = m_TabBar.TabBtns[index].TitleLabel.text;
		// Season rewards are fetched only while no rows exist, so a failed fetch is tried again on
		// the next visit.
		if (index == TAB_SEASON_REWARD && seasonRewardElements.Count == 0) LoadSeasonRewards();
		if (index == TAB_EXCHANGE) LoadExchangeList();
		GA.PVPTab(index);
	}

	/// <summary>The season's rewards a rank (pvp/season_reward: {reward_list: [{rank, rewards}]}).</summary>
	void LoadSeasonRewards()
	{
		Utility.showLoadingIndicator(false, 0.5f);
		APIRequest.APICall(APIPath.PVP_SeasonReward, NetworkHandler.HTTP_METHOD_GET, null, json =>
		{
			Utility.hideHalfLoadingIndicator();
			foreach (JSONNode row in json["reward_list"].AsArray)
			{
				PvPSeasonRewardEle ele = Instantiate(m_SeasonRewardElePrefab, m_SeasonRewardGrid.transform) as PvPSeasonRewardEle;
				ele.gameObject.SetActive(true);
				ele.SetupCellData(new DataSeasonReward(row), false);
				seasonRewardElements.Add(ele);
			}
			m_SeasonRewardGrid.Reposition();
		}, Utility.hideHalfLoadingIndicator);
	}

	/// <summary>The honour exchange's items and the player's honour (pvp/gift_list: {honor, gift_list: [..]}).</summary>
	void LoadExchangeList()
	{
		Utility.showLoadingIndicator(false, 0.5f);
		APIRequest.APICall(APIPath.PVP_GiftList, NetworkHandler.HTTP_METHOD_GET, null, json =>
		{
			Utility.hideHalfLoadingIndicator();
			// The honour count is stored in the shared player info, and the label is later read
			// from there.
			MainGameController.RunningGame.playerInfo.HonorCrystalAmout = json["honor"].AsInt;
			JSONArray gifts = json["gift_list"].AsArray;
			for (int i = 0; i < gifts.Count; i++)
			{
				// Example: with 4 rows pooled and 6 gifts, rows 4 and 5 are created as Exchange4
				// and Exchange5, and all six get fresh data.
				if (i >= exchangeElements.Count)
				{
					PvPRewardExchangeElement ele = Instantiate(m_ExchangeElePrefab, m_ExchangeGrid.transform) as PvPRewardExchangeElement;
					ele.gameObject.SetActive(true);
					ele.name = "Exchange" + i;
					// Each row calls UpdateHonorLabel, which re-reads the stored honour count.
					ele.ExechangeClicked = UpdateHonorLabel;
					exchangeElements.Add(ele);
				}
				exchangeElements[i].SetupEleData(gifts[i]);
			}
			m_ExchangeGrid.Reposition();
			UpdateHonorLabel();
		}, Utility.hideHalfLoadingIndicator);
	}

	void UpdateHonorLabel()
	{
		m_HonorLabel.text = MainGameController.RunningGame.playerInfo.HonorCrystalAmout.ToString();
	}
}
