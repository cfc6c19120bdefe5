using SimpleJSON;

/// <summary>
/// One product of the carnival shop: what it gives, its price in the carnival's currency, its place
/// in the list (sort, ascending) and how many are left of its purchase limit (limit 0: no limit).
/// </summary>
public class CarnivalShopItem
{
	public int id;
	public RewardData item;
	public int cost;
	public int limit;
	public int currentAmmount;
	public int sort;

	/// <summary>Reads a product setting ({"id","asset_type","asset_id","value","cost","purchase_limit","sort"}); bought is how many the player bought.</summary>
	public CarnivalShopItem(JSONNode node, int bought = 0)
	{
		id = node["id"].AsInt;
		item = new RewardData(node);
		cost = node["cost"].AsInt;
		limit = node["purchase_limit"].AsInt;
		sort = node["sort"].AsInt;
		currentAmmount = limit > 0 ? limit - bought : 0;
	}
}
