// The host's battle scenes: each holds the battle's engine under a UI root, created as the host creates
// components (its missing references become placeholders named after its fields). The engine starts the
// battle BattleManager prepared, in the mode its kind asks for. The names are those GameSceneLevel gives
// MainGameController.SwitchToLevelAsyncly: the stage battle and the tutorial battle hold the link game's engine
// (GameSystem_LinkMatch: the blocks take a finger's press, drag-over and release), the PvP battle the plain engine.
// The tutorial's map scene (MainGame_UserGuideScene, where a tutorial battle comes back to) holds the prologue's
// chapter map, ChapterMap_UserGuide, with its four points 990 to 993 (the first is where a new player starts; a
// tap on a point tells the map), the black mask kept over the next battle's entry (the battle finds it by its
// name, BlackMask) and its story player (a tap shows a story's next page, as in the battle). The battle's pause,
// auto and skip buttons and the god's ball (a button with its collider) are wired to the engine's handlers; its HP
// bars show their numbers.
using System;
using System.Reflection;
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
	public static readonly string GuideMap = GameSceneLevel.MainGame_UserGuideScene.ToString();
	public static readonly string[] GuidePoints = { "990", "991", "992", "993" };

	public static void Register()
	{
		Engine.RegisterScene(Names[0], () => BuildBattle(typeof(GameSystem_LinkMatch)));
		Engine.RegisterScene(Names[1], () => BuildBattle(typeof(GameSystem_LinkMatch)));
		Engine.RegisterScene(Names[2], () => BuildBattle(typeof(CoreGameSystem)));
		Engine.RegisterScene(GuideMap, BuildGuideMap);
	}

	static void BuildGuideMap()
	{
		GameObject root = new GameObject("UI Root");
		root.AddComponent<UIRoot>();
		GameObject go = Engine.CreateObject("ChapterMap_UserGuide", typeof(ChapterMap_UserGuide));
		go.transform.SetParent(root.transform, false);
		ChapterMap_UserGuide map = go.GetComponent<ChapterMap_UserGuide>();
		foreach (string id in GuidePoints)
		{
			GameObject icon = Engine.CreateObject(id, typeof(UIWidget), typeof(StageSelectionIcon), typeof(BoxCollider));
			icon.transform.SetParent(map._stageSelectionPanel.transform, false);
			Scenes.OnTap<ChapterMap_UserGuide>(icon.transform, m => m.OnStageIconSelected(UIButton.current.gameObject));
			icon.GetComponent<StageSelectionIcon>().dropTips.gameObject.SetActive(false);
		}
		typeof(ChapterMap_UserGuide).GetField("_firstBattlePoint", BindingFlags.NonPublic | BindingFlags.Instance)
			.SetValue(map, map._stageSelectionPanel.transform.Find(GuidePoints[0]).gameObject);
		map.blackMask.gameObject.name = "BlackMask";
		map._tapFinger.SetActive(false);
		map.storyPlayer.gameObject.SetActive(false);
		Scenes.OnTap<StoryPlayer>(map.storyPlayer, p => p.OnTapped());   // a tap turns the story's page
	}

	public static void BuildBattle(Type engine)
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
		Scenes.OnTap<StoryPlayer>(core.ui.Story, p => p.OnTapped());
		// the battle's buttons, wired as the prefab wires them; the HP bars show their numbers
		EventDelegate.Set(core.ui.btnPause.onClick, core.OnPauseTapped);
		EventDelegate.Set(core.ui.btnAuto.onClick, core.OnAutoTapped);
		EventDelegate.Set(core.ui.btnSkipAni.onClick, core.OnClick_SkipAni);
		core.ui.btnSkipAni.gameObject.SetActive(false);   // shown only during a god's cut scene
		core.godball.gameObject.AddComponent<BoxCollider>();
		EventDelegate.Set(Scenes.Button(core.godball.gameObject).onClick, core.OnGodBallTapped);
		foreach (HpBar bar in new[] { core.ui.playerHpBar, core.ui.enemyHpBar })
		{
			bar.label = new GameObject("label").AddComponent<UILabel>();
			bar.label.transform.SetParent(bar.transform, false);
		}
	}
}
