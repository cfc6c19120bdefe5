// The PvP jobs from the main scene, each through the host's pages and the device against the server stand-in: the
// mode selection, the arena, the honour exchange, the tower and the death match.
using System.Linq;
using GameEngine_Battle;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

public class PvpJobTests : PvpTestBase
{
	public PvpJobTests(LoginHost host) : base(host) { }

	static T Get<T>(object owner, string field)
	{
		return (T)owner.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public).GetValue(owner);
	}

	static ResultPage ResultShown()
	{
		ResultPage result = null;
		Until(() => (result = Shown<ResultPage>().FirstOrDefault(p => p.OnConfirmed != null)) != null, 60f);
		return result;
	}

	[Fact]
	public void ModeSelectionLocksTheTowerAndOpensTheArena()
	{
		lock (Server.Lock) ((JObject)User["sections"]).Remove("death_match/season");
		LoggedIn(level: 8);
		Tap("PVPButton");
		PVPModeSelection mode = Popup<PVPModeSelection>();
		Assert.True(mode.pvpTowerLockIcon.gameObject.activeSelf);
		Assert.False(mode.deathMatchBtn.gameObject.activeSelf);   // no season scheduled

		PageControllerBase before = Top;
		Tap("pvpTowerBtn");   // below the tower's level nothing opens
		Assert.Equal("tipsStringFormat_rank", LastPopupAlert());
		Assert.Same(before, Top);

		Mode("ArenaButton");
		TopAs<PVPMainNavPage>();
	}

	[Fact]
	public void ArenaStandingOpponentsRefreshRefillCooldownRecordsRewardsAndAttack()
	{
		// the defence team (slot 6) holds pet 1, the attack team (slot 5) none
		lock (Server.Lock)
			User["teams"] = new JArray(Enumerable.Range(0, 8).Select(i => new JObject { ["pets"] = new JArray(i == 0 || i == 6 ? new[] { "1" } : new string[0]), ["gods"] = new JArray() }));
		LoggedIn();
		Mode("ArenaButton");
		PVPMainNavPage arena = TopAs<PVPMainNavPage>();
		PVPBattlePage battle = arena.m_BattlePage;
		// rank C at 1350 of its 1500 points, three opponents
		Assert.Equal("1350/1500", Get<UILabel>(battle, "m_PointLabel").text);
		Assert.Equal(PvPData.ERank.C, Get<RankIconModule>(battle, "m_ModRankIcon").Rank);
		var slots = Get<System.Collections.Generic.List<PvPPlayerElement>>(battle, "m_OpponentList");
		Assert.Equal(new[] { "Rook", "Mira", "Tomo" }, slots.Select(s => s.m_NameLabel.text));

		// three free refreshes, then 10 gems
		Assert.Equal("3/3", battle.freeRefreshOpponentCountLabel.text);
		for (int i = 0; i < 3; i++) { Tap("m_BtnRefresh"); ConfirmAlert(); }
		Assert.Equal("10", battle.refreshOpponentCostLabel.text);
		Tap("m_BtnRefresh");
		ConfirmAlert();   // pay
		ConfirmAlert();   // refreshed
		Assert.Equal(1990, ServerGems);
		Assert.Equal("20", battle.refreshOpponentCostLabel.text);
		Assert.Equal("Tomo", slots[0].m_NameLabel.text);

		// a challenge used elsewhere: back from the defence team the arena shows it, and a refill puts it back for 50 gems
		lock (Server.Lock) User["pvp"]["challenge_remain"] = 4;
		Tap("m_BtnDefTeam/Btn");
		Assert.Equal(TeamArrangementPage.TeamPageMode.PVP_deff, TopAs<TeamArrangementPage>().mode);
		Do("back");
		TopAs<PVPMainNavPage>();
		Tap("m_BtnRefillChallengeLimit");
		ConfirmAlert();
		Assert.Equal(5, Me.PvPInfo.ChallengeRemain);
		Assert.Equal(1940, ServerGems);

		// the cooldown after a challenge, shortened for 20 gems
		lock (Server.Lock) User["pvp"]["pvp_last_used_time"] = Utility.CurrentUnixTime();
		Tap("m_BtnDefTeam/Btn");
		TopAs<TeamArrangementPage>();
		Do("back");
		TopAs<PVPMainNavPage>();
		Assert.False(slots[0].canChallenge);
		Tap("m_BtnCdReduce");
		ConfirmAlert();
		Assert.Equal(1920, ServerGems);
		Assert.True(slots[0].canChallenge);

		// records: the defence the seed holds
		Tap("m_BtnBattleRecord/Btn");
		Assert.Equal("Tomo", Popup<PvPRecordPopup>().defendRecords.Single().OpponentName);
		Tap("PvPRecordPopup/closeButton");

		// the season's rewards a rank
		Tap("m_TabBar/Tab1");
		Settle();
		Assert.Equal(5, arena.seasonRewardElements.Count);
		Tap("m_TabBar/Tab0");

		// the attack: the attack team's page, the auto battle, its end posted, the result
		Tap("Challenge2");
		Assert.Equal(TeamArrangementPage.TeamPageMode.PVP_attack, TopAs<TeamArrangementPage>().mode);
		Assert.Equal(slots[1].playerData.UserID, BattleManager.CurrentBattle.OpponentUserId);
		Assert.Equal(PlayerData.PlayerBattleMode.PVP_ATK, Me.currentBattleMode);
		Assert.Contains("disabled", Do("tap btn_battle"));   // no pet in the attack team
		Tap("PetIcon_empty");
		TopAs<CharacterBackpackPage>();
		Tap("PetIcon_1048");
		Tap("ConfirmButton");
		TopAs<TeamArrangementPage>();
		Do("wait 1");   // the team page shows the team anew
		Tap("btn_battle");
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
		TapOn(result.confirmButton);
		Until(() => ActiveScene == LoginScenes.Main, 20f);
		Until(() => Top is PVPMainNavPage, 20f);   // back to the arena
	}

	[Fact]
	public void HonourExchangeRowsBuyOrAreRefused()
	{
		LoggedIn();
		Mode("ArenaButton");
		PVPMainNavPage arena = TopAs<PVPMainNavPage>();
		Tap("m_TabBar/Tab2");
		Settle();
		Assert.Equal("500", arena.m_HonorLabel.text);
		Assert.Equal(5, arena.exchangeElements.Count);

		Tap("Exchange2/m_BtnExchange/Btn");   // rank A asked, the player is C
		Assert.Equal("peeRank", ConfirmAlert());
		Tap("Exchange3/m_BtnExchange/Btn");   // past its expiry
		Assert.Equal("peeExpired", ConfirmAlert());
		// no limit: one bought for 10
		Tap("Exchange1/m_BtnExchange/Btn");
		Buy();
		Assert.Equal("490", arena.m_HonorLabel.text);
		// three of 200 are more than the honour held: the server refuses
		Tap("Exchange4/m_BtnExchange/Btn");
		Buy(2);
		Assert.Equal("Not enough honour", ConfirmAlert());
		lock (Server.Lock) Assert.Equal(490, (int)User["pvp"]["honor"]);

		// all three of the first bought: its button is off
		lock (Server.Lock) User["pvp"]["gift_records"]["1"] = 3;
		Tap("m_TabBar/Tab0");
		Tap("m_TabBar/Tab2");
		Settle();
		Assert.Contains("disabled", Do("tap Exchange0/m_BtnExchange/Btn"));
	}

	// The tower's normal difficulty with the player's three first pets as its pool (picked in the pet backpack).
	static void PickPool()
	{
		Tap("teamButton");
		TopAs<CharacterBackpackPage>();
		Until(() => Shown("PetIcon_1048"));
		foreach (string pet in new[] { "1001", "1012", "1048" }) Tap("PetIcon_" + pet);
		Tap("pvpTowerPetPoolSelectionBaseSprite/ConfirmButton");
		TopAs<PVPTowerMemberSelectionPage>();
	}

	[Fact]
	public void TowerDifficultyPoolMapEnemyChallengeAndReset()
	{
		LoggedIn();
		Mode("pvpTowerBtn");
		PVPTowerDifficultySelection difficulty = TopAs<PVPTowerDifficultySelection>();
		Assert.True(difficulty.hardLockLayer.activeSelf);
		Assert.Equal("PVPTower_UnlockByNormal", difficulty.hardUnlockLabel.text);

		Assert.Contains("no such object", Do("tap hardButton"));   // locked
		Tap("normalButton");
		TopAs<PVPTowerMemberSelectionPage>();
		Tap("enterButton");   // the pool is below its minimum
		Assert.Equal("popup_pvp_tower_pet_pool_not_enough", LastPopupAlert());
		PickPool();
		Tap("enterButton");
		PVPTowerPage map = TopAs<PVPTowerPage>();
		PVPTowerRoomIcon[] rooms = map.iconGroup.GetComponentsInChildren<PVPTowerRoomIcon>();
		Assert.Equal(5, rooms.Length);
		Assert.Equal(PVPTowerRoomIcon.RoomState.Current, rooms[0].State);
		Assert.Equal(5, PVPTowerManager.instance.GetTargetPetActionPoint("3"));

		// one tap on a room ahead: one popup of its enemy, who cannot be challenged yet; the current one's can
		Tap("Room2");
		PVPTowerEnemyDetailPopup enemy = Popup<PVPTowerEnemyDetailPopup>();
		Assert.Single(Shown<PVPTowerEnemyDetailPopup>());
		Assert.Equal("PVPTower_SVAGuard 2", enemy.nameLabel.text);
		Assert.Contains("disabled", Do("tap challengeButton"));
		Tap("PVPTowerEnemyDetailPopup/closeButton");
		Tap("Room1");
		Assert.Single(Shown<PVPTowerEnemyDetailPopup>());
		Tap("challengeButton");
		Assert.Equal(TeamArrangementPage.TeamPageMode.PVP_Tower, TopAs<TeamArrangementPage>().mode);
		Assert.True(BattleManager.CurrentBattle.IsPVPTower);
		Assert.Equal("311", BattleManager.CurrentBattle.OpponentUserId);
		Tap("btn_battle");   // the tower's team is empty
		Assert.Equal("popup_at_least_one_pet", LastPopupAlert());
		Do("back");

		// the first reset of the day is free and leads back to the difficulty
		TopAs<PVPTowerPage>();
		Tap("leftBtn");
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
		// a run of the normal tower on the server, its last team pets 1 to 3; 30 gems
		lock (Server.Lock)
			User["pvp_tower"] = new JObject
			{
				["reset_count"] = 0, ["eligible_difficulty"] = 0, ["shop_record"] = new JObject(), ["point"] = 0,
				["run"] = new JObject
				{
					["difficulty"] = 0, ["completed_level"] = -1, ["waves"] = Server.PvpWorld["tower_levels"][0].DeepClone(),
					["my_team"] = new JObject { ["pets"] = new JArray(new[] { "1", "2", "3" }.Select(s => new JObject { ["pet_serial_id"] = s, ["battle_energy"] = 5 })), ["pet_gods"] = new JArray() },
					["previous_pet_list"] = new JArray("1", "2", "3"), ["previous_god_list"] = new JArray(),
				},
			};
		LoggedIn(gems: 30);
		Mode("pvpTowerBtn");
		TopAs<PVPTowerPage>();
		Tap("Room1");
		Tap("challengeButton");
		TopAs<TeamArrangementPage>();

		// the battle: the tower's team against the level's, the end posted, the card draw of its rewards
		Tap("btn_battle");
		Until(() => ActiveScene == "Game_PVP", 20f);
		ResultPage result = ResultShown();
		CoreGameSystem core = result.GetComponentInParent<CoreGameSystem>();
		Assert.True(result.IsWin && core.IsPVPTower);
		Assert.True(core.Mode.GetPlayerHP(false) < core.Mode.GetPlayerHPMax());   // the level's team hit back
		Assert.Equal("pvp_tower/battle_end", (string)Server.State["battle_results"].Last()["path"]);
		CardReward[] cards = null;
		Until(() => (cards = result.towerCards.cardGrid.GetComponentsInChildren<CardReward>()).Length == 4);
		PVPTowerCardController draw = result.towerCards;
		Assert.Equal("CardReward_Free", draw.costLabel.text);
		Tap("Card2");   // the first draw is free, the next 20 gems, then 50
		Until(() => cards[2].choosed);
		Assert.Equal("20", draw.costLabel.text);
		Tap("Card0");
		Until(() => cards[0].choosed);
		lock (Server.Lock)   // 30 less 20, and the gems drawn
			Assert.Equal(10 + User["pvp_tower"]["card"]["drew"].Where(r => (string)r["asset_id"] == "gem").Sum(r => (int)r["value"]), ServerGems);
		Assert.Equal("50", draw.costLabel.text);
		Tap("Card1");   // short of gems: one alert
		Assert.Single(Shown<UIAlert>());
		Assert.Equal("gemNotEnough", ConfirmAlert());
		lock (Server.Lock)
		{
			// the cards left show the rewards not drawn
			JArray drew = (JArray)User["pvp_tower"]["card"]["drew"];
			Assert.Equal(2, drew.Count);
			string[] all = User["pvp_tower"]["card"]["rewards"].Select(r => (string)r["value"]).OrderBy(v => v).ToArray();
			Assert.Equal(all, cards.Select(c => c.reward.Value.ToString()).OrderBy(v => v));
			Assert.Equal(4, (int)User["pvp_tower"]["run"]["my_team"]["pets"][0]["battle_energy"]);   // pet 1 fought
		}

		// back to the tower, one level on
		TapOn(result.confirmButton);
		Until(() => ActiveScene == LoginScenes.Main, 20f);
		Until(() => Top is PVPTowerPage, 20f);
		TopAs<PVPTowerPage>();
		Assert.Equal(1, PVPTowerManager.instance.currentLevel);
		Assert.Equal(RestorePageId.None, MainGameController.RunningGame.RestorePageAction.PageId);
	}

	[Fact]
	public void DeathMatchChallengeFromTheTeamPageThenItsRecordAndReplay()
	{
		LoggedIn();
		Mode("deathMatchBtn");
		DeathMatchMainPage main = TopAs<DeathMatchMainPage>();
		Assert.Equal("DeathMatch_Trial", main.title);
		DeathMatchBattlePage stage = Get<DeathMatchBattlePage>(main, "m_BattlePanel");
		Assert.Equal(new[] { "Ash", "Bree", "Cole" }, stage.opponentCells.Select(c => ((DeathMatchPlayer)c.data).name));

		// challenge the first: its teams, the scene's death match team page, the fight on the server and its record
		Tap("Player_3001");
		Tap("DeathMatchRecordDetailPopup/confirmButton");
		DeathMatchTeamArrangementPage team = TopAs<DeathMatchTeamArrangementPage>();
		Assert.Same(Msc.deathMatchTeamEditor, team.gameObject);
		Assert.Equal(new[] { 1, 1, 1 }, team.teams.Select(t => t.Count));
		Tap("ChallengeButton");
		TopAs<DeathMatchMainPage>();
		DeathMatchRecord fight = DeathMatchManager.instance.records.Values.Single();
		Assert.False(fight.isWin);
		Assert.Equal(3, fight.battles.Length);
		Assert.Equal(2, DeathMatchManager.instance.challengeRemain);
		Tap("cancelButton");   // the fight's record
		Tap("cancelButton");   // the opponent's teams

		// the records: the opponent with its place, a record's detail loaded from the server, and its replay
		Tap("RecordButton");
		DeathMatchPlayerCell row = Popup<DeathMatchRecordPopup>().GetComponentInChildren<DeathMatchPlayerCell>();
		Assert.Equal("1", row.rankLabel.text);
		Tap("grid/Player_3001");
		DeathMatchRecordDetailPopup detail = Popup<DeathMatchRecordDetailPopup>();
		Assert.Equal(3, detail.battleGrid.GetComponentsInChildren<DeathMatchBattleCell>().Length);
		Tap("DeathMatchRecordDetailPopup/confirmButton");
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

	[Fact]
	public void DeathMatchTeamPagePutsPetsInTheChosenTeamTakesThemOutRefusesAFullTeamAndChallengesWithThem()
	{
		// three more pets (4: 1020, 5: 1030, 6: 1020), dealt into the teams in turn: 1 4, 2 5, 3 6
		lock (Server.Lock)
			foreach (int[] p in new[] { new[] { 4, 1020 }, new[] { 5, 1030 }, new[] { 6, 1020 } })
				((JArray)User["pets"]).Add(new JObject { ["serial"] = p[0], ["pet_id"] = p[1], ["level"] = 1, ["star_id"] = 1, ["quality"] = 1, ["property"] = 2, ["rarity"] = 1 });
		LoggedIn();
		Mode("deathMatchBtn");
		TopAs<DeathMatchMainPage>();
		Tap("Player_3001");
		Tap("DeathMatchRecordDetailPopup/confirmButton");
		DeathMatchTeamArrangementPage page = TopAs<DeathMatchTeamArrangementPage>();
		Assert.Equal(6, page.petGrid.GetComponentsInChildren<PetIconController_v2>().Length);
		Assert.Equal(new[] { "PetIcon_1048", "PetIcon_1020" }, Shown<PetIconController_v2>().Where(i => i.transform.parent.name == "Team1Pets").Select(i => i.name));

		// into the first team (chosen at first) until it is full, then the sixth is refused
		foreach (string pet in new[] { "1001", "1012", "1020", "1030" }) Tap("petGrid/PetIcon_" + pet);
		Assert.Equal("team_full", LastPopupAlert());
		Assert.Equal("> DeathMatch_Team: 5/5", page.teamLabels[0].text);
		// pet 1048 out of the first team, into the third
		Tap("Team1Pets/PetIcon_1048");
		Tap("Team3");
		Tap("petGrid/PetIcon_1048");
		Assert.Equal(new[] { "4", "2", "3", "6" }, page.teams[0]);
		Tap("ChallengeButton");
		TopAs<DeathMatchMainPage>();
		lock (Server.Lock)
			Assert.Equal("[[\"4\",\"2\",\"3\",\"6\"],[\"5\"],[\"1\"]]", User["death_match"]["my_teams"].ToString(Newtonsoft.Json.Formatting.None));
	}

	[Fact]
	public void DeathMatchRankingPlacesThePlayerAndARowShowsItsPlayersTeams()
	{
		LoggedIn();
		Mode("deathMatchBtn");
		DeathMatchRankingPage ranking = Get<DeathMatchRankingPage>(TopAs<DeathMatchMainPage>(), "m_LeaderboardPanel");
		Tap("m_TabBar/Tab1");
		Settle();
		Assert.Equal("7", ranking.myRankLabel.text);   // of nine in the trial

		// a row's player: its teams loaded from the server, a detail only
		Tap("Rank_3002");
		DeathMatchRecordDetailPopup detail = Popup<DeathMatchRecordDetailPopup>();
		Assert.Equal("PVPTower_SVB Bree", detail.nameLabel.text);
		Assert.Equal(3, detail.battleGrid.GetComponentsInChildren<DeathMatchBattleCell>().Length);
		Assert.False(detail.confirmButton.gameObject.activeSelf);
		Tap("cancelButton");

		// the places around the player's
		Tap("switchModeButton/Btn");
		Settle();
		Assert.Equal(new[] { "Rank_3005", "Rank_3006", "Rank_1001", "Rank_3007", "Rank_3008" }, Shown<DeathMatchRankingCell>().Select(c => c.name));
	}

	[Fact]
	public void DeathMatchRewardsListTheSeasonsPlacesAndClose()
	{
		LoggedIn();
		Mode("deathMatchBtn");
		TopAs<DeathMatchMainPage>();
		Tap("RewardButton");
		DeathMatchRewardPage rewards = Popup<DeathMatchRewardPage>();
		Assert.Equal(new[] { "1", "2-10", "11-100" }, rewards.GetComponentsInChildren<PvPSeasonRewardEle>().Select(r => r.m_RankLabel.text));
		Tap("DeathMatchRewardPage/closeButton");
		Settle();
		Assert.Empty(Shown<DeathMatchRewardPage>());
	}

	[Fact]
	public void DeathMatchShopCellsBuyAndThePointsFollow()
	{
		LoggedIn();
		Mode("deathMatchBtn");
		DeathMatchShopPage shop = Get<DeathMatchShopPage>(TopAs<DeathMatchMainPage>(), "m_ShopPanel");
		Tap("m_TabBar/Tab2");
		Settle();
		Assert.Equal("300", shop.pointLabel.text);
		// the items by their order: 50 gems for 100 points, five fragments for 20 each
		Assert.Equal(new[] { RewardType.Gem, RewardType.PetFragment }, shop.shopCellGroup.dataList.Select(d => ((ShopItemData)d).rewardData.RewardType));

		Tap("Cell1");   // two of the fragments
		Buy(1);
		Assert.Equal("260", shop.pointLabel.text);
		Assert.Equal(3, ((ShopItemData)shop.shopCellGroup.dataList[1]).currentAmount);
		Tap("Cell0/rewardIcon");   // the gems, by their icon
		Buy();
		Assert.Equal("160", shop.pointLabel.text);
		lock (Server.Lock) Assert.Equal(160, (int)User["death_match"]["point"]);
	}
}
