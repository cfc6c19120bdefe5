/*
 * Loads the tower shop from the server, shows each item's remaining stock and the player's tower
 * points, and buys the item the player taps. SetupPage must run first, because it fills towerPoint
 * and items, and it hands those same ShopItemData objects to shopCellGroup. OnProductClicked
 * stores the tapped item in current and checks stock and points locally. It then opens a confirm
 * dialog that calls Purchase. Purchase posts that item's gift_id, updates towerPoint and current's
 * remaining count in place, and redraws.
 */
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

/// <summary>
/// The tower's shop: items priced in tower points, each with a stock (pvp_tower/shop: {point, items:
/// [{gift_id, asset_type, asset_id, value, price, limit, bought}]}); buying takes the points.
/// </summary>
public class PVPTowerShopPage : PageControllerBase
{
	public ShopCellGroup shopCellGroup;
	public UILabel pointLabel;

	/// <summary>
	/// Holds the points as the server last reported them. The local checks in OnProductClicked
	/// compare against this value, and every server answer overwrites it.
	/// </summary>
	public int towerPoint;
	public readonly List<ShopItemData> items = new List<ShopItemData>();
	/// <summary>
	/// Set on every tap, even one refused for stock or points. Purchase acts on whatever this holds
	/// when the dialog confirms.
	/// </summary>
	ShopItemData current;

	public override void pageSignature()
	{
		signature = PageSignature.PVPTowerShop;
	}

	public IEnumerator SetupPage()
	{
		Utility.showLoadingIndicator(false, 0);
		APIRequest.APICall(APIPath.PVPTower_ShopList, NetworkHandler.HTTP_METHOD_GET, null, json =>
		{
			Utility.hideHalfLoadingIndicator();
			towerPoint = json["point"].AsInt;
			items.Clear();
			foreach (JSONNode n in json["items"].AsArray)
			{
				ShopItemData item = new ShopItemData(n);
				// Remaining stock is the limit minus past purchases, so a limit of 3 with 1 bought
				// leaves 2. A value of 0 or less reads as sold out in OnProductClicked.
				item.currentAmount = item.limit - n["bought"].AsInt;
				items.Add(item);
			}
			// The cells get the same objects as items, so a later change to currentAmount shows
			// after RefreshDisplay without building a new list.
			shopCellGroup.Setup(new List<object>(items.ConvertAll(x => (object)x)), OnProductClicked);
			pointLabel.text = towerPoint.ToString();
		}, Utility.hideHalfLoadingIndicator);
		yield return APIRequester.WaitAPIFinish();
	}

	public override void TitleBarBeforeIn()
	{
		Title = Localization.Get("PVPTower_Shop");
		base.TitleBarBeforeIn();
	}

	public override void didAppear()
	{
		base.didAppear();
		if (MainGameController.RunningGame.RestorePageAction.PageId == RestorePageId.PVP_Tower_Shop)
			MainGameController.RunningGame.RestorePageActionEnd();
	}

	public void OnProductClicked(ShopItemCell cell, ShopItemData data)
	{
		current = data;
		if (data.currentAmount <= 0)
		{
			PopupAlert.ShowAlertMessage(Localization.Get("sellout"), 2f, "eb3b1e");
			return;
		}
		// The cast truncates any fractional price before the comparison.
		if (towerPoint < (int)data.price)
		{
			PopupAlert.ShowAlertMessage(Localization.Get("notEnough"), 2f, "eb3b1e");
			return;
		}
		Utility.ShowConfirmDialog(Localization.Get("notice"), Converter.GetAssetName(data.rewardData.RewardType, data.rewardData.AssetId) + " x" + data.rewardData.Value, Purchase, null);
	}

	void Purchase()
	{
		Hashtable param = new Hashtable();
		// The gift_id is read back from the JSON node the item was built from, through
		// oriDataObject.
		param.Add("gift_id", ((JSONNode)current.oriDataObject)["gift_id"].Value);
		Utility.showLoadingIndicator(false, 0.5f);
		APIRequest.APICall(APIPath.PVPTower_ShopPurchase, NetworkHandler.HTTP_METHOD_POST, param, json =>
		{
			Utility.hideHalfLoadingIndicator();
			// The point total comes from the server's answer. The stock is decremented locally for
			// the one purchase just made rather than reloaded.
			towerPoint = json["point"].AsInt;
			current.currentAmount--;
			pointLabel.text = towerPoint.ToString();
			shopCellGroup.RefreshDisplay();
			PopupAlert.ShowAlertMessage(Localization.Get("popup_exchange_success"), 2f, "FFFFFFFF");
		}, Utility.hideHalfLoadingIndicator);
	}
}
