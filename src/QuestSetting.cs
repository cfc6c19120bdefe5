/*
 * Builds one quest definition from a SimpleJSON node and exposes it through properties, most of
 * which can be overwritten later. Each known key is read only when it is present, so a missing key
 * leaves its field at the default.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using SimpleJSON;

public class QuestSetting
{
    public enum QuestType { Daily, Event, Achievement, MAX };


    private List<RewardData> m_RewardList;
    private int m_ID;
    private QuestType m_QuestType;
    private int m_GroupID;
    private string m_Description;
    private string m_ExpiryTimeString;

    private int m_NextQuestID;
    private int m_IconID;
    private int m_TotalCount;
    int activity;
    GameSystem systemId;

    int m_questParam;
    public int questParam2 = 0;
  
    public int questParam3 = 0;
    #region Property
    public int ID { get { return m_ID; } set { m_ID = value; } }
    public QuestType Type { get { return m_QuestType; } set { m_QuestType = value; } }
    public int NextQuestID { get { return m_NextQuestID; } set { m_NextQuestID = value; } }
    public int GroupID { get { return m_GroupID; } set { m_GroupID = value; } }
    public string ExpiryTimeString { get { return m_ExpiryTimeString; } set { m_ExpiryTimeString = value; } }
    public int IconID { get { return m_IconID; } set { m_IconID = value; } }
    public int TotalCount { get { return m_TotalCount; } set { m_TotalCount = value; } }
    public string Description { get { return m_Description; } set { m_Description = value; } }
    public List<RewardData> RewardList { get { return m_RewardList; } }
    public int Activity { get { return activity; } }
    public GameSystem SystemId { get { return systemId; } }

    public int QuestParam { get { return m_questParam; } }

    #endregion
    /// <summary>
    /// A null node yields an object with every field at its default, including a null RewardList.
    /// </summary>
    public QuestSetting(JSONNode node)
    {
        if (node != null)
        {
            if (node["id"] != null) { ID = node["id"].AsInt; }
            // The integer under reward_type is cast straight to QuestType, so 2 becomes
            // Achievement.
            if (node["reward_type"] != null) { Type = (QuestType)node["reward_type"].AsInt; }
            if (node["next_quest_id"] != null) { NextQuestID = node["next_quest_id"].AsInt; }
            if (node["group_id"] != null) { GroupID = node["group_id"].AsInt; }
            if (node["icon_id"] != null) { IconID = node["icon_id"].AsInt; }
            if (node["total_count"] != null) { TotalCount = node["total_count"].AsInt; }
            // expiry_time is kept as raw text; nothing here parses it into a time.
            if (node["expiry_time"] != null) { m_ExpiryTimeString = (string)node["expiry_time"]; }
            // The description key is passed through Localization.Get, so Description holds the
            // localized text rather than the key.
            if (node["description"] != null) { m_Description = Localization.Get((string)node["description"]); }
            // RewardList stays null unless rewards is present and reads as an array; an empty
            // array gives an empty list, and each element becomes one RewardData in source order.
            if (node["rewards"] != null && node["rewards"].AsArray != null)
            {
                m_RewardList = new List<RewardData>();
                foreach (JSONNode item in node["rewards"].AsArray)
                {
                    m_RewardList.Add(new RewardData(item));
                }
            }
            // The value key feeds Activity, and system_id is cast to GameSystem the same way
            // reward_type is cast to QuestType.
            if (node["value"] != null) { activity = node["value"].AsInt;}
            if (node["system_id"] != null) { systemId = (GameSystem)node["system_id"].AsInt;}
            if (node["param"] != null) { m_questParam = node["param"].AsInt; }
            if (node["param_2"] != null) { questParam2 = node["param_2"].AsInt; }
            if (node["param_3"] != null) { questParam3 = node["param_3"].AsInt; }

        }
    }
}
