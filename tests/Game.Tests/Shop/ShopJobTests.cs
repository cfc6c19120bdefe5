// The shop's jobs from the main scene, each through the game's own pages against the server stand-in and
// the billing stand-in (which answers unpaid).
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

public class ShopJobTests : ShopTestBase
{
	public ShopJobTests(LoginHost host) : base(host) { }

	static PackageBanner Package(ShopController shop, int id)
	{
		return shop.carouselSlide.cells.Select(c => c.GetComponent<PackageBanner>()).Single(b => b.packageSetting.id == id);
	}

	[Fact]
	public void ShopHub_ShowsPackagesSubscriptionsAndTheGemShop()
	{
		LogIn();
		ShopController shop = OpenShop();

		int[] shown = shop.carouselSlide.dataList.Select(p => ((MallPackageSetting)p).id).ToArray();
		Assert.Equal(new[] { 11, 12 }, shown.Where(id => id < 20));
		Assert.Equal(shown, shop.carouselSlide.cells.Select(c => c.GetComponent<PackageBanner>().packageSetting.id));
		Assert.Equal("monthly_card", shop.subscribeBanner[0].payItem.name);
		Assert.Equal("$4.99", shop.subscribeBanner[0].priceLabel.text);
		Assert.False(shop.subscribeBanner[1].transform.parent.gameObject.activeSelf);
		Assert.Single(shop.gemShop.shopCellGroup.dataList);

		shop.GemShopOnClick();
		Until(() => shop.coSwap == null);
		Assert.Equal(-640f, shop.contentContainer.transform.localPosition.x);
		PagesManager.TapBackButton();
		Until(() => shop.coSwap == null);
		Assert.Equal(0f, shop.contentContainer.transform.localPosition.x);
	}

	[Fact]
	public void GemsPackageAndSubscription_GoToBilling_AndAreRefusedUnpaid()
	{
		LogIn();
		ShopController shop = OpenShop();

		shop.GemShopOnClick();
		ShopItemCell gems = Cell((ShopItemData)shop.gemShop.shopCellGroup.dataList[0], shop.gemShop.OnBtnPurhcaseClicked);
		gems.OnCellClick();
		Until(() => shop.gemShop.isPurchase);
		Until(() => !shop.gemShop.isPurchase, 20f);

		Package(shop, 11).ShowPackageDetail();
		PackageDetailPopup detail = shop.packagePopup;
		Assert.Equal("$4.99", detail.realMoneyPriceLabel.text);
		detail.PurchasePackage();
		Until(() => detail.isPurchase);
		Until(() => !detail.isPurchase, 20f);

		shop.subscribeBanner[0].Purchase();
		Until(() => !shop.subscribeBanner[0].isPurchase, 20f);

		Until(() => Orders.Count == 3 && Orders.All(o => (string)o["status"] == "cancelled"), 20f);
		Assert.Equal(new[] { 1, 2, 5 }, Orders.Select(o => (int)o["product_type"]));
		Assert.Equal(0, ServerGems);
		lock (Server.Lock) Assert.Null(User["sections"]["package/record"]);
		Assert.Empty(MainGameController.RunningGame.subscribeRecord);
	}

	[Fact]
	public void GemPricedPackage_IsBoughtWithGems_AndRefusedWithTooFew()
	{
		OnServer(u => u["gems"] = 150);
		lock (Server.Lock)
			((JArray)Server.Mall["packages"]).Add(JObject.Parse("{\"id\":13,\"name\":\"big_gem_pack\",\"price\":80,\"asset_type\":1,\"purchase_limit\":1,\"reward_list\":[]}"));
		LogIn();
		ShopController shop = OpenShop();
		Assert.Equal(150, Me.GemsAmount);

		Package(shop, 12).ShowPackageDetail();
		PackageDetailPopup detail = shop.packagePopup;
		Assert.Equal("100", detail.priceLabel.text);
		detail.PurchasePackage();
		Ok();
		Until(() => Popup<MailClaimAllPopup>() != null);	// the rewards show once the detail has closed
		Popup<MailClaimAllPopup>().OnClose();
		Until(() => Pages.popUpPageList.Count == 0);

		Assert.Equal(50, ServerGems);
		Assert.Equal(50, Me.GemsAmount);
		lock (Server.Lock) Assert.Equal(10, (int)User["items"].First(i => (int)i["item_id"] == 1)["count"]);
		Assert.Equal(1, MainGameController.RunningGame.packageDaily["12"].purchaseCount);
		Assert.DoesNotContain(MainGameController.GetCanBuyPackage(), p => p.id == 12);

		Package(shop, 13).ShowPackageDetail();
		shop.packagePopup.PurchasePackage();
		Ok();
		Engine.Run(3f);
		Assert.False(shop.packagePopup.isPurchase);
		Assert.Equal(50, ServerGems);
		Assert.False(MainGameController.RunningGame.packageNormal.ContainsKey("13"));
		Assert.Empty(Orders);
	}

	[Fact]
	public void SubscriptionDailyReward_IsClaimedOnceADay()
	{
		long now = System.DateTimeOffset.UtcNow.ToUnixTimeSeconds();
		OnServer(u => u["sections"]["subscription/record"] = new JObject { ["1"] = new JObject {
			["subscription_id"] = 1, ["subscription_expire_time"] = now + 10 * 86400, ["last_collected_time"] = now - 86400 } });
		LogIn();
		SubscribeBanner banner = OpenShop().subscribeBanner[0];
		Assert.True(banner.mothlyGetButton.gameObject.activeSelf);
		Assert.False(banner.mothlyBuyButton.gameObject.activeSelf);
		Assert.Equal("claim", banner.getButtonLabel.text);
		Assert.Equal("remain9day", banner.remainLabel.text);

		banner.CollectItem();
		Until(() => !banner.isCollect);
		Until(() => banner.getButtonLabel.text == "claimedAlready");

		Assert.False(banner.mothlyGetButton.isEnabled);
		Assert.Equal(100, ServerGems);
		Assert.Equal(100, Me.GemsAmount);
		Assert.Equal(100, Popup<GachaBoxPopup>().Rewards.Single().Value);
		lock (Server.Lock) Assert.InRange((long)User["sections"]["subscription/record"]["1"]["last_collected_time"], now, now + 60);
	}

	static ShopItemData Good(StorePage store, string id)
	{
		return store.shopCellGroup.dataList.Cast<ShopItemData>().Single(d => (string)d.oriDataObject == id);
	}

	[Fact]
	public void RotatingStore_SellsItsSlotsGoods_AndRefreshesAtAGrowingCost()
	{
		OnServer(u => u["gems"] = 300);
		lock (Server.Lock) Server.Store["pool_size"] = 4;
		LogIn();
		OpenShop().StoreOnClick();
		StorePage store = (StorePage)Pages._currentDisplayConetentLayer;
		Until(() => store.shopCellGroup.dataList != null);
		Assert.Equal("3/3", store.resetCountLabel.text);

		ShopItemData s1 = Good(store, "s1");
		Cell(s1, store.OnBtnPurhcaseClicked).OnCellClick();
		Until(() => Popup<MultiPurchasePopup>() != null);
		MultiPurchasePopup amount = Popup<MultiPurchasePopup>();
		amount.ChangeAmount(1);
		Assert.Equal("2/3", amount.amountLabel.text);
		amount.Confirm();
		Until(() => ServerGems == 260);
		Until(() => s1.currentAmount == 1);
		lock (Server.Lock) Assert.Equal(9, (int)User["items"].First(i => (int)i["item_id"] == 1)["count"]);

		store.OnClickRefresh();
		Assert.EndsWith("x10", Utility.lastAlert.messageLabel.text);
		Ok();
		Until(() => store.resetCountLabel.text == "2/3");
		Assert.Equal(250, ServerGems);
		Assert.Equal(3, Good(store, "s1").currentAmount);
		store.OnClickRefresh();
		Assert.EndsWith("x20", Utility.lastAlert.messageLabel.text);
		Ok();
		Until(() => store.resetCountLabel.text == "1/3");
		Assert.Equal(230, ServerGems);
		Assert.Equal(230, Me.GemsAmount);
	}

	[Fact]
	public void CarnivalShop_FiltersItsProducts_AndSellsForPoints()
	{
		OnServer(u => u["sections"]["carnival/purchase_record"] = JObject.Parse("{\"currency\":100,\"record\":{}}"));
		LogIn();
		bool loaded = false;
		CarnivalManager.instance.GetSetting(() => loaded = true);
		Until(() => loaded);
		CarnivalShopPage page = Open<CarnivalShopPage>();
		page.SetupShop(null);
		System.Func<int[]> shown = () => page.shopCellGroup.dataList.Select(d => ((CarnivalShopItem)((ShopItemData)d).oriDataObject).id).ToArray();
		Assert.Equal(new[] { 2, 1, 3 }, shown());
		Assert.Equal("100", page.pointLabel.text);

		ItemFilterPopup filter = Engine.Create<ItemFilterPopup>();
		page.OpenSortFilterPopup(filter);
		filter.OnSortingFilterColsed(new System.Collections.Generic.List<ItemFilterPopup.FilterEnum> { ItemFilterPopup.FilterEnum.Glyph }, null);
		Assert.Equal(new[] { 3 }, shown());

		ShopItemData glyph = (ShopItemData)page.shopCellGroup.dataList[0];
		Cell(glyph, CarnivalManager.instance.OnProductClicked).OnCellClick();
		Until(() => Popup<MultiPurchasePopup>() != null);
		Popup<MultiPurchasePopup>().Confirm();
		Until(() => page.pointLabel.text == "20");
		Assert.Equal(0, glyph.currentAmount);
		lock (Server.Lock) Assert.Equal(1, (int)User["assets"]["18:101"]);
	}

	[Fact]
	public void AliPayAndOneStore_ReachTheirBilling_AndTakeItsRefusal()
	{
		AliPay ali = AliPay.Instance;
		ali.Pay("1001", true, 7, "starter_pack", "starter_pack", 4.99f, "0303090530");
		Assert.True(ali.hasError);
		Assert.False(ali.waitAli);
		QuasaRiaDK.TestAnswerPaid = true;
		ali.Pay("1001", true, 7, "starter_pack", "starter_pack", 4.99f, "0303090530");
		Assert.False(ali.hasError);
		Assert.Equal("1001-1-7-0303090530", ali.out_trade_no);
		QuasaRiaDK.TestAnswerPaid = false;

		OnestoreIapManager store = OnestoreIapManager.instance;
		store.connectService("key");
		bool? supported = null, bought = null;
		store.isBillingSupported((ok, msg) => supported = ok);
		store.buyProductInapp("gem_60", "payload", (ok, msg) => bought = ok);
		Assert.True(supported);
		Assert.False(bought);
		Assert.Equal(string.Empty, PlayerPrefs.GetString("gem_60"));
		store.destroy();
	}
}
