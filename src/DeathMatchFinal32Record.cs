using SimpleJSON;

/// <summary>A match of the final 32: its two players (their battle_status tells who won) and the battle's detail to replay.</summary>
public class DeathMatchFinal32Record
{
	public string groupId = string.Empty;
	public int round;
	public DeathMatchPlayer player;
	public DeathMatchPlayer opponent;
	public JSONNode battleDetail;

	/// <summary>Reads {group_id, round, player, opponent, battle_detail}.</summary>
	public DeathMatchFinal32Record(JSONNode node)
	{
		groupId = node["group_id"].Value;
		round = node["round"].AsInt;
		player = new DeathMatchPlayer(node["player"]);
		opponent = new DeathMatchPlayer(node["opponent"]);
		battleDetail = node["battle_detail"];
	}
}
