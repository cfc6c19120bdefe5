// The PvP jobs from the main scene, each through the game's own pages against the server stand-in: the mode
// selection, the arena, the honour exchange, the tower and the death match.
using System.Linq;
using GameEngine_Battle;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

public class PvpJobTests : PvpTestBase
{
	public PvpJobTests(LoginHost host) : base(host) { }

	static PVPMainNavPage OpenArena(int tab = 0)
	{
		MainPageController.instance.ToPVPArena(null);
		PVPMainNavPage page = TopAs<PVPMainNavPage>();
		page.OnTabClicked(tab);
		Settle();
		return page;
	}

	static T Get<T>(object owner, string field)
	{
		return (T)owner.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public).GetValue(owner);
	}

	static ResultPage ResultShown()
	{
		ResultPage result = null;
		Until(() => (result = Engine.Roots().SelectMany(r => r.GetComponentsInChildren<ResultPage>()).FirstOrDefault(p => p.OnConfirmed != null)) != null, 60f);
		return result;
	}

	[Fact]
	public void ModeSelectionLocksTheTowerAndOpensTheArena()
	{
		lock (Server.Lock) ((JObject)User["sections"]).Remove("death_match/season");
		LoggedIn(level: 8);
		PVPModeSelection mode = Engine.Create<PVPModeSelection>();
		Engine.Step();
		Assert.True(mode.pvpTowerLockIcon.gameObject.activeSelf);
		Assert.False(mode.deathMatchBtn.gameObject.activeSelf);   // no season scheduled

		PageControllerBase before = Top;
		mode.OnPVPTowerClicked();   // below the tower's level nothing opens
		Assert.Equal("tipsStringFormat_rank", LastPopupAlert());
		Assert.Same(before, Top);

		mode = Engine.Create<PVPModeSelection>();
		mode.OnPVPClicked();
		Assert.IsType<PVPMainNavPage>(TopAs<PVPMainNavPage>());
	}

	[Fact]
	public void ArenaStandingOpponentsRefreshRefillCooldownRecordsRewardsAndAttack()
	{
		LoggedIn();
		PVPMainNavPage arena = OpenArena();
		PVPBattlePage battle = arena.m_BattlePage;
		// rank C at 1350 of its 1500 points, three opponents
		Assert.Equal("1350/1500", Get<UILabel>(battle, "m_PointLabel").text);
		Assert.Equal(PvPData.ERank.C, Get<RankIconModule>(battle, "m_ModRankIcon").Rank);
		var slots = Get<System.Collections.Generic.List<PvPPlayerElement>>(battle, "m_OpponentList");
		Assert.Equal(new[] { "Rook", "Mira", "Tomo" }, slots.Select(s => s.m_NameLabel.text));

		// three free refreshes, then 10 gems
		Assert.Equal("3/3", battle.freeRefreshOpponentCountLabel.text);
		for (int i = 0; i < 3; i++) { battle.OnBtnRefreshClick(); Settle(); ConfirmAlert(); }
		Assert.Equal("10", battle.refreshOpponentCostLabel.text);
		battle.OnBtnRefreshClick();
		ConfirmAlert();   // pay
		ConfirmAlert();   // refreshed
		Assert.Equal(1990, ServerGems);
		Assert.Equal("20", battle.refreshOpponentCostLabel.text);
		Assert.Equal("Tomo", slots[0].m_NameLabel.text);

		// a refill puts the challenges back for 50 gems
		Me.PvPInfo.ChallengeRemain = 1;
		battle.OnBtnRefillClick();
		ConfirmAlert();
		Assert.Equal(5, Me.PvPInfo.ChallengeRemain);
		Assert.Equal(1940, ServerGems);

		// the cooldown after a challenge, shortened for 20 gems
		lock (Server.Lock) User["pvp"]["pvp_last_used_time"] = Utility.CurrentUnixTime();
		battle.refreshMyPVPInfo();
		Settle();
		Assert.False(slots[0].canChallenge);
		battle.OnChallengeCDReduceButtonClick();
		ConfirmAlert();
		Assert.Equal(1920, ServerGems);
		Assert.True(slots[0].canChallenge);

		// records: the defence the seed holds
		battle.OnBtnBattleRecordClick();
		PvPRecordPopup records = Popup<PvPRecordPopup>();
		Assert.Equal("Tomo", records.defendRecords.Single().OpponentName);
		records.OnClose();

		// the season's rewards a rank
		arena.OnTabClicked(PVPMainNavPage.TAB_SEASON_REWARD);
		Settle();
		Assert.Equal(5, arena.seasonRewardElements.Count);
		arena.OnTabClicked(PVPMainNavPage.TAB_ARENA);

		// attacking needs a defence team: the dialog leads to it
		slots[1].BtnChallenge.SendMessage("OnClick");
		ConfirmAlert();
		Assert.Equal(TeamArrangementPage.TeamPageMode.PVP_deff, TopAs<TeamArrangementPage>().mode);
		// before the first PvP battle the defence page is left only with a pet on it
		Me.battleTeams[Me.localSetting.PVP_DEF_TeamID].PetList.Add(Me.PetList["1"]);
		PagesManager.TapBackButton();
		Settle();
		slots[1].BtnChallenge.SendMessage("OnClick");
		Assert.Equal(TeamArrangementPage.TeamPageMode.PVP_attack, TopAs<TeamArrangementPage>().mode);
		Assert.Equal(slots[1].playerData.UserID, BattleManager.CurrentBattle.OpponentUserId);
		Assert.Equal(PlayerData.PlayerBattleMode.PVP_ATK, Me.currentBattleMode);

		// the attack: the auto battle, its end posted, the result
		BattleScenes.Register();
		Me.battleTeams[Me.localSetting.PVP_ATK_TeamID].PetList.Add(Me.PetList["1"]);
		TopAs<TeamArrangementPage>().btnBattleClicked();
		Until(() => ActiveScene == "Game_PVP", 20f);
		ResultPage result = ResultShown();
		CoreGameSystem core = result.GetComponentInParent<CoreGameSystem>();
		Assert.True(core.IsPVP && core.Mode.roundTotal > 1);
		lock (Server.Lock)
		{
			Assert.Equal("pvp/battle_end", (string)Server.State["battle_results"].Last()["path"]);
			Assert.Equal(4, (int)User["pvp"]["challenge_remain"]);
			Assert.Equal(1350 + (result.IsWin ? 10 : -10), (double)User["pvp"]["elo_score"]);
			// the battle's sheet (pvp_data) is the attack's record
			JToken sheet = User["pvp"]["attack_records"].Last()["pvp_data"];
			Assert.Equal(slots[1].playerData.UserID, (string)sheet["opponent"]["user_id"]);
			Assert.Equal(result.IsWin, (bool)sheet["is_win"]);
		}
		Assert.Equal(4, Me.PvPInfo.ChallengeRemain);
		result.confirmButton.SendMessage("OnClick");
		Until(() => ActiveScene == LoginScenes.Main, 20f);
		Until(() => Top is PVPMainNavPage, 20f);   // back to the arena
	}

	[Fact]
	public void HonourExchangeRefusesRankQuantityAndExpiry()
	{
		LoggedIn();
		PVPMainNavPage arena = OpenArena(PVPMainNavPage.TAB_EXCHANGE);
		Assert.Equal("500", arena.m_HonorLabel.text);
		var rows = arena.exchangeElements;
		Assert.Equal(4, rows.Count);

		rows[2].OnBtnExchangeClicked();   // rank A asked, the player is C
		Assert.Equal("peeRank", ConfirmAlert());
		rows[3].OnBtnExchangeClicked();   // past its expiry
		Assert.Equal("peeExpired", ConfirmAlert());
		rows[1].OnBtnExchangeClicked();   // no limit: the purchase dialog, no refusal
		Engine.Step();
		Assert.Null(Utility.lastAlert);

		lock (Server.Lock) User["pvp"]["gift_records"]["1"] = 3;
		arena.OnTabClicked(PVPMainNavPage.TAB_ARENA);
		arena.OnTabClicked(PVPMainNavPage.TAB_EXCHANGE);
		Settle();
		rows[0].OnBtnExchangeClicked();   // all three bought
		Assert.Equal("peeQuantity", ConfirmAlert());
	}

	[Fact]
	public void TowerDifficultyPoolMapEnemyChallengeAndReset()
	{
		LoggedIn();
		Engine.Create<PVPModeSelection>().OnPVPTowerClicked();
		PVPTowerDifficultySelection difficulty = TopAs<PVPTowerDifficultySelection>();
		Assert.True(difficulty.hardLockLayer.activeSelf);
		Assert.Equal("PVPTower_UnlockByNormal", difficulty.hardUnlockLabel.text);

		difficulty.OnNormalSelected();
		PVPTowerMemberSelectionPage members = TopAs<PVPTowerMemberSelectionPage>();
		members.OnEnterGame();   // the pool is below its minimum
		Assert.Equal("popup_pvp_tower_pet_pool_not_enough", LastPopupAlert());
		PVPTowerManager.instance.UpdatePlayerPetPool(new System.Collections.Generic.List<string> { "1", "2", "3", "4", "5" });
		members.OnEnterGame();
		PVPTowerPage map = TopAs<PVPTowerPage>();
		PVPTowerRoomIcon[] rooms = map.iconGroup.GetComponentsInChildren<PVPTowerRoomIcon>();
		Assert.Equal(5, rooms.Length);
		Assert.Equal(PVPTowerRoomIcon.RoomState.Current, rooms[0].State);
		Assert.Equal(5, PVPTowerManager.instance.GetTargetPetActionPoint("3"));

		// the enemy of a room ahead cannot be challenged yet; the current one's can
		rooms[1].OnClick();
		PVPTowerEnemyDetailPopup enemy = Popup<PVPTowerEnemyDetailPopup>();
		Assert.Equal("PVPTower_SVAGuard 2", enemy.nameLabel.text);
		Assert.False(enemy.challengeButton.isEnabled);
		enemy.OnClose();
		rooms[0].OnClick();
		enemy = Popup<PVPTowerEnemyDetailPopup>();
		Assert.True(enemy.challengeButton.isEnabled);
		enemy.ConfirmClick();
		Assert.Equal(TeamArrangementPage.TeamPageMode.PVP_Tower, TopAs<TeamArrangementPage>().mode);
		Assert.True(BattleManager.CurrentBattle.IsPVPTower);
		Assert.Equal("311", BattleManager.CurrentBattle.OpponentUserId);
		PagesManager.TapBackButton();

		// the first reset of the day is free and leads back to the difficulty
		TopAs<PVPTowerPage>().ResetTowerBattle();
		ConfirmAlert();
		TopAs<PVPTowerDifficultySelection>();
		lock (Server.Lock)
		{
			Assert.Null(User["pvp_tower"]["run"]);
			Assert.Equal(1, (int)User["pvp_tower"]["reset_count"]);
		}
	}

	[Fact]
	public void TowerBattleWonOpensTheCardDrawThenTheTower()
	{
		LoggedIn();
		Engine.Create<PVPModeSelection>().OnPVPTowerClicked();
		TopAs<PVPTowerDifficultySelection>().OnNormalSelected();
		PVPTowerManager.instance.UpdatePlayerPetPool(new System.Collections.Generic.List<string> { "1", "2", "3", "4", "5" });
		TopAs<PVPTowerMemberSelectionPage>().OnEnterGame();
		TopAs<PVPTowerPage>().iconGroup.GetComponentsInChildren<PVPTowerRoomIcon>()[0].OnClick();
		Popup<PVPTowerEnemyDetailPopup>().ConfirmClick();
		foreach (string s in new[] { "1", "2", "3" }) PVPTowerManager.instance.playerTeam.PetList.Add(Me.PetList[s]);

		// the battle: the tower's team against the level's, the end posted, the card draw of its rewards
		BattleScenes.Register();
		TopAs<TeamArrangementPage>().btnBattleClicked();
		Until(() => ActiveScene == "Game_PVP", 20f);
		ResultPage result = ResultShown();
		CoreGameSystem core = result.GetComponentInParent<CoreGameSystem>();
		Assert.True(result.IsWin && core.IsPVPTower);
		Assert.True(core.Mode.GetPlayerHP(false) < core.Mode.GetPlayerHPMax());   // the level's team hit back
		Assert.Equal("pvp_tower/battle_end", (string)Server.State["battle_results"].Last()["path"]);
		CardReward[] cards = null;
		Until(() => (cards = result.towerCards.cardGrid.GetComponentsInChildren<CardReward>()).Length == 4);
		cards[2].OnClick();   // the first draw is free
		Until(() => cards[2].choosed);
		lock (Server.Lock)
		{
			Assert.Equal(1, User["pvp_tower"]["card"]["drew"].Count());
			Assert.Equal(4, (int)User["pvp_tower"]["run"]["my_team"]["pets"][0]["battle_energy"]);   // pet 1 fought
		}

		// back to the tower, one level on
		result.confirmButton.SendMessage("OnClick");
		Until(() => ActiveScene == LoginScenes.Main, 20f);
		Until(() => Top is PVPTowerPage, 20f);
		TopAs<PVPTowerPage>();
		Assert.Equal(1, PVPTowerManager.instance.currentLevel);
		Assert.Equal(RestorePageId.None, MainGameController.RunningGame.RestorePageAction.PageId);
	}

	[Fact]
	public void DeathMatchTabsRankingChallengeRecordsReplayRewardsAndShop()
	{
		long now = System.DateTimeOffset.UtcNow.ToUnixTimeSeconds();
		lock (Server.Lock) User["sections"]["death_match/season"] = new JObject { ["season"] = 3, ["start_time"] = now - 60, ["end_time"] = now + 86400 };
		LoggedIn();
		PVPModeSelection mode = Engine.Create<PVPModeSelection>();
		Engine.Step();
		Assert.True(mode.deathMatchBtn.isEnabled);
		mode.OnDeathMatchClicked();
		DeathMatchMainPage main = TopAs<DeathMatchMainPage>();
		Assert.Equal("DeathMatch_Trial", main.title);
		DeathMatchBattlePage stage = Get<DeathMatchBattlePage>(main, "m_BattlePanel");
		Assert.Equal(new[] { "Ash", "Bree", "Cole" }, stage.opponentCells.Select(c => ((DeathMatchPlayer)c.data).name));

		// challenge the first: its teams, the team page, the fight on the server, its record
		stage.opponentCells[0].SendMessage("OnClick");
		DeathMatchRecordDetailPopup detail = Popup<DeathMatchRecordDetailPopup>();
		Assert.True(detail.confirmButton.gameObject.activeSelf);
		detail.PlayRecord();
		DeathMatchTeamArrangementPage team = TopAs<DeathMatchTeamArrangementPage>();
		Assert.Equal(new[] { 2, 2, 2 }, team.teams.Select(t => t.Count));
		team.OnChallengeClicked();
		TopAs<DeathMatchMainPage>();
		DeathMatchRecord fight = DeathMatchManager.instance.records.Values.Single();
		Assert.False(fight.isWin);
		Assert.Equal(3, fight.battles.Length);
		Assert.Equal(2, DeathMatchManager.instance.challengeRemain);

		// the records, a record's detail loaded from the server, and its replay
		DeathMatchManager.instance.RefreshInfo(null);
		Settle();
		stage.OnRecordClicked();
		Popup<DeathMatchRecordPopup>();
		Popup<DeathMatchPlayerCell>().SendMessage("OnClick");
		detail = Popup<DeathMatchRecordDetailPopup>();
		Assert.Equal(3, detail.battleGrid.GetComponentsInChildren<DeathMatchBattleCell>().Length);

		// the ranking of the trial and the player's place (7th of nine), then around it
		main.OnTabClicked(1);
		DeathMatchRankingPage ranking = Get<DeathMatchRankingPage>(main, "m_LeaderboardPanel");
		ranking.SwitchRankingType((int)DeathMatchPhase.Trial);
		Settle();
		Assert.Equal("7", ranking.myRankLabel.text);
		ranking.SwitchDisplayMode();
		Settle();
		Assert.Equal("7", ranking.myRankLabel.text);

		// the season's rewards, and the shop's items by their order
		Assert.Equal(new[] { "1", "2-10", "11-100" }, DeathMatchManager.instance.seasonRewardList.Select(r => r.RankText));
		main.OnTabClicked(2);
		DeathMatchShopPage shop = Get<DeathMatchShopPage>(main, "m_ShopPanel");
		Settle();
		Assert.Equal(new[] { RewardType.Gem, RewardType.PetFragment }, shop.shopCellGroup.dataList.Select(d => ((ShopItemData)d).rewardData.RewardType));
		Assert.Equal(5, ((ShopItemData)shop.shopCellGroup.dataList[1]).currentAmount);

		// the replay: its three battles fought one after the other (nothing posted), then the death match again
		BattleScenes.Register();
		detail.PlayRecord();
		Assert.True(BattleManager.CurrentBattle.Meta.IsReplay);
		DeathMatchGameInfo game = DeathMatchGameInfo.Current;
		Assert.Equal(3, game.battles.Count);
		Assert.Equal("Ash", BattleManager.CurrentBattle.Meta.OpponentData.PlayerName);
		Until(() => ActiveScene == "Game_PVP", 20f);
		Until(() => DeathMatchGameInfo.Current == null, 120f);
		Assert.Equal(2, game.currentIndex);
		Assert.Null(Server.State["battle_results"]);
		TopAs<DeathMatchMainPage>();
		Assert.Equal(RestorePageId.None, MainGameController.RunningGame.RestorePageAction.PageId);
		Assert.False(SceneLoading.isShowLoading);
	}
}
