using GameEngine_Pet;
using SimpleJSON;

/// <summary>
/// Another player as the game shows them beside the signed-in one (a friend or guild member to
/// battle with): who they are, read from their profile node.
/// </summary>
public partial class TeamateData
{
	public string UserID = string.Empty;
	public string PlayerName = string.Empty;
	public int Level;
	/// <summary>The profile as the server sent it last.</summary>
	public JSONNode ProfileNode;

	public TeamateData(JSONNode node)
	{
		SetUserProfile(node);
	}

	/// <summary>Reads the profile; keys the node lacks keep their value.</summary>
	public void SetUserProfile(JSONNode node)
	{
		if (node == null) return;
		ProfileNode = node;
		if (node["user_id"] != null) UserID = node["user_id"].Value;
		if (node["display_name"] != null) PlayerName = node["display_name"].Value;
		if (node["level"] != null) Level = node["level"].AsInt;
		if (node["leader_pet"] != null && node["leader_pet"]["serial"] != null) LeaderPetData = new PetSerializedData_v2(node["leader_pet"]);
	}

	/// <summary>The teammate's standing in the guild (a guild member's).</summary>
	public GuildMemberData DataGuildMember = new GuildMemberData();

	/// <summary>The leader pet the teammate lends to the battle (the profile's "leader_pet" row; null when none came).</summary>
	public PetSerializedData_v2 LeaderPetData;
}
