// Whole battles the way a player plays them, typed on the host's device: the seed's player1 from the main scene through
// the chapter map, the stage, the helper and team pages into the battle scene, blocks linked by a finger's drag, the
// pets' skills cast by a tap, the battle's pause, auto and skip buttons, to the result posted to the server, the
// result page and back; a new player's tutorial battles from its map; the round records the server checks.
using System.Collections.Generic;
using System.Linq;
using GameEngine_Pet.Skill;
using Newtonsoft.Json.Linq;
using UniRx;
using UnityEngine;
using Xunit;

public class BattleRunTests : MainTestBase
{
	public BattleRunTests(LoginHost host) : base(host) { }

	JObject User { get { return (JObject)Server.State["users"][0]; } }

	static PlayerData Me { get { return MainGameController.RunningGame.playerInfo; } }

	static T Find<T>() where T : Component
	{
		foreach (GameObject root in Engine.Roots())
			foreach (T c in root.GetComponentsInChildren<T>())
				if (!(c is CoreGameSystem) || ((CoreGameSystem)(object)c).Mode != null) return c;
		return null;
	}

	/// <summary>player1 into a stage battle as typed: the chapter map, the stage's icon, the battle's cell, the helper page, the team page.</summary>
	GameSystem_LinkMatch EnterStageBattle(string battleId, int stage = 1, System.Action settings = null)
	{
		EnterMain();
		if (settings != null) settings();
		ToHelperPage(battleId, stage);
		return HelperToBattle(true);
	}

	/// <summary>From the helper page (its startButton) through the team page (auto-team first when asked) into the battle.</summary>
	GameSystem_LinkMatch HelperToBattle(bool autoTeam)
	{
		Tap("startButton");
		Until(() => Find<TeamArrangementPage>() != null && !Pm.isChanging);
		if (autoTeam)
		{
			Tap("rightBtn");
			Until(() => Shown("okButton"));
			Tap("okButton");
			Until(() => !Utility.IsLoading);   // the team is saved
		}
		Tap("btn_battle");
		Until(() => ActiveScene == BattleScenes.Names[0]);
		GameSystem_LinkMatch core = Find<GameSystem_LinkMatch>();
		Until(() => core._gameState == GameState.GAME_PLAYING && core._enemyPets.Count > 0, 20f);
		return core;
	}

	static bool Playing(GameSystem_LinkMatch core)
	{
		return core._gameState == GameState.GAME_PLAYING && core.MoveGetRemain() > 0 && core.FindLink() != null;
	}

	/// <summary>A finger drags over three linked blocks (the example's drag), then the move plays out.</summary>
	static void Link(GameSystem_LinkMatch core)
	{
		Do("drag " + string.Join(" ", core.FindLink().Select(b => b.name)));
		Until(() => core._gameEnd || Playing(core), 30f);
	}

	/// <summary>Links blocks until the battle ends, then waits for the result page.</summary>
	internal static ResultPage PlayToResult(GameSystem_LinkMatch core)
	{
		for (int move = 0; move < 60 && !core._gameEnd; move++) Link(core);
		Assert.True(core._gameEnd);
		Until(() => Find<ResultPage>() != null, 20f);
		Engine.Step();
		NoStrayPets();
		return Find<ResultPage>();
	}

	/// <summary>Nothing the game didn't create stands at the scene's root: the pets stand in their holders.</summary>
	static void NoStrayPets()
	{
		Assert.DoesNotContain(Engine.Roots(), r => r.name.StartsWith("Pet "));
	}

	JToken LastResult() { lock (Server.Lock) return Server.State["battle_results"].Last(); }

	int ServerCount(string key, string id = null)
	{
		lock (Server.Lock) return (int?)(id == null ? User[key] : User[key]?[id]) ?? 0;
	}

	[Fact]
	public void AStageBattleIsWonThroughItsWavesAndItsCoinsReachThePlayer()
	{
		GameSystem_LinkMatch core = EnterStageBattle("1001");
		int coin = ServerCount("coin");
		Assert.Equal(coin, Me.CoinsAmount);
		ResultPage page = PlayToResult(core);

		// both waves came and went, the win was posted and shown
		Assert.Equal(3, (int)core.Mode.wave);
		Assert.True((bool)LastResult()["win"]);
		Assert.True(page.IsWin);
		Assert.Equal("battle_win", page.ResultLabel.text);
		Assert.Equal("battle_1001", page.StageNameLabel.text);
		Assert.Equal(50, page.AddCoinValue);
		// the battle's 100 coins and the 50 its AP pays: the player's on the server and in the game
		Assert.Equal(coin + 150, ServerCount("coin"));
		Assert.Equal(coin + 150, Me.CoinsAmount);

		// confirmed: back to the main scene on the stage's map with the stage shown again
		Tap("confirmButton");
		Until(() => ActiveScene == LoginScenes.Main, 20f);
		Until(() => Shown("Battle_1001") && MainGameController.RunningGame.RestorePageAction.PageId == RestorePageId.None, 20f);
		Assert.False(SceneLoading.Instance.gameObject.activeSelf);
		Assert.Equal(coin + 150, Me.CoinsAmount);

		// the profile shows the battle's records and the experience to the next level (12 to 13: 7800)
		Tap("ProfileButton");
		ProfileInfo info = Msc.pageProfile.GetComponent<PlayerProfile>().info;
		Assert.NotEqual("0", info.highestDamage.text);
		Assert.Equal(((long)core.Mode.damageHighest).ToString(), info.highestDamage.text);
		Assert.Equal(((int)core.Mode.comboHighest).ToString(), info.highestCombo.text);
		Assert.Equal(ServerCount("exp") + "/7800", info.expPercent.text);
	}

	[Fact]
	public void ARetriedBattleEndsOnItsResultPageWithItsRewardsAsTheFirstDid()
	{
		GameSystem_LinkMatch core = EnterStageBattle("1001");
		int coin = ServerCount("coin");
		PlayToResult(core);
		string logId = (string)LastResult()["battle_log_id"];

		// the retry plays the battle again, with its battle log id, through the helper and team pages
		Tap("retryButton");
		Until(() => Shown("startButton") && ActiveScene == LoginScenes.Main, 20f);
		ResultPage page = PlayToResult(HelperToBattle(false));
		Assert.True(page.IsWin);
		Assert.Equal(50, page.AddCoinValue);
		Assert.Equal(logId, (string)LastResult()["battle_log_id"]);
		Assert.Equal(coin + 300, ServerCount("coin"));
		Tap("confirmButton");
		Until(() => ActiveScene == LoginScenes.Main && Shown("Battle_1001"), 20f);
	}

	/// <summary>player1 on the helper page of a battle, from the main page through the chapter map and the stage.</summary>
	void ToHelperPage(string battleId = "1001", int stage = 1)
	{
		Tap("chapterButton");
		Until(() => Shown("StageIcon" + stage) && MainGameController.RunningGame.dict_Chapters.ContainsKey("1") && !Pm.isChanging, 20f);
		Tap("StageIcon" + stage);
		Until(() => Shown("Battle_" + battleId), 20f);
		Tap("Battle_" + battleId + "/battleButton");
		Until(() => Pm._currentDisplayConetentLayer is FriendSelectionPage && !Pm.isChanging && Shown("startButton"));
	}

	/// <summary>The page on screen once the pages have settled (a second more).</summary>
	static PageControllerBase Settled()
	{
		Until(() => !Pm.isChanging);
		Do("wait 1");
		return Pm._currentDisplayConetentLayer;
	}

	[Fact]
	public void LeavingTheHelperPageEndsItsRestoreSoTheStageTheMapAndTheMainPageFollow()
	{
		EnterMain();
		ToHelperPage();
		Do("back");
		Assert.IsType<StageSelectionLayer>(Settled());
		Assert.Equal(RestorePageId.None, MainGameController.RunningGame.RestorePageAction.PageId);
		Tap("navBackButton");
		Assert.IsAssignableFrom<ChapterMap>(Settled());
		Do("back");
		Assert.IsType<MainPageController>(Settled());

		// a retry's helper page (the map opened it for the battle's restore) left by the back key: the map, which
		// opens no helper page again
		ToHelperPage();
		PlayToResult(HelperToBattle(true));
		Tap("retryButton");
		Until(() => Shown("startButton") && ActiveScene == LoginScenes.Main, 20f);
		Assert.IsType<FriendSelectionPage>(Settled());
		Do("back");
		Assert.IsAssignableFrom<ChapterMap>(Settled());
		Assert.Null(Find<FriendSelectionPage>());
	}

	[Fact]
	public void AStrongStageBattleIsLostByTheTeamsDeathInAFewMoves()
	{
		GameSystem_LinkMatch core = EnterStageBattle("1006", 3);
		int ap = ServerCount("ap");
		ResultPage page = PlayToResult(core);

		Assert.True((int)core.Mode.roundTotal <= 4);
		Assert.Equal(0, core.Mode.GetPlayerHP(false));
		Assert.False((bool)LastResult()["win"]);
		Assert.Equal("LoseZero", (string)LastResult()["reason_lose"]);
		Assert.False(page.IsWin);
		Assert.Equal("battle_lose", page.ResultLabel.text);
		Assert.Equal(ap - 10, ServerCount("ap"));
		Tap("confirmButton");
		Until(() => ActiveScene == LoginScenes.Main, 20f);
	}

	[Fact]
	public void ThePauseButtonAndTheBackKeyPauseAndThePausePageResumesOrGivesUp()
	{
		GameSystem_LinkMatch core = EnterStageBattle("1001");
		Tap("btnPause");
		Assert.Equal(GameState.GAME_PAUSED, core._gameState);
		Assert.NotNull(Find<PausePage>());
		// a link while paused takes nothing
		Block[] column = { core._tiles[0, 0], core._tiles[0, 1], core._tiles[0, 2] };
		Do("drag " + string.Join(" ", column.Select(b => b.name)));
		Assert.All(column, b => Assert.True(b != null));
		Tap("resumeButton");
		Assert.Equal(GameState.GAME_PLAYING, core._gameState);
		Assert.Null(Find<PausePage>());

		Do("back");
		Assert.Equal(GameState.GAME_PAUSED, core._gameState);
		Do("back");
		Assert.Equal(GameState.GAME_PLAYING, core._gameState);
		// no cut scene plays: the skip button is hidden
		Assert.False(Shown("btnSkipAni"));

		// quitting from the pause page gives the battle up
		Tap("btnPause");
		Tap("quitButton");
		Until(() => Find<ResultPage>() != null, 20f);
		Assert.False(Find<ResultPage>().IsWin);
		Assert.Equal("PauseQuit", (string)LastResult()["reason_lose"]);
	}

	[Fact]
	public void TheAutoButtonPlaysTheBattleToItsEndAndTheFragmentsItWinsReachThePlayer()
	{
		GameSystem_LinkMatch core = EnterStageBattle("1003");
		int souls = ServerCount("pet_souls", "1048");
		Tap("btnAuto");
		Do("wait 3");
		Assert.True((int)core.Mode.roundTotal > 1);
		// off: the battle waits for the player's move
		Tap("btnAuto");
		Until(() => Playing(core), 30f);
		int rounds = (int)core.Mode.roundTotal;
		Do("wait 5");
		Assert.Equal(rounds, (int)core.Mode.roundTotal);

		// on again: to the end, the pets casting their skills as they are ready
		Tap("btnAuto");
		Until(() => Find<ResultPage>() != null, 600f);
		Assert.True(Find<ResultPage>().IsWin);
		Assert.True(((BattleMode_Normal)core.Mode).missionMarker.hasUsePetSkill);
		NoStrayPets();
		Assert.Equal(souls + 2, ServerCount("pet_souls", "1048"));
		Assert.Equal(souls + 2, Me.PetList["1"].starSoul);
	}

	static Pet PetOf(CoreGameSystem core, string id) { return core._playerPets.Single(p => p.PetData.pet_id == id); }

	static void LinkUntil(GameSystem_LinkMatch core, System.Func<bool> ready)
	{
		for (int move = 0; move < 20 && !ready() && !core._gameEnd; move++) Link(core);
		Assert.True(ready());
	}

	/// <summary>A tap on the pet on screen; its skill's cast plays out.</summary>
	static void Cast(GameSystem_LinkMatch core, string id)
	{
		Tap("Pet " + id);
		Until(() => core._gameState == GameState.GAME_PLAYING, 20f);
		Assert.Equal(PetOf(core, id).GetSkillMaxCD(), PetOf(core, id).GetSkillCD());
	}

	[Fact]
	public void ATapOnAPetWhoseSkillIsReadyCastsItsDamageHealOrBuff()
	{
		// the elite battle's enemies sturdier; the player's battle setting: skills without their animation
		lock (Server.Lock) Server.MapSettings["battles"]["1003"]["waves"] = JArray.Parse(@"[ { ""pets"": [
			{ ""pet_id"": ""2004"", ""property"": 4, ""attack"": 150, ""hp"": 20000, ""cd"": 2 }, { ""pet_id"": ""2005"", ""property"": 3, ""attack"": 150, ""hp"": 20000, ""cd"": 2 } ] } ]");
		GameSystem_LinkMatch core = EnterStageBattle("1003", 1, () => Config.Notification_SHOW_PET_SKILL_ANI = false);
		Assert.True(core.Mode.skipPetSkillAni);
		Pet striker = PetOf(core, "1048"), healer = PetOf(core, "1001"), booster = PetOf(core, "1012");

		// 1048's skill strikes the first three enemies for three times its attack (by their elements)
		LinkUntil(core, () => striker.GetSkillCD() == 0);
		float[] before = core._enemyPets.Select(e => e.GetHP()).ToArray();
		Cast(core, "1048");
		for (int i = 0; i < before.Length; i++)
		{
			Pet e = core._enemyPets[i];
			float hit = Mathf.Floor(3 * striker.GetAttack()) * CoreGameSystem.ElementMultiplier(striker.GetProperty(), e.GetProperty());
			Assert.InRange(before[i] - e.GetHP(), hit - 1, hit + 1);
		}
		Tap("Pet 1048");   // cooling down: no cast
		Assert.Equal(GameState.GAME_PLAYING, core._gameState);

		// 1001's heals the team by three times its attack
		LinkUntil(core, () => healer.GetSkillCD() == 0 && core.Mode.GetPlayerHP(false) < core.Mode.GetPlayerHPMax());
		int hp = core.Mode.GetPlayerHP(false);
		Cast(core, "1001");
		Assert.Equal(Mathf.Min(core.Mode.GetPlayerHPMax(), hp + (int)Mathf.Floor(3 * healer.GetAttack())), core.Mode.GetPlayerHP(false));

		// 1012's doubles the team's damage for two rounds
		LinkUntil(core, () => booster.GetSkillCD() == 0);
		Cast(core, "1012");
		Assert.All(core._playerPets, p => Assert.Equal(100f, p.GetAllBuffs<BuffAttackDamage.Up>().Single().v));
		Link(core);
		Link(core);
		Assert.All(core._playerPets, p => Assert.Empty(p.GetAllBuffs<BuffAttackDamage.Up>()));
		NoStrayPets();
	}

	[Fact]
	public void TheGodsBallFillsAndATapCastsItsSkillWhoseCutSceneTheSkipButtonSkips()
	{
		lock (Server.Lock) Server.MapSettings["battles"]["1003"]["waves"] = JArray.Parse(@"[ { ""pets"": [
			{ ""pet_id"": ""2004"", ""property"": 4, ""attack"": 150, ""hp"": 20000, ""cd"": 2 }, { ""pet_id"": ""2005"", ""property"": 3, ""attack"": 150, ""hp"": 20000, ""cd"": 2 } ] } ]");
		GameSystem_LinkMatch core = EnterStageBattle("1003");
		Pet god = core._godPet;
		Assert.Equal("5001", god.GodData.pet_id);
		Assert.False(Shown("God 5001"));
		// not full yet: the ball takes no tap; it fills a round at a time
		Assert.StartsWith("nothing to touch", Do("tap godball"));
		Assert.Equal("3", core.godball.cdLabel.text);
		LinkUntil(core, () => core.godball.PrimarySkillActive);
		Assert.Equal("0", core.godball.cdLabel.text);

		// a tap casts its skill: the cut scene (the god shown) until the skip button skips it, then its hits on the first four
		float[] before = core._enemyPets.Select(e => e.GetHP()).ToArray();
		Tap("godball");
		Assert.True(Shown("God 5001") && Shown("btnSkipAni"));
		float cast = Time.time;
		Tap("btnSkipAni");
		Until(() => core._gameState == GameState.GAME_PLAYING, 5f);
		Assert.True(god.skipCutScene && Time.time - cast < 0.25f);
		Assert.False(Shown("God 5001") || Shown("btnSkipAni"));
		for (int i = 0; i < before.Length; i++)
		{
			Pet e = core._enemyPets[i];
			float hit = Mathf.Floor(2 * god.GetAttack()) * CoreGameSystem.ElementMultiplier(god.GetProperty(), e.GetProperty());
			Assert.InRange(before[i] - e.GetHP(), hit - 1, hit + 1);
		}
		Assert.True(((BattleMode_Normal)core.Mode).missionMarker.hasUseGodSkill);
		Assert.False(core.godball.PrimarySkillActive);
		Assert.Equal(god.GetSkillMaxCD(), god.GetSkillCD());
	}

	// ----- the tutorial -----

	/// <summary>The tutorial battle on screen: its guide lines tapped away, blocks linked, to its end.</summary>
	static void PlayGuideBattle(GameSystem_LinkMatch core)
	{
		for (int step = 0; step < 3000 && !core._gameEnd; step++)
		{
			if (GuideDialog.IsShowing) Tap("GuideDialog");
			else if (Playing(core)) Link(core);
			else Engine.Step();
		}
		Assert.True(core._gameEnd);
		NoStrayPets();
	}

	GameSystem_LinkMatch GuideBattle(string id)
	{
		GameSystem_LinkMatch core = null;
		Until(() => ActiveScene == BattleScenes.Names[1] && (core = Find<GameSystem_LinkMatch>()) != null && core.Mode.battle.BattleId == id
			&& (int)core.Mode.roundTotal == 1, 30f);
		return core;
	}

	/// <summary>Back on the tutorial's map: its story (when it has one) tapped through, the next point is tapped.</summary>
	void NextPoint(string id, string story = null)
	{
		Until(() => ActiveScene == BattleScenes.GuideMap && Find<ChapterMap_UserGuide>() != null, 20f);
		if (story != null)
		{
			Until(() => StoryPlayer.isShow, 20f);
			Assert.Equal(story, Find<StoryPlayer>().textLabel.text);
			Tap("storyPlayer");
			Assert.False(StoryPlayer.isShow);
		}
		Assert.Equal(StageSelectionStatus.StatusCurrent, GameObject.Find(id).GetComponent<StageSelectionIcon>().Status);
		Tap(id);
	}

	[Fact]
	public void ANewPlayerPlaysTheFourTutorialBattlesFromItsMapThenReachesTheMainScene()
	{
		// a new guest has not finished the user guide: the tutorial's map, which goes straight into its first battle
		GuestToQuickLogin(false);
		Tap("QuickLoginObj");
		Until(() => ActiveScene == BattleScenes.GuideMap, 20f);
		GameSystem_LinkMatch core = GuideBattle("990");
		Assert.Equal("guide_msg_1.01.1", GuideDialog.Current.textLabel.text);
		PlayGuideBattle(core);

		// the second: the guide team and waves from the server, a scripted row drawn by the finger
		NextPoint("991", "prologue_54");
		core = GuideBattle("991");
		Assert.IsType<BattleMode_Guide991>(core.Mode);
		Assert.Equal(2, core._playerPets.Count);
		Assert.Equal(600, core.Mode.GetPlayerHPMax());
		List<Block> row = Enumerable.Range(0, 7).Select(c => core._tiles[c, 4]).ToList();
		Assert.All(row, b => Assert.Equal(row[0]._type, b._type));
		Assert.True(Shown("GuideFinger(Clone)") && GuideDialog.IsShowing);
		Tap("GuideDialog");
		Do("drag " + string.Join(" ", row.Take(3).Select(b => b.name)));
		Until(() => Playing(core), 30f);
		Assert.False(Shown("GuideFinger(Clone)"));
		while (!core._gameEnd && (int)core.Mode.wave < 2) Link(core);
		// the second wave: the guide points at the pet whose skill is ready
		Until(() => GuideDialog.IsShowing, 20f);
		Assert.True(Shown("GuideTap(Clone)"));
		PlayGuideBattle(core);
		Assert.Equal(3, (int)core.Mode.wave);
		Assert.True(core.Mode.GetPlayerHP(false) > 0);
		// the tutorial's progress is kept, no battle end is posted
		Until(() => { lock (Server.Lock) return Server.State["logs"].Any(l => (string)l["data"] == "991-end"); }, 20f);
		lock (Server.Lock) Assert.Null(Server.State["battle_results"]);

		NextPoint("992", "prologue_55");
		Assert.Equal(2, UserGuideManager.CurrentGuideManager.FinishedBattleCount);
		PlayGuideBattle(GuideBattle("992"));
		// its closing line, tapped away
		Until(() => GuideDialog.IsShowing, 20f);
		Assert.Equal("guide_msg_3.02", GuideDialog.Current.textLabel.text);
		Tap("GuideDialog");

		// the last one: its two lines, then won, it ends in the login scene
		NextPoint("993", "prologue_56");
		core = GuideBattle("993");
		Tap("GuideDialog");
		Assert.Equal("guide_msg_4.01", GuideDialog.Current.textLabel.text);
		PlayGuideBattle(core);
		Until(() => ActiveScene == LoginScenes.Login, 20f);
		lock (Server.Lock) Assert.True((bool)Server.State["users"].Last()["meta"]["user_guide_finished"]);
		// the next login reaches the main scene
		Until(() => Shown("QuickLoginObj"), 20f);
		EnterGame();
		Until(() => Pm._currentDisplayConetentLayer is MainPageController, 20f);
	}

	// ----- the round record over the game socket -----

	[Fact]
	public void EachRoundsRecordIsCheckedByTheServerAgainstItsBattle()
	{
		GameSystem_LinkMatch core = EnterStageBattle("1001");
		Link(core);
		Until(() => { lock (Server.Lock) return (int?)Server.State["verified_rounds"] >= 1; }, 20f);

		// the server reads the record back: one of this battle's rounds is valid, not a record of more enemies than its
		// waves hold, nor one named for a battle not handed out, nor bytes that are no record
		string record = System.Convert.ToBase64String(MessagePack.LZ4MessagePackSerializer.FromJson(core.RoundWriter.Write().ToString()));
		JObject enemy = JObject.Parse(@"{ ""serial"": """", ""hp"": 100, ""cd"": 1 }");
		JObject many = JObject.Parse(MessagePack.LZ4MessagePackSerializer.ToJson(System.Convert.FromBase64String(record)));
		many["enemy"] = new JArray(enemy, enemy, enemy);
		string tooMany = System.Convert.ToBase64String(MessagePack.LZ4MessagePackSerializer.FromJson(many.ToString()));
		Assert.True(Verdict(core, record));
		Assert.False(Verdict(core, tooMany));
		core.Mode.battle.BattleId = "2001";
		Assert.False(Verdict(core, record));
		core.Mode.battle.BattleId = "1001";
		Assert.False(Verdict(core, System.Convert.ToBase64String(new byte[] { 1, 2, 3 })));
	}

	static bool Verdict(CoreGameSystem core, string record)
	{
		bool? valid = null;
		ChatSocket.verify_request(core, record);
		ChatSocket.Instance.verifyResultStream.Subscribe(v => valid = v);
		Until(() => valid.HasValue, 10f);
		return valid.Value;
	}

	// ----- the engine's rule paths: the dry play, an exception while loading -----

	[Fact]
	public void ADryPlayedPvPBattleIsSimulatedAtOnceToItsResult()
	{
		EnterMain();
		// a battle played only for its result: the player's team against a mirror of it
		var battle = new GameEngine_Battle.BattleObject { BattleNumber = Config.PVPBattleNumber, Team = Me.battleTeams[0] };
		battle.Meta.OpponentData = new PlayerData(null);
		foreach (var pet in Me.battleTeams[0].PetList) battle.Meta.OpponentData.PetList[pet.SerialId] = pet;
		bool finished = false;
		battle.Meta.DryPlay = true;
		battle.Meta.DryPlayFinish = () => finished = true;
		GameEngine_Battle.BattleManager.PrepareBattle(battle);
		GameEngine_Battle.BattleManager.StartBattle();
		MainGameController.RunningGame.SwitchToLevelAsyncly(GameSceneLevel.Game_PVP);
		Until(() => finished, 20f);
		CoreGameSystem core = Find<CoreGameSystem>();
		Assert.True(core._gameEnd && core.m_IsPvPSimulation && core.Mode.roundTotal > 1);
		lock (Server.Lock) Assert.Null(Server.State["battle_results"]);
	}

	[Fact]
	public void AnExceptionWhileTheBattlesLoadingScreenShowsLeavesForTheMainScene()
	{
		EnterStageBattle("1001");
		Debug.LogException(new System.Exception("in play"));
		Assert.Null(Utility.lastAlert);
		SceneLoading.Show();
		Debug.LogException(new System.Exception("while loading"));
		Assert.Equal("popup_cannotEnterBattle", Utility.lastAlert.messageLabel.text);
		Tap("okButton");
		Until(() => ActiveScene == LoginScenes.Main, 20f);
	}
}
