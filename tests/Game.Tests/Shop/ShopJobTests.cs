// The shop's jobs from the main scene, each through the host's scenes and the device's taps against the server
// stand-in and the billing stand-in (which answers unpaid).
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

public class ShopJobTests : ShopTestBase
{
	public ShopJobTests(LoginHost host) : base(host) { }

	[Fact]
	public void ShopHub_ShowsTheGemListMonthlyBannersAndPackages_EachBannerOpensItsOwn()
	{
		ShopController shop = OpenShop();
		// The carousel shows packages 11 and 12 and the growing pack, in that order.
		Assert.Equal(new[] { 11, 12, GameServer.GrowingPackId }, shop.carouselSlide.cells.Select(c => c.GetComponent<PackageBanner>().packageSetting.id));
		Assert.Equal("$4.99", shop.subscribeBanner[0].priceLabel.text);
		Assert.True(shop.subscribeBanner[0].mothlyBuyButton.gameObject.activeInHierarchy);
		Assert.False(shop.subscribeBanner[1].transform.parent.gameObject.activeSelf);	// no second subscription
		// Only the active cells of the gem list's pool are read: one gem item at $0.99.
		Assert.Equal(new[] { "$0.99" }, shop.gemShop.shopCellGroup.scrollModule.elementPool.Where(c => c.activeSelf).Select(c => c.GetComponent<ShopItemCell>().priceLabel.text));

		// Cell_1 is the second carousel cell, package 12.
		Tap("Cell_1");
		Until(() => shop.packagePopup != null);
		Assert.Equal("100", shop.packagePopup.priceLabel.text);	// package 12, priced in gems
		Assert.True(shop.packagePopup.gameObject.activeInHierarchy);
		Do("back");
		Until(() => shop.packagePopup == null);

		Tap("GemShopButton");
		// coSwap is null once the slide between pages has finished.
		Until(() => shop.coSwap == null);
		// The content slides 640 to the left for the gem page. Going back slides it to 0 and
		// leaves the shop as the current layer.
		Assert.Equal(-640f, shop.contentContainer.transform.localPosition.x);
		Do("back");
		Until(() => shop.coSwap == null);
		Assert.Equal(0f, shop.contentContainer.transform.localPosition.x);
		Assert.Same(shop, Pm._currentDisplayConetentLayer);
	}

	[Fact]
	public void GemsPackageAndSubscription_GoToBilling_AreRefusedUnpaid_AndTheClaimWhileNotSubscribed()
	{
		ShopController shop = OpenShop();
		Tap("GemShopButton");
		Until(() => shop.coSwap == null);
		Tap("gemShop/shopCellGroup/scrollModule/Cell0");
		// isPurchase rises while billing runs and falls after the unpaid answer.
		Until(() => shop.gemShop.isPurchase);
		Until(() => !shop.gemShop.isPurchase, 20f);
		Do("back");

		// Cell_0 is package 11, priced in real money.
		Tap("Cell_0");
		Until(() => shop.packagePopup != null);
		PackageDetailPopup detail = shop.packagePopup;
		Assert.Equal("$4.99", detail.realMoneyPriceLabel.text);
		Tap("purchaseBtn");
		Until(() => detail.isPurchase);
		Until(() => !detail.isPurchase, 20f);
		Tap("closeButton");
		Until(() => shop.packagePopup == null);

		SubscribeBanner monthly = shop.subscribeBanner[0];
		Tap("mothlyBuyButton");
		Until(() => monthly.isPurchase);
		Until(() => !monthly.isPurchase, 20f);

		// There is one cancelled order each for the gem item, the package and the subscription,
		// with product types 1, 2 and 5 in that order.
		Until(() => Orders.Count == 3 && Orders.All(o => (string)o["status"] == "cancelled"), 20f);
		Assert.Equal(new[] { 1, 2, 5 }, Orders.Select(o => (int)o["product_type"]));
		Assert.Equal(0, ServerGems);
		lock (Server.Lock) Assert.Null(User["sections"]["package/record"]);
		Assert.Empty(MainGameController.RunningGame.subscribeRecord);

		// With no subscription the claim button is hidden, so the claim is called directly and the
		// server refuses it.
		Assert.False(monthly.mothlyGetButton.gameObject.activeSelf);
		Call("SubscribeBanner.CollectItem");
		Assert.Equal("Not subscribed", Ok());
		Assert.Equal(0, ServerGems);
	}

	[Fact]
	public void GemPricedPackage_IsBoughtWithGems_AndRefusedWithTooFew()
	{
		// The player has 150 gems, and package 13 is added to the server's mall at 80 with a
		// one-purchase limit before the shop opens.
		OnServer(u => u["gems"] = 150);
		lock (Server.Lock)
			((JArray)Server.Mall["packages"]).Add(JObject.Parse("{\"id\":13,\"name\":\"big_gem_pack\",\"price\":80,\"asset_type\":1,\"purchase_limit\":1,\"reward_list\":[]}"));
		ShopController shop = OpenShop();

		Tap("Cell_1");
		Until(() => shop.packagePopup != null);
		Tap("purchaseBtn");
		Ok();
		Until(() => Popup<MailClaimAllPopup>() != null, 20f);	// the rewards show once the detail has closed
		// Package 12 takes 100 of the 150 gems on both the server and the client, and its daily
		// record counts the purchase.
		Assert.Equal(50, ServerGems);
		Assert.Equal(50, Me.GemsAmount);
		lock (Server.Lock) Assert.Equal(10, (int)User["items"].First(i => (int)i["item_id"] == 1)["count"]);
		Assert.Equal(1, MainGameController.RunningGame.packageDaily["12"].purchaseCount);

		Tap("MailClaimAllPopup/closeButton");
		Tap("Cell_2");
		Until(() => shop.packagePopup != null);
		Tap("purchaseBtn");
		// Package 13 costs 80 with only 50 left, so gems, records and orders stay as they were.
		Assert.EndsWith("popup_no_gem", Ok());
		Engine.Run(3f);
		Assert.False(shop.packagePopup.isPurchase);
		Assert.Equal(50, ServerGems);
		Assert.False(MainGameController.RunningGame.packageNormal.ContainsKey("13"));
		Assert.Empty(Orders);

		// the package's 5 AP items show in the item backpack at once
		Tap("SettingButton");
		Tap("ItemBackpackButton");
		Until(() => Shown("Item_1/CountLabel"));
		Assert.Equal("10", GameObject.Find("Item_1/CountLabel").GetComponent<UILabel>().text);
	}

	[Fact]
	public void SubscriptionDailyReward_IsClaimedOnceADay()
	{
		long now = System.DateTimeOffset.UtcNow.ToUnixTimeSeconds();
		// The subscription ends ten days from now and was last claimed a day ago, so today's claim
		// is due; ten days ahead shows as 9 remaining.
		OnServer(u => u["sections"]["subscription/record"] = new JObject { ["1"] = new JObject {
			["subscription_id"] = 1, ["subscription_expire_time"] = now + 10 * 86400, ["last_collected_time"] = now - 86400 } });
		SubscribeBanner banner = OpenShop().subscribeBanner[0];
		Assert.False(banner.mothlyBuyButton.gameObject.activeSelf);
		Assert.Equal("claim", banner.getButtonLabel.text);
		Assert.Equal("remain9day", banner.remainLabel.text);

		Tap("mothlyGetButton");
		// The claim grants 100 gems, shows them in a reward popup and turns the button off.
		Until(() => banner.getButtonLabel.text == "claimedAlready");
		Assert.Equal(100, ServerGems);
		Assert.Equal(100, Me.GemsAmount);
		Assert.Equal(100, Popup<GachaBoxPopup>().Rewards.Single().Value);
		Assert.Contains("disabled", Do("tap mothlyGetButton"));
		// The server stamps the claim with its current time.
		lock (Server.Lock) Assert.InRange((long)User["sections"]["subscription/record"]["1"]["last_collected_time"], now, now + 60);
	}

	[Fact]
	public void RotatingStore_SellsAGoodUntilSoldOut_AndRefreshesAtAGrowingCost()
	{
		OnServer(u => u["gems"] = 300);
		// There are 4 goods in the pool, and the page starts with 3 of 3 refreshes.
		lock (Server.Lock) Server.Store["pool_size"] = 4;
		OpenShop();
		Tap("storeButton");
		StorePage store = null;
		Until(() => (store = Pm._currentDisplayConetentLayer as StorePage) != null && store.shopCellGroup.dataList != null);
		Assert.Equal("3/3", store.resetCountLabel.text);
		// The goods come in the server's order, so both helpers find s1 by its data rather than by
		// a fixed cell.
		System.Func<string> s1 = () => "grid/Cell" + store.shopCellGroup.dataList.FindIndex(d => (string)((ShopItemData)d).oriDataObject == "s1");
		System.Func<ShopItemData> good = () => store.shopCellGroup.dataList.Cast<ShopItemData>().Single(d => (string)d.oriDataObject == "s1");

		Tap(s1());
		Until(() => Popup<MultiPurchasePopup>() != null);
		Tap("plusButton");
		Assert.Equal("2/3", Popup<MultiPurchasePopup>().amountLabel.text);
		Tap("confirmButton");
		Until(() => good().currentAmount == 1);
		// Two of s1 cost 40 gems, 20 each, and add two of item 1, leaving 1 on offer.
		Assert.Equal(260, ServerGems);
		lock (Server.Lock) Assert.Equal(9, (int)User["items"].First(i => (int)i["item_id"] == 1)["count"]);
		Assert.Equal(9, Me.itemDict["1"].ItemQTY);	// as the item backpack shows it
		Tap(s1());
		Until(() => Popup<MultiPurchasePopup>() != null);
		Tap("confirmButton");
		Until(() => good().currentAmount == 0);
		// The last one costs 20 more, so the next tap finds it sold out.
		Assert.Equal(240, ServerGems);
		Tap(s1());
		Engine.Run(0.5f);
		Assert.Equal("sellout", Notice);

		Tap("rightBtn");
		// Refreshes cost 10 and then 20 gems, taken in turn from the cost list. Each one restocks
		// s1 to 3 and counts down the refreshes left.
		Assert.EndsWith("x10", Ok());
		Until(() => store.resetCountLabel.text == "2/3");
		Assert.Equal(230, ServerGems);
		Assert.Equal(3, good().currentAmount);
		Tap("rightBtn");
		Assert.EndsWith("x20", Ok());
		Until(() => store.resetCountLabel.text == "1/3");
		Assert.Equal(210, ServerGems);
		Assert.Equal(210, Me.GemsAmount);
	}

	[Fact]
	public void CarnivalShop_SellsForItsPoints_AndRefusesWhenShort()
	{
		EnterMain();
		Tap("CarnivalButton");
		CarnivalShopPage page = null;
		Until(() => (page = Pm._currentDisplayConetentLayer as CarnivalShopPage) != null && page.pointLabel.text != "");
		ShopItemData[] goods = page.shopCellGroup.dataList.Cast<ShopItemData>().ToArray();
		// The goods show in the order 2, 1, 3, 4, not by id.
		Assert.Equal(new[] { 2, 1, 3, 4 }, goods.Select(d => ((CarnivalShopItem)d.oriDataObject).id));
		Assert.Equal("100", page.pointLabel.text);

		Tap("grid/Cell2");	// the glyph, 80 points, one only
		Until(() => Popup<MultiPurchasePopup>() != null);
		Tap("confirmButton");
		// Spending 80 of the 100 points leaves 20.
		Until(() => page.pointLabel.text == "20");
		Assert.Equal(0, goods[2].currentAmount);
		lock (Server.Lock) Assert.Equal(1, (int)User["assets"]["18:101"]);
		Tap("grid/Cell2");
		Engine.Run(0.5f);
		Assert.Equal("sellout", Notice);

		Tap("grid/Cell0");	// 50 points
		Until(() => Popup<MultiPurchasePopup>() != null);
		Tap("confirmButton");
		Assert.Equal("Not enough points", Ok());
		Assert.Equal("20", page.pointLabel.text);
		// The refused buy leaves the server's points at 20 as well.
		lock (Server.Lock) Assert.Equal(20, (int)User["sections"]["carnival/purchase_record"]["currency"]);

		Tap("grid/Cell3");	// 2 AP items for the 20 points: the item backpack counts them at once
		Until(() => Popup<MultiPurchasePopup>() != null);
		Tap("confirmButton");
		Until(() => page.pointLabel.text == "0");
		// The two AP items raise item 1 to 7 in the backpack without a reload.
		Assert.Equal(7, Me.itemDict["1"].ItemQTY);
	}

	[Fact]
	public void AliPayAndOneStore_ReachTheirBilling_AndTakeItsRefusal()
	{
		AliPay ali = AliPay.Instance;
		// Without a paid answer, the payment ends in an error and stops waiting.
		ali.Pay("1001", true, 7, "starter_pack", "starter_pack", 4.99f, "0303090530");
		Assert.True(ali.hasError);
		Assert.False(ali.waitAli);
		QuasaRiaDK.TestAnswerPaid = true;
		ali.Pay("1001", true, 7, "starter_pack", "starter_pack", 4.99f, "0303090530");
		Assert.False(ali.hasError);
		// The trade number joins the user id, the package id and the passed code with dashes.
		Assert.Equal("1001-1-7-0303090530", ali.out_trade_no);
		QuasaRiaDK.TestAnswerPaid = false;

		OnestoreIapManager store = OnestoreIapManager.instance;
		store.connectService("key");
		bool? supported = null, bought = null;
		store.isBillingSupported((ok, msg) => supported = ok);
		// Billing is reported as supported, but the buy is refused and nothing is stored under the
		// product id.
		store.buyProductInapp("gem_60", "payload", (ok, msg) => bought = ok);
		Assert.True(supported);
		Assert.False(bought);
		Assert.Equal(string.Empty, PlayerPrefs.GetString("gem_60"));
		store.destroy();
	}
}
