// The host's PvP prefabs: prefab files are not rebuilt; the prefabs the PvP code loads by path are the placeholder
// prefabs of those paths, set up on first use as the prefabs have them: the arena page's three opponent slots, its
// refresh price groups and its tabs (its page manager is the scene's); the tower map's background tiles, room icon and
// road dot, and the difficulty page (its normal and hard buttons) with its member page (its pool slots, its team,
// battle and enter buttons) leading to the tower map; the death match page's tabs, its ranking's four phase tabs, its
// leaderboard and shop panels starting hidden, and the death match team page's three teams (a label a tap chooses, the
// team's pets) and the player's pets (pet icons); the death match's reward page (its season reward rows) and its stage
// tab's record and reward buttons. A tab bar gets its tab buttons (of the type its list holds) when it has none. A
// prefab's own part in a field replaces the placeholder made for it. Buttons a prefab wires to a handler (the mode
// selection's three modes, the exchange rows', the death match shop cells' and the popups' buttons) run it on their
// copy's part. Wire gives the main page its arena and mode selection prefabs (for the main scene to call), and leaves
// the scene's death match team page to be made from its prefab on first use.
using System;
using System.Collections;
using UnityEngine;

public static class PvpScenes
{
	public const string ArenaPath = "Prefabs/PageControllers/PVP/PVPMainNavPage";
	public const string ModeSelectionPath = "Prefabs/Pages UI/PVP/PVPModeSelection";
	public const string TowerPath = "Prefabs/PageControllers/PVPTowerUI/PVPTowerPage";
	public const string DifficultyPath = "Prefabs/PageControllers/PVPTowerUI/PVPTowerDifficluty";
	public const string DeathMatchPath = "Prefabs/PageControllers/DeathMatch/DeathMatchMainPage";
	public const string DeathMatchTeamPath = "Prefabs/Pages UI/DeathMatchTeamEditor";
	const string DetailPath = "Prefabs/Pages UI/DeathMatch/DeathMatchRecordDetailPopup";

	/// <summary>Sets the PvP prefabs up (those not set up yet: a reset engine loads them anew).</summary>
	public static void Register()
	{
		Arena();
		Tower();
		DeathMatch();
	}

	/// <summary>The main page's PvP prefabs: the arena page and the mode selection; the scene holds no death match team page.</summary>
	public static void Wire(MainSceneController msc)
	{
		Register();
		MainPageController main = msc.pageMain.GetComponent<MainPageController>();
		main._pvpMainPanelPrefab = Resources.Load<GameObject>(ArenaPath);
		main.pvpModeSelectionPrefab = Resources.Load<GameObject>(ModeSelectionPath);
		UnityEngine.Object.Destroy(msc.deathMatchTeamEditor);
		msc.deathMatchTeamEditor = null;
	}

	static void Arena()
	{
		PVPMainNavPage page = Resources.Load<GameObject>(ArenaPath).GetComponent<PVPMainNavPage>();
		IList list = Scenes.Get<IList>(page.m_BattlePage, "m_OpponentList");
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
		// the stage's buttons
		PVPBattlePage b = page.m_BattlePage;
		Scenes.OnTap<PVPBattlePage>(Btn(Scenes.Get<UIButtonModule>(b, "m_BtnReward")), p => p.OnBtnRewardClick());
		Scenes.OnTap<PVPBattlePage>(Btn(Scenes.Get<UIButtonModule>(b, "m_BtnBattleRecord")), p => p.OnBtnBattleRecordClick());
		Scenes.OnTap<PVPBattlePage>(Btn(Scenes.Get<UIButtonModule>(b, "m_BtnDefTeam")), p => p.OnBtnDefTeamClick());
		Scenes.OnTap<PVPBattlePage>(Scenes.Get<UIButton>(b, "m_BtnRefresh"), p => p.OnBtnRefreshClick());
		Scenes.OnTap<PVPBattlePage>(Scenes.Get<UIButton>(b, "m_BtnRefillChallengeLimit"), p => p.OnBtnRefillClick());
		Scenes.OnTap<PVPBattlePage>(b.m_BtnCdReduce, p => p.OnChallengeCDReduceButtonClick());
		Scenes.Set(page.m_BattlePage, "m_RecordPopUpPref", Asset("PvPRecordPopup", typeof(PvPRecordPopup)));
		Scenes.Set(page.m_BattlePage, "m_RewardPopUpPref", Asset("PVPRewardPopup", typeof(PopupPageContainer)));
		page.m_SeasonRewardElePrefab = Replace(page.m_SeasonRewardElePrefab, "PvPSeasonRewardEle");
		page.m_SeasonRewardElePrefab.m_RewardIconPrefab = Replace(page.m_SeasonRewardElePrefab.m_RewardIconPrefab, "RewardIcon");
		page.m_ExchangeElePrefab = Replace(page.m_ExchangeElePrefab, "PvPRewardExchangeElement");
		Scenes.OnTap<PvPRewardExchangeElement>(Scenes.Get<BtnExchange>(page.m_ExchangeElePrefab, "m_BtnExchange").Btn, p => p.OnBtnExchangeClicked());
		page.m_SeasonRewardPanel.SetActive(false);
		page.m_ExchangePanel.SetActive(false);

		// the mode selection: the arena's button, the tower's picture and the death match's button
		PVPModeSelection mode = Resources.Load<GameObject>(ModeSelectionPath).GetComponent<PVPModeSelection>();
		Scenes.OnTap<PVPModeSelection>(Child<UIButton>(mode.transform, "ArenaButton"), p => p.OnPVPClicked());
		Scenes.OnTap<PVPModeSelection>(mode.pvpTowerBtn, p => p.OnPVPTowerClicked());
		Scenes.OnTap<PVPModeSelection>(mode.deathMatchBtn, p => p.OnDeathMatchClicked());
		mode.difficultySelection = Swap(mode.difficultySelection, Resources.Load<GameObject>(DifficultyPath).GetComponent<PVPTowerDifficultySelection>());
	}

	static void Tower()
	{
		PVPTowerPage tower = Resources.Load<GameObject>(TowerPath).GetComponent<PVPTowerPage>();
		if (tower.towerBG.Length > 0) return;
		tower.towerBG = new[] { Asset("TowerBG", typeof(UITexture)).GetComponent<UITexture>() };
		tower.towerHardBG = new[] { Asset("TowerHardBG", typeof(UITexture)).GetComponent<UITexture>() };
		tower.iconPrefab = Replace(tower.iconPrefab, "PVPTowerRoomIcon");
		tower.roadDock = Replace(tower.roadDock, "RoadDot");
		tower.pvpTowerShopPrefab = Replace(tower.pvpTowerShopPrefab, "PVPTowerShopPage");
		// a room's enemy popup, its challenge button wired
		tower.iconPrefab.enemyDetailPrefab = Scenes.Prefab(tower.iconPrefab.enemyDetailPrefab, "Prefabs/PageControllers/PVPTowerUI/PVPTowerEnemyDetailPopup");
		PVPTowerEnemyDetailPopup enemy = tower.iconPrefab.enemyDetailPrefab.GetComponent<PVPTowerEnemyDetailPopup>();
		Scenes.OnTap<PVPTowerEnemyDetailPopup>(enemy.challengeButton, p => p.ConfirmClick());

		PVPTowerMemberSelectionPage member = Asset("PVPTowerMemberSelectionPage", typeof(PVPTowerMemberSelectionPage)).GetComponent<PVPTowerMemberSelectionPage>();
		member.icons = new PVPTowerSelectPetIcon[5];
		for (int i = 0; i < member.icons.Length; i++) member.icons[i] = Child<PVPTowerSelectPetIcon>(member.transform, "PoolSlot" + (i + 1));
		member.pvpTower = Swap(member.pvpTower, tower);
		member.pvpTowerShopPrefab = Swap(member.pvpTowerShopPrefab, tower.pvpTowerShopPrefab);
		Scenes.OnTap<PVPTowerMemberSelectionPage>(Scenes.Button(member.gameObject, "teamButton"), p => p.OpenTeamEdit());
		Scenes.OnTap<PVPTowerMemberSelectionPage>(Scenes.Button(member.gameObject, "battleButton"), p => p.OnBattleBtnSelected());
		Scenes.OnTap<PVPTowerMemberSelectionPage>(Scenes.Button(member.gameObject, "enterButton"), p => p.OnEnterGame());

		PVPTowerDifficultySelection difficulty = Resources.Load<GameObject>(DifficultyPath).GetComponent<PVPTowerDifficultySelection>();
		Scenes.OnTap<PVPTowerDifficultySelection>(Scenes.Button(difficulty.gameObject, "normalButton"), p => p.OnNormalSelected());
		Scenes.OnTap<PVPTowerDifficultySelection>(difficulty.hardButton, p => p.OnHardSelected());
		difficulty.pvpTowerMemberSelectionPage = Swap(difficulty.pvpTowerMemberSelectionPage, member);
		difficulty.pvpTowerShopPrefab = Swap(difficulty.pvpTowerShopPrefab, tower.pvpTowerShopPrefab);
	}

	static void DeathMatch()
	{
		DeathMatchMainPage page = Resources.Load<GameObject>(DeathMatchPath).GetComponent<DeathMatchMainPage>();
		if (Scenes.Get<DeathMatchBattlePage>(page, "m_BattlePanel").opponentCellPrefab.name == "DeathMatchPlayerCell") return;
		Tabs(Scenes.Get<TabBar>(page, "m_TabBar"), 3);
		DeathMatchRankingPage ranking = Scenes.Get<DeathMatchRankingPage>(page, "m_LeaderboardPanel");
		Tabs(ranking.rankingTypeTab, 4);
		Scenes.OnTap<DeathMatchRankingPage>(Btn(ranking.switchModeButton), p => p.SwitchDisplayMode());
		ranking.gameObject.SetActive(false);
		Scenes.Get<DeathMatchShopPage>(page, "m_ShopPanel").gameObject.SetActive(false);
		DeathMatchBattlePage battle = Scenes.Get<DeathMatchBattlePage>(page, "m_BattlePanel");
		battle.opponentCellPrefab = Replace(battle.opponentCellPrefab, "DeathMatchPlayerCell");
		battle.finalsContainer.matchRowPrefab = Replace(battle.finalsContainer.matchRowPrefab, "MatchRow");
		Scenes.OnTap<DeathMatchBattlePage>(Child<UIButton>(battle.transform, "RecordButton"), p => p.OnRecordClicked());
		Scenes.OnTap<DeathMatchBattlePage>(Child<UIButton>(battle.transform, "RewardButton"), p => p.OnRewardClicked());
		// the season's rewards: the arena's reward rows, the death match's places
		battle.rewardPopupPrefab = Scenes.Prefab(battle.rewardPopupPrefab, "Prefabs/Pages UI/DeathMatch/DeathMatchRewardPage");
		UIScrollModule rewards = battle.rewardPopupPrefab.GetComponent<DeathMatchRewardPage>().rewardScroll;
		UnityEngine.Object.DestroyImmediate(rewards.elementPrefab);
		rewards.elementPrefab = Resources.Load<GameObject>(ArenaPath).GetComponent<PVPMainNavPage>().m_SeasonRewardElePrefab.gameObject;
		// a player's teams: the challenge (or the replay) and the cancel
		DeathMatchRecordDetailPopup detail = Resources.Load<GameObject>(DetailPath).GetComponent<DeathMatchRecordDetailPopup>();
		Scenes.OnTap<DeathMatchRecordDetailPopup>(detail.confirmButton, p => p.PlayRecord());
		Scenes.OnTap<DeathMatchRecordDetailPopup>(detail.cancelButton, p => p.OnClose());
		// the shop's cells: a tap on the cell or on its reward icon buys
		ShopCellGroup group = Scenes.Get<DeathMatchShopPage>(page, "m_ShopPanel").shopCellGroup;
		UIScrollModule cells = group.scrollModule = Child<UIScrollModule>(group.transform, "scrollModule");
		UnityEngine.Object.DestroyImmediate(cells.elementPrefab);
		ShopItemCell cell = Asset("ShopItemCell", typeof(ShopItemCell)).GetComponent<ShopItemCell>();
		cells.elementPrefab = cell.gameObject;
		Scenes.OnTap<ShopItemCell>(cell, p => p.OnCellClick());
		Scenes.OnTap<ShopItemCell>(cell.rewardIcon, p => p.OnCellClick());

		DeathMatchTeamArrangementPage team = Resources.Load<GameObject>(DeathMatchTeamPath).GetComponent<DeathMatchTeamArrangementPage>();
		// its three teams: a label (a tap chooses the team) and the team's pets; the player's pets
		team.teamLabels = new UILabel[3];
		team.teamGrids = new UIGrid[3];
		for (int i = 0; i < 3; i++)
		{
			int chosen = i;
			team.teamLabels[i] = Child<UILabel>(team.transform, "Team" + (i + 1));
			Scenes.OnTap<DeathMatchTeamArrangementPage>(team.teamLabels[i], p => p.ChooseTeam(chosen));
			team.teamGrids[i] = Child<UIGrid>(team.transform, "Team" + (i + 1) + "Pets");
		}
		team.petIconPrefab = Swap(team.petIconPrefab, Scenes.PrefabOf<PetIconController_v2>(PetScenes.PetIconPath).GetComponent<PetIconController_v2>());
		Scenes.OnTap<DeathMatchTeamArrangementPage>(Child<UIButton>(team.transform, "ChallengeButton"), p => p.OnChallengeClicked());
		team.recordDetailPrefab = Scenes.Prefab(team.recordDetailPrefab, DetailPath);
	}

	// A tab bar's buttons, of the type its list holds, each with its title label and button, when it has none.
	internal static void Tabs(TabBar bar, int count)
	{
		IList tabs = Scenes.Get<IList>(bar, "TabBtns");
		if (tabs.Count > 0) return;
		Type type = tabs.GetType().GetGenericArguments()[0];
		for (int i = 0; i < count; i++)
		{
			GameObject go = Asset("Tab" + i, null);
			go.transform.SetParent(bar.transform, false);
			object tab = typeof(Component).IsAssignableFrom(type) ? (object)go.GetComponent(type) : Activator.CreateInstance(type);
			if (Scenes.Get<object>(tab, "TitleLabel") == null) Scenes.Set(tab, "TitleLabel", go.GetComponent<UILabel>());
			if (Scenes.Get<object>(tab, "Button") == null) Scenes.Set(tab, "Button", go.GetComponent<UIButton>());
			tabs.Add(tab);
		}
	}

	// A prefab of its own (or the prefab of a path) in place of the placeholder made for the field.
	static T Replace<T>(T placeholder, string name) where T : Component
	{
		return Swap(placeholder, Asset(name, typeof(T)).GetComponent<T>());
	}

	static T Swap<T>(T placeholder, T part) where T : Component
	{
		if (placeholder != null) UnityEngine.Object.DestroyImmediate(placeholder.gameObject);
		return part;
	}

	// A button module's button (made when the placeholders stopped short of it).
	static UIButton Btn(UIButtonModule module)
	{
		if (module.Btn == null) module.Btn = Child<UIButton>(module.transform, "Btn");
		return module.Btn;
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
}
