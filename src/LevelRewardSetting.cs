using System.Collections.Generic;
using SimpleJSON;

/// <summary>The rewards of a growing-pack level ("package_growth_reward_setting": {"reward_list":[...]}).</summary>
public class LevelRewardSetting
{
	public List<RewardData> rewardList = new List<RewardData>();

	public LevelRewardSetting(JSONNode node)
	{
		foreach (JSONNode r in node["reward_list"].AsArray) rewardList.Add(new RewardData(r));
	}
}
