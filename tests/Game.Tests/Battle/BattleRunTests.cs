// A whole stage battle the way the program plays it: from the chapter map through the team page into the battle
// scene, blocks linked by a finger (press, drag-over, release), the pets' attacks and the enemies' counters, to the
// result posted to the server, the result page and back to the main scene. The stage's enemy waves are set in the
// server's map settings.
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

public class BattleRunTests : LoginTestBase
{
	public BattleRunTests(LoginHost host) : base(host) { BattleScenes.Register(); }

	JObject User { get { return (JObject)Server.State["users"].Last(); } }

	static T Find<T>() where T : Component
	{
		foreach (GameObject root in Engine.Roots())
			foreach (T c in root.GetComponentsInChildren<T>())
				if (!(c is CoreGameSystem) || ((CoreGameSystem)(object)c).Mode != null) return c;
		return null;
	}

	/// <summary>Battle 1001 with these waves, entered from the chapter map as a new guest.</summary>
	GameSystem_LinkMatch EnterStageBattle(string waves, System.Action beforeStart = null)
	{
		lock (Server.Lock) Server.MapSettings["battles"]["1001"]["waves"] = JArray.Parse(waves);
		GuestToQuickLogin();
		EnterGame();
		Until(() => Find<MainPageController>() != null && RedirectSetting.SharedSetting.Battle.ContainsKey("1003"), 20f);
		Find<MainPageController>().OnChapterClicked(Find<MainPageController>().gameObject);
		Until(() => Shown("StageIcon1") && MainGameController.RunningGame.dict_Chapters.ContainsKey("1"), 20f);
		Tap("StageIcon1");
		Until(() => Shown("Battle_1001"), 20f);
		GameObject.Find("Battle_1001").transform.Find("battleButton").SendMessage("OnClick");
		Until(() => Shown("startButton"));
		if (beforeStart != null) beforeStart();
		Tap("startButton");
		Until(() => Find<TeamArrangementPage>() != null && !MainGameController.RunningGame.pageManager.isChanging);
		Find<TeamArrangementPage>().btnBattleClicked();
		Until(() => ActiveScene == BattleScenes.Names[0]);
		GameSystem_LinkMatch core = Find<GameSystem_LinkMatch>();
		Until(() => core._gameState == GameState.GAME_PLAYING && core._enemyPets.Count > 0, 20f);
		return core;
	}

	/// <summary>Three linked blocks, of the colour asked for when the board has them.</summary>
	static List<Block> FindLink(CoreGameSystem core, int colour)
	{
		List<Block> any = null;
		foreach (Block a in core._tiles)
			foreach (Block b in core._tiles)
				foreach (Block c in core._tiles)
					if (a != b && b != c && a != c && a._type == b._type && b._type == c._type && a.isColor() && Near(a, b) && Near(b, c))
					{
						var link = new List<Block> { a, b, c };
						if (a._type == colour) return link;
						if (any == null) any = link;
					}
		return any;
	}

	static bool Near(Block a, Block b) { return Mathf.Abs(a.posGrid.x - b.posGrid.x) <= 1 && Mathf.Abs(a.posGrid.y - b.posGrid.y) <= 1; }

	/// <summary>A finger links the blocks (as the example's drag), then the round plays out.</summary>
	static void Drag(GameSystem_LinkMatch core, List<Block> link)
	{
		link[0].gameObject.SendMessage("OnPress", true);
		foreach (Block b in link.Skip(1)) b.gameObject.SendMessage("OnDragOver", link[0].gameObject);
		link[0].gameObject.SendMessage("OnPress", false);
		Until(() => core._gameEnd || (core._gameState == GameState.GAME_PLAYING && core.MoveGetRemain() > 0 && FindLink(core, 0) != null), 30f);
	}

	/// <summary>Links blocks (the player's pet's colour first) until the battle ends, then waits for the result page.</summary>
	internal static ResultPage PlayToResult(GameSystem_LinkMatch core)
	{
		int colour = (int)core._playerPets[0].GetProperty();
		for (int move = 0; move < 40 && !core._gameEnd; move++) Drag(core, FindLink(core, colour));
		Assert.True(core._gameEnd);
		Until(() => Find<ResultPage>() != null, 20f);
		return Find<ResultPage>();
	}

	JToken LastResult() { lock (Server.Lock) return Server.State["battle_results"].Last(); }

	[Fact]
	public void StageBattleIsWonThroughTwoWavesAndTheRewardsReachThePlayer()
	{
		GameSystem_LinkMatch core = EnterStageBattle(@"[
			{ ""pets"": [ { ""pet_id"": ""2001"", ""property"": 1, ""attack"": 10, ""hp"": 100, ""cd"": 1 } ] },
			{ ""is_boss"": true, ""pets"": [ { ""pet_id"": ""2003"", ""property"": 4, ""attack"": 10, ""hp"": 100, ""cd"": 1, ""is_boss"": true } ] } ]");
		int hpMax = core.Mode.GetPlayerHPMax();
		int coins = MainGameController.RunningGame.playerInfo.CoinsAmount;
		ResultPage page = PlayToResult(core);

		// both waves came and went, the enemies hit back, the win was posted and shown
		Assert.Equal(3, (int)core.Mode.wave);
		Assert.True(core.Mode.GetPlayerHP(false) < hpMax);
		Assert.True((bool)LastResult()["win"]);
		Assert.True(page.IsWin);
		Assert.Equal("battle_1001", page.StageNameLabel.text);
		Assert.True(page.AddCoinValue > 0);
		lock (Server.Lock) Assert.Equal("True", (string)User["meta"]["completed_battle_id"]["1001"]["completed"]);

		// confirmed: back to the main scene with the coins won, on the stage's map with the stage shown again
		page.confirmButton.SendMessage("OnClick");
		Until(() => ActiveScene == LoginScenes.Main, 20f);
		Assert.Equal(coins + page.AddCoinValue, MainGameController.RunningGame.playerInfo.CoinsAmount);
		Until(() => Shown("Battle_1001") && MainGameController.RunningGame.RestorePageAction.PageId == RestorePageId.None, 20f);
		Assert.False(SceneLoading.Instance.gameObject.activeSelf);
	}

	[Fact]
	public void StageBattleIsLostToAStrongEnemyAndTheLossIsPosted()
	{
		GameSystem_LinkMatch core = EnterStageBattle(@"[
			{ ""pets"": [ { ""pet_id"": ""2001"", ""property"": 1, ""attack"": 100000, ""hp"": 100000, ""cd"": 1 } ] } ]");
		int ap;
		lock (Server.Lock) ap = (int)User["ap"];
		ResultPage page = PlayToResult(core);

		Assert.Equal(0, core.Mode.GetPlayerHP(false));
		Assert.False((bool)LastResult()["win"]);
		Assert.Equal("LoseZero", (string)LastResult()["reason_lose"]);
		Assert.False(page.IsWin);
		lock (Server.Lock)
		{
			Assert.True((int)User["ap"] < ap);
			Assert.Null(User["meta"]["completed_battle_id"]?["1001"]);
		}
		page.confirmButton.SendMessage("OnClick");
		try { Until(() => ActiveScene == LoginScenes.Main, 20f); } catch { throw new System.Exception("scene " + ActiveScene); }
	}

	const string WeakWave = @"[ { ""pets"": [ { ""pet_id"": ""2001"", ""property"": 1, ""attack"": 10, ""hp"": 100, ""cd"": 3 } ] } ]";

	static void Back() { Engine.PressBack(); Engine.Step(); Engine.Step(); }

	[Fact]
	public void BackKeyPausesTheBattleAndResumesIt()
	{
		GameSystem_LinkMatch core = EnterStageBattle(WeakWave);
		Back();
		Assert.Equal(GameState.GAME_PAUSED, core._gameState);
		Assert.NotNull(Find<PausePage>());
		// a link while paused takes nothing
		List<Block> link = FindLink(core, 0);
		link[0].gameObject.SendMessage("OnPress", true);
		foreach (Block b in link.Skip(1)) b.gameObject.SendMessage("OnDragOver", link[0].gameObject);
		link[0].gameObject.SendMessage("OnPress", false);
		Engine.Step();
		Assert.True(link.All(b => b != null));
		Back();
		Assert.Equal(GameState.GAME_PLAYING, core._gameState);
		Assert.Null(Find<PausePage>());
		Assert.True(PlayToResult(core).IsWin);
	}

	[Fact]
	public void AReadySkillIsCastByATapAndItsAnimationSkippedBySetting()
	{
		lock (Server.Lock) Server.PetSetting["pets"].First(p => (string)p["pet_id"] == "1048")["skill"] = JObject.Parse(@"{ ""skill_id"": ""5"", ""cd"": 1, ""properties"": [] }");
		GameSystem_LinkMatch core = EnterStageBattle(WeakWave.Replace("100", "400"), () => Config.Notification_SHOW_PET_SKILL_ANI = false);
		Pet pet = core._playerPets[0];
		Assert.True(core.Mode.skipPetSkillAni);
		for (int move = 0; move < 6 && pet.GetSkillCD() > 0 && !core._gameEnd; move++) Drag(core, FindLink(core, 0));
		Assert.Equal(0, pet.GetSkillCD());
		pet.gameObject.SendMessage("OnClick");
		Assert.Equal(GameState.GAME_ATTACKING, core._gameState);
		Until(() => core._gameState == GameState.GAME_PLAYING, 20f);
		Assert.Equal(1, pet.GetSkillCD());
		pet.gameObject.SendMessage("OnClick");   // cooling down: no cast
		Assert.Equal(GameState.GAME_PLAYING, core._gameState);
		PlayToResult(core);
	}

	[Fact]
	public void TheTutorialBattleFightsTheServersGuideTeamAndIsWon()
	{
		GuestToQuickLogin();
		EnterGame();
		Until(() => Find<MainPageController>() != null, 20f);
		// as the tutorial's chapter map enters its second battle
		GameEngine_Battle.BattleManager.PrepareBattle(new GameEngine_Battle.BattleObject("991"));
		GameEngine_Battle.BattleManager.StartBattle();
		MainGameController.RunningGame.SwitchToLevelAsyncly(GameSceneLevel.Game_LinkMatch_UserGuide_v2);
		Until(() => ActiveScene == BattleScenes.Names[1]);
		GameSystem_LinkMatch core = Find<GameSystem_LinkMatch>();
		Until(() => (int)core.Mode.roundTotal == 1, 20f);
		Assert.IsType<BattleMode_Guide991>(core.Mode);
		Assert.True(core.isGuide);
		Assert.Equal(2, core._playerPets.Count);
		Assert.Equal(600, core.Mode.GetPlayerHPMax());
		// the guide's first move: its scripted row on the board's bottom, the finger drawing it, the guide's line
		List<Block> row = Enumerable.Range(0, 7).Select(c => core._tiles[c, 4]).ToList();
		Assert.All(row, b => Assert.Equal(row[0]._type, b._type));
		Assert.True(Shown("GuideFinger(Clone)") && GuideDialog.IsShowing);
		Tap("GuideDialog");
		Drag(core, row.Take(3).ToList());
		Assert.False(Shown("GuideFinger(Clone)"));
		while (!core._gameEnd && (int)core.Mode.wave < 2) Drag(core, FindLink(core, 0));
		// the second wave: the guide points at the pet whose skill is ready
		Until(() => GuideDialog.IsShowing, 20f);
		Assert.True(Shown("GuideTap(Clone)"));
		for (int move = 0; move < 40 && !core._gameEnd; move++) Drag(core, FindLink(core, 0));
		// both waves beaten: the tutorial's progress is kept, no battle end is posted
		Assert.True(core._gameEnd);
		Assert.Equal(3, (int)core.Mode.wave);
		Assert.True(core.Mode.GetPlayerHP(false) > 0);
		Until(() => { lock (Server.Lock) return Server.State["logs"].Any(l => (string)l["data"] == "991-end"); }, 20f);
		lock (Server.Lock) Assert.Null(Server.State["battle_results"]);
		// back on the tutorial's map: the battle is counted, the next point is the current one
		Until(() => ActiveScene == BattleScenes.GuideMap && Find<ChapterMap_UserGuide>() != null, 20f);
		Assert.Equal(2, UserGuideManager.CurrentGuideManager.FinishedBattleCount);
		Assert.Equal(StageSelectionStatus.StatusCurrent, GameObject.Find("992").GetComponent<StageSelectionIcon>().Status);
	}

	[Fact]
	public void ANewPlayerStartsInTheTutorialWhoseLastBattleEndsInTheLoginThenTheMainScene()
	{
		// a new guest has not finished the user guide: the tutorial's map, which goes straight into its first battle
		GuestToQuickLogin(false);
		Tap("QuickLoginObj");
		Until(() => ActiveScene == BattleScenes.GuideMap, 20f);
		Until(() => ActiveScene == BattleScenes.Names[1], 20f);
		GameSystem_LinkMatch core = Find<GameSystem_LinkMatch>();
		Until(() => (int)core.Mode.roundTotal == 1, 20f);
		Assert.Equal("990", core.Mode.battle.BattleId);
		Assert.Equal("guide_msg_1.01.1", GuideDialog.Current.textLabel.text);
		// as the map enters its last battle: its two lines, then won, it ends in the login scene
		UserGuideManager.CurrentGuideManager.FinishedBattleCount = 3;
		GameEngine_Battle.BattleManager.PrepareBattle(new GameEngine_Battle.BattleObject("993"));
		GameEngine_Battle.BattleManager.StartBattle();
		MainGameController.RunningGame.SwitchToLevelAsyncly(GameSceneLevel.Game_LinkMatch_UserGuide_v2);
		Until(() => (core = Find<GameSystem_LinkMatch>()) != null && core.Mode.battle.BattleId == "993" && (int)core.Mode.roundTotal == 1, 20f);
		Tap("GuideDialog");
		Assert.Equal("guide_msg_4.01", GuideDialog.Current.textLabel.text);
		Tap("GuideDialog");
		for (int move = 0; move < 40 && !core._gameEnd; move++) Drag(core, FindLink(core, 0));
		Until(() => ActiveScene == LoginScenes.Login, 20f);
		lock (Server.Lock) Assert.True((bool)User["meta"]["user_guide_finished"]);
		// the next login reaches the main scene
		Until(() => Shown("QuickLoginObj"), 20f);
		EnterGame();
	}

	// ----- the round record over the game socket, the instant PvP simulation (helper "sim") -----

	[Fact]
	public void EachRoundsRecordIsSentOverTheGameSocketAndAnswered()
	{
		GameSystem_LinkMatch core = EnterStageBattle(WeakWave);
		Drag(core, FindLink(core, 0));
		Until(() => { lock (Server.Lock) return (int?)Server.State["verified_rounds"] >= 1; }, 20f);
	}

	[Fact]
	public void ADryPlayedPvPBattleIsSimulatedAtOnceToItsResult()
	{
		GuestToQuickLogin();
		EnterGame();
		Until(() => Find<MainPageController>() != null, 20f);
		PlayerData me = MainGameController.RunningGame.playerInfo;
		// a battle played only for its result: the player's team against a mirror of it
		var battle = new GameEngine_Battle.BattleObject { BattleNumber = Config.PVPBattleNumber, Team = me.battleTeams[0] };
		battle.Meta.OpponentData = new PlayerData(null);
		foreach (var pet in me.battleTeams[0].PetList) battle.Meta.OpponentData.PetList[pet.SerialId] = pet;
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
		EnterStageBattle(WeakWave);
		Debug.LogException(new System.Exception("in play"));
		Assert.Null(Utility.lastAlert);
		SceneLoading.Show();
		Debug.LogException(new System.Exception("while loading"));
		Assert.Equal("popup_cannotEnterBattle", Utility.lastAlert.messageLabel.text);
		Utility.lastAlert.okButton.SendMessage("OnClick");
		Until(() => ActiveScene == LoginScenes.Main, 20f);
	}
}
