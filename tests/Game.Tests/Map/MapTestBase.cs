// The map's tests start from a logged-in player (the seed's player1) whose first stage is won and who holds
// sweep tickets and a key, with the page stack of the main scene, and the map's prefabs as their scenes hold
// them (a battle cell with its three crowns and mission lines, the expedition popup holding that cell).
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using SimpleJSON;
using UnityEngine;

public abstract class MapTestBase : LoginTestBase
{
	protected MapTestBase(LoginHost host) : base(host) { }

	protected PagesManager Pages;
	protected PlayerData Me { get { return MainGameController.RunningGame.playerInfo; } }

	protected JObject User { get { return (JObject)Server.State["users"][0]; } }

	protected int ServerItem(string id)
	{
		lock (Server.Lock)
		{
			foreach (JToken i in User["items"]) if ((string)i["item_id"] == id) return (int)i["count"];
			return 0;
		}
	}

	/// <summary>Logs player1 in with stage 1 won, 12 sweep tickets, a key, 200 AP, and the page stack up.</summary>
	protected void LoggedIn()
	{
		lock (Server.Lock)
		{
			User["meta"]["completed_battle"] = JObject.Parse("{\"1001\":{\"completed\":\"True\"},\"1002\":{\"completed\":\"True\"},\"1003\":{\"completed\":\"True\"}}");
			((JArray)User["items"]).Add(JObject.Parse("{\"item_id\":\"9004004\",\"count\":12}"));
			((JArray)User["items"]).Add(JObject.Parse("{\"item_id\":\"9004001\",\"count\":1}"));
			User["ap"] = 200;
		}
		MainGameController.RunningGame.dict_oriBlockSysGuide = null;   // the locks at this login are this player's
		FormToQuickLogin();
		EnterGame();
		JArray items;
		lock (Server.Lock) items = (JArray)User["items"].DeepClone();
		Me.UpdatePlayerData(JSON.Parse(new JObject { ["items"] = items }.ToString()));
		Me.APAmount = 200;
		Me.Level = 12;
		ServerSettingManager.SharedManager.dict_AllItemBaseInfo["9004004"] = new ItemData(JSON.Parse("{\"item_id\":\"9004004\",\"count\":0}"));
		ShapePrefabs();
		Pages = Engine.Create<PagesManager>("PagesManager");
		MainGameController.RunningGame.pageManager = Pages;
		if (NavBar.shardedNavBar == null) Engine.Create<NavBar>("NavBar");
	}

	/// <summary>The battle cell with its crowns and mission lines; the expedition popup holds it and wires its slider.</summary>
	protected static GameObject ShapePrefabs()
	{
		GameObject cellPrefab = Resources.Load<GameObject>(StageSelectionLayer.CellPrefabPath);
		BattleSelectionCell cell = cellPrefab.GetComponent<BattleSelectionCell>();
		if (cell.Crowns.Count == 0)
		{
			for (int i = 0; i < 3; i++)
			{
				cell.Crowns.Add(Child<UISprite>(cellPrefab, "Crown" + i));
				cell.MissionCrowns.Add(Child<UISprite>(cellPrefab, "MissionCrown" + i));
				cell.MissionDescLabels.Add(Child<UILabel>(cellPrefab, "MissionDesc" + i));
			}
		}
		if (cell.m_LockSprite.transform.parent == cellPrefab.transform)
		{
			GameObject lockLayer = new GameObject("LockLayer");
			lockLayer.transform.SetParent(cellPrefab.transform, false);
			foreach (Component c in new Component[] { cell.m_LockSprite, cell.m_KeyLabel, cell.keyIcon, cell.m_LevelUnlockLabel })
				c.transform.SetParent(lockLayer.transform, false);
		}
		ExpeditionPopupPage popup = Resources.Load<GameObject>(StageSelectionLayer.ExpeditionPopupPath).GetComponent<ExpeditionPopupPage>();
		popup.battleCellPrefab = cellPrefab;
		return cellPrefab;
	}

	static T Child<T>(GameObject parent, string name) where T : Component
	{
		GameObject go = new GameObject(name);
		go.transform.SetParent(parent.transform, false);
		return go.AddComponent<T>();
	}

	/// <summary>The chapter map of chapter 1 with an icon for each of its three stages, its data asked from the server.</summary>
	protected ChapterMap OpenChapter1()
	{
		ChapterMap map = Engine.Create<ChapterMap>("ChapterMap_1");
		map.ChapterId = "1";
		for (int i = 0; i < 3; i++)
		{
			GameObject icon = Engine.CreateObject("StageIcon" + i, typeof(StageSelectionIcon), typeof(BoxCollider));
			icon.transform.SetParent(map._stageSelectionPanel.transform, false);
			map._stageIcons.Add(icon.GetComponent<StageSelectionIcon>());
			// the drop tip starts hidden, its reward icon made from its prefab when first shown
			StageDropTips tips = icon.GetComponent<StageSelectionIcon>().dropTips;
			tips.gameObject.SetActive(false);
			tips.icon = null;
		}
		map.StartCoroutine(map.AskChapterData());
		Until(() => MainGameController.RunningGame.dict_Chapters.ContainsKey("1") && map.chapterData != null);
		return map;
	}

	/// <summary>The stage's page over the map, once its battle cells are laid out.</summary>
	protected StageSelectionLayer OpenStage(ChapterMap map, int index)
	{
		StageSelectionLayer layer = map.stageSelect.GetComponent<StageSelectionLayer>();
		layer.map = map;
		layer.StageObj = map.chapterData.StageList[index];
		layer.Visible(true);
		Pages.PushNewNavPageLayer(layer);
		Until(() => layer.cells.Count == layer.StageObj.battleId.Count && layer.cells.TrueForAll(c => c != null));
		Engine.Step();
		return layer;
	}

	protected static BattleSelectionCell Cell(StageSelectionLayer layer, string battleId)
	{
		return layer.cells.Find(c => c.BattleObj.BattleId == battleId);
	}

	/// <summary>The main scene's controller (the expedition's result opens over its page container).</summary>
	protected static void MainScene()
	{
		if (MainSceneController.Instance == null) Engine.Create<MainSceneController>("MainSceneController");
	}

	/// <summary>The active component of that type in the scene (null when none).</summary>
	protected static T Find<T>() where T : Component
	{
		foreach (GameObject root in Engine.Roots())
		{
			T c = root.GetComponentInChildren<T>();
			if (c != null) return c;
		}
		return null;
	}

	/// <summary>The popup of that type opened last (null when none).</summary>
	protected T Shown<T>() where T : PopupPageContainer
	{
		return Pages.popUpPageList.OfType<T>().LastOrDefault(p => p != null);
	}

	/// <summary>The expedition popup's slider tells it of each change (as its prefab wires it).</summary>
	protected static void Wire(ExpeditionPopupPage popup)
	{
		EventDelegate.Add(popup.slider.onChange, popup.SliderChange);
	}

	/// <summary>A tap on that object (NGUI's OnClick), then a frame.</summary>
	protected static void TapOn(GameObject go)
	{
		go.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
		Engine.Step();
	}

	/// <summary>Taps the OK of the alert or confirm dialog on screen.</summary>
	protected static void Confirm()
	{
		Until(() => Shown("okButton"));
		Tap("okButton");
	}
}
