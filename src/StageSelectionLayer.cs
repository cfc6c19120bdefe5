using System.Collections;
using System.Collections.Generic;
using GameEngine_Battle;
using SimpleJSON;
using UnityEngine;

/// <summary>
/// A stage of the chapter map, opened over it: the stage's battles as cells (each with its details,
/// missions and restrictions, its lock, its sweep buttons), the player's sweep tickets, and the
/// way into a battle: alone (AP check, then the helper choice), through the co-op modes
/// (StageBattleMode) for a co-op battle, or the expedition popup for a cleared one.
/// </summary>
public class StageSelectionLayer : PageControllerBase
{
	public const string CellPrefabPath = "Prefabs/Pages UI/StageSelection/BattleSelectionCell";
	public const string ExpeditionPopupPath = "Prefabs/Pages UI/Expedition/ExpeditionPopupPage";
	public const string SweepTicketId = "9004004";

	/// <summary>The map that opened the stage (set when it opens; no prefab holds it).</summary>
	[System.NonSerialized] public ChapterMap map;
	public StageObject StageObj;
	public UIGrid battleGrid;
	public UILabel stageNameLabel;
	public UILabel descriptionLabel;
	public UILabel ticketLabel;
	public StageBattleMode stageBattleMode;

	public List<BattleSelectionCell> cells = new List<BattleSelectionCell>();
	public Dictionary<string, JSONNode> battleNodes = new Dictionary<string, JSONNode>();

	public override void pageSignature() { signature = PageSignature.StageSelectionLayer; }

	public override void Awake()
	{
		base.Awake();
		startupUIMode = NavBar.NavBarMode._0Normal;
	}

	public void Visible(bool show)
	{
		gameObject.SetActive(show);
	}

	protected override IEnumerator loading()
	{
		title = StageObj.Name;
		stageNameLabel.text = StageObj.Name;
		descriptionLabel.text = Localization.Get(StageObj.Description);
		UpdateTicketDisplay();
		yield return StartCoroutine(LoadBattles());
		yield return base.loading();
	}

	/// <summary>Asks the server for the stage's battles and the player's records of them, and lays out a cell for each.</summary>
	IEnumerator LoadBattles()
	{
		bool wait = true;
		Utility.showLoadingIndicator(false, 0.5f);
		APIRequest request = new APIRequest(APIPath.Stage.Replace("%STAGE_ID%", StageObj.StageId), NetworkHandler.HTTP_METHOD_GET);
		APIRequester.Instance.SendAPIRequestWithResponse(request, (JSONNode response) =>
		{
			wait = false;
			Utility.hideHalfLoadingIndicator();
			ReadEventBattles(response["event_battle_list"]);
			BuildCells(response["battle_list"]);
		}, (WWW www, APIError error) =>
		{
			wait = false;
			Utility.hideHalfLoadingIndicator();
		});
		while (wait) yield return null;
	}

	static void ReadEventBattles(JSONNode list)
	{
		Dictionary<string, DataEventBattle> records = MainGameController.RunningGame.playerInfo.DataEventBattleList;
		foreach (JSONNode row in list.AsArray)
		{
			DataEventBattle record = new DataEventBattle(row);
			records[record.BattleId] = record;
		}
	}

	void BuildCells(JSONNode list)
	{
		foreach (BattleSelectionCell old in cells) if (old != null) Destroy(old.gameObject);
		cells.Clear();
		battleNodes.Clear();
		GameObject prefab = Resources.Load<GameObject>(CellPrefabPath);
		PlayerData me = MainGameController.RunningGame.playerInfo;
		int index = 0;
		foreach (JSONNode node in list.AsArray)
		{
			BattleObject battle = new BattleObject(node);
			battleNodes[battle.BattleId] = node;
			GameObject go = Instantiate(prefab);
			go.name = "Battle_" + battle.BattleId;
			go.transform.SetParent(battleGrid.transform, false);
			go.SetActive(true);
			BattleSelectionCell cell = go.GetComponent<BattleSelectionCell>();
			cell.BattleObj = battle;
			// sweeping is for battles already won
			cell.hasRaidFunction = me.IsCompleteBattle(battle.BattleId);
			cell.OnSelected = OnBattleSelected;
			cell.updateRaidTicketDisplay = UpdateTicketDisplay;
			Wire(cell);
			cells.Add(cell);
			index++;
		}
		battleGrid.Reposition();
	}

	// The cell's buttons, as its prefab wires them.
	void Wire(BattleSelectionCell cell)
	{
		UIEventListener.Get(cell.battleButton.gameObject).onClick = g => cell.OnCellSelected();
		UIEventListener.Get(cell.raidOneButton.gameObject).onClick = g => cell.OnRaidOneTimeClick();
		UIEventListener.Get(cell.raidTenButton.gameObject).onClick = g => cell.OnRaidTenTimeClick();
		UIEventListener.Get(cell.AddCountButton.gameObject).onClick = g => OpenExpedition(cell);
		UIEventListener.Get(cell.m_LockSprite.transform.parent.gameObject).onClick = g => cell.OnLockedCellClicked();
		UIEventListener.Get(cell.gameObject).onClick = g => cell.SwitchDisplayMode();
	}

	public void UpdateTicketDisplay()
	{
		PlayerData me = MainGameController.RunningGame.playerInfo;
		ticketLabel.text = (me.itemDict.ContainsKey(SweepTicketId) ? me.itemDict[SweepTicketId].ItemQTY : 0).ToString();
	}

	/// <summary>A cell's battle button: a co-op battle opens the co-op modes, any other goes in alone.</summary>
	public void OnBattleSelected(GameObject sender)
	{
		BattleSelectionCell cell = sender.GetComponent<BattleSelectionCell>();
		BattleObject battle = cell.BattleObj;
		if (battle.IsCoopBattle && Config.coopEnable && stageBattleMode != null)
		{
			stageBattleMode.Toggle(sender, battleNodes[battle.BattleId]);
			return;
		}
		enterBattle(battle);
	}

	/// <summary>The expedition popup for the cell's battle (a battle not won yet cannot be sent on one).</summary>
	public ExpeditionPopupPage OpenExpedition(BattleSelectionCell cell)
	{
		PlayerData me = MainGameController.RunningGame.playerInfo;
		if (!me.IsCompleteBattle(cell.BattleObj.BattleId))
		{
			PopupAlert.ShowAlertMessage(Localization.Get("expedition_need_clear"), 2f, "eb3b1e", 10002);
			return null;
		}
		GameObject go = CommonMethod.ShowPopUpPage(Resources.Load<GameObject>(ExpeditionPopupPath), false);
		ExpeditionPopupPage popup = go.GetComponent<ExpeditionPopupPage>();
		popup.SetBattle(cell.BattleObj);
		popup.normalBattleClicked = b => { popup.OnClose(); enterBattle(b); };
		popup.updateBattleCell = cell.RefreshBattleData;
		return popup;
	}

	/// <summary>Into the battle alone: AP check, then the battle prepared to come back to this stage, then the helper choice.</summary>
	public void enterBattle(BattleObject battle)
	{
		int needAP = battle.Meta.ApCost;
		CheckAPBeforeBattle check = NGUITools.AddMissingComponent<CheckAPBeforeBattle>(gameObject);
		check.CheckAP(needAP, delegate
		{
			if (MainGameController.RunningGame.playerInfo.APAmount < needAP) return;
			Hashtable info = new Hashtable();
			info["stage"] = StageObj;
			info["battle"] = battle;
			MainGameController.RunningGame.RestorePageAction.Info = info;
			if (map != null && map.chapterData != null)
			{
				PlayerPrefs.SetString("last_battle_chapter", map.ChapterId);
				PlayerPrefs.SetInt("last_battle_map", map.chapterData.StageList.IndexOf(StageObj) + 1);
				PlayerPrefs.Save();
			}
			BattleManager.PrepareBattle(battle, info);
			FriendSelectionPage page = FriendSelectionPage.PushPage(battle);
			page.SetBotList(battle.BotList);
		});
	}

	public override bool HandleHwBack()
	{
		if (stageBattleMode != null && stageBattleMode.isShowing)
		{
			stageBattleMode.MoveOut();
			return true;
		}
		return base.HandleHwBack();
	}
}
