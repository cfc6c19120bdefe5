using System.Collections.Generic;
using GameEngine_Battle;
using SimpleJSON;

/// <summary>
/// A death match player as the server sends it: who (uid, name, server), its rank and points, what
/// beating it adds (point), how its fight against the player stands, its final-32 place (status:
/// 1 champion, 2, 4, 8, 16, 32), and its teams (filled when its detail is loaded) with their speed.
/// </summary>
public class DeathMatchPlayer
{
	public const int TeamCount = 3;

	public string uid = string.Empty;
	public string name = string.Empty;
	public string serverPrefix = string.Empty;
	public int level;
	public int rank;
	public int score;
	public int point;
	public int status;
	public BattleResultStatus battleStauts = BattleResultStatus.Pending;
	public List<PlayerBattleTeam> teams = new List<PlayerBattleTeam>();
	public int[] teamsAbility = new int[TeamCount];

	public string userId { get { return uid; } }

	public DeathMatchPlayer()
	{
	}

	/// <summary>Reads {user_id, display_name, server_prefix, level, rank, score, point, status, battle_status, teams: [{pet_serial, pet_god_serial, team_speed}]}.</summary>
	public DeathMatchPlayer(JSONNode node)
	{
		uid = node["user_id"].Value;
		name = node["display_name"].Value;
		serverPrefix = node["server_prefix"].Value;
		level = node["level"].AsInt;
		rank = node["rank"].AsInt;
		score = node["score"].AsInt;
		point = node["point"].AsInt;
		status = node["status"].AsInt;
		battleStauts = (BattleResultStatus)node["battle_status"].AsInt;
		int i = 0;
		foreach (JSONNode team in node["teams"].AsArray)
		{
			if (i >= TeamCount) break;
			teams.Add(new PlayerBattleTeam(team));
			teamsAbility[i++] = team["team_speed"].AsInt;
		}
	}

	/// <summary>A copy of the player's facts (its teams are shared).</summary>
	public DeathMatchPlayer(DeathMatchPlayer other)
	{
		uid = other.uid;
		name = other.name;
		serverPrefix = other.serverPrefix;
		level = other.level;
		rank = other.rank;
		score = other.score;
		point = other.point;
		status = other.status;
		battleStauts = other.battleStauts;
		teams = other.teams;
		teamsAbility = other.teamsAbility;
	}
}
