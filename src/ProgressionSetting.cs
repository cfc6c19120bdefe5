using SimpleJSON;

/// <summary>What one progression (VIP) level allows: the runs of one expedition.</summary>
public class ProgressionSetting
{
	public int level;
	public int totalExpeditions;

	public ProgressionSetting(JSONNode node)
	{
		level = node["level"].AsInt;
		totalExpeditions = node["total_expeditions"].AsInt;
	}
}
