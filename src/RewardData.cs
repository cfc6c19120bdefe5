using SimpleJSON;

/// <summary>
/// One reward or cost of the game: what kind of asset (RewardType), which one (AssetId: an item,
/// pet or currency id) and how many (Value). The server sends it as
/// {"asset_type":5,"asset_id":"7","value":2}.
/// </summary>
public partial class RewardData
{
	public RewardType RewardType;
	public string AssetId = string.Empty;
	public int Value;

	public RewardData()
	{
	}

	public RewardData(RewardType type, string assetId, int value)
	{
		RewardType = type;
		AssetId = assetId ?? string.Empty;
		Value = value;
	}

	public RewardData(JSONNode node)
	{
		RewardType = (RewardType)node["asset_type"].AsInt;
		AssetId = node["asset_id"].Value;
		Value = node["value"].AsInt;
	}
}
