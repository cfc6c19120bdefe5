using SimpleJSON;

/// <summary>
/// An item and how many the player holds. The server sends it as {"item_id", "count", "type",
/// "consumable", "effect_value", "name", "icon"} (the name a localization key).
/// </summary>
public class ItemData
{
    public enum ItemType
    {
        consumable = 1,
        material = 2,
        gacha_ticket = 3,
        gacha_box = 4,
        god_level_up_item = 5,
        select_box = 6,
        /// <summary>No kind given; gold: an item that stands for coins.</summary>
        none = 0,
        gold = 7,
    }

    /// <summary>What a consumable gives when used.</summary>
    public enum ConsumableItem
    {
        None = 0,
        Ap_item = 1,
        Coin_item = 2,
        Exp_item = 3,
    }

    public string Item_id = string.Empty;
    public string ItemName = string.Empty;
    public string ItemIconPath = string.Empty;
    public int ItemQTY;
    public ItemType Item_Type = ItemType.material;
    public ConsumableItem Consumable_Item = ConsumableItem.None;
    /// <summary>What one use gives (AP, coins...; for a choose-a-reward box its number of choices).</summary>
    public int EffectValue;

    public ItemData() { }

    public ItemData(JSONNode node)
    {
        Item_id = node["item_id"].Value;
        ItemQTY = node["count"].AsInt;
        if (node["type"] != null) Item_Type = (ItemType)node["type"].AsInt;
        if (node["consumable"] != null) Consumable_Item = (ConsumableItem)node["consumable"].AsInt;
        EffectValue = node["effect_value"].AsInt;
        ItemName = node["name"] != null ? Localization.Get(node["name"].Value) : Item_id;
        ItemIconPath = node["icon"].Value;
    }
}
