using SimpleJSON;

/// <summary>The player's running expedition: its battle and the Unix time it ends (0 when none runs).</summary>
public class ExpeditionRecord
{
	public string battleID = string.Empty;
	public long endTime;

	public ExpeditionRecord() { }

	public ExpeditionRecord(JSONNode json)
	{
		battleID = json["battle_id"].Value;
		endTime = json["end_time"].AsLong;
	}
}
