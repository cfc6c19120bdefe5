/*
 * Shows the carnival shop as a filtered list of product cells and keeps the player's carnival
 * currency display current. SetupShop registers the purchase callback and builds the list from the
 * stored filter. The nav bar's filter button opens a popup that is seeded with that filter and
 * calls SetupProductListWithSortFilter again when it closes. That method wraps each shop entry,
 * keeps those whose reward category is selected, and passes them to SetDataList, which orders them
 * by each item's sort value. After a purchase, SuccessPurchase redraws the cells and the point
 * label.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using SimpleJSON;

public class CarnivalShopPage : PageControllerBase
{
    public ShopCellGroup shopCellGroup;
    public UILabel resetTimeLabel;
    public UILabel pointLabel;
    public UI2DSprite currencyIcon;

    public GameObject sortFilterPrefab;

    ShopItemCell _currentCell;
    ShopItemData _currentShopItemData;

    //Sorting filter
    protected List<ItemFilterPopup.FilterEnum> current_filterList = new List<ItemFilterPopup.FilterEnum>{
        ItemFilterPopup.FilterEnum.Fragment,
        ItemFilterPopup.FilterEnum.Item,
        ItemFilterPopup.FilterEnum.Material,
        ItemFilterPopup.FilterEnum.Glyph
    };
    /// <summary>
    /// Handed to the filter popup with the filter list; it starts empty.
    /// </summary>
    protected List<ItemFilterPopup.SortingEnum> current_sortList = new List<ItemFilterPopup.SortingEnum>();

    public override void pageSignature()
    {
        signature = PageSignature.CarnivalShopPage;
    }

    public override void Start()
    {
        base.Start();
        UpdatePointLabel();
        Title = Localization.Get("Carnival_Shop");
        NavBar.shardedNavBar.setupTitleBarMode(NavBar.TtileBarUIMode._1SortFilterButton, sortFilterPrefab, Localization.Get("Filter"));
        startupTitleUIMode = NavBar.TtileBarUIMode._1SortFilterButton;
        // The button calls OpenSortFilterPopup with the popup it creates, so that popup is seeded
        // with this page's current state.
        NavBar.shardedNavBar.sortFilterButton.openSortFilter = OpenSortFilterPopup;

        // The icon comes from the currency setting chosen by the carnival setting's currencyId, so
        // both must be loaded before Start runs.
        currencyIcon.sprite2D = AssetsManager.CreateSpriteFromDocumentPath(ServerSettingManager.SharedManager.dict_GameCurrencySetting[CarnivalManager.instance.setting.currencyId].iconPath);
    }

    public override void didAppear()
    {
        base.didAppear();
        // A pending restore action is ended here only when its id is PVP_Tower_Shop.
        if (MainGameController.RunningGame.RestorePageAction.PageId == RestorePageId.PVP_Tower_Shop)
        {
            MainGameController.RunningGame.RestorePageActionEnd();
        }
    }

    public override void WillBeBack()
    {
        base.WillBeBack();
        // Repeats the title bar setup from Start and re-registers the purchase callback, so on
        // return both point at this page again.
        NavBar.shardedNavBar.setupTitleBarMode(NavBar.TtileBarUIMode._1SortFilterButton, sortFilterPrefab
            , Localization.Get("Filter"));
        startupTitleUIMode = NavBar.TtileBarUIMode._1SortFilterButton;
        NavBar.shardedNavBar.sortFilterButton.openSortFilter = OpenSortFilterPopup;

        CarnivalManager.instance.successPurchaseCallBack = SuccessPurchase;
    }



    public void SetupShop(JSONNode node)
    {
        Utility.hideHalfLoadingIndicator();
        CarnivalManager.instance.successPurchaseCallBack = SuccessPurchase;

        // Ordering always comes from SortReward in SetDataList, so no sort list is passed.
        SetupProductListWithSortFilter(current_filterList, null);
    }

    public void SetDataList(List<object> dataList)
    {
        // Sorts the caller's list in place, ascending by sort value, before the cells are built.
        dataList.Sort(SortReward);
        shopCellGroup.Setup(dataList, CarnivalManager.instance.OnProductClicked);
    }




    #region sorting filter
    //Sorting filter
    public void OpenSortFilterPopup(PopupPageContainer popup)
    {
        ItemFilterPopup _popup = (ItemFilterPopup)popup;
        _popup.importSortFilterData(current_filterList, current_sortList);
        _popup.OnSortingFilterColsed = SetupProductListWithSortFilter;
    }

    protected void SetupProductListWithSortFilter(List<ItemFilterPopup.FilterEnum> filterList, List<ItemFilterPopup.SortingEnum> sortList)
    {

        // Stored so that the next time the popup opens it shows this selection.
        current_filterList = filterList;
        var dataList = new List<object>();

        foreach (var kvp in CarnivalManager.instance.GetShopDict())
        {
            var shopData = new ShopItemData(kvp.Value);

           
            bool _inFilter = false;
            switch ((RewardType)shopData.rewardData.RewardType)
            {
                case RewardType.PetFragment:
                case RewardType.GodFragment:
                    _inFilter = current_filterList.Contains(ItemFilterPopup.FilterEnum.Fragment);
                    break;
                case RewardType.Item:
                    ItemData _itemData = ServerSettingManager.SharedManager.dict_AllItemBaseInfo[shopData.assetID];
                    // An item whose base info is null is shown whatever the filter is.
                    if (_itemData == null)
                    {
                        _inFilter = true;
                    }
                    else if (_itemData.Item_Type == ItemData.ItemType.gold || _itemData.Item_Type == ItemData.ItemType.god_level_up_item)
                    {
                        _inFilter = current_filterList.Contains(ItemFilterPopup.FilterEnum.Material);
                    }
                    else
                    {
                        _inFilter = current_filterList.Contains(ItemFilterPopup.FilterEnum.Item);
                    }
                    break;
                case RewardType.Glyph:
                    _inFilter = current_filterList.Contains(ItemFilterPopup.FilterEnum.Glyph);
                    break;
                default:
                    // Any other reward type is grouped under the Item category.
                    _inFilter = current_filterList.Contains(ItemFilterPopup.FilterEnum.Item);
                    break;
            }
            if (_inFilter)
            {
                dataList.Add(shopData);
            }
        }
        SetDataList(dataList);
    }


 
    #endregion


    /// <summary>
    /// Each element must be a ShopItemData wrapping a CarnivalShopItem, or the casts throw.
    /// Example: sort 3 against sort 5 returns -1, so lower sort values come first.
    /// </summary>
    int SortReward(object a, object b)
    {
        var compA = ((CarnivalShopItem)((ShopItemData)a).oriDataObject).sort;
        var compB = ((CarnivalShopItem)((ShopItemData)b).oriDataObject).sort;

        if (compA > compB)
            return 1;
        if (compA < compB)
            return -1;
        return 0;
    }

    void SuccessPurchase()
    {
        // Redraws the existing cells in place rather than rebuilding the list, so the current
        // filter and order stay as they are.
        shopCellGroup.RefreshDisplay();
        UpdatePointLabel();
    }

    public void BackPage()
    {
        MainGameController.RunningGame.pageManager.OnBackButtonTapped();
    }


    

    public void UpdatePointLabel()
    {
        // Shows the raw currency value with no formatting.
        pointLabel.text = CarnivalManager.instance.currency.ToString();
    }
}
