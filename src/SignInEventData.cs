using System.Collections.Generic;
using SimpleJSON;

/// <summary>
/// A sign-in event: {"id","group_id","normal_rewards":[[reward,...] a day],"final_rewards":[...]};
/// the sign-in call names it by its group.
/// </summary>
public class SignInEventData
{
	public string ID;
	public string signInGroup;
	public List<List<RewardData>> normalRewards = new List<List<RewardData>>();
	public List<RewardData> finalRewards = new List<RewardData>();

	public SignInEventData(JSONNode node)
	{
		ID = node["id"].Value;
		signInGroup = node["group_id"].Value;
		foreach (JSONNode day in node["normal_rewards"].AsArray)
		{
			List<RewardData> list = new List<RewardData>();
			foreach (JSONNode r in day.AsArray) list.Add(new RewardData(r));
			normalRewards.Add(list);
		}
		foreach (JSONNode r in node["final_rewards"].AsArray) finalRewards.Add(new RewardData(r));
	}
}
