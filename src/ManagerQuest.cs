using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SimpleJSON;

/// <summary>
/// The quest events and their quests: UpdateEventQuestData reads them with the player's records
/// from the server ({"quest_event":[...],"event_quest":[...],"user_event_quest":{QUEST_ID:{...}}})
/// into questEvents and ServerSettingManager.dict_EventQuestSettings (event id, then quest id);
/// ClaimEventQuest claims one quest's reward.
/// </summary>
public class ManagerQuest
{
	static ManagerQuest _instance;

	public static ManagerQuest Instance
	{
		get
		{
			if (_instance == null) _instance = new ManagerQuest();
			return _instance;
		}
	}

	public List<QuestEventSetting> questEvents = new List<QuestEventSetting>();

	/// <summary>The running seven-day mission, null when none runs.</summary>
	public QuestEventSetting CurrentSevenDayEvent
	{
		get { return questEvents.FirstOrDefault(e => e.type == QuestEventType.SevenDayQuestEvent && e.timeSlot.inTime(0)); }
	}

	public void SetEventQuestData(JSONNode json)
	{
		questEvents = json["quest_event"].AsArray.Childs.Select(n => new QuestEventSetting(n)).ToList();
		var dict = new Dictionary<string, Dictionary<string, EventQuestSetting>>();
		foreach (JSONNode n in json["event_quest"].AsArray)
		{
			EventQuestSetting quest = new EventQuestSetting(n);
			JSONNode record = json["user_event_quest"][quest.ID];
			if (record != null) quest.Data = new EventQuestSetting.QuestData(record);
			if (!dict.ContainsKey(quest.eventId)) dict[quest.eventId] = new Dictionary<string, EventQuestSetting>();
			dict[quest.eventId][quest.ID] = quest;
		}
		ServerSettingManager.SharedManager.dict_EventQuestSettings = dict;
	}

	/// <summary>Reads the events, quests and records again; onDone runs once they are in (also after a failure).</summary>
	public void UpdateEventQuestData(Action onDone)
	{
		APIRequest.APICall(APIPath.GetEventQuestData, NetworkHandler.HTTP_METHOD_GET, new Hashtable(),
			(json) =>
			{
				SetEventQuestData(json);
				if (onDone != null) onDone();
			},
			() => { if (onDone != null) onDone(); });
	}

	/// <summary>Claims the quest's reward; on success its record turns claimed, the rewards show, and onSuccess runs.</summary>
	public void ClaimEventQuest(EventQuestSetting quest, Action onSuccess)
	{
		Utility.showLoadingIndicator(false, 0.5f);
		Hashtable param = new Hashtable { { "event_id", quest.eventId }, { "quest_id", quest.ID } };
		APIRequest.APICall(APIPath.ClaimEventQuest, NetworkHandler.HTTP_METHOD_POST, param,
			(json) =>
			{
				Utility.hideHalfLoadingIndicator();
				if (quest.Data == null) quest.Data = new EventQuestSetting.QuestData(json["record"]);
				quest.Data.status = 1;
				Utility.ShowRewardListPopup(json["reward_list"].AsArray.Childs.Select(x => new RewardData(x)).ToArray());
				if (onSuccess != null) onSuccess();
			},
			() => Utility.hideHalfLoadingIndicator());
	}
}
