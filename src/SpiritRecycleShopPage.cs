using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

/// <summary>
/// The spirit shop layer of the spirit recycle page: which shop (pet or god spirit) it shows, its
/// filter popup, and whether a purchase there changed the pets (refreshPetList) so the recycle list
/// is built again. The goods come from spirit/shop ({items: [{gift_id, asset_type, asset_id, value,
/// cost, purchase_limit, bought}]}), priced in the shop's points; a purchase (spirit/shop_purchase)
/// spends them, and its "updated" brings the points and what it granted.
/// </summary>
public class SpiritRecycleShopPage : MonoBehaviour
{
    public GameObject sortFilterPrefab;
    public bool refreshPetList;
    public ShopCellGroup shopCellGroup;

    public SpiritRecyclePage.SpiritShopType ShopType { get; private set; }

    ShopItemData current;

    /// <summary>Lists the goods of the shop of the type (only while the layer shows: the shop tab asks again).</summary>
    public void GetStoreData(SpiritRecyclePage.SpiritShopType type)
    {
        ShopType = type;
        if (!gameObject.activeInHierarchy) return;
        ShopItemData.ItemPayment payment = type == SpiritRecyclePage.SpiritShopType.Pet ? ShopItemData.ItemPayment.SpiritPoint : ShopItemData.ItemPayment.GodSpiritPoint;
        Utility.showLoadingIndicator(false, 0);
        APIRequest.APICall(APIPath.SpiritShop, NetworkHandler.HTTP_METHOD_GET, new Hashtable { { "type", Type } }, json =>
        {
            Utility.hideHalfLoadingIndicator();
            List<object> items = new List<object>();
            foreach (JSONNode n in json["items"].AsArray)
            {
                ShopItemData item = new ShopItemData(n);
                item.itemPayment = payment;
                item.currentAmount = item.limit - n["bought"].AsInt;
                items.Add(item);
            }
            shopCellGroup.Setup(items, OnProductClicked);
        }, Utility.hideHalfLoadingIndicator);
    }

    string Type { get { return ShopType.ToString().ToLower(); } }

    int Points
    {
        get
        {
            PlayerData player = MainGameController.RunningGame.playerInfo;
            return ShopType == SpiritRecyclePage.SpiritShopType.Pet ? player.SpiritPoint : player.GodSpiritPoint;
        }
    }

    public void OnProductClicked(ShopItemCell cell, ShopItemData data)
    {
        current = data;
        if (data.limit > 0 && data.currentAmount <= 0)
        {
            PopupAlert.ShowAlertMessage(Localization.Get("sellout"), 2f, "eb3b1e");
            return;
        }
        if (Points < (int)data.price)
        {
            PopupAlert.ShowAlertMessage(Localization.Get("notEnough"), 2f, "eb3b1e");
            return;
        }
        Utility.ShowConfirmDialog(Localization.Get("notice"), data.name + " x" + data.rewardData.Value, Purchase, null);
    }

    void Purchase()
    {
        ShopItemData item = current;
        Hashtable param = new Hashtable { { "type", Type }, { "gift_id", ((JSONNode)item.oriDataObject)["gift_id"].Value } };
        Utility.showLoadingIndicator(false, 0.5f);
        APIRequest.APICall(APIPath.SpiritShopPurchase, NetworkHandler.HTTP_METHOD_POST, param, json =>
        {
            Utility.hideHalfLoadingIndicator();
            item.currentAmount = item.limit - json["bought"].AsInt;
            switch (item.rewardData.RewardType)
            {
                case RewardType.Pet: case RewardType.PetFragment: case RewardType.GodPet: case RewardType.GodFragment:
                    refreshPetList = true;
                    break;
            }
            GetComponentInParent<SpiritRecyclePage>().UpdateCurrentPoint();
            shopCellGroup.RefreshDisplay();
            PopupAlert.ShowAlertMessage(Localization.Get("popup_exchange_success"), 2f, "FFFFFFFF");
        }, Utility.hideHalfLoadingIndicator);
    }

    public void OpenSortFilterPopup(PopupPageContainer popup)
    {
        ItemFilterPopup filter = popup as ItemFilterPopup;
        if (filter != null) filter.importSortFilterData(new System.Collections.Generic.List<ItemFilterPopup.FilterEnum>(), new System.Collections.Generic.List<ItemFilterPopup.SortingEnum>());
    }
}
