using System;
using UnityEngine;

/// <summary>
/// The action-point check before a battle, a sweep or a co-op room: with enough AP the next step
/// runs at once; short of it, the player is told how much is missing (the AP purchase dialog), and
/// the next step runs when that dialog ends (the caller checks AP again).
/// </summary>
public class CheckAPBeforeBattle : MonoBehaviour
{
	public void CheckAP(int needAP, Action next)
	{
		PlayerData me = MainGameController.RunningGame.playerInfo;
		if (me.APAmount >= needAP)
		{
			if (next != null) next();
			return;
		}
		Utility.showAPPurchaseDialog(needAP - me.APAmount, next, next);
	}
}
