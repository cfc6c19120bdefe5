using System.Collections.Generic;
using SimpleJSON;

/// <summary>
/// A wheel of fortune event: {"id","type" (WheelType),"cost" a spin in wheel coins,"multi_cost"
/// ten spins,"timeslot_detail":[...],"rewards":[{"id",...reward}]}. A blank one (empty id, no
/// time slot) stands for no event. Its "shop" sells wheel coins for gems (WheelShopSetting).
/// </summary>
public class WheelEventSetting
{
	public string id = string.Empty;
	public WheelType type = WheelType.Normal;
	public int cost;
	public int multiCost;
	public PlayerData.Timeslot timeSlot;
	public Dictionary<string, RewardData> rewards = new Dictionary<string, RewardData>();
	public List<WheelShopSetting> shop = new List<WheelShopSetting>();

	public WheelEventSetting()
	{
	}

	public WheelEventSetting(JSONNode node)
	{
		id = node["id"].Value;
		type = (WheelType)node["type"].AsInt;
		cost = node["cost"].AsInt;
		multiCost = node["multi_cost"].AsInt;
		timeSlot = new PlayerData.Timeslot(id, node["timeslot_detail"]);
		foreach (JSONNode r in node["rewards"].AsArray) rewards[r["id"].Value] = new RewardData(r);
		foreach (JSONNode p in node["shop"].AsArray) shop.Add(new WheelShopSetting(p));
	}
}

/// <summary>A pack of the wheel shop: {"setting_id","amount" wheel coins,"cost" in gems,"limit" times a player buys it (0: no limit)}.</summary>
public class WheelShopSetting
{
	public string id;
	public int amount;
	public int cost;
	public int limit;

	public WheelShopSetting(JSONNode node)
	{
		id = node["setting_id"].Value;
		amount = node["amount"].AsInt;
		cost = node["cost"].AsInt;
		limit = node["limit"].AsInt;
	}
}
