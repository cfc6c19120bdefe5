using System;
using SimpleJSON;

/// <summary>
/// One arena battle of the player's records: the opponent, won or lost, the score it changed, when,
/// and whether the player attacked or defended.
/// </summary>
public class PvPRecord
{
	public string OpponentName = string.Empty;
	public string OpponentId = string.Empty;
	public int OpponentLevel;
	public bool IsWin;
	public int ScoreChange;
	public bool IsAttack;
	public DateTime BattleTime;

	/// <summary>Reads {battle_time (Unix), pvp_data: {is_attack, is_win, score_change, opponent: {user_id, display_name, level}}}.</summary>
	public PvPRecord(JSONNode node)
	{
		JSONNode data = node["pvp_data"];
		OpponentName = data["opponent"]["display_name"].Value;
		OpponentId = data["opponent"]["user_id"].Value;
		OpponentLevel = data["opponent"]["level"].AsInt;
		IsWin = data["is_win"].AsBool;
		ScoreChange = data["score_change"].AsInt;
		IsAttack = data["is_attack"].AsBool;
		BattleTime = Utility.UnixtimeToDateTime(node["battle_time"].AsLong, true);
	}

	/// <summary>"Name Lv.n  WIN +12" as the record list shows it.</summary>
	public string Describe()
	{
		string result = IsWin ? "[AEFF00]WIN[-]" : "[FF2222]LOSE[-]";
		string change = ScoreChange >= 0 ? "+" + ScoreChange : ScoreChange.ToString();
		return OpponentName + " Lv." + OpponentLevel + "  " + result + " " + change;
	}
}
