using System.Collections.Generic;
using SimpleJSON;

/// <summary>
/// One exchange: {"setting_id","cost_list":[...],"reward_list":[...],"limit" (0: no limit)} and how
/// often the player made it.
/// </summary>
public class ExchangeItemData
{
	public ExchangeItemSetting Owner;
	public int SettingId;
	public int Limit;
	public List<RewardData> CostList = new List<RewardData>();
	public List<RewardData> RewardList = new List<RewardData>();
	public int BoughtCount;
	public ExchangeItemElement.StatusType Status = ExchangeItemElement.StatusType.Normal;

	public ExchangeItemData(ExchangeItemSetting owner, JSONNode node)
	{
		Owner = owner;
		SettingId = node["setting_id"].AsInt;
		Limit = node["limit"].AsInt;
		foreach (JSONNode r in node["cost_list"].AsArray) CostList.Add(new RewardData(r));
		foreach (JSONNode r in node["reward_list"].AsArray) RewardList.Add(new RewardData(r));
	}

	/// <summary>True while the exchange may be made again (no limit, or under it).</summary>
	public bool CanBuy()
	{
		return Limit <= 0 || BoughtCount < Limit;
	}

	/// <summary>Done for good: the limit is reached, or the server closed it.</summary>
	public bool IsClaimed()
	{
		return Status == ExchangeItemElement.StatusType.Claimed || !CanBuy();
	}

	public int Owned(RewardData cost)
	{
		int n;
		return Owner.OwnedItems.TryGetValue(cost.AssetId, out n) ? n : 0;
	}

	/// <summary>True when the player holds every cost item in the amount asked.</summary>
	public bool IsEnoughExchangeItems()
	{
		foreach (RewardData cost in CostList)
			if (Owned(cost) < cost.Value) return false;
		return true;
	}
}
