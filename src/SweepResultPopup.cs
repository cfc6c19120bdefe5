using System.Collections.Generic;
using System.Text;
using SimpleJSON;
using UnityEngine;

/// <summary>
/// The result of a sweep started from the expedition popup: the rewards of its runs and the
/// player's level, AP cap, AP and friend cap before and after (a rank up shows its new values).
/// </summary>
public class SweepResultPopup : PopupPageContainer
{
	public UILabel rewardLabel;
	public UILabel levelLabel;
	public UILabel apLabel;

	public int oldLevel;
	public int oldAPMax;
	public int oldAP;
	public int oldFriendLimit;
	public List<RewardData> rewards = new List<RewardData>();

	public void SetPlayerOldData(int level, int apMax, int ap, int friendLimit)
	{
		oldLevel = level;
		oldAPMax = apMax;
		oldAP = ap;
		oldFriendLimit = friendLimit;
	}

	/// <summary>Reads the sweep's answer ("reward_list" by run, "items", "ap", "level") and shows what changed.</summary>
	public void Setup(JSONNode response)
	{
		rewards.Clear();
		StringBuilder text = new StringBuilder();
		foreach (Dictionary<string, RewardData> run in Utility.ConvertJsonToRewardData(response["reward_list"]).Values)
		{
			foreach (RewardData r in run.Values)
			{
				rewards.Add(r);
				text.AppendLine(r.RewardType + " " + r.AssetId + " x" + r.Value);
			}
		}
		rewardLabel.text = text.ToString();
		PlayerData me = MainGameController.RunningGame.playerInfo;
		me.UpdateBattleAssets(response);
		levelLabel.text = oldLevel == me.Level ? me.Level.ToString() : oldLevel + " > " + me.Level;
		apLabel.text = oldAP + " > " + me.APAmount;
	}
}
