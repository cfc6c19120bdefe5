using System.Collections.Generic;
using SimpleJSON;

/// <summary>
/// One row of a season's rewards: the places it covers (rank_min to rank_max; for the arena the
/// ERank of "rank") and what they get.
/// </summary>
public class DataSeasonReward
{
	public int rankMin;
	public int rankMax;
	public PvPData.ERank eloRank;
	public List<RewardData> rewards = new List<RewardData>();

	/// <summary>Reads {rank_min, rank_max, rank, rewards: [{asset_type, asset_id, value}]}.</summary>
	public DataSeasonReward(JSONNode node)
	{
		rankMin = node["rank_min"].AsInt;
		rankMax = node["rank_max"].AsInt;
		eloRank = (PvPData.ERank)node["rank"].AsInt;
		foreach (JSONNode r in node["rewards"].AsArray) rewards.Add(new RewardData(r));
	}

	/// <summary>"1", "2-10" (the places of the row).</summary>
	public string RankText
	{
		get { return rankMax <= rankMin ? rankMin.ToString() : rankMin + "-" + rankMax; }
	}
}
