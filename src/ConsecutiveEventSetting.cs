using System.Collections.Generic;
using SimpleJSON;

/// <summary>
/// The running consecutive (daily top-up) event: {"id","banner_url","timeslot_detail":[...],
/// "quests":[...]}. A blank one (empty id, no time slot) stands for no event.
/// </summary>
public class ConsecutiveEventSetting
{
	public string id = string.Empty;
	public string bannerUrl = string.Empty;
	public PlayerData.Timeslot timeSlot;
	public List<ConsecutiveEventQuestSetting> quests = new List<ConsecutiveEventQuestSetting>();

	public ConsecutiveEventSetting()
	{
	}

	public ConsecutiveEventSetting(JSONNode node)
	{
		id = node["id"].Value;
		bannerUrl = node["banner_url"].Value;
		timeSlot = new PlayerData.Timeslot(id, node["timeslot_detail"]);
		foreach (JSONNode q in node["quests"].AsArray) quests.Add(new ConsecutiveEventQuestSetting(id, q));
	}
}
