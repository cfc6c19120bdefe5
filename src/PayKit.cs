/*
 * Defines the purchasable item types and the base flow that reports a payment to the game server.
 * PayForIt starts LetsGo on the shared instance only when no purchase is running, which it tracks
 * through co. LetsGo sends the item's API call with parameters from SetParams, then either shows a
 * notice and calls success or calls fail. Subclasses such as AliPay override LetsGo to take the
 * payment first and SetParams to add transaction data. Restore rebuilds an unfinished purchase
 * from PlayerPrefs into restoreItem, using the server mall settings.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

[Serializable]
public class PayGems : Payable {
	public int gems = 1;
	public int bonus;
	/// <summary>
	/// Each subclass names the server endpoint its purchase is reported to.
	/// </summary>
	public override string API { get { return APIPath.PurchaseGem; } }
}
[Serializable]
public class PayPack : Payable {
	public override string API { get { return APIPath.PurchasePackage; } }
}
[Serializable]
public class PaySubscribe : Payable {
	public override string API { get { return APIPath.PurchaseSubscribe; } }
}
[Serializable]
public abstract class Payable {
	public int id;				// 道具ID
	public string productId = string.Empty;
	public string adjustTrackToken = string.Empty;
	public string name = string.Empty; 
	public string desc = string.Empty; 
	public float price = 8f;	// 道具價錢
	public double adjustPrice;
	public string transaction = string.Empty; 
	public int currencyType; 
	public bool isPayCash;

	public abstract string API { get; } // 各道具對應 API
}

abstract public class PayKit : MonoBehaviour {
	public enum Payment { Cancel, GooglePlay, AppleAppStore, OneStore }
	protected Coroutine co;
	public Payable restoreItem;
	public bool showPopup = true;
	
	/// <summary>
	/// Returns QuasaRiaPay.Instance, so PayForIt and GetInstance use that instance.
	/// </summary>
	public static PayKit Instance { get { return QuasaRiaPay.Instance; } }
	
	public static PayKit GetInstance () { return Instance; }

	public static void PayForIt<T> (T item, Action<JSONNode> success, Action fail = null, bool showPopup = true) where T : Payable {
		var pk = Instance;
		// A call made while a purchase is running is ignored, and fail is not called.
		if (pk != null && pk.co == null) {
			pk.showPopup = showPopup;
			// Clears any transaction left from an earlier purchase made with the same item object.
			item.transaction = string.Empty;
			pk.co = pk.StartCoroutine (pk.LetsGo (item, success, fail));
		}
	}

	protected virtual IEnumerator LetsGo<T> (T item, Action<JSONNode> success, Action fail = null) where T : Payable {
		var wait = true;
		// Waits one second before the first request.
		yield return new WaitForSeconds(1f);
		var needRetry = true;
		// With maxRetry at 1, the loop runs once: maxRetry drops to 0, a reply with retry "1"
		// waits two seconds, the loop exits, and node stays null, so fail is called.
		var maxRetry = 1;
		var delayRetry = new WaitForSeconds(2f);
		JSONNode node = null;
		
		var paras = new Hashtable();
		SetParams(paras, item);
		while (needRetry && maxRetry > 0) {
			maxRetry--;
			wait = true;
			APIRequest.APICall(	item.API, NetworkHandler.HTTP_METHOD_POST, paras,
				(response) => {
					// needRetry is true only when the reply's retry field is "1"; any other reply
					// is kept as the result.
					needRetry = (response["retry"] != null && response["retry"].Value.Equals("1"));
					node = !needRetry ? response : null;
					wait = false;
				},
				() => {
					node = null;
					wait = false;
					// A network failure ends the loop at once, without waiting.
					maxRetry = 0;
				}
			);
			while(wait) { yield return null; }
			if (needRetry) { yield return delayRetry; }
		}

		if (node != null) {
			if (showPopup) { Utility.ShowAlertMessageBox (Localization.Get ("notice"), Localization.Get ("purchaseSuccess"), string.Empty, null, NGUIText.Alignment.Center, 0); }
			if (success != null)
				success (node);
		} else if (fail != null) { fail(); }
		// Cleared on both the success and failure paths so a new purchase can start.
		co = null;
		Utility.hideHalfLoadingIndicator ();
	}

	protected virtual void SetParams<T> (Hashtable paras, T item) where T : Payable {
		paras["id"] = item.id; 
	}
	public virtual void Restore(Action restoreCallBack) {
		// A transaction_id key marks a purchase to rebuild; restoreCallBack runs only when that
		// key is absent, not after a rebuild.
		if (PlayerPrefs.HasKey("transaction_id")) {
			int itemType = PlayerPrefs.GetInt("product_type");
			int settingID = PlayerPrefs.GetInt("product_setting_id");
			SetRestoreItem (itemType, settingID);
		} else
			restoreCallBack ();
	}
	public void SetRestoreItem(int itemType, int settingID) {
		// Item types 1, 2 and 5 select gem, package and subscription settings; any other type, or
		// a setting id missing from its dictionary, leaves restoreItem unchanged.
		switch (itemType) {
		case 1:		// Gem
			MallItemSetting __D1 = ServerSettingManager.SharedManager.dict_MallItemSetting.ContainsKey (settingID) ? ServerSettingManager.SharedManager.dict_MallItemSetting [settingID] : null;
			if ( __D1 != null ) 
			{
				// Gem items get no name here, unlike packages and subscriptions.
				restoreItem = new PayGems {
					id = __D1.id, 
					price = __D1.price,
					gems = __D1.gems,
					productId = __D1.productId,
					adjustTrackToken = __D1.adjustToken,
					adjustPrice = __D1.adjustPrice,
					isPayCash = true,
					currencyType = __D1.currencyType
				};
			}
			break;

		case 2:		// Package
			MallPackageSetting __D2 = ServerSettingManager.SharedManager.dict_MallPackageSetting.ContainsKey (settingID) ? ServerSettingManager.SharedManager.dict_MallPackageSetting [settingID] : null;
			if ( __D2 != null ) 
			{
				restoreItem = new PayPack {
					id = __D2.id,
					name = __D2.name,
					price = __D2.price,
					productId = __D2.productId,
					adjustTrackToken = __D2.adjustToken,
					adjustPrice = __D2.adjustPrice,
					isPayCash = true,
					currencyType = __D2.currencyType
				};
			}
			break;

		case 5:		// Subscribe
			MallSubscribeSetting __D3 = ServerSettingManager.SharedManager.dict_MallSubscribeSetting.ContainsKey (settingID) ? ServerSettingManager.SharedManager.dict_MallSubscribeSetting [settingID] : null;
			if ( __D3 != null ) 
			{
				restoreItem = new PaySubscribe {
					id = __D3.id,
					name = __D3.name,
					price = __D3.price,
					productId = __D3.productId,
					adjustTrackToken = __D3.adjustToken,
					adjustPrice = __D3.adjustPrice,
					isPayCash = true,
					currencyType = __D3.currencyType
				};
			}
			break;

		}
	}
}
