/*
 * Holds one pool's terms for a store item, read from JSON: bundle amount, purchase limit, discount
 * value and discounted price. StorePage looks these up by pool ID and item.
 */
using SimpleJSON;
using UnityEngine;

public class StoreItemDiscountSetting
{
    public string poolID;
    public string storeItemID;
    public int amount;
    public int limit;
    public int discount;
    public int discountPrice;

    public StoreItemDiscountSetting(JSONNode json) 
    {
        poolID = json["pool_id"];
        storeItemID = json["store_item_id"];
        amount = json["amount"].AsInt;
        limit = json["purchase_limit"].AsInt;
        discount = json["discount"].AsInt;
        discountPrice = json["discounted_price"].AsInt;
    }
}
