/*
 * Reads global reward events from JSON. Each event has an id, target package ids, a time slot and
 * a list of reward thresholds. The player's claim state for each event is held as two 32-bit
 * bitmasks, which isClaimed tests.
 */
using UnityEngine;
using SimpleJSON;
using System.Linq;

public struct GlobalRewardSetting : IStructWithKey
{
	public int eventId;
	public int[] targetMallId;
	public PlayerData.Timeslot timeSlot;
	public GlobalRewardConditionSetting[] conditions;

	public GlobalRewardSetting(JSONNode json)
	{
		eventId = json["id"].AsInt;
		timeSlot = new PlayerData.Timeslot(json["timeslot_detail"]);

		// Lambdas in a struct constructor cannot capture this, so the id is copied to a local for
		// the condition selector.
		int eId = json["id"].AsInt;
		targetMallId   = json["target_package_id"].AsArray.Childs.Select(x => x.AsInt).ToArray();
		conditions = json["setting"].JSONDict.Select(x => new GlobalRewardConditionSetting(eId, x.Value)).ToArray();
	}

	public string GenKey() { return eventId.ToString(); }
}

public struct GlobalRewardConditionSetting
{
	public int eventId;
	public int settingId;
	public int targetCount;
	public RewardData[] rewardList;

	public GlobalRewardConditionSetting(int eventId, JSONNode json)
	{
		this.eventId = eventId;
		settingId = json["setting_id"].AsInt;
		targetCount = json["target_amount"].AsInt;
		rewardList = json["reward_list"].AsArray.Childs.Select(x => new RewardData(x)).ToArray();
	}
}

public static class GlobalRewardHelper
{	
	public static bool isClaimed(this GlobalRewardConditionSetting config)
	{
		PlayerData player = MainGameController.RunningGame.playerInfo;

		GlobalRewardProgress progress;
		// If the event has no progress entry, TryGetValue leaves the default struct, so every bit
		// is 0 and nothing counts as claimed.
		player.globalRewardProgress.TryGetValue(config.eventId, out progress);

		uint reward;
		if (config.settingId > 31)
			reward = progress.progress2;
		else
			reward = progress.progress1;

		// Setting ids map to 1-based bits, so settingId 3 tests bit 2; a progress1 of 5 (binary
		// 101) has that bit set, so the reward counts as claimed.
		if ((reward >> (config.settingId - 1) & 1) == 1)
			return true;

		return false;
	}
}

public struct GlobalRewardProgress
{
	public int eventId;
	public uint progress1;
	public uint progress2;

	public GlobalRewardProgress(JSONNode json)
	{
		eventId = json["event_id"].AsInt;

		progress1 = 0;
		progress2 = 0;
		// A missing or non-numeric field makes TryParse output 0, which means nothing is claimed.
		uint.TryParse(json["reward_data_1"].Value, out progress1);
		uint.TryParse(json["reward_data_2"].Value, out progress2);
	}
}
