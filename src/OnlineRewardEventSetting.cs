using System.Collections.Generic;
using SimpleJSON;

/// <summary>
/// An online-time reward event: {"event_id","timeslot_detail":[...],"duration_list":[MINUTES a
/// step],"reward_list":[[reward,...] a step]}: step i is due once the player has been online
/// duration_list[i] minutes since the step before was claimed.
/// </summary>
public class OnlineRewardEventSetting
{
	public string event_id;
	public PlayerData.Timeslot timeSlot;
	public int[] duration_list;
	public List<List<RewardData>> reward_list = new List<List<RewardData>>();

	public OnlineRewardEventSetting(JSONNode node)
	{
		event_id = node["event_id"].Value;
		timeSlot = new PlayerData.Timeslot(event_id, node["timeslot_detail"]);
		JSONArray durations = node["duration_list"].AsArray;
		duration_list = new int[durations.Count];
		for (int i = 0; i < durations.Count; i++) duration_list[i] = durations[i].AsInt;
		foreach (JSONNode step in node["reward_list"].AsArray)
		{
			List<RewardData> list = new List<RewardData>();
			foreach (JSONNode r in step.AsArray) list.Add(new RewardData(r));
			reward_list.Add(list);
		}
	}
}
