using System.Collections.Generic;
using GameEngine_Battle;
using SimpleJSON;
using UnityEngine;

/// <summary>
/// The last step before a battle: a helper to bring along (one of the bots the battle offers, or
/// none), then the battle scene. PushPage puts the page over the stack for the battle prepared
/// with BattleManager.PrepareBattle.
/// </summary>
public class FriendSelectionPage : PageControllerBase
{
	public UILabel battleLabel;
	public UIGrid helperGrid;
	public GameObject helperCellPrefab;
	public GameObject startButton;

	public BattleObject battle;
	public List<JSONNode> bots = new List<JSONNode>();
	public JSONNode chosenHelper;

	public override void pageSignature() { signature = PageSignature.FriendSelectionPage; }

	public static FriendSelectionPage PushPage(BattleObject battle)
	{
		GameObject go = Object.Instantiate(Resources.Load("Prefabs/Pages UI/FriendSelectionPage") as GameObject);
		FriendSelectionPage page = go.GetComponent<FriendSelectionPage>();
		page.battle = battle;
		page.destroyWhenPop = true;
		page.battleLabel.text = battle.BattleNumber + " " + Localization.Get(battle.BattleName);
		UIEventListener.Get(page.startButton).onClick = g => page.OnStartBattle();
		MainGameController.RunningGame.pageManager.PushNewNavPageLayer(page);
		return page;
	}

	/// <summary>Lists the bots as helpers to choose (a tap on one chooses it).</summary>
	public void SetBotList(List<JSONNode> botList)
	{
		bots = botList ?? new List<JSONNode>();
		foreach (Transform child in new List<Transform>(helperGrid.GetChildList())) Destroy(child.gameObject);
		foreach (JSONNode bot in bots)
		{
			GameObject cell = Object.Instantiate(helperCellPrefab);
			cell.name = "Helper_" + bot["user_id"].Value;
			cell.transform.SetParent(helperGrid.transform, false);
			cell.SetActive(true);
			JSONNode chosen = bot;
			UIEventListener.Get(cell).onClick = g => chosenHelper = chosen;
		}
		helperGrid.Reposition();
	}

	/// <summary>
	/// On screen: the restore info kept for this battle on the way in (the stage's, a route's, a retry's) stays for the
	/// battle's end, which sets the page to come back to; none is pending (a retry's was), so the back key works.
	/// </summary>
	public override void didAppear()
	{
		base.didAppear();
		MainGameController.RunningGame.RestorePageAction.PageId = RestorePageId.None;
	}

	/// <summary>
	/// Left without a battle (popped, or the stack replaced by a tab's page; the team page only covers it): the restore
	/// info kept for this battle ends, so the map does not open the page again.
	/// </summary>
	public override void didDisappear()
	{
		base.didDisappear();
		if (!MainGameController.RunningGame.pageManager.navPagesList.Contains(this)) MainGameController.RunningGame.RestorePageActionEnd();
	}

	/// <summary>Goes on to the team page for the prepared battle (and the helper chosen), whose battle button starts it.</summary>
	public void OnStartBattle()
	{
		if (BattleManager.CurrentBattle == null) BattleManager.PrepareBattle(battle, null);
		SoundManger.PlaySound(SoundManger.SoundEffectType.btn_nonFooter);
		TeamArrangementPage.PushPage(chosenHelper != null ? TeamArrangementPage.TeamPageMode.BattleWithTeamate : TeamArrangementPage.TeamPageMode.BattleWithoutTeamate, true);
	}
}
