using SimpleJSON;

/// <summary>
/// One mission of a battle (a crown): the setting it uses (MissionId, the key of the system
/// config's battle_mission_setting) and its serial, which the player's done list records.
/// </summary>
public class BattleMission
{
	public string MissionId = string.Empty;
	public string SerialId = string.Empty;

	public BattleMission() { }

	/// <summary>Reads {"mission_id", "serial"}.</summary>
	public BattleMission(JSONNode node)
	{
		MissionId = node["mission_id"].Value;
		SerialId = node["serial"].Value;
	}
}
