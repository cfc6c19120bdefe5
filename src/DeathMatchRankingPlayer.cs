using SimpleJSON;

/// <summary>A player of a ranking list; in the finals it also names its final-32 group (group_id).</summary>
public class DeathMatchRankingPlayer : DeathMatchPlayer
{
	public string groupId = string.Empty;

	public DeathMatchRankingPlayer(JSONNode node) : base(node)
	{
		groupId = node["group_id"].Value;
	}

	public DeathMatchRankingPlayer(DeathMatchPlayer finalist) : base(finalist)
	{
		DeathMatchRankingPlayer ranked = finalist as DeathMatchRankingPlayer;
		if (ranked != null) groupId = ranked.groupId;
	}
}
