/*
 * Quest progress states (Active 0, Completed 1, Collected 2) and quest event kinds.
 */
using UnityEngine;

public enum QuestStatus
{
    Active = 0,
    Completed = 1,
    Collected = 2
}

public enum QuestEventType
{
    SevenDayQuestEvent = 0, 
    NewbieQuestEvent = 1,
    LimitedTime = 2,
    Carnival = 3
}
