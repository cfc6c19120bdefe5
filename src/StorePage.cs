/*
 * Runs the gem store page, in either its regular or its secret form. Start chooses the current
 * StoreSetting, by hour window or by trigger flag, and then requests the store record. SetupShop
 * builds one ShopItemData per pooled item from server settings and purchase history and hands the
 * list to shopCellGroup. Purchases and refreshes post to the server, then either patch the local
 * remaining count or rebuild the shop from the returned record. storeSetting is read by every
 * request and must be set first, and the nav bar's shared right button serves as the refresh
 * button.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class StorePage : PageControllerBase
{
    public ShopCellGroup shopCellGroup;
    public UILabel resetTimeTitleLabel;
    public UILabel resetTimeLabel;
    public UILabel resetCountLabel;

    /// <summary>
    /// When true, the page shows the triggered store with a live countdown; otherwise it shows the
    /// store whose hour window is open.
    /// </summary>
    public bool isSecretShop;

    private StoreSetting storeSetting;

    /// <summary>
    /// Refreshes already used, taken from reset_count in the store record and compared against the
    /// length of the cost list.
    /// </summary>
    private int _refreshCount;
    private int refreshCost
    {
        get { return m_RefreshCostData[_refreshCount < _maxRefreshCount ? _refreshCount : _maxRefreshCount]; }
    }
    /// <summary>
    /// The number of allowed refreshes equals the number of entries in the setting's cost list.
    /// </summary>
    private int _maxRefreshCount { get { return m_RefreshCostData.Count; } }
    private List<int> m_RefreshCostData { get { return storeSetting.costList; } }

    private SimpleJSON.JSONNode _nodeData;
    /// <summary>
    /// The item whose purchase dialog is open; OnConfirmPurchaseClicked and SuccessPurchase read it
    /// after the dialog closes.
    /// </summary>
    private ShopItemData _currentShopItemData;

    public override void pageSignature()
    {
        signature = PageSignature.StorePage;
    }

    public override void Start()
    {
        base.Start();
        // The store must be chosen before the labels and the request, since the request needs its
        // store ID; with no store open, the alert's callback leaves the page.
        storeSetting = SetCurrentShop(isSecretShop);
        if (storeSetting == null)
        {
            Utility.ShowAlertMessageBox("notice", "Store_NoOpeningShop", string.Empty, () => {
                MainGameController.RunningGame.pageManager.OnBackButtonTapped();
            }, NGUIText.Alignment.Center);
            return;
        }
        title = !isSecretShop ? Localization.Get("store") : Localization.Get("SecretShop");
        resetTimeTitleLabel.text = !isSecretShop ? Localization.Get("nextRefreshTime") : Localization.Get("SecretShopRemindTime");
        Utility.showLoadingIndicator();
        Hashtable param = new Hashtable();
        param.Add("store_id", storeSetting.storeID);
        var apiRequest = new APIRequest(APIPath.GetStoreData, NetworkHandler.HTTP_METHOD_POST, param);
        APIRequester.Instance.SendAPIRequestWithResponse(apiRequest, (responseJSONNode) =>
        {
            SetupShop(responseJSONNode);
        }, (www, apiError) =>
        {
            Utility.hideHalfLoadingIndicator();

            // An expired opening time means the chosen window has passed, so the page is closed
            // instead of being left empty.
            if (apiError.code == APIErrorCode._OPENING_TIME_EXPIRED)
            {
                MainGameController.RunningGame.pageManager.OnBackButtonTapped();
            }
        });
        // SaveLastInTime runs as soon as the request is sent, not after it succeeds.
        SaveLastInTime();
    }

    public override void TitleBarAfterIn()
    {
        base.TitleBarAfterIn();

        // The nav bar button is shared with other pages, so old listeners are cleared before this
        // page's refresh handler is attached.
        NavBar.shardedNavBar.navTitleBar.rightBtn.onClick.RemoveAllListeners();
        NavBar.shardedNavBar.navTitleBar.rightBtn.onClick.AddListener(OnClickRefresh);
        NavBar.shardedNavBar.navTitleBar.rightBtn.btnLabel.text = Localization.Get("refresh");
        NavBar.shardedNavBar.navTitleBar.rightBtn.button.gameObject.SetActive(true);
    }

    public override void didDisappear()
    {
        base.didDisappear();
        // Re-enables the shared button, which SetupShop disables when no refreshes remain, so it
        // is usable again after this page.
        NavBar.shardedNavBar.navTitleBar.rightBtn.button.isEnabled = true;
    }

    float updateTime = 0f;
    public override void Update()
    {
        if (!isSecretShop || storeSetting == null) return;
        // updateTime is pushed one second ahead on each pass, so the label and expiry check run
        // about once per second: a pass at Time.time 10.2 allows the next one after 11.2.
        if (Time.time - updateTime > 0f)
        {
            updateTime = Time.time + 1f;
            resetTimeLabel.text = Utility.TimeString(storeSetting.expireTime, GameTime.ServerUnixForCountDown, true);
            // Once server time reaches the secret store's expireTime, any open alert is closed and
            // the page leaves.
            if (GameTime.ServerUnixForCountDown >= storeSetting.expireTime)
            {
                Utility.CloseLastAlert();
                MainGameController.RunningGame.pageManager.OnBackButtonTapped();
            }
        }
    }

    public void SetupShop(SimpleJSON.JSONNode node)
    {
        Utility.hideHalfLoadingIndicator();
        _nodeData = node["store_record"];
        // A response without store_record leaves the page unchanged.
        if (_nodeData == null) return;
        _refreshCount = _nodeData["reset_count"].AsInt;
        // Shows remaining over total refreshes: with 3 costs and a reset_count of 1, the label
        // reads "2/3".
        resetCountLabel.text = (_maxRefreshCount - _refreshCount) + "/" + _maxRefreshCount;
        if (_refreshCount >= _maxRefreshCount) NavBar.shardedNavBar.navTitleBar.rightBtn.button.isEnabled = false;

        // Maps item ID to the number the player has bought, so the remaining limit can be computed
        // per item below.
        Dictionary<string, int> purchaseRecord = new Dictionary<string, int>();
        foreach (var pair in _nodeData["purchase_record"].JSONDict)
        {
            purchaseRecord[pair.Key] = pair.Value.AsInt;
        }

        var itemData = new List<object>();
        foreach (SimpleJSON.JSONNode item in _nodeData["item_pool"].AsArray)
        {
            #region 整理商品資料
            var oldPriceRaw = ServerSettingManager.SharedManager.dict_StoreItemSetting[item].price;
            var oldPricePercent = ServerSettingManager.SharedManager.dict_StoreDiscountSetting[storeSetting.poolID][item].amount;
            // The per-unit price is scaled to thousandths, truncated to int, multiplied by the
            // pool amount and rounded up. For example, price 1.5 with amount 3 gives 1500 * 3 /
            // 1000 = 4.5, shown as 5.
            int oldPrice = Mathf.CeilToInt((int)(oldPriceRaw * 1000) * oldPricePercent / (float)1000);
            var discount = ServerSettingManager.SharedManager.dict_StoreDiscountSetting[storeSetting.poolID][item].discount;
            var discountPrice = ServerSettingManager.SharedManager.dict_StoreDiscountSetting[storeSetting.poolID][item].discountPrice;
            var limit = ServerSettingManager.SharedManager.dict_StoreDiscountSetting[storeSetting.poolID][item].limit;
            // Remaining purchases are the limit minus recorded purchases, or the full limit for an
            // item never bought: a limit of 5 with 2 bought gives 3.
            var progress = limit - (!purchaseRecord.ContainsKey(item.Value) ? 0 : purchaseRecord[item.Value]);
            var rewardData = new RewardData(ServerSettingManager.SharedManager.dict_StoreItemSetting[item].itemType,
                ServerSettingManager.SharedManager.dict_StoreItemSetting[item].itemID,
                ServerSettingManager.SharedManager.dict_StoreDiscountSetting[storeSetting.poolID][item].amount);

            string iconItamID = Converter.GetAssetName(rewardData.RewardType, rewardData.AssetId);
            itemData.Add(new ShopItemData(item.Value,
                rewardData,
                ShopItemData.ItemPayment.Gem,
                oldPrice,
                progress,
                limit,
                string.Empty,
                iconItamID,
                string.Empty,
                discount,
                discountPrice
		        ));
            #endregion
        }
        // OnBtnPurhcaseClicked becomes each cell's purchase callback.
        shopCellGroup.Setup(itemData, OnBtnPurhcaseClicked);
    }

    public void OnBtnPurhcaseClicked(ShopItemCell cell, ShopItemData data)
    {
        _currentShopItemData = data;

        int currentProgress = data.currentAmount;
        // A positive discount means the discounted price is charged; otherwise the item's price is
        // used. OnConfirmPurchaseClicked repeats the same rule for the cost it sends.
        int defaultPrice = data.discount <= 0 ? (int)data.price : (int)data.discountPrice;
		// The dialog offers up to the remaining count; with none left, a two-second sold-out
		// notice is shown instead.
		if (data.currentAmount > 0 && currentProgress > 0)
		{
			Utility.ShowMultiPurchaseDialog(RewardType.Gem, defaultPrice, data.rewardData, currentProgress, OnConfirmPurchaseClicked,0,0,() => {
              shopCellGroup.scrollModule.RefreshDisplayData();
          });
		}
		else
		{
			PopupAlert.ShowAlertMessage(Localization.Get("sellout"), 2f, "eb3b1e");
		}
    }
    private void OnConfirmPurchaseClicked(int amount)
    {
        int itemId = int.Parse(_currentShopItemData.rewardData.AssetId);
        int defaultPrice = _currentShopItemData.discount <= 0 ? (int)_currentShopItemData.price : (int)_currentShopItemData.discountPrice;
        Hashtable param = new Hashtable();
        param.Add("store_id", storeSetting.storeID);
        param.Add("cost", defaultPrice);
        // The server receives the store item ID kept in oriDataObject, not the reward's asset ID.
        param.Add("item_id", _currentShopItemData.oriDataObject);
        param.Add("amount", amount);
        Utility.showLoadingIndicator();
        APIRequest apiRequest = new APIRequest(APIPath.StorePurchaseItem, NetworkHandler.HTTP_METHOD_POST, param);
        APIRequester.Instance.SendAPIRequestWithResponse(apiRequest, (responseJSONNode) =>
        {
            SuccessPurchase(amount);
        }, (www, apiError) =>
        {
            Utility.hideHalfLoadingIndicator();

            // An expired window during a purchase re-runs Start, which chooses the shop again and
            // reloads its record.
            if (apiError.code == APIErrorCode._OPENING_TIME_EXPIRED)
            {
                Start();
            }
        }, (modifiedDataNode) =>
        {
            Utility.hideHalfLoadingIndicator();
            SetupShop(modifiedDataNode);
        });
    }

    private void SuccessPurchase(int amount)
    {
        Utility.hideHalfLoadingIndicator();
        SoundManger.PlaySound(SoundManger.SoundEffectType.func_buy_success);
        // Only the local remaining count is reduced and the shop is not refetched, so
        // shopCellGroup redraws from the changed ShopItemData.
        _currentShopItemData.currentAmount -= amount;
        shopCellGroup.RefreshDisplay();
        PopupAlert.ShowAlertMessage(Localization.Get("popup_exchange_success"));
    }

    public void OnClickRefresh()
    {
        // With no refreshes left nothing happens; SetupShop has already disabled the button in
        // that state.
        if (_refreshCount >= _maxRefreshCount)
        {
            return;
        }

        Utility.ShowConfirmPurchaseDialog(Localization.Get("popup_reset_shop"),
            Localization.Get("popup_reset_shop_confirm"),
            RewardType.Gem,
            refreshCost,
            string.Empty,
            ConfirmRefresh);
    }

    public void ConfirmRefresh()
    {
        // The gem balance is checked locally before the request, and the cost sent is the one for
        // the current refresh index.
        if (MainGameController.RunningGame.playerInfo.GemsAmount >= refreshCost)
        {
            Utility.showLoadingIndicator();
            // The nav bar blocker stays on until either callback runs, which keeps navigation off
            // during the request.
            NavBar.shardedNavBar.EnableBlocker();
            Hashtable param = new Hashtable();
            param.Add("store_id", storeSetting.storeID);
            param.Add("cost", refreshCost);
            var apiRequest = new APIRequest(APIPath.StoreRefreshItem, NetworkHandler.HTTP_METHOD_POST, param);
            APIRequester.Instance.SendAPIRequestWithResponse(apiRequest, (responseJSONNode) =>
            {
                NavBar.shardedNavBar.DisableBlocker();
                PopupAlert.ShowAlertMessage(Localization.Get("popup_reset_success"));
                // The response is a fresh store record, so SetupShop redraws the new item pool and
                // refresh count.
                SetupShop(responseJSONNode);
            }, (www, apiError) =>
            {
                Utility.hideHalfLoadingIndicator();
                NavBar.shardedNavBar.DisableBlocker();
                if (apiError.code == APIErrorCode._OPENING_TIME_EXPIRED)
                {
                    Start();
                }
            });
        }
        else
        {
            Utility.ShowAlertMessageBox(Localization.Get("guild_shop_refreshfail"), Localization.Get("popup_no_gem"), string.Empty, null, NGUIText.Alignment.Center);
        }
    }

    /// <summary>
    /// Returns the open store and sets the countdown label, or returns null if no store is open.
    /// With isTrigger set, the first triggered setting wins and its expiry is shown in yellow.
    /// Otherwise, the first non-triggered setting whose hour window contains the server hour wins,
    /// and the label shows its closing hour.
    /// </summary>
    public StoreSetting SetCurrentShop(bool isTrigger)
    {
        if (isTrigger)
        {
            foreach (var setting in ServerSettingManager.SharedManager.dict_StoreSetting)
            {
                if (setting.Value.triggered)
                {
                    resetTimeLabel.text = Utility.TimeString(setting.Value.expireTime, GameTime.ServerUnixForCountDown,true);
                    resetTimeLabel.color = new Color32(244, 254, 95, 255);
                    return setting.Value;
                }
            }
        }
        else
        {
            try
            {
                // Hours earlier than the start hour of the first non-triggered setting get 24
                // added, so windows past midnight still match. For example, with start 20 and a
                // duration of 480 minutes, 02:00 becomes hour 26, which falls inside 20 to 28.
                int currentHour = GameTime.ServerDateTimeForCountDown.Hour < ServerSettingManager.SharedManager.dict_StoreSetting.FindValue(x => !x.Value.triggered).startHour ?
                         GameTime.ServerDateTimeForCountDown.Hour + 24 : (GameTime.ServerDateTimeForCountDown.Hour);
                foreach (var setting in ServerSettingManager.SharedManager.dict_StoreSetting)
                {
                    // duration is in minutes and integer-divided to whole hours, so 90 minutes
                    // counts as one hour.
                    if (!setting.Value.triggered && currentHour >= setting.Value.startHour && currentHour < setting.Value.startHour + (setting.Value.duration / 60))
                    {
                        // The closing hour wraps past midnight: 20 + 8 = 28 is shown as "04:00".
                        resetTimeLabel.text = ((setting.Value.startHour + (setting.Value.duration / 60)) % 24).ToString("00") + ":00";
                        return setting.Value;
                    }
                }
            }
            catch
            {
                // Any exception in the lookup makes the method return null, which Start treats as
                // no store open.
                return null;
            }
        }
        return null;
    }

    public void SaveLastInTime()
    {
        // Only the regular store records the visit time in PlayerPrefs under "StoreLastTime" and
        // hides the nav bar's monthly notice icon.
        if (!isSecretShop)
        {
            PlayerPrefs.SetInt("StoreLastTime", (int)GameTime.ServerUnixForCountDown);
            PlayerPrefs.Save();
            NavBar.shardedNavBar.monthlyGetNoticeIcon.gameObject.SetActive(false);
        }
    }
}
