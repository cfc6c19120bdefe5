using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;

/// <summary>
/// The wheel shop's page (MainPageController.OpenWheelShopPage, from a redirect): the running wheel's packs of
/// wheel coins for gems, each with what the player bought of it (WheelService.QueryUserPurchaseRecord) against its
/// limit, and the player's wheel coins; a tap on a pack confirms its gems and buys it (WheelService.PurchaseToken).
/// </summary>
public class WheelShopPage : PageControllerBase
{
	public ShopCellGroup shopCellGroup;
	public UILabel coinLabel;

	WheelEventSetting wheel;
	ShopItemData current;

	// the wheel's pages share the wheel's signature
	public override void pageSignature()
	{
		signature = PageSignature.WheelPage;
	}

	public override void Awake()
	{
		base.Awake();
		destroyWhenPop = true;
	}

	public override void didAppear()
	{
		base.didAppear();
		wheel = WheelEventManager.Instance.GetCurrentEvent();
		WheelService.instance.QueryUserRecord(wheel.type).Subscribe(r => ShowCoins(), e => Debug.Log(e.Message));
		WheelService.instance.QueryUserPurchaseRecord(wheel.id).Subscribe(ShowPacks, e => Debug.Log(e.Message));
	}

	void ShowCoins()
	{
		if (coinLabel != null) coinLabel.text = WheelEventHelper.GetUserRecord(wheel.type).coin.ToString();
	}

	// a pack's stock is its limit less what the player bought of it (no limit: no stock shown)
	void ShowPacks(Dictionary<string, int> bought)
	{
		List<object> packs = wheel.shop.Select(p =>
		{
			int count;
			bought.TryGetValue(p.id, out count);
			RewardData coins = new RewardData(RewardType.Wheel_Coin, string.Empty, p.amount);
			return (object)new ShopItemData(p, coins, ShopItemData.ItemPayment.Gem, p.cost, p.limit - count, p.limit, string.Empty, Converter.GetAssetName(RewardType.Wheel_Coin, string.Empty) + " x" + p.amount);
		}).ToList();
		shopCellGroup.Setup(packs, OnPackClicked);
	}

	public void OnPackClicked(ShopItemCell cell, ShopItemData data)
	{
		if (data.limit > 0 && data.currentAmount <= 0)
		{
			PopupAlert.ShowAlertMessage(Localization.Get("sellout"), 2f, "eb3b1e");
			return;
		}
		current = data;
		Utility.ShowConfirmPurchaseDialog(Localization.Get("wheelShop"), data.name, RewardType.Gem, (int)data.price, string.Empty, Purchase);
	}

	void Purchase()
	{
		ShopItemData data = current;
		WheelShopSetting pack = (WheelShopSetting)data.oriDataObject;
		Utility.showLoadingIndicator();
		WheelService.instance.PurchaseToken(wheel.type, pack.amount, pack.cost).Subscribe(record =>
		{
			Utility.hideHalfLoadingIndicator();
			WheelEventHelper.GetUserRecord(wheel.type).Update(record);
			Dictionary<string, int> bought = WheelEventManager.Instance.UserPurchaseRecord[wheel.id];
			int count;
			bought.TryGetValue(pack.id, out count);
			WheelEventManager.Instance.UpdatePurchaseRecord(wheel.id, pack.id, count + 1);
			ShowCoins();
			ShowPacks(bought);
			PopupAlert.ShowAlertMessage(Localization.Get("popup_exchange_success"), 2f, "FFFFFFFF");
		}, e => Utility.hideHalfLoadingIndicator());
	}
}
