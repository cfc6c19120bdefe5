// The host's battle scenes: each holds the battle's engine (CoreGameSystem) under a UI root, created as the host
// creates components (its missing references become placeholders named after its fields). The engine starts the
// battle BattleManager prepared, in the mode its kind asks for. The names are those GameSceneLevel gives
// MainGameController.SwitchToLevelAsyncly: the stage battle, the tutorial battle and the PvP battle.
using UnityEngine;

public static class BattleScenes
{
	public static readonly string[] Names =
	{
		GameSceneLevel.Game_LinkMatch.ToString(),
		GameSceneLevel.Game_LinkMatch_UserGuide_v2.ToString(),
		GameSceneLevel.Game_PVP.ToString(),
	};

	public static void Register()
	{
		foreach (string name in Names) Engine.RegisterScene(name, BuildBattle);
	}

	static void BuildBattle()
	{
		new GameObject("UI Root").AddComponent<UIRoot>();
		Engine.CreateObject("CoreGameSystem", typeof(CoreGameSystem));
	}
}
