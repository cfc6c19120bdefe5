/*
 * Runs an in-app purchase as a coroutine. It asks the base class to create a server transaction,
 * saves that transaction's id and item details in PlayerPrefs, and hands payment to the QuasaRiaDK
 * SDK. It then polls each frame until purchaseCallback or PurchaseError clears waitQuasaRia. On
 * error the transaction is cancelled on the server; otherwise CollectItem asks the server to
 * deliver the item, retrying while the server says so. The saved keys let Restore finish a
 * purchase left open, and are deleted once a flow ends.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Text;
using System.Collections.Generic;
using SimpleJSON;
public class QuasaRiaPay : PayKit
{
    /// <summary>
    /// Created lazily on first access and kept across scene loads. An existing "QuasaRiaPay" object
    /// is reused.
    /// </summary>
    static private QuasaRiaPay _instance;
    public static QuasaRiaPay Instance
    {
        get
        {
            if (_instance == null)
            {
                // Create parent object
                GameObject parent = GameObject.Find("QuasaRiaPay") ?? new GameObject("QuasaRiaPay");

                GameObject.DontDestroyOnLoad(parent);

                // Make sure it has singleton component
                _instance = parent.AddMissingComponent<QuasaRiaPay>();
            }
            return _instance;
        }
    }

    [Header("- RunTime -")]
    public bool isCalling = false;
    /// <summary>
    /// Reset by Pay and set only by PurchaseError; read after the wait loop to choose between
    /// cancelling and collecting.
    /// </summary>
    public bool hasError = false;
    /// <summary>
    /// Set true just before Pay. LetsGo spins while it is true, and only purchaseCallback and
    /// PurchaseError set it false, so if neither is called the purchase coroutine never moves on.
    /// </summary>
    public bool waitQuasaRia;

    [Header("- QuasaRiaPay Callback data -")]
    public string productId = string.Empty;
    /// <summary>
    /// Server transaction id from the create response. It is passed to the SDK as mobileTrans and
    /// to the collect and cancel requests, and cleared when a flow ends.
    /// </summary>
    public string out_trade_no = string.Empty;
    public string errorMsg = string.Empty;

    public void SetTransactionId(string transactionId)
    {
        out_trade_no = transactionId;
    }

    public void EnableBlock()
    {
        if (NavBar.shardedNavBar != null)
        {
            NavBar.shardedNavBar.EnableBlocker();
        }
    }

    public void DisableBlock()
    {
        if (NavBar.shardedNavBar != null)
        {
            NavBar.shardedNavBar.DisableBlocker();
        }
    }

    protected override IEnumerator LetsGo<T>(T item, Action<JSONNode> success, Action fail = null)
    {
        Utility.showLoadingIndicator(false, 0.5f);
        EnableBlock();
        productId = item.productId;
        bool createSuccess = false;
        // For cash items the success delegate only records the transaction id and sets
        // createSuccess. Non-cash items finish here with the success callback and popup, so
        // createSuccess stays false and the coroutine stops after removing the blocker.
        yield return StartCoroutine(base.LetsGo(item, delegate (JSONNode responseNode)
        {
            if (item.isPayCash)
            {
                SetTransactionId(responseNode["transaction_id"].Value);
                createSuccess = true;
            }
            else
            {
                if(success != null)
                    success(responseNode);
                Utility.ShowAlertMessageBox(Localization.Get("notice"),
                    Localization.Get("purchaseSuccess"),
                    string.Empty,
                    null,
                    NGUIText.Alignment.Center,
                    0);
            }
        },
        delegate
        {
            if (fail != null)
                fail();
            Utility.hideHalfLoadingIndicator();
        }));

        if (!createSuccess)
        {
            DisableBlock();
            yield break;
        }
        // Saved before the SDK call so that an interrupted payment still leaves Restore the
        // transaction id it needs.
        PlayerPrefs.SetString("transaction_id", out_trade_no);
        // Type codes are 1 by default, 2 for a pack and 5 for a subscription; CollectItem uses the
        // same mapping.
        var itemType = 1;
        if (item is PayPack)
            itemType = 2;
        else if (item is PaySubscribe)
            itemType = 5;
        PlayerPrefs.SetInt("product_type", itemType);
        PlayerPrefs.SetInt("product_setting_id", item.id);
        PlayerPrefs.Save();
        Utility.showLoadingIndicator(false, 0.5f);
        var uid = MainGameController.RunningGame.playerInfo.UserID;
        var serverPrefix = MainGameController.RunningGame.playerInfo.ServerPrefix;
        var isPack = item is PayPack;
        var time = GameTime.ServerTime.ToString("MMddhhmmss");
        // With uid 42, a pack, item id 7 and time 0315093012, tradeId is "42-1-7-0315093012". It
        // is used only for the GA analytics calls.
        string tradeId = string.Format("{0}-{1}-{2}-{3}", uid, isPack ? "1" : "0", item.id, time);
        isCalling = true;
        waitQuasaRia = true;
        GA.PayRequest(tradeId, item.name, item.price, "USD", item.price, "QuasaRiaPay");
        Pay(item.productId, serverPrefix, uid, out_trade_no, item.adjustTrackToken, item.adjustPrice);
        while (waitQuasaRia)
        {
            yield return null;
        }
        Utility.showLoadingIndicator(false, 0.5f);
        if (hasError)
        {
            Hashtable cancelParas = new Hashtable();
            cancelParas.Add("transaction_id", out_trade_no);
            cancelParas.Add("reason", errorMsg);
            // Both the answer and the failure of the cancel request call fail and remove the
            // blocker, so the caller sees fail either way.
            APIRequest.APICall(APIPath.CancelTransaction, NetworkHandler.HTTP_METHOD_POST, cancelParas, delegate (JSONNode response)
            {
                Utility.hideHalfLoadingIndicator();
                if (fail != null)
                    fail();
                DisableBlock();
            },
            delegate
            {
                Utility.hideHalfLoadingIndicator();
                if (fail != null)
                    fail();
                DisableBlock();
            });   
        }
        else
        {
            GA.PaySuccess(tradeId);
            QuasaRiaDK.instance.UnlockAchievement(QuasaRiaDK.achievement_PayFirst);

            yield return StartCoroutine(CollectItem(item, true, success, fail));
        }
        // This cleanup runs right after the cancel request is sent, without waiting for its
        // answer, as well as after collection.
        isCalling = false;
        co = null;
        out_trade_no = string.Empty;

        PlayerPrefs.DeleteKey("transaction_id");
        PlayerPrefs.DeleteKey("product_type");
        PlayerPrefs.DeleteKey("product_setting_id");
        PlayerPrefs.Save();
    }

    public void Pay(string productId, string serverId, string uid, string mobileTrans, string adjustTrackToken, double price)
    {
        isCalling = true;
        // Clearing hasError here keeps an earlier purchase's error from deciding this one.
        hasError = false;
        QuasaRiaDK.instance.IabPayExternalTrack(productId, serverId, uid, mobileTrans, adjustTrackToken, price);
    }

    /// <summary>
    /// Asks the server to deliver the item for out_trade_no. It runs up to three attempts with a 2
    /// second pause between retries, then hides the loading indicator and removes the blocker. It
    /// is shared by LetsGo, which shows a popup, and Restore, which does not.
    /// </summary>
    public IEnumerator CollectItem(Payable item, bool showPopup, Action<JSONNode> success, Action fail = null)
    {
        Utility.showLoadingIndicator(false, 0.5f);
        Hashtable paras = new Hashtable();
        paras.Add("transaction_id", out_trade_no);
        paras.Add("purchase_type", "1");

        bool wait = true;
        bool needRetry = true;
        int maxRetry = 3;
        var delayRetry = new WaitForSeconds(2f);
        JSONNode node = null;

        var purchaseEvent = new Dictionary<string, string>();
        purchaseEvent.Add("af_currency", "USD");
        purchaseEvent.Add("af_revenue", item.adjustPrice.ToString());
        purchaseEvent.Add("af_quantity", "1");
        string itemType = "1";
        if (item is PayPack)
            itemType = "2";
        else if (item is PaySubscribe)
            itemType = "5";
        purchaseEvent.Add("af_content_type", itemType);
        purchaseEvent.Add ("af_content_id", itemType + "-" + item.id);
        // The loop continues only while the server asks for a retry and attempts remain. If all
        // three answers ask for a retry, the loop ends without calling success or fail.
        while (needRetry && maxRetry > 0)
        {
            maxRetry--;
            wait = true;

            APIRequest apiRequest = new APIRequest(APIPath.CollectTransaction, NetworkHandler.HTTP_METHOD_POST, paras);
            apiRequest.dontShowDataOutOfSync = true;
            APIRequester.Instance.SendAPIRequestWithResponse(apiRequest, delegate (JSONNode response)
            {
                // A retry is requested only when the "retry" field is present and exactly "1"; any
                // other answer counts as delivered.
                needRetry = response["retry"] != null && response["retry"].Value.Equals("1");
                wait = false;
                if (!needRetry)
                {
                    node = response;
                    // After delivery the item price is added to the current top-up event score,
                    // but only when its record has a current_score field.
                    WelfareEventData topupEvent = MainGameController.RunningGame.currentTopupEvent;
                    if (topupEvent.record != null && topupEvent.record["current_score"] != null)
                    {
                        topupEvent.record["current_score"].Value = (topupEvent.record["current_score"].AsFloat + item.price).ToString();
                    }
                    MainGameController.UpdateSingleSingleConsumerEventRecord(item.price);
                    if (success != null)
                        success(response);
                    if (showPopup)
                        Utility.ShowAlertMessageBox(Localization.Get("notice"),
                            Localization.Get("purchaseSuccess"),
                            string.Empty,
                            null,
                            NGUIText.Alignment.Center,
                            0);
                }
            }, delegate (WWW www, APIError error)
            {
                // Setting maxRetry to 0 stops the loop. Because needRetry keeps its previous
                // value, the 2 second pause may still run once before the loop exits.
                node = null;
                wait = false;
                maxRetry = 0;
                if (fail != null)
                    fail();
            },
            delegate (JSONNode modifyResponse)
            {
                // needRetry is left unchanged, so on an earlier attempt the loop tries again after
                // the pause; fail is called only on the last attempt.
                wait = false;
                if (maxRetry <= 0 && fail != null)
                    fail();
            }, 10f);

            while (wait)
            {
                yield return null;
            }

            if (needRetry)
            {
                yield return delayRetry;
            }
        }
        Utility.hideHalfLoadingIndicator();
        yield return new WaitForEndOfFrame();
        DisableBlock();
    }

    public void purchaseCallback(string resultInfo)
    {
        // Only the first comma-separated field is used, and it replaces the productId set when the
        // purchase started.
        var array = resultInfo.Split(',');
        productId = array[0];
        waitQuasaRia = false;
    }

    public void PurchaseError(string Param)
    {
        errorMsg = Param;
        waitQuasaRia = false;
        hasError = true;
    }

    protected override void SetParams<T>(Hashtable paras, T item)
    {
        base.SetParams(paras, item);
        // Sends the product id recorded at the start of LetsGo along with the base parameters.
        paras.Add("product_id", productId);
    }

    public override void Restore(Action restoreCallBack)
    {
        base.Restore(restoreCallBack);
        // Clears the saved transaction state before handing control back, whichever way the
        // restore ends.
        Action callBack = delegate
        {
            out_trade_no = string.Empty;
            PlayerPrefs.DeleteKey("transaction_id");
            PlayerPrefs.DeleteKey("product_type");
            PlayerPrefs.DeleteKey("product_setting_id");
            PlayerPrefs.Save();
            restoreCallBack();
        };

        if (restoreItem == null)
        {
            callBack();
        }
        else
        {
            // Reloads the transaction id saved before the SDK call, so CollectItem claims the
            // purchase that was left open.
            out_trade_no = PlayerPrefs.GetString("transaction_id");
            StartCoroutine(CollectItem(restoreItem, false, delegate (JSONNode responseNode)
            {
                callBack();
            },
            delegate
            {
                callBack();
            }));
        }
    }
}
