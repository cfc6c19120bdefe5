// The host's PvP prefabs: prefab files are not rebuilt; the prefabs the PvP code loads by path are the placeholder
// prefabs of those paths, set up on first use as the prefabs have them: the arena page's three opponent slots, its
// refresh price groups and its tabs (its page manager is the scene's); the tower map's background tiles, room icon
// and road dot, and the difficulty page's member page (its pool slots) leading to the tower map; the death match
// page's tabs, its ranking's four phase tabs, its leaderboard and shop panels starting hidden, and the death match
// team page's three team labels. A tab bar gets its tab buttons (of the type its list holds) when it has none.
// Wire gives the main page its arena and mode selection prefabs (for the main scene to call).
using System;
using System.Collections;
using System.Reflection;
using UnityEngine;

public static class PvpScenes
{
	public const string ArenaPath = "Prefabs/PageControllers/PVP/PVPMainNavPage";
	public const string ModeSelectionPath = "Prefabs/Pages UI/PVP/PVPModeSelection";
	public const string TowerPath = "Prefabs/PageControllers/PVPTowerUI/PVPTowerPage";
	public const string DifficultyPath = "Prefabs/PageControllers/PVPTowerUI/PVPTowerDifficluty";
	public const string DeathMatchPath = "Prefabs/PageControllers/DeathMatch/DeathMatchMainPage";
	public const string DeathMatchTeamPath = "Prefabs/PageControllers/DeathMatch/DeathMatchTeamArrangementPage";

	/// <summary>Sets the PvP prefabs up (those not set up yet: a reset engine loads them anew).</summary>
	public static void Register()
	{
		Arena();
		Tower();
		DeathMatch();
	}

	/// <summary>The main page's PvP prefabs: the arena page and the mode selection.</summary>
	public static void Wire(MainPageController main)
	{
		Register();
		main._pvpMainPanelPrefab = Resources.Load<GameObject>(ArenaPath);
		main.pvpModeSelectionPrefab = Resources.Load<GameObject>(ModeSelectionPath);
	}

	static void Arena()
	{
		PVPMainNavPage page = Resources.Load<GameObject>(ArenaPath).GetComponent<PVPMainNavPage>();
		IList list = (IList)Field(page.m_BattlePage, "m_OpponentList");
		if (list.Count > 0) return;
		Tabs(page.m_TabBar, 3);
		// the arena's page manager is the scene's (set when the page loads): its placeholder stays asleep
		page.m_BattlePage.NavigationPageController.gameObject.SetActive(false);
		PvPPlayerElement[] slots = new PvPPlayerElement[3];
		for (int i = 0; i < slots.Length; i++)
		{
			PvPPlayerElement slot = Child<PvPPlayerElement>(page.m_BattlePage.transform, "Opponent" + (i + 1));
			slot.BtnChallenge.name = "Challenge" + (i + 1);
			list.Add(slot);
		}
		// the refresh price and the free refreshes left each show in a group of its own
		Group(page.m_BattlePage.refreshOpponentCostLabel, "RefreshCostGroup");
		Group(page.m_BattlePage.freeRefreshOpponentCountLabel, "FreeRefreshGroup");
		SetField(page.m_BattlePage, "m_RecordPopUpPref", Asset("PvPRecordPopup", typeof(PvPRecordPopup)));
		SetField(page.m_BattlePage, "m_RewardPopUpPref", Asset("PVPRewardPopup", typeof(PopupPageContainer)));
		page.m_SeasonRewardElePrefab = Asset("PvPSeasonRewardEle", typeof(PvPSeasonRewardEle)).GetComponent<PvPSeasonRewardEle>();
		page.m_ExchangeElePrefab = Asset("PvPRewardExchangeElement", typeof(PvPRewardExchangeElement)).GetComponent<PvPRewardExchangeElement>();
		page.m_SeasonRewardPanel.SetActive(false);
		page.m_ExchangePanel.SetActive(false);
		Resources.Load<GameObject>(ModeSelectionPath).GetComponent<PVPModeSelection>();
	}

	static void Tower()
	{
		PVPTowerPage tower = Resources.Load<GameObject>(TowerPath).GetComponent<PVPTowerPage>();
		if (tower.towerBG.Length > 0) return;
		tower.towerBG = new[] { Asset("TowerBG", typeof(UITexture)).GetComponent<UITexture>() };
		tower.towerHardBG = new[] { Asset("TowerHardBG", typeof(UITexture)).GetComponent<UITexture>() };
		tower.iconPrefab = Asset("PVPTowerRoomIcon", typeof(PVPTowerRoomIcon)).GetComponent<PVPTowerRoomIcon>();
		tower.roadDock = Asset("RoadDot", typeof(UISprite)).GetComponent<UISprite>();
		tower.pvpTowerShopPrefab = Asset("PVPTowerShopPage", typeof(PVPTowerShopPage)).GetComponent<PVPTowerShopPage>();

		PVPTowerMemberSelectionPage member = Asset("PVPTowerMemberSelectionPage", typeof(PVPTowerMemberSelectionPage)).GetComponent<PVPTowerMemberSelectionPage>();
		member.icons = new PVPTowerSelectPetIcon[5];
		for (int i = 0; i < member.icons.Length; i++) member.icons[i] = Child<PVPTowerSelectPetIcon>(member.transform, "PoolSlot" + (i + 1));
		member.pvpTower = tower;
		member.pvpTowerShopPrefab = tower.pvpTowerShopPrefab;

		PVPTowerDifficultySelection difficulty = Resources.Load<GameObject>(DifficultyPath).GetComponent<PVPTowerDifficultySelection>();
		difficulty.pvpTowerMemberSelectionPage = member;
		difficulty.pvpTowerShopPrefab = tower.pvpTowerShopPrefab;
	}

	static void DeathMatch()
	{
		DeathMatchMainPage page = Resources.Load<GameObject>(DeathMatchPath).GetComponent<DeathMatchMainPage>();
		if (((DeathMatchBattlePage)Field(page, "m_BattlePanel")).opponentCellPrefab.name == "DeathMatchPlayerCell") return;
		Tabs((TabBar)Field(page, "m_TabBar"), 3);
		DeathMatchRankingPage ranking = (DeathMatchRankingPage)Field(page, "m_LeaderboardPanel");
		Tabs(ranking.rankingTypeTab, 4);
		ranking.gameObject.SetActive(false);
		((DeathMatchShopPage)Field(page, "m_ShopPanel")).gameObject.SetActive(false);
		DeathMatchBattlePage battle = (DeathMatchBattlePage)Field(page, "m_BattlePanel");
		battle.opponentCellPrefab = Asset("DeathMatchPlayerCell", typeof(DeathMatchPlayerCell)).GetComponent<DeathMatchPlayerCell>();
		battle.finalsContainer.matchRowPrefab = Asset("MatchRow", typeof(UILabel)).GetComponent<UILabel>();

		DeathMatchTeamArrangementPage team = Resources.Load<GameObject>(DeathMatchTeamPath).GetComponent<DeathMatchTeamArrangementPage>();
		team.teamLabels = new UILabel[3];
		for (int i = 0; i < 3; i++) team.teamLabels[i] = Child<UILabel>(team.transform, "Team" + (i + 1));
	}

	// A tab bar's buttons, of the type its list holds, each with its title label and button, when it has none.
	internal static void Tabs(TabBar bar, int count)
	{
		IList tabs = (IList)Field(bar, "TabBtns");
		if (tabs.Count > 0) return;
		Type type = tabs.GetType().GetGenericArguments()[0];
		for (int i = 0; i < count; i++)
		{
			GameObject go = Asset("Tab" + i, null);
			go.transform.SetParent(bar.transform, false);
			object tab = typeof(Component).IsAssignableFrom(type) ? (object)go.GetComponent(type) : Activator.CreateInstance(type);
			if (Field(tab, "TitleLabel") == null) SetField(tab, "TitleLabel", go.GetComponent<UILabel>());
			if (Field(tab, "Button") == null) SetField(tab, "Button", go.GetComponent<UIButton>());
			tabs.Add(tab);
		}
	}

	static void Group(Component widget, string name)
	{
		GameObject group = Asset(name, null);
		group.transform.SetParent(widget.transform.parent, false);
		widget.transform.SetParent(group.transform, false);
	}

	static T Child<T>(Transform parent, string name) where T : Component
	{
		GameObject go = Asset(name, typeof(T));
		go.transform.SetParent(parent, false);
		return go.GetComponent<T>();
	}

	// A prefab asset of its own (a placeholder prefab of a path of its own), with the component when given.
	static GameObject Asset(string name, Type component)
	{
		GameObject go = Resources.Load<GameObject>("Prefabs/PVP/Parts/" + name + "/" + Guid.NewGuid().ToString("N"));
		go.name = name;
		if (component != null) go.GetComponent(component);
		return go;
	}

	const BindingFlags Any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

	static object Field(object owner, string name)
	{
		for (Type t = owner.GetType(); t != null; t = t.BaseType)
		{
			FieldInfo f = t.GetField(name, Any);
			if (f != null) return f.GetValue(owner);
			PropertyInfo p = t.GetProperty(name, Any);
			if (p != null) return p.GetValue(owner);
		}
		return null;
	}

	static void SetField(object owner, string name, object value)
	{
		for (Type t = owner.GetType(); t != null; t = t.BaseType)
		{
			FieldInfo f = t.GetField(name, Any);
			if (f != null) { f.SetValue(owner, value); return; }
			PropertyInfo p = t.GetProperty(name, Any);
			if (p != null && p.CanWrite) { p.SetValue(owner, value); return; }
		}
	}
}
