using System.Collections;
using GameEngine_Battle;
using UnityEngine;

/// <summary>
/// Asked before going from the "where to get it" list into a battle (the co-op list's variant is
/// the same popup on its own prefab): the battle's number, name and AP cost; confirming checks AP,
/// prepares the battle with the route's restore info (the page its end comes back to) and opens the helper choice.
/// </summary>
public class RedirectBattleConfirmPopup : PopupPageContainer
{
	public UILabel battleNameLabel;
	public UILabel apCostLabel;
	public GameObject confirmButton;

	public BattleObject battle;
	Hashtable redirectInfo;

	public void setupBattle(BattleObject battle, Hashtable redirectInfo)
	{
		this.battle = battle;
		this.redirectInfo = redirectInfo;
		battleNameLabel.text = battle.BattleNumber + " " + Localization.Get(battle.BattleName);
		apCostLabel.text = battle.Meta.ApCost.ToString();
		UIEventListener.Get(confirmButton).onClick = g => OnConfirm();
	}

	public void OnConfirm()
	{
		int needAP = battle.Meta.ApCost;
		CheckAPBeforeBattle check = NGUITools.AddMissingComponent<CheckAPBeforeBattle>(gameObject);
		check.CheckAP(needAP, delegate
		{
			if (MainGameController.RunningGame.playerInfo.APAmount < needAP) return;
			Hashtable info = redirectInfo != null ? (Hashtable)redirectInfo.Clone() : new Hashtable();
			MainGameController.RunningGame.RestorePageAction.Info = info;
			BattleManager.PrepareBattle(battle, info);
			OnClose();
			FriendSelectionPage.PushPage(battle);
		});
	}
}
