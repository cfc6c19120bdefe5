// The map's tests: the seed's player1 (chapter 1 won, a key, twelve sweep tickets, a glyph) logged in to the main
// scene as the example builds it; the chapter map, its stages and the pages over them opened by taps, as a player does.
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

public abstract class MapTestBase : MainTestBase
{
	protected MapTestBase(LoginHost host) : base(host) { }

	protected static PlayerData Me { get { return MainGameController.RunningGame.playerInfo; } }

	protected JObject User { get { return (JObject)Server.State["users"][0]; } }

	/// <summary>How many of the item the server has the user hold.</summary>
	protected int ServerItem(string id)
	{
		lock (Server.Lock) return (int?)User["items"].FirstOrDefault(i => (string)i["item_id"] == id)?["count"] ?? 0;
	}

	/// <summary>Logs in (where each reward can be earned known) and opens chapter 1's map from the main page.</summary>
	protected ChapterMap OpenMap(string user = "player1", string password = "secret1")
	{
		EnterMain(user, password);
		Until(() => RedirectSetting.SharedSetting.Battle.ContainsKey("1003"));
		Tap("chapterButton");
		return Page<ChapterMap>(m => m.chapterData != null);
	}

	/// <summary>Opens the stage of the map's icon (1, 2, ..) once its battle cells are laid out.</summary>
	protected StageSelectionLayer OpenStage(int icon)
	{
		Tap("StageIcon" + icon);
		return Page<StageSelectionLayer>(l => l.cells.Count > 0);
	}

	/// <summary>The page on screen once it is of that type, ready, and the page change is over.</summary>
	protected static T Page<T>(System.Func<T, bool> ready) where T : PageControllerBase
	{
		Until(() => Pm._currentDisplayConetentLayer is T page && ready(page) && !Pm.isChanging);
		Engine.Run(0.5f);
		return (T)Pm._currentDisplayConetentLayer;
	}

	protected static BattleSelectionCell Cell(StageSelectionLayer layer, string battleId)
	{
		return layer.cells.Find(c => c.BattleObj.BattleId == battleId);
	}

	/// <summary>The first active component of that type in the scene (that the condition picks), null when none.</summary>
	protected static T Find<T>(System.Func<T, bool> which = null) where T : Component
	{
		return Engine.Roots().SelectMany(r => r.GetComponentsInChildren<T>()).FirstOrDefault(c => which == null || which(c));
	}

	/// <summary>Taps the OK of the alert or confirm dialog on screen.</summary>
	protected static void Confirm()
	{
		Until(() => Shown("okButton"));
		Tap("okButton");
	}

	/// <summary>From a battle cell's battle button (or the helper page on screen) through the helper and team pages (auto-team
	/// first when asked) into the battle scene.</summary>
	protected static GameSystem_LinkMatch EnterBattle(string cell = null, bool autoTeam = false)
	{
		if (cell != null) Tap(cell + "/battleButton");
		Until(() => Shown("startButton"));
		Tap("startButton");
		Page<TeamArrangementPage>(p => true);
		if (autoTeam)
		{
			Tap("rightBtn");
			Confirm();
			Until(() => !Utility.IsLoading);
		}
		Tap("btn_battle");
		Until(() => ActiveScene == BattleScenes.Names[0]);
		GameSystem_LinkMatch core = null;
		Until(() => (core = Find<GameSystem_LinkMatch>(c => c.Mode != null)) != null && core._gameState == GameState.GAME_PLAYING && core._enemyPets.Count > 0, 20f);
		return core;
	}

	/// <summary>A wave of one enemy that a link beats.</summary>
	protected static JArray WeakWave { get { return JArray.Parse("[ { \"pets\": [ { \"pet_id\": \"2001\", \"property\": 1, \"attack\": 1, \"hp\": 1, \"cd\": 3 } ] } ]"); } }

	/// <summary>Links blocks until the battle is won, then confirms its result: back in the main scene.</summary>
	protected static void WinTheBattle(GameSystem_LinkMatch core)
	{
		Assert.True(BattleRunTests.PlayToResult(core).IsWin);
		Tap("ResultPage(Clone)/confirmButton");
		Until(() => ActiveScene == LoginScenes.Main, 20f);
	}
}
