// The host's battle scenes: each holds the battle's engine under a UI root, created as the host creates
// components (its missing references become placeholders named after its fields). The engine starts the
// battle BattleManager prepared, in the mode its kind asks for. The names are those GameSceneLevel gives
// MainGameController.SwitchToLevelAsyncly: the stage battle and the tutorial battle hold the link game's engine
// (GameSystem_LinkMatch: the blocks take a finger's press, drag-over and release), the PvP battle the plain engine.
using System;
using UnityEngine;

public static class BattleScenes
{
	public static readonly string[] Names =
	{
		GameSceneLevel.Game_LinkMatch.ToString(),
		GameSceneLevel.Game_LinkMatch_UserGuide_v2.ToString(),
		GameSceneLevel.Game_PVP.ToString(),
	};

	public const string PrefabPath = "Prefabs/PuzzleGame/UI/";

	public static void Register()
	{
		Engine.RegisterScene(Names[0], () => BuildBattle(typeof(GameSystem_LinkMatch)));
		Engine.RegisterScene(Names[1], () => BuildBattle(typeof(GameSystem_LinkMatch)));
		Engine.RegisterScene(Names[2], () => BuildBattle(typeof(CoreGameSystem)));
	}

	static void BuildBattle(Type engine)
	{
		new GameObject("UI Root").AddComponent<UIRoot>();
		GameObject go = Engine.CreateObject("CoreGameSystem", engine);
		CoreGameSystem core = go.GetComponent<CoreGameSystem>();
		// the engine's prefabs (the pause and result pages, the win and loss banners, the move count-down...) are
		// prefabs, not objects of the scene
		foreach (System.Reflection.FieldInfo f in typeof(CoreGameSystem).GetFields())
			if (f.FieldType == typeof(GameObject) && f.Name.StartsWith("prefab"))
			{
				GameObject held = (GameObject)f.GetValue(core);
				if (held != null && held.transform.parent == go.transform) UnityEngine.Object.Destroy(held);
				f.SetValue(core, Resources.Load<GameObject>(PrefabPath + f.Name.Substring(6)));
			}
		// the scene holds no gods: they come with the team
		foreach (Pet god in new[] { core._godPet, core._enemyGodPet }) if (god != null) UnityEngine.Object.Destroy(god.gameObject);
		core._godPet = null;
		core._enemyGodPet = null;
		// the drop counters hold their widget and its count label
		foreach (UiDropped drop in new UiDropped[] { core.ui.dropChest, core.ui.dropCoins })
			if (drop != null && drop.widget == null)
			{
				drop.widget = new GameObject("widget").AddComponent<UIWidget>();
				drop.widget.transform.SetParent(drop.transform, false);
				drop.change = new GameObject("change").AddComponent<UILabel>();
				drop.change.transform.SetParent(drop.widget.transform, false);
			}
		// the battle field's background, where the waves come in
		new GameObject("BattleBackground").transform.SetParent(core._top_field.transform, false);
	}
}
