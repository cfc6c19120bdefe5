/*
 * Popup for choosing how many of an item to use. It offers one use or a capped maximum and reports
 * the choice back through SetitemUseAmount before closing. Cancelling reports 0.
 */
using UnityEngine;
using SimpleJSON;
public class MultiItemUsePopup : PopupPageContainer
{
    public UILabel confirmLabel;
    public ImageFromFile itemIcon;
    public UIButton useOnceButton;
    public UIButton useLimitButton;
    public UIButton closeButton;
    public UILabel useOnceLabel;
    public UILabel useLimitLabel;

    public delegate void ItemUseDelegate(int amount);
    public ItemUseDelegate SetitemUseAmount;
    private ItemData itemData;
    
    /// <summary>
    /// Largest amount the "use limit" button reports, set by SetupData.
    /// </summary>
    private int limit;

    public void SetupData(ItemData itemData)
    {
        this.itemData = itemData;
        confirmLabel.text = Localization.Format("itemUseStringFormat", new object[] { itemData.ItemName });
        itemIcon.filePath = itemData.ItemIconPath;
        itemIcon.LoadTex();

        useOnceLabel.text = Localization.Format("itemUseMulti", new object[] { 1 });
        // This item id is capped at one use.
        if (itemData.Item_id == "9001005")
        {
            limit = 1;
        }
        else if (itemData.Item_Type == ItemData.ItemType.consumable && (itemData.Consumable_Item == ItemData.ConsumableItem.Ap_item))
        {
            // Capped at the smaller of the held quantity and the server limit. For example,
            // holding 7 with an AP limit of 5 gives 5, and holding 3 gives 3.
            limit = (itemData.ItemQTY <= ServerSettingManager.sharedSettingManager.apItemUseLimit) ? itemData.ItemQTY : ServerSettingManager.sharedSettingManager.apItemUseLimit;
        }
        else
        {
            limit = (itemData.ItemQTY <= ServerSettingManager.sharedSettingManager.itemUseLimit) ? itemData.ItemQTY : ServerSettingManager.sharedSettingManager.itemUseLimit;
        }
        useLimitLabel.text = Localization.Format("itemUseMulti", new object[] { limit.ToString() });
        // With a cap of one, both buttons would report the same amount, so the single-use button
        // is hidden and the close button takes its place.
        if(limit == 1)
        {
            useOnceButton.gameObject.SetActive(false);
            closeButton.transform.localPosition = useOnceButton.transform.localPosition;
        }
        
    }
    public void OnClick_ItemUse(UIButton sender)
    {
        // A failed availability check leaves the popup open and reports no amount.
        if (!Utility.CheckUseItemAvailable(itemData))
        {
            return;
        }
        if(sender == useOnceButton)
        {
            if(SetitemUseAmount != null)
            {
                SetitemUseAmount(1);
            }
        }
        else if(sender == useLimitButton)
        {
            if(SetitemUseAmount != null)
            {
                SetitemUseAmount(limit);
            }
        }
        // The amount is reported before OnClose so it is already set when the caller acts on the
        // close.
        this.OnClose();
    }

    /// <summary>
    /// Reporting 0 makes the backpack's ItemUseCall return without sending a request.
    /// </summary>
    public void OnCancelUse()
    {
        if (SetitemUseAmount != null)
        {
            SetitemUseAmount(0);
        }
        this.OnClose();
    }
}
