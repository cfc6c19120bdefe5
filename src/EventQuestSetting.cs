using System.Collections.Generic;
using SimpleJSON;

/// <summary>
/// One quest of a quest event: {"id","event_id","event_cat" (0 the final reward, 1..N the days),
/// "description","total_count","system_id","reward_list":[...]}, and the player's record of it
/// (Data: {"count","status"}, status 1 once claimed; null before any progress).
/// </summary>
public class EventQuestSetting
{
	public class QuestData
	{
		public int count;
		public int status;

		public QuestData(JSONNode node)
		{
			count = node["count"].AsInt;
			status = node["status"].AsInt;
		}
	}

	public string ID;
	public string eventId;
	public int eventCat;
	public string description;
	public int totalCount;
	public GameSystem gameSystem;
	public List<RewardData> rewardList = new List<RewardData>();
	public QuestData Data;

	public EventQuestSetting(JSONNode node)
	{
		ID = node["id"].Value;
		eventId = node["event_id"].Value;
		eventCat = node["event_cat"].AsInt;
		description = Localization.Format(node["description"].Value, node["total_count"].AsInt);
		totalCount = node["total_count"].AsInt;
		gameSystem = (GameSystem)node["system_id"].AsInt;
		foreach (JSONNode r in node["reward_list"].AsArray) rewardList.Add(new RewardData(r));
	}

	/// <summary>Collected once claimed, Completed once the count meets the target, else Active.</summary>
	public QuestStatus Status
	{
		get
		{
			if (Data == null) return QuestStatus.Active;
			if (Data.status == 1) return QuestStatus.Collected;
			return Data.count >= totalCount ? QuestStatus.Completed : QuestStatus.Active;
		}
	}
}
