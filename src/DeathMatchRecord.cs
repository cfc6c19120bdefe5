using System.Collections.Generic;
using GameEngine_Battle;
using SimpleJSON;

/// <summary>
/// One of the player's death match fights: against whom, won or lost, the points it added, and its
/// battles (one a team; their detail is loaded on demand and replays the fight).
/// </summary>
public class DeathMatchRecord
{
	/// <summary>One battle of a fight: the team number, the two teams, who won, and what replays it.</summary>
	public class Battle
	{
		public int index;
		public bool isWin;
		public int teamAbility;
		public PlayerBattleTeam myTeam;
		public PlayerBattleTeam enemyTeam;
		public JSONNode detail;

		/// <summary>Reads {index, is_win, team_speed, my_team, enemy_team, detail}.</summary>
		public Battle(JSONNode node)
		{
			index = node["index"].AsInt;
			isWin = node["is_win"].AsBool;
			teamAbility = node["team_speed"].AsInt;
			myTeam = new PlayerBattleTeam(node["my_team"]);
			enemyTeam = new PlayerBattleTeam(node["enemy_team"]);
			detail = node["detail"];
		}
	}

	public int recordID;
	public DeathMatchPlayer player;
	public bool isWin;
	public int addScore;
	public long time;
	public Battle[] battles = new Battle[0];

	/// <summary>Reads {record_id, opponent: {player}, is_win, add_score, time, battles: [..]}.</summary>
	public DeathMatchRecord(JSONNode node)
	{
		recordID = node["record_id"].AsInt;
		player = new DeathMatchPlayer(node["opponent"]);
		isWin = node["is_win"].AsBool;
		addScore = node["add_score"].AsInt;
		time = node["time"].AsLong;
		SetBattles(node["battles"]);
	}

	public void SetBattles(JSONNode list)
	{
		List<Battle> read = new List<Battle>();
		foreach (JSONNode b in list.AsArray) read.Add(new Battle(b));
		battles = read.ToArray();
	}
}
