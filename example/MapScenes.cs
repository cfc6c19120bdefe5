// The host's chapter maps in the main scene, as the prefabs have them. MainSceneController.prefabChapter is
// indexed by chapter id (LoadChapterMap parses the id into the index; the id "0" the main page asks for on a
// first visit, and any id out of range, load index 0): index 0 holds chapter 1's map again. A map holds ten
// stage icons, as many as ChapterMap.updateMapContent counts on (it marks the icon after the last cleared
// stage while fewer than ten are cleared); an icon shows once the chapter gives it a stage. An icon is a widget
// (the tutorial's finger points at it) with a collider, and a tap on it opens its stage; the clock tower's point
// opens the clock tower (its page has a tab a chapter and hides its stage button, a template), the world-map
// button the world map. The map leaves its expedition button empty (it makes the icon from its prefab, a tap on
// which shows or claims the expedition). The stage's battle cell: its crowns on its details, its mission crowns
// and lines on its missions, its lock layer. The expedition popup holds that cell; its slider tells it of each
// change, its step, max, min and confirm buttons run its handlers. A "where to get it" cell takes taps.
using System;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

public static class MapScenes
{
	public const string ChapterPath = "Prefabs/Pages UI/Chapter/ChapterMap_";
	public const string ClockTowerPath = "Prefabs/Pages UI/ClockTower/ClockTowerChapter";
	public const string ExpeditionIconPath = "Prefabs/Pages UI/Expedition/ExpeditionMapIcon";
	public const int StageIcons = 10;

	/// <summary>The main scene's chapter maps (chapters 1 and 2), the stage's battle cell, the expedition's and the redirect's prefabs.</summary>
	public static void WireMap(MainSceneController msc)
	{
		if (msc.uiRoot.GetComponent<UIPanel>() == null) msc.uiRoot.gameObject.AddComponent<UIPanel>();
		GameObject chapter1 = Chapter("1");
		msc.prefabChapter = new[] { chapter1, chapter1, Chapter("2") };
		Cell();
		Expedition();
		Redirect();
	}

	static GameObject Chapter(string id)
	{
		GameObject prefab = Resources.Load<GameObject>(ChapterPath + id);
		ChapterMap map = prefab.GetComponent<ChapterMap>();
		if (map._stageSelectionPanel.GetComponentsInChildren<StageSelectionIcon>(true).Length > 0) return prefab;
		map.ChapterId = id;
		ArrowController arrows = map.m_ArrowController;
		if (arrows.leftArrow == null)
		{
			arrows.leftArrow = new GameObject("leftArrow");
			arrows.leftArrow.transform.SetParent(arrows.transform, false);
			arrows.rightArrow = new GameObject("rightArrow");
			arrows.rightArrow.transform.SetParent(arrows.transform, false);
		}
		Scenes.OnTap<ChapterMap>(map._worldMapBtn, p => p.OnMapTapped());
		Scenes.OnTap<ChapterMap>(map._eventPoint.transform, m => m.OnStageIconSelected(UIButton.current.gameObject));
		Object.DestroyImmediate(map.expeditionButton);
		map.expeditionButton = null;
		map.prefabClockTower = Asset(map.prefabClockTower, ClockTowerPath);
		for (int i = 0; i < StageIcons; i++)
		{
			GameObject icon = Engine.CreateObject("StageIcon" + (i + 1), typeof(UIWidget), typeof(StageSelectionIcon), typeof(BoxCollider));
			icon.transform.SetParent(map._stageSelectionPanel.transform, false);
			Scenes.OnTap<ChapterMap>(icon.transform, m => m.OnStageIconSelected(UIButton.current.gameObject));
			icon.GetComponent<StageSelectionIcon>().dropTips.gameObject.SetActive(false);
			icon.SetActive(false);
		}
		return prefab;
	}

	// The battle cell: its crowns on its details, its mission crowns and lines on its missions; its lock sprite and
	// labels sit on a lock layer of their own (a tap on it opens the lock).
	static void Cell()
	{
		GameObject prefab = Resources.Load<GameObject>(StageSelectionLayer.CellPrefabPath);
		BattleSelectionCell cell = prefab.GetComponent<BattleSelectionCell>();
		if (cell.m_LockSprite.transform.parent != prefab.transform) return;
		for (int i = 0; i < 3; i++)
		{
			cell.Crowns.Add(Child<UISprite>(cell.DetailContainerObj, "Crown" + i));
			cell.MissionCrowns.Add(Child<UISprite>(cell.MissionContainerObj, "MissionCrown" + i));
			cell.Crowns[i].spriteName = cell.MissionCrowns[i].spriteName = "Crown_Off";
			cell.MissionDescLabels.Add(Child<UILabel>(cell.MissionContainerObj, "MissionDesc" + i));
		}
		cell.raidResultPopupPrefab = Asset(cell.raidResultPopupPrefab, "Prefabs/Pages UI/StageSelection/RaidResultPopup");
		GameObject lockLayer = new GameObject("LockLayer");
		lockLayer.transform.SetParent(prefab.transform, false);
		foreach (Component c in new Component[] { cell.m_LockSprite, cell.m_KeyLabel, cell.keyIcon, cell.m_LevelUnlockLabel })
			c.transform.SetParent(lockLayer.transform, false);
	}

	// The expedition popup, holding the battle cell, with its confirm button; the map's expedition icon and its result page.
	static void Expedition()
	{
		ExpeditionPopupPage popup = Resources.Load<GameObject>(StageSelectionLayer.ExpeditionPopupPath).GetComponent<ExpeditionPopupPage>();
		if (popup.transform.Find("confirmButton") != null) return;
		popup.battleCellPrefab = Asset(popup.battleCellPrefab, StageSelectionLayer.CellPrefabPath);
		popup.confirmLabel.transform.SetParent(Child<UIButton>(popup.gameObject, "confirmButton").transform, false);
		Scenes.OnTap<ExpeditionPopupPage>(popup.confirmLabel.transform.parent, p => p.StartExpedition());
		Scenes.OnTap<ExpeditionPopupPage>(popup.AddBtn, p => p.AddExpeditionFreq());
		Scenes.OnTap<ExpeditionPopupPage>(popup.PrevBtn, p => p.PrevExpeditionFreq());
		Scenes.OnTap<ExpeditionPopupPage>(popup.maxBtn, p => p.MaxFreq());
		Scenes.OnTap<ExpeditionPopupPage>(popup.minBtn, p => p.MinFreq());
		popup.slider.value = 0f;
		EventDelegate.Set(popup.slider.onChange, () => UIProgressBar.current.GetComponentInParent<ExpeditionPopupPage>(true).SliderChange());
		ExpeditionMapIcon icon = Resources.Load<GameObject>(ExpeditionIconPath).GetComponent<ExpeditionMapIcon>();
		Scenes.OnTap<ExpeditionMapIcon>(icon, p => p.PopUpExpedition());
		icon.ExpeditionResultPrefab = Asset(icon.ExpeditionResultPrefab, "Prefabs/Pages UI/Expedition/ExpeditonResultPage");
	}

	// The "where to get it" popups (of an item or glyph, of a pet) list their routes as cells that take taps; a
	// battle route's confirm popups and the clock tower page are prefabs.
	static void Redirect()
	{
		GameObject cell = Resources.Load<GameObject>("Prefabs/Pages UI/RedirectSys/RedirectCell");
		if (cell.GetComponents<UIButton>().Length > 0) return;
		RedirectCell redirect = cell.GetComponent<RedirectCell>();
		Scenes.OnTap<RedirectCell>(cell.transform, p => p.clicked());
		Replace(redirect, "battleConfirmPopupPrefab", "Prefabs/Pages UI/RedirectSys/RedirectBattleConfirmPopup");
		Replace(redirect, "CoopBattleConfirmPopupPrefab", "Prefabs/Pages UI/RedirectSys/CoopRedirectBattleConfirmPopup");
		Replace(redirect, "prefabClockTower", ClockTowerPath);
		foreach (string popup in new[] { "ItemRedirectPopup", "PetRedirectPopup" })
		{
			RedirectPopup page = Resources.Load<GameObject>("Prefabs/Pages UI/RedirectSys/" + popup).GetComponent<RedirectPopup>();
			page.redirectCellPrefab = Asset(page.redirectCellPrefab, "Prefabs/Pages UI/RedirectSys/RedirectCell");
		}
	}

	// The clock tower page: a tab for its daily chapter and one for its event chapter; its stage button is a template.
	static GameObject ClockTower()
	{
		GameObject prefab = Resources.Load<GameObject>(ClockTowerPath);
		ClockTowerChapter page = prefab.GetComponent<ClockTowerChapter>();
		if (prefab.transform.Find("TabDaily") != null) return prefab;
		page.stageButtonPrefab.SetActive(false);
		Scenes.OnTap<ClockTowerChapter>(Child<UIButton>(prefab, "TabDaily"), p => p.OnClick_TabDaily());
		Scenes.OnTap<ClockTowerChapter>(Child<UIButton>(prefab, "TabEvent"), p => p.OnClick_TabEvent());
		return prefab;
	}

	// The prefab of that path (the clock tower's set up) in place of a placeholder one (which goes).
	static GameObject Asset(GameObject placeholder, string path)
	{
		if (placeholder != null) Object.DestroyImmediate(placeholder);
		return path == ClockTowerPath ? ClockTower() : Resources.Load<GameObject>(path);
	}

	// The private prefab field of the part: the prefab of that path.
	static void Replace(Component part, string field, string path)
	{
		FieldInfo f = part.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic);
		f.SetValue(part, Asset((GameObject)f.GetValue(part), path));
	}

	// The button runs the handler of that name (as a prefab's onClick names its target's method).
	static T Child<T>(GameObject parent, string name) where T : Component
	{
		GameObject go = new GameObject(name);
		go.transform.SetParent(parent.transform, false);
		return go.AddComponent<T>();
	}
}
