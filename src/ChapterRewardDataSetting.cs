/*
 * Parses one chapter reward setting from its string key and a JSON node, collecting a RewardData
 * for each reward_list entry.
 */
using System.Collections.Generic;
using SimpleJSON;


public class ChapterRewardDataSetting
{
	public int settingId;
	public string chapterId;
	public int crownReward;
	public List<RewardData> rewards;

	public ChapterRewardDataSetting(string settingId, JSONNode dataNode)
	{
		// int.Parse throws if the key is not a whole number.
		this.settingId = int.Parse(settingId);
		chapterId = dataNode["chapter_id"].Value;
		crownReward = dataNode["crown_reward"].AsInt;

		rewards = new List<RewardData>();
		if(dataNode["reward_list"] != null){
			foreach (JSONNode node in dataNode["reward_list"].AsArray)
			{
				rewards.Add(new RewardData(node));
			}
		}
	}
}
