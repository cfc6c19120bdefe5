/*
 * Builds one quest's settings from its JSON node, casts the numeric type and system straight to
 * enums, and reads each reward into a RewardData.
 */
using System.Collections.Generic;
using SimpleJSON;

/// <summary>
/// One quest of the consecutive event: {"quest_id","quest_type","game_system","target_score",
/// "description" (a localization key),"reward_list":[...]}.
/// </summary>
public class ConsecutiveEventQuestSetting
{
	public string eventId;
	public string questId;
	public ConsecutiveEventQuestType questType;
	public GameSystem gameSystem;
	public int targetScore;
	public string description;
	public List<RewardData> rewardList = new List<RewardData>();

	public ConsecutiveEventQuestSetting(string eventId, JSONNode node)
	{
		this.eventId = eventId;
		questId = node["quest_id"].Value;
		// An integer with no named member is cast without a check and kept as a raw enum value.
		questType = (ConsecutiveEventQuestType)node["quest_type"].AsInt;
		gameSystem = (GameSystem)node["game_system"].AsInt;
		targetScore = node["target_score"].AsInt;
		// targetScore must already be read at this point, because it fills the format placeholder
		// of the description key.
		description = Localization.Format(node["description"].Value, targetScore);
		foreach (JSONNode r in node["reward_list"].AsArray) rewardList.Add(new RewardData(r));
	}
}
