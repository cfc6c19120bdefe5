/*
 * Death-match point shop. It downloads the player's purchase counts and merges them with the
 * server's shop setting so each item knows how many remain. It then filters the items by category
 * and orders them by each item's sort value before handing the list to the cell group. The filter
 * popup reruns the same build with its new choices. A purchase posts the amount and total cost,
 * then updates the cached counts, the item's remaining amount and the point label.
 */
using SimpleJSON;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DeathMatchShopPage : MonoBehaviour
{
    public ShopCellGroup shopCellGroup;
    public UILabel resetTimeLabel;
    public UILabel pointLabel;
    public GameObject sortFilterPrefab;

    /// <summary>
    /// Last shop response; its shop_record maps gift ids to counts bought and is updated after each
    /// purchase.
    /// </summary>
    private JSONNode shopNode;
    private JSONNode _itemNode;
    private ShopItemCell _currentCell;
    /// <summary>
    /// Item whose purchase dialog is open; it is read again when the purchase is confirmed.
    /// </summary>
    private ShopItemData _currentShopItemData;

    //Filter & Sort Setup
    protected List<ItemFilterPopup.FilterEnum> current_filterList = new List<ItemFilterPopup.FilterEnum>() { ItemFilterPopup.FilterEnum.Fragment, ItemFilterPopup.FilterEnum.Item, ItemFilterPopup.FilterEnum.Material, ItemFilterPopup.FilterEnum.Glyph };
    protected List<ItemFilterPopup.SortingEnum> current_sortList = new List<ItemFilterPopup.SortingEnum>();

    void OnEnable()
    {
        // Redraws existing rows when the page is shown again after data has arrived.
        if (shopNode != null)
        {
            shopCellGroup.scrollModule._listGrid.UpdateAllItems();
        }
    }

    public void Start()
    {
        StartCoroutine(SetupPage());

        UpdatePointLabel();
    }

    public IEnumerator SetupPage()
    {
        Utility.showLoadingIndicator(false, 0);
        APIRequest.APICall(APIPath.GetDeathMatchShopData, NetworkHandler.HTTP_METHOD_GET, null,
            json =>
            {
                Utility.hideHalfLoadingIndicator();
                SetupShop(json);
            }, Utility.hideHalfLoadingIndicator, 10.0f, false, false, false);

        // Waits for the request to finish before filling the reset time.
        yield return APIRequester.WaitAPIFinish();
        resetTimeLabel.text = GameTime.GetResetTime();

        yield return null;
    }

    /// <summary>
    /// SetUp product shop
    /// </summary>
    public void SetupShop(JSONNode node)
    {
        Utility.hideHalfLoadingIndicator();
        shopNode = node;

        // The first build uses the stored filter list, which starts with all four categories.
        if (shopNode != null)
            SetupProductListWithSortFilter(current_filterList, null);
    }


    public void SetDataList(List<object> dataList)
    {
        // Always orders by SortReward before display.
        dataList.Sort(new Comparison<object>(SortReward));

        shopCellGroup.Setup(dataList, OnProductClicked);
    }

    /// <summary>
    /// Open sortFilter popup
    /// Setupfilter & sort data
    /// </summary>
    /// <param name="popup"></param>
    public void OpenSortFilterPopup(PopupPageContainer popup)
    {
        var sortFilterPopup = popup as ItemFilterPopup;
        sortFilterPopup.importSortFilterData(current_filterList, current_sortList);
        // Closing the popup rebuilds the list with the chosen filter.
        sortFilterPopup.OnSortingFilterColsed = SetupProductListWithSortFilter;
    }

    /// <summary>
    /// filter & sort processing
    /// </summary>
    /// <param name="filterList"></param>
    /// <param name="sortList"></param>
    protected void SetupProductListWithSortFilter(List<ItemFilterPopup.FilterEnum> filterList, List<ItemFilterPopup.SortingEnum> sortList)
    {
        // Stored so that later rebuilds and the next popup start from this filter.
        current_filterList = filterList;

        // filtering & sorting data 
        var tempDataList = new List<object>();
        var shopRecordNode = shopNode["shop_record"];
        // Without shop_record the list stays empty and no items are shown.
        if (shopRecordNode != null)
        {
            var shopRecordDict = new Dictionary<string, int>();
            foreach (var item in shopRecordNode.JSONDict)
            {
                shopRecordDict[item.Key] = item.Value.AsInt;
            }

            foreach (var item in ServerSettingManager.SharedManager.dict_DeathMatchShopSetting)
            {
                var itemData = item.Value.Clone();
                itemData.itemPayment = ShopItemData.ItemPayment.DeathMatchPoint;
                // Remaining equals limit minus bought; for example, limit 5 with 2 bought gives 3.
                // Items never bought start at their limit.
                itemData.currentAmount = itemData.limit - (shopRecordDict.ContainsKey(item.Key) ? shopRecordDict[item.Key] : 0);

                bool isAdditional = false;

                switch (itemData.rewardData.RewardType)
                {
                    case RewardType.PetFragment:
                    case RewardType.GodFragment:
                        isAdditional = current_filterList.Contains(ItemFilterPopup.FilterEnum.Fragment);
                        break;
                    case RewardType.Item:
                        var itemBaseInfo = ServerSettingManager.SharedManager.dict_AllItemBaseInfo[itemData.assetID];
                        // Items with no base info pass every filter.
                        if (itemBaseInfo == null)
                        {
                            isAdditional = true;
                        }
                        else if (itemBaseInfo.Item_Type == ItemData.ItemType.none || itemBaseInfo.Item_Type == ItemData.ItemType.god_level_up_item)
                        {
                            isAdditional = current_filterList.Contains(ItemFilterPopup.FilterEnum.Material);
                        }
                        else
                        {
                            isAdditional = current_filterList.Contains(ItemFilterPopup.FilterEnum.Item);
                        }

                        break;
                    case RewardType.Glyph:
                        isAdditional = current_filterList.Contains(ItemFilterPopup.FilterEnum.Glyph);
                        break;
                    // Reward types not listed above are grouped under Item.
                    default:
                        isAdditional = current_filterList.Contains(ItemFilterPopup.FilterEnum.Item);
                        break;
                }

                // filtering
                if (isAdditional) tempDataList.Add(itemData);
            }
        }

        // set up cellview
        SetDataList(tempDataList);
    }

    private int SortReward(object a, object b)
    {
        var aNode = (JSONNode)(((ShopItemData)a).oriDataObject);
        var bNode = (JSONNode)(((ShopItemData)b).oriDataObject);

        var aSort = aNode["sort"].AsInt;
        var bSort = bNode["sort"].AsInt;

        // Ascending by the JSON "sort" value; List.Sort isn't stable, so items with equal values
        // may appear in any order.
        if (aSort > bSort) return 1;
        else if (aSort < bSort) return -1;
        return 0;
    }

    public void OnProductClicked(ShopItemCell cell, ShopItemData data)
    {
        _currentShopItemData = data;

        var currentAmount = data.currentAmount;
        // discountPrice applies only when discount is above 0; either price is truncated to int.
        var discount = data.discount <= 0 ? (int)data.price : (int)data.discountPrice;
        if (data.currentAmount > 0 && currentAmount > 0)
        {
            // The dialog allows up to the remaining amount; zero or less shows a sold-out alert
            // instead.
            Utility.ShowMultiPurchaseDialog(RewardType.DeathMatchPoint, discount, data.rewardData, currentAmount, OnConfirmPurchaseClicked);
        }
        else
        {
            PopupAlert.ShowAlertMessage(Localization.Get("sellout"), 2.0f, "eb3b1e");
        }
    }

    private void OnConfirmPurchaseClicked(int amount)
    {
        var discount = _currentShopItemData.discount <= 0 ? (int)_currentShopItemData.price : (int)_currentShopItemData.discountPrice;
        var rqDataHash = new Hashtable();
        rqDataHash.Add("gift_id", ((JSONNode)_currentShopItemData.oriDataObject)["gift_id"].Value);
        rqDataHash.Add("amount", amount);
        // Total cost is unit price times amount; for example, 30 × 3 sends 90.
        rqDataHash.Add("cost", discount * amount);

        Utility.showLoadingIndicator(false, 0.5f);
        APIRequest.APICall(APIPath.DeathMatchShopPurchaseItem, NetworkHandler.HTTP_METHOD_POST, rqDataHash,
            (response) => SuccessPurchase(amount, response),
            () =>
            {
                Utility.hideHalfLoadingIndicator();
            }, 10, false, false, false);
    }

    private void SuccessPurchase(int amount, SimpleJSON.JSONNode purchaseNode)
    {
        Utility.hideHalfLoadingIndicator();
        SoundManger.PlaySound(SoundManger.SoundEffectType.func_buy_success);

        var giftID = (string)purchaseNode["shop_record"]["gift_id"];
        // Writes the new count into the cached record so that a later filter rebuild computes the
        // same remaining amount.
        shopNode["shop_record"][giftID] = purchaseNode["shop_record"]["count"];

        // The local decrement keeps the visible cell in step without a full rebuild.
        _currentShopItemData.currentAmount -= amount;

        shopCellGroup.RefreshDisplay();
        UpdatePointLabel();

        PopupAlert.ShowAlertMessage(Localization.Get("popup_exchange_success"), 2.0f, "FFFFFFFF");
    }

    public void UpdatePointLabel()
    {
        // Reads the point total from player info; this page doesn't change that value itself.
        pointLabel.text = MainGameController.RunningGame.playerInfo.DeathMatchPoint.ToString();
    }
}
