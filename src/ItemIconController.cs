using UnityEngine;

/// <summary>An item's cell in the item backpack: icon, name and count; a tap calls _iconClicked.</summary>
public class ItemIconController : MonoBehaviour
{
    public delegate void IconClickedDelegate(ItemIconController icon);
    public IconClickedDelegate _iconClicked;

    public UISprite IconSprite;
    public UILabel NameLabel;
    public UILabel CountLabel;
    /// <summary>True while a use of this item is being confirmed or sent.</summary>
    public bool isUsing;

    public ItemData MyItemData { get; private set; }
    public RestorePageId RestorePage { get; private set; }

    public void setupItemData(ItemData item, RestorePageId restorePage = RestorePageId.None)
    {
        MyItemData = item;
        if (restorePage != RestorePageId.None) RestorePage = restorePage;
        isUsing = false;
        gameObject.name = "Item_" + item.Item_id;
        IconSprite.spriteName = RewardIconController.IconName(RewardType.Item, item.Item_id);
        NameLabel.text = item.ItemName;
        CountLabel.text = item.ItemQTY.ToString();
    }

    void OnClick()
    {
        if (_iconClicked != null) _iconClicked(this);
    }
}
