using System;
using SimpleJSON;

/// <summary>
/// The player's arena standing: the ELO score (its rank comes from it), the challenges left today of
/// the daily limit, and when the last defence record was seen.
/// </summary>
public class PvPData
{
	/// <summary>The arena ranks, lowest first (the score thresholds are Converter's).</summary>
	public enum ERank
	{
		D = 0,
		C = 1,
		B = 2,
		A = 3,
		S = 4,
	}

	public float ELOScore;
	public int ChallengeRemain;
	public int ChallengeLimit;
	public DateTime lastDefBattleTime = new DateTime(1970, 1, 1);

	/// <summary>Reads {elo_score, challenge_remain, challenge_limit}; missing keys keep their values.</summary>
	public void SetData(JSONNode me)
	{
		if (me == null) return;
		if (me["elo_score"] != null) ELOScore = me["elo_score"].AsFloat;
		if (me["challenge_remain"] != null) ChallengeRemain = me["challenge_remain"].AsInt;
		if (me["challenge_limit"] != null) ChallengeLimit = me["challenge_limit"].AsInt;
	}
}
