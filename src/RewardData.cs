using GameEngine_Pet;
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

	/// <summary>The setting of what the reward is: the item's, the pet's or the god's (null for currencies or an unknown id).</summary>
	public object Setting
	{
		get
		{
			switch (RewardType)
			{
				case RewardType.Item: return FindItemDataByRewardData(this);
				case RewardType.Pet:
				case RewardType.PetFragment: return FindPetDataByRewardData(this);
				case RewardType.GodPet:
				case RewardType.GodFragment: return FindGodDataByRewardData(this);
				default: return null;
			}
		}
	}

	public static ItemData FindItemDataByRewardData(RewardData reward)
	{
		ItemData item;
		return ServerSettingManager.SharedManager.dict_AllItemBaseInfo.TryGetValue(reward.AssetId, out item) ? item : null;
	}

	public static CharacterBaseInfo_v2 FindPetDataByRewardData(RewardData reward)
	{
		CharacterBaseInfo_v2 pet;
		return ServerSettingManager.SharedManager.dict_AllPetBaseInfo.TryGetValue(reward.AssetId, out pet) ? pet : null;
	}

	public static GodBaseInfo FindGodDataByRewardData(RewardData reward)
	{
		GodBaseInfo god;
		return ServerSettingManager.SharedManager.dict_AllGodBaseInfo.TryGetValue(reward.AssetId, out god) ? god : null;
	}
}
