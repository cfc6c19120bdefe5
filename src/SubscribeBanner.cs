/*
 * Drives the monthly subscription banner. Setup loads the subscription setting, builds the payment
 * item and price label, then calls Refresh. Refresh decides from the player's record whether to
 * show the buy button or the claim button, and how many days remain. Purchase pays through PayKit
 * and CollectItem claims the daily reward through the API; both re-fetch the record and call
 * Refresh, and both show rewards in boxPopup. isPurchase and isCollect block repeated taps while a
 * request is pending.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class SubscribeBanner : MonoBehaviour
{
    public UIButton mothlyBuyButton;
    public UIButton mothlyGetButton;
    public UILabel getButtonLabel;
    public UILabel priceLabel;
    public MallSubscribeSetting setting;
    public PaySubscribe payItem;
    public bool isPurchase;
    public bool isCollect;
    public GameObject boxPopup;
    public GameObject monthlyGetNotice;
    public UILabel remainLabel;

    public void Setup(int monthlyCardID)
    {
        // setting must be assigned before Refresh, Purchase or CollectItem run, since all of them
        // read it.
        setting = ServerSettingManager.SharedManager.dict_MallSubscribeSetting[monthlyCardID];
        if (setting == null)
        {
            mothlyBuyButton.gameObject.SetActive(false);
            mothlyGetButton.gameObject.SetActive(false);
            return;
        }

        payItem = new PaySubscribe() {
            id = setting.id,
            name = setting.name,
            price = setting.price,
            productId = setting.productId,
            adjustTrackToken = setting.adjustToken,
            adjustPrice = setting.adjustPrice, 
            isPayCash = true, 
            currencyType = setting.currencyType
        };

        // The SDK's store price string is used when the SDK lists the product; otherwise the
        // configured price gets Converter's currency prefix.
        if (QuasaRiaDK.instance != null && QuasaRiaDK.instance.ProductDict.ContainsKey(setting.productId))
        {
            priceLabel.text = QuasaRiaDK.instance.ProductDict[setting.productId].price;
        }
        else
        {
            priceLabel.text = Converter.GetCurrency() + setting.price;
        }

        Refresh();
    }

    public void Refresh()
    {
        // Records are keyed by the subscription ID as a string; with no record, "--" days is
        // shown.
        SubscribeRecord record = MainGameController.RunningGame.subscribeRecord.ContainsKey(setting.id.ToString()) ? MainGameController.RunningGame.subscribeRecord[setting.id.ToString()] : null; 
        if (record != null)
        {
            long currentUnixTime = Utility.CurrentUnixTime();
            // The buy button shows when the record belongs to another subscription or has expired;
            // otherwise the claim button shows.
            bool showBuyBtn = record.id != setting.id || record.expireTime < currentUnixTime;
            mothlyBuyButton.gameObject.SetActive(showBuyBtn);
            mothlyGetButton.gameObject.SetActive(!showBuyBtn);
            if (!showBuyBtn)
            {
                DateTime lastCollectTime = Utility.UnixtimeToDateTime(record.lastCollectedTime);
                DateTime currentTime = Utility.UnixtimeToDateTime(currentUnixTime);
                DateTime expireTime = Utility.UnixtimeToDateTime(record.expireTime);

                // A claim opens once the day changes. Last claimed 31 March with today 1 April
                // differs by month; last claimed 5 April with today 6 April has an earlier day.
                // Only month and day are compared.
                bool canGet = lastCollectTime.Month != currentTime.Month ||
                               (lastCollectTime.Month == currentTime.Month && lastCollectTime.Day < currentTime.Day);

                getButtonLabel.text = canGet ? Localization.Get("claim") : Localization.Get("claimedAlready");
                if (monthlyGetNotice != null)
                {
                    monthlyGetNotice.SetActive(canGet);
                }

                // The nav bar notice mirrors the same canGet value.
                NavBar.shardedNavBar.ShowShopMonthlyRewardNotice(canGet);
                mothlyGetButton.isEnabled = canGet;
                mothlyGetButton.SetState(canGet ? UIButtonColor.State.Normal : UIButtonColor.State.Disabled, false);

                // 剩餘日數
                int remainDay = (expireTime.Date - currentTime).Days;
                // The expiry date at midnight minus the current time is truncated to whole days:
                // expiry on the 10th with now the 8th at 15:00 gives 1 day 9 hours, shown as 1.
                remainLabel.text = Localization.Get("remain") + remainDay + Localization.Get("day");
            }
            else
            {
                remainLabel.text = Localization.Get("remain") + "--" + Localization.Get("day");
            }
        }
        else
        {
            remainLabel.text = Localization.Get("remain") + "--" + Localization.Get("day");
        }
    }

    public void Purchase()
    {
        SoundManger.PlaySound(SoundManger.SoundEffectType.btn_nonFooter);
        if (payItem != null && !isPurchase)
        {
            // Set before paying and cleared by both the success and failure callbacks, so a second
            // tap cannot start another payment.
            isPurchase = true;
            PayKit.PayForIt<PaySubscribe>(payItem, (response) =>
            {
                // 刷新本月購買狀態
                MainGameController.GetUserSubscriptionRecord(() =>
                {
                    Refresh();
                });

                // 刷新信箱
                MainSceneController.GetMails();

                isPurchase = false;

                var go = CommonMethod.ShowPopUpPage(boxPopup);

                if (go != null)
                {
                    Dictionary<string, RewardData> rewardDic = new Dictionary<string, RewardData>(); 
                    // Daily and bonus rewards are merged by asset ID so the popup shows one entry
                    // per asset: 100 of an asset daily plus 300 as bonus shows as 400.
                    foreach(var item in setting.dailyReward)
                    {
                        if (rewardDic.ContainsKey(item.AssetId))
                        {
                            rewardDic[item.AssetId].Value += item.Value;
                        }
                        else
                        {
                            rewardDic[item.AssetId] = item;
                        }
                    }
                    foreach (var item in setting.bonusReward)
                    {
                        if (rewardDic.ContainsKey(item.AssetId))
                        {
                            rewardDic[item.AssetId].Value += item.Value;
                        }
                        else
                        {
                            rewardDic[item.AssetId] = item;
                        }
                    }

                    GachaBoxPopup gachaBox = go.GetComponent<GachaBoxPopup>();
                    gachaBox.InitPage();
                    gachaBox.SetRewards(rewardDic.Values.ToList(), false);
                    PopupAlert.ShowAlertMessage(Localization.Get("popup_collect_success"));
                }

                // 查詢禮包購買成長計畫
                if (!MainGameController.CheckFirstPurchasePackageRecord() && !MainGameController.CheckFirstPurchasePackageRecord())
                {
                    var req = new APIRequest(APIPath.GetUserPackageRecord, NetworkHandler.HTTP_METHOD_GET);
                    req.isBackground = true;
                    // Sent in the background with no response handler here.
                    APIRequester.Instance.SendAPIRequestWithResponse(req, null);
                }
            }, () => { isPurchase = false; }, false);
        }
    }


    public void CollectItem()
    {
        // isCollect blocks a second claim until the request returns, whether it succeeds or fails.
        if (isCollect) return;
        isCollect = true;
        var param = new Hashtable();
        param.Add("id", setting.id);

        var req = new APIRequest(APIPath.CollectSubscriptionReward, NetworkHandler.HTTP_METHOD_POST, param);
        
        Utility.showLoadingIndicator();
        APIRequester.Instance.SendAPIRequestWithResponse(req, (responseJSONNode) =>
        {
            // After a claim, the mail counter is refreshed and the record is re-fetched before
            // Refresh updates the buttons.
            MainSceneController.Instance.ForeceSetRefreshMailCounter();
            MainGameController.GetUserSubscriptionRecord(() =>
            {
                Refresh();
            });
            isCollect = false;
            Utility.hideHalfLoadingIndicator();
            ShowPopUp(responseJSONNode);
        }, (www, apiError) =>
        {
            isCollect = false;
            Utility.hideHalfLoadingIndicator();
        });
    }

    public void ShowPopUp(SimpleJSON.JSONNode response)
    {
		SoundManger.PlaySound(SoundManger.SoundEffectType.reward_getAll);
        var go = CommonMethod.ShowPopUpPage(boxPopup);
        if (go != null)
        {
            GachaBoxPopup gachaBox = go.GetComponent<GachaBoxPopup>();
            gachaBox.InitPage();
            // Rewards are read from the response's "rewards" field. Refresh runs here as well,
            // separately from the one queued after the record re-fetch.
            gachaBox.SetRewards(response, "rewards", false);
            Refresh();
        }
    }
}
