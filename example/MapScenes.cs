// The host's chapter maps in the main scene, as the prefabs have them. MainSceneController.prefabChapter is
// indexed by chapter id (LoadChapterMap parses the id into the index; the id "0" the main page asks for on a
// first visit, and any id out of range, load index 0): index 0 holds chapter 1's map again. A map holds ten
// stage icons, as many as ChapterMap.updateMapContent counts on (it marks the icon after the last cleared
// stage while fewer than ten are cleared); an icon shows once the chapter gives it a stage. An icon is a widget
// (the tutorial's finger points at it) with a collider, and a tap on it opens its stage; the map's world-map
// button opens the world map. The stage's battle cell gets its lock layer.
using UnityEngine;

public static class MapScenes
{
	public const string ChapterPath = "Prefabs/Pages UI/Chapter/ChapterMap_";
	public const int StageIcons = 10;

	/// <summary>The main scene's chapter maps (chapters 1 and 2) and the stage's battle cell.</summary>
	public static void WireMap(MainSceneController msc)
	{
		if (msc.uiRoot.GetComponent<UIPanel>() == null) msc.uiRoot.gameObject.AddComponent<UIPanel>();
		GameObject chapter1 = Chapter("1");
		msc.prefabChapter = new[] { chapter1, chapter1, Chapter("2") };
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
		if (map._worldMapBtn.GetComponent<WorldMapTap>() == null) map._worldMapBtn.gameObject.AddComponent<WorldMapTap>();
		if (map._stageSelectionPanel.GetComponentsInChildren<StageSelectionIcon>(true).Length > 0) return prefab;
		for (int i = 0; i < StageIcons; i++)
		{
			GameObject icon = Engine.CreateObject("StageIcon" + (i + 1), typeof(UIWidget), typeof(StageSelectionIcon), typeof(BoxCollider), typeof(StageIconTap));
			icon.transform.SetParent(map._stageSelectionPanel.transform, false);
			icon.GetComponent<StageSelectionIcon>().dropTips.gameObject.SetActive(false);
			icon.SetActive(false);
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

	/// <summary>The map's world-map button: tells its map it was tapped.</summary>
	public class WorldMapTap : MonoBehaviour
	{
		void OnClick()
		{
			ChapterMap map = GetComponentInParent<ChapterMap>();
			if (map != null) map.OnMapTapped();
		}
	}
}
