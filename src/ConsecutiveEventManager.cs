using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using SimpleJSON;

/// <summary>The consecutive-login event; the login loads the user's progress.</summary>
public static partial class ConsecutiveEventManager
{
    public static JSONNode userProgress;

    /// <summary>Asks the server for the progress and waits for the answer.</summary>
    public static IEnumerator QueryUserProgress()
    {
        bool wait = true;
        APIRequest.APICall(APIPath.GetConsecutiveEventProgress, NetworkHandler.HTTP_METHOD_GET, new Hashtable(),
            (json) => { userProgress = json; wait = false; },
            () => wait = false);
        while (wait)
        {
            yield return null;
        }
    }

	// userProgress (the login's "consecutive_event/progress"): {"event":{...},"progress":{QUEST_ID:
	// {"count":N,"status":0|1}},"daily_progress":DAYS_DONE,"purchase_today":bool}.

	/// <summary>The running event, a blank one (empty id, no time slot) when none runs.</summary>
	public static ConsecutiveEventSetting getCurrentEvent()
	{
		if (userProgress == null || userProgress["event"] == null || string.IsNullOrEmpty(userProgress["event"]["id"].Value))
			return new ConsecutiveEventSetting();
		return new ConsecutiveEventSetting(userProgress["event"]);
	}

	public static List<ConsecutiveEventQuestSetting> getQuestList(ConsecutiveEventSetting setting)
	{
		return setting == null ? new List<ConsecutiveEventQuestSetting>() : setting.quests;
	}

	static JSONNode Progress(ConsecutiveEventQuestSetting quest)
	{
		return userProgress == null ? null : userProgress["progress"][quest.questId];
	}

	/// <summary>What the player reached of the quest's target (paid so far, or days topped up).</summary>
	public static int getProgressCount(ConsecutiveEventQuestSetting quest)
	{
		JSONNode p = Progress(quest);
		return p == null ? 0 : p["count"].AsInt;
	}

	/// <summary>Claimed when its record says so, else reached once the progress meets the target.</summary>
	public static EventQuestStatus getQuestStatus(ConsecutiveEventQuestSetting quest)
	{
		JSONNode p = Progress(quest);
		if (p != null && p["status"].AsInt == 1) return EventQuestStatus.Collected;
		if (getProgressCount(quest) >= quest.targetScore) return EventQuestStatus.Completed;
		return EventQuestStatus.Normal;
	}

	/// <summary>True when today's top-up has been made already.</summary>
	public static bool isFinishPurchaseToday(ConsecutiveEventSetting setting)
	{
		return userProgress != null && userProgress["purchase_today"].AsBool;
	}

	/// <summary>
	/// The index of today's daily box: the days topped up so far (today's counts already when made),
	/// never past the last daily quest.
	/// </summary>
	public static int getDailyTopupQuestProgress(ConsecutiveEventSetting setting)
	{
		int days = userProgress == null ? 0 : userProgress["daily_progress"].AsInt;
		int today = isFinishPurchaseToday(setting) ? days - 1 : days;
		int dailyCount = getQuestList(setting).Count(q => q.questType == ConsecutiveEventQuestType.DailyTopup);
		return Math.Max(0, Math.Min(today, dailyCount - 1));
	}

	/// <summary>Claims a reached quest's reward; the server answers the new progress, kept as userProgress.</summary>
	public static IEnumerator ClaimQuestReward(string eventId, string questId, Action<bool> onDone)
	{
		bool wait = true;
		bool success = false;
		Utility.showLoadingIndicator(false, 0.5f);
		Hashtable param = new Hashtable { { "event_id", eventId }, { "quest_id", questId } };
		APIRequest.APICall(APIPath.ClaimConsecutiveQuest, NetworkHandler.HTTP_METHOD_POST, param,
			(json) =>
			{
				userProgress = json["progress"];
				Utility.ShowRewardListPopup(json["reward_list"].AsArray.Childs.Select(x => new RewardData(x)).ToArray());
				success = true;
				wait = false;
			},
			() => wait = false);
		while (wait) yield return null;
		Utility.hideHalfLoadingIndicator();
		if (onDone != null) onDone(success);
	}
}
