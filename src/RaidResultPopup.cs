using System.Collections.Generic;
using System.Text;
using SimpleJSON;
using UnityEngine;

/// <summary>
/// What a sweep of a battle (once or ten times) brought: the rewards of each run, listed, and the
/// player's tickets and AP as the server has them after it.
/// </summary>
public class RaidResultPopup : PopupPageContainer
{
	public UILabel rewardLabel;
	public UILabel runsLabel;

	public List<RewardData> rewards = new List<RewardData>();
	public int runs;

	public void InitPage()
	{
		rewards.Clear();
		runs = 0;
		rewardLabel.text = string.Empty;
		runsLabel.text = string.Empty;
		if (TitleLabel != null) TitleLabel.text = Localization.Get("raidResult");
	}

	/// <summary>Reads the sweep's answer: "reward_list" (by run), "items" ({item id: count}) and "ap".</summary>
	public void SetData(JSONNode response)
	{
		Dictionary<int, Dictionary<string, RewardData>> byRun = Utility.ConvertJsonToRewardData(response["reward_list"]);
		runs = byRun.Count;
		StringBuilder text = new StringBuilder();
		foreach (KeyValuePair<int, Dictionary<string, RewardData>> run in byRun)
		{
			foreach (RewardData r in run.Value.Values)
			{
				rewards.Add(r);
				text.AppendLine(r.RewardType + " " + r.AssetId + " x" + r.Value);
			}
		}
		rewardLabel.text = text.ToString();
		runsLabel.text = Localization.Format("raidRuns", runs);
		MainGameController.RunningGame.playerInfo.UpdateBattleAssets(response);
	}
}
