using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

/// <summary>The popup that lists the rewards just received (claimed mails, a bought package).</summary>
public class MailClaimAllPopup : PopupPageContainer
{
	public UILabel rewardListLabel;
	public List<RewardData> rewards = new List<RewardData>();

	public void InitPage()
	{
		rewards.Clear();
		if (TitleLabel != null) TitleLabel.text = Localization.Get("popup_collect_success");
		rewardListLabel.text = string.Empty;
	}

	/// <summary>Lists the rewards of node[key] (reward settings: asset_type, asset_id, value).</summary>
	public void SetAllMailRewards(JSONNode node, string key)
	{
		List<string> lines = new List<string>();
		foreach (JSONNode r in node[key].Childs)
		{
			RewardData reward = new RewardData(r);
			rewards.Add(reward);
			lines.Add(Converter.GetAssetName(reward.RewardType, reward.AssetId) + " x" + reward.Value);
		}
		rewardListLabel.text = string.Join("\n", lines.ToArray());
	}
}
