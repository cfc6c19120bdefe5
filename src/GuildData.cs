using System.Collections.Generic;
using SimpleJSON;

/// <summary>
/// A guild as the server sends it (the player's guild): id, name, rank and its members by user id.
/// </summary>
public class GuildData
{
	public string GuildId = string.Empty;
	public string GuildName = string.Empty;
	public int GuildRank;
	public int Level;
	public Dictionary<string, TeamateData> MemberList = new Dictionary<string, TeamateData>();

	public GuildData() { }

	/// <summary>Reads a guild node ({"guild_id","name","rank","level","member_list":[...]}); a null node gives no guild.</summary>
	public GuildData(JSONNode node)
	{
		if (node == null) return;
		GuildId = node["guild_id"].Value;
		GuildName = node["name"].Value;
		GuildRank = node["rank"].AsInt;
		Level = node["level"].AsInt;
		if (node["member_list"] != null)
		{
			foreach (JSONNode m in node["member_list"].AsArray)
			{
				TeamateData member = new TeamateData(m);
				member.DataGuildMember = new GuildMemberData(m);
				MemberList[member.UserID] = member;
			}
		}
	}

	/// <summary>The running game keeps its guild as the server's node ("guild" of guild/user); null when there is none.</summary>
	public static implicit operator GuildData(JSONNode node)
	{
		if (node == null) return null;
		JSONNode guild = node["guild"] != null ? node["guild"] : node;
		if (guild == null || guild["guild_id"] == null) return null;
		return new GuildData(guild);
	}
}
