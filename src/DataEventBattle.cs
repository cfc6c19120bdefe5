using SimpleJSON;

/// <summary>
/// The player's record of one limited battle (a key-locked, daily or capped one): whether it is
/// locked now, how often it was unlocked, completed in all and completed today. The counts belong
/// to one version of the battle's setting; a new version starts them again.
/// </summary>
public class DataEventBattle
{
	public string BattleId = string.Empty;
	public int Version;
	public bool IsLocked = true;
	public int UnlockCount;
	public int CompleteCount;
	public int DailyCompleteCount;

	public DataEventBattle(string battleId)
	{
		BattleId = battleId;
	}

	/// <summary>Reads {"battle_id", "version", "is_locked", "unlock_count", "complete_count", "daily_complete_count"}.</summary>
	public DataEventBattle(JSONNode node)
	{
		BattleId = node["battle_id"].Value;
		Version = node["version"].AsInt;
		IsLocked = node["is_locked"] == null || node["is_locked"].AsBool;
		UnlockCount = node["unlock_count"].AsInt;
		CompleteCount = node["complete_count"].AsInt;
		DailyCompleteCount = node["daily_complete_count"].AsInt;
	}

	/// <summary>When the battle's setting changed version, the counts of the old one no longer hold: they start again, locked.</summary>
	public void CheckVersion(int version)
	{
		if (version == Version) return;
		Version = version;
		IsLocked = true;
		UnlockCount = 0;
		CompleteCount = 0;
		DailyCompleteCount = 0;
	}
}
