using System;
using System.Collections.Generic;
using System.Collections;
using SimpleJSON;

/// <summary>The carnival event; the login loads its purchase record while it is open.</summary>
public partial class CarnivalManager
{
    static CarnivalManager _instance;
    public static CarnivalManager instance { get { return _instance ?? (_instance = new CarnivalManager()); } }

    /// <summary>When the event ends (server Unix seconds); 0 when no event was announced.</summary>
    public long endTime;
    public JSONNode purchaseRecord;

    public bool IsOpen()
    {
        return endTime > Utility.CurrentUnixTime(false, true);
    }

    public void GetPurchaseRecord()
    {
        APIRequest.APICall(APIPath.GetCarnivalPurchaseRecord, NetworkHandler.HTTP_METHOD_GET, new Hashtable(), (json) => purchaseRecord = json);
    }

	/// <summary>The carnival's setting: its currency and its shop's products (null until loaded).</summary>
	public CarnivalSetting setting;
	/// <summary>The carnival currency the player holds.</summary>
	public int currency;
	/// <summary>Runs after a purchase of the shop succeeded (the shop page redraws).</summary>
	public Action successPurchaseCallBack;

	ShopItemData buying;

	/// <summary>Loads the carnival's setting, then the player's purchases and currency (purchaseRecord); onDone runs after both.</summary>
	public void GetSetting(Action onDone)
	{
		APIRequest.APICall(APIPath.GetCarnivalSetting, NetworkHandler.HTTP_METHOD_GET, new Hashtable(), (json) =>
		{
			setting = new CarnivalSetting(json);
			APIRequest.APICall(APIPath.GetCarnivalPurchaseRecord, NetworkHandler.HTTP_METHOD_GET, new Hashtable(), (record) =>
			{
				purchaseRecord = record;
				currency = record["currency"].AsInt;
				if (onDone != null) onDone();
			});
		});
	}

	/// <summary>The shop's products by id, with what is left of each limit after the player's purchases ({"record":{"ID":N}}).</summary>
	public Dictionary<int, CarnivalShopItem> GetShopDict()
	{
		Dictionary<int, CarnivalShopItem> dict = new Dictionary<int, CarnivalShopItem>();
		if (setting == null) return dict;
		foreach (JSONNode n in setting.products)
		{
			int bought = purchaseRecord != null ? purchaseRecord["record"][n["id"].Value].AsInt : 0;
			CarnivalShopItem item = new CarnivalShopItem(n, bought);
			dict[item.id] = item;
		}
		return dict;
	}

	/// <summary>A tap on a product: sold out says so; otherwise the amount dialog, then the purchase.</summary>
	public void OnProductClicked(ShopItemCell cell, ShopItemData data)
	{
		CarnivalShopItem item = (CarnivalShopItem)data.oriDataObject;
		if (item.limit > 0 && item.currentAmmount <= 0)
		{
			PopupAlert.ShowAlertMessage(Localization.Get("sellout"), 2f, "eb3b1e");
			return;
		}
		buying = data;
		int max = item.limit > 0 ? item.currentAmmount : Math.Max(1, currency / Math.Max(1, item.cost));
		Utility.ShowMultiPurchaseDialog(RewardType.GameCurrency, item.cost, item.item, max, Purchase, 0, 0, null);
	}

	void Purchase(int amount)
	{
		ShopItemData data = buying;
		CarnivalShopItem item = (CarnivalShopItem)data.oriDataObject;
		Hashtable param = new Hashtable();
		param["id"] = item.id;
		param["amount"] = amount;
		Utility.showLoadingIndicator();
		APIRequest.APICall(APIPath.CarnivalPurchase, NetworkHandler.HTTP_METHOD_POST, param, (json) =>
		{
			Utility.hideHalfLoadingIndicator();
			currency = json["currency"].AsInt;
			purchaseRecord["record"][item.id.ToString()].AsInt = json["bought"].AsInt;
			if (item.limit > 0) data.currentAmount = item.currentAmmount = item.limit - json["bought"].AsInt;
			PopupAlert.ShowAlertMessage(Localization.Get("popup_exchange_success"));
			if (successPurchaseCallBack != null) successPurchaseCallBack();
		}, () => Utility.hideHalfLoadingIndicator());
	}
}
