using SimpleJSON;

/// <summary>A guild member's standing in the guild: position and contribution.</summary>
public class GuildMemberData
{
	public enum GuildPos
	{
		Member,
		Elite,
		ViceLeader,
		Leader,
	}

	public GuildPos Position = GuildPos.Member;
	public int Contribution;
	public long JoinTime;

	public GuildMemberData() { }

	public GuildMemberData(JSONNode node)
	{
		if (node == null) return;
		Position = (GuildPos)node["position"].AsInt;
		Contribution = node["contribution"].AsInt;
		JoinTime = node["join_time"].AsLong;
	}
}
