// The host's battle scenes: each holds the battle's engine under a UI root, created as the host creates
// components (its missing references become placeholders named after its fields). The engine starts the
// battle BattleManager prepared, in the mode its kind asks for. The names are those GameSceneLevel gives
// MainGameController.SwitchToLevelAsyncly: the stage battle and the tutorial battle hold the link game's engine
// (GameSystem_LinkMatch: the blocks take a finger's press, drag-over and release), the PvP battle the plain engine.
// WireMap gives the main scene its chapter prefabs as the prefabs have them: the map with a stage icon a stage
// (a tap on one opens its stage), and the stage's battle cell with its lock layer.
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
	public const string ChapterPath = "Prefabs/Pages UI/Chapter/ChapterMap_";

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
		// the battle field's background, where the waves come in
		new GameObject("BattleBackground").transform.SetParent(core._top_field.transform, false);
	}

	/// <summary>The main scene's chapter maps (chapters 1 and 2, three stage icons each) and the stage's battle cell.</summary>
	public static void WireMap(MainSceneController msc)
	{
		if (msc.uiRoot.GetComponent<UIPanel>() == null) msc.uiRoot.gameObject.AddComponent<UIPanel>();
		msc.prefabChapter = new[] { Chapter("1"), Chapter("2") };
		Cell();
	}

	static GameObject Chapter(string id)
	{
		GameObject prefab = Resources.Load<GameObject>(ChapterPath + id);
		ChapterMap map = prefab.GetComponent<ChapterMap>();
		map.ChapterId = id;
		ArrowController arrows = map.m_ArrowController;
		if (arrows.leftArrow == null)
		{
			arrows.leftArrow = new GameObject("leftArrow");
			arrows.leftArrow.transform.SetParent(arrows.transform, false);
			arrows.rightArrow = new GameObject("rightArrow");
			arrows.rightArrow.transform.SetParent(arrows.transform, false);
		}
		if (map._stageSelectionPanel.GetComponentsInChildren<StageSelectionIcon>(true).Length > 0) return prefab;
		for (int i = 0; i < 3; i++)
		{
			GameObject icon = Engine.CreateObject("StageIcon" + (i + 1), typeof(StageSelectionIcon), typeof(BoxCollider), typeof(StageIconTap));
			icon.transform.SetParent(map._stageSelectionPanel.transform, false);
			icon.GetComponent<StageSelectionIcon>().dropTips.gameObject.SetActive(false);
		}
		return prefab;
	}

	// The battle cell: its lock sprite and labels sit on a lock layer of their own (a tap on it opens the lock).
	static void Cell()
	{
		GameObject prefab = Resources.Load<GameObject>(StageSelectionLayer.CellPrefabPath);
		BattleSelectionCell cell = prefab.GetComponent<BattleSelectionCell>();
		if (cell.m_LockSprite.transform.parent != prefab.transform) return;
		for (int i = 0; i < 3; i++)
		{
			cell.Crowns.Add(Child<UISprite>(prefab, "Crown" + i));
			cell.MissionCrowns.Add(Child<UISprite>(prefab, "MissionCrown" + i));
			cell.MissionDescLabels.Add(Child<UILabel>(prefab, "MissionDesc" + i));
		}
		GameObject lockLayer = new GameObject("LockLayer");
		lockLayer.transform.SetParent(prefab.transform, false);
		foreach (Component c in new Component[] { cell.m_LockSprite, cell.m_KeyLabel, cell.keyIcon, cell.m_LevelUnlockLabel })
			c.transform.SetParent(lockLayer.transform, false);
	}

	static T Child<T>(GameObject parent, string name) where T : Component
	{
		GameObject go = new GameObject(name);
		go.transform.SetParent(parent.transform, false);
		return go.AddComponent<T>();
	}

	/// <summary>A stage icon's button: tells its map it was tapped.</summary>
	public class StageIconTap : MonoBehaviour
	{
		void OnClick()
		{
			ChapterMap map = GetComponentInParent<ChapterMap>();
			if (map != null) map.OnStageIconSelected(gameObject);
		}
	}
}
