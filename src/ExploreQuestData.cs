using SimpleJSON;

/// <summary>One exploration of the player: its quest and the Unix time it ends (0 or 1: no timer).</summary>
public class ExploreQuestData
{
	public string quest_id = string.Empty;
	public long end_time;

	public ExploreQuestData() { }

	public ExploreQuestData(JSONNode json)
	{
		quest_id = json["quest_id"].Value;
		end_time = json["end_time"].AsLong;
	}
}
