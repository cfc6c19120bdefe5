/*
 * Maps a store item's JSON entry to a reward type cast from an integer, an asset ID and a per-unit
 * price, which StorePage scales by the pool amount.
 */
using SimpleJSON;
using UnityEngine;

public class StoreItemSetting
{
    public string storeItemID;
    public RewardType itemType;
    public string itemID;
    public double price;

    public StoreItemSetting(JSONNode json)
    {
        storeItemID = json["id"];
        itemType = (RewardType)json["asset_type"].AsInt;
        itemID = json["asset_id"];
        price = json["price"].AsDouble;
    }
}
