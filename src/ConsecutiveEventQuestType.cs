/// <summary>DailyTopup quests are the daily boxes of the top-up event; the others are its total targets.</summary>
public enum ConsecutiveEventQuestType
{
	DailyTopup = 1,
	TotalTopup = 2
}
