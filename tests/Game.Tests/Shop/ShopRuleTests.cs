// The rules the shop's jobs rest on (on the main scene as the example builds it): which packages can be bought and
// in what order they show, the rotating store's slot by the hour and its old price (the unit price times the
// amount), and the subscription's claim day.
using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using SimpleJSON;
using UnityEngine;
using Xunit;

public class ShopRuleTests : ShopTestBase
{
	public ShopRuleTests(LoginHost host) : base(host) { }

	/// <summary>
	/// Builds a type 3 slot with one date range, as a JSON fragment to splice into a package row.
	/// </summary>
	static string Slot(DateTime start, DateTime end)
	{
		return "\"timeslot_type\":3,\"timeslot_detail\":[{\"start_datetime\":\"" + start.ToString("yyyy-MM-dd HH:mm:ss")
			+ "\",\"end_datetime\":\"" + end.ToString("yyyy-MM-dd HH:mm:ss") + "\"}]";
	}

	[Fact]
	public void PackagesShowWithinLimitsAndUnlocks_TimedOnesFirstBySoonestEnd()
	{
		EnterMain();
		DateTime now = GameTime.ServerDateTimeForCountDown;
		string[] packages = {
			"\"id\":1",
			"\"id\":2," + Slot(now.AddHours(-1), now.AddHours(2)),
			"\"id\":3," + Slot(now.AddHours(-1), now.AddMinutes(30)),
			"\"id\":4",														// bought up to its limit
			"\"id\":5,\"level_requirement\":99",
			"\"id\":6,\"unlocked_by\":4",									// its key package is bought
			"\"id\":7,\"unlocked_by\":5",									// its key package is not
			"\"id\":8,\"timeslot_type\":4",									// never triggered
			"\"id\":9,\"timeslot_type\":4,\"package_type\":1",				// triggered (a daily record) for an hour
			"\"id\":10," + Slot(now.AddDays(1), now.AddDays(2)),			// not open yet
			"\"id\":11,\"purchase_limit\":0",								// no limit
		};
		var mall = ServerSettingManager.SharedManager.dict_MallPackageSetting;
		mall.Clear();
		// The client's package table is replaced by these rows, keyed by id.
		foreach (string p in packages) mall[JSON.Parse("{" + p + "}")["id"].AsInt] = new MallPackageSetting(JSON.Parse("{" + p + "}"));
		long hourOn = GameTime.ServerUnixForCountDown + 3600;
		// Package 4 has been bought once and 11 five times, and package 9 has a daily record that
		// expires an hour from now.
		MainGameController.GetUserPackageRecordCallBack(JSON.Parse("{\"normal\":{\"4\":{\"purchase_count\":1},\"11\":{\"purchase_count\":5}},"
			+ "\"daily\":{\"9\":{\"purchase_count\":0,\"expiry_time\":" + hourOn + "}}}"));
		Me.Level = 10;

		var canBuy = MainGameController.GetCanBuyPackage();
		// Kept are 1 and 11 (no limit reached), 2 and 3 (open now), 6 (its key 4 is bought) and 9
		// (triggered). Level 10 keeps out 5, which needs 99.
		Assert.Equal(new[] { 1, 2, 3, 6, 9, 11 }, canBuy.Select(p => p.id).OrderBy(i => i));

		var shown = canBuy.Where(p => p.id != 9).Cast<object>().ToList();
		ShopController shop = Msc.pageShop.GetComponent<ShopController>();
		// Timed packages come first by soonest end, 3 at 30 minutes and then 2 at two hours,
		// followed by the rest by id.
		shown.Sort(shop.SortPackage);
		Assert.Equal(new[] { 3, 2, 1, 6, 11 }, shown.Select(p => ((MallPackageSetting)p).id));
		shown.Reverse();
		// The reversed list sorted with the list page's comparer comes out the same, so both pages
		// agree whatever order they start from.
		shown.Sort(shop.packageListPagePrefab.GetComponent<PackageListPage>().Sort);
		Assert.Equal(new[] { 3, 2, 1, 6, 11 }, shown.Select(p => ((MallPackageSetting)p).id));
	}

	[Fact]
	public void StoreOpensTheSlotOfTheHour_AndPricesAGoodAtItsUnitPriceTimesItsAmount()
	{
		int h = DateTime.Now.Hour;
		lock (Server.Lock)
		{
			// Store 1 starts an hour from now and runs 1440 minutes; store 2 starts this hour and
			// runs 120.
			Server.Store["stores"] = JArray.Parse("[{\"id\":1,\"pool_id\":\"p\",\"triggered\":0,\"start_hour\":" + (h + 1) % 24 + ",\"duration\":1440,\"refresh_cost_list\":[5,10,20]},"
				+ "{\"id\":2,\"pool_id\":\"p\",\"triggered\":0,\"start_hour\":" + h + ",\"duration\":120,\"refresh_cost_list\":[5]}]");
			Server.Store["store_items"] = JArray.Parse("[{\"id\":\"s2\",\"asset_type\":5,\"asset_id\":\"7\",\"price\":12.5},{\"id\":\"s5\",\"asset_type\":5,\"asset_id\":\"8\",\"price\":3.333}]");
			Server.Store["store_discounts"] = JArray.Parse("[{\"pool_id\":\"p\",\"store_item_id\":\"s2\",\"amount\":3,\"purchase_limit\":2,\"discount\":20,\"discounted_price\":30},"
				+ "{\"pool_id\":\"p\",\"store_item_id\":\"s5\",\"amount\":3,\"purchase_limit\":1,\"discount\":0,\"discounted_price\":0}]");
		}
		OpenShop();
		Tap("storeButton");
		StorePage store = null;
		Until(() => (store = Pm._currentDisplayConetentLayer as StorePage) != null && store.shopCellGroup.dataList != null);

		// an hour before the first slot's start belongs to the day before: the whole-day slot, not the two-hour one
		Assert.Equal(((h + 1) % 24).ToString("00") + ":00", store.resetTimeLabel.text);
		Assert.False(Utility.CheckStoreRefreshed());
		// A last visit a day back counts as a refresh being due.
		PlayerPrefs.SetInt("StoreLastTime", (int)GameTime.ServerUnixForCountDown - 86400);
		Assert.True(Utility.CheckStoreRefreshed());

		ShopItemData[] goods = store.shopCellGroup.dataList.Cast<ShopItemData>().OrderBy(g => (string)g.oriDataObject).ToArray();
		Assert.Equal("3/3", store.resetCountLabel.text);
		// The old price is the unit price times the amount, rounded: 12.5 × 3 = 37.5 shows 38, and
		// 3.333 × 3 = 9.999 shows 10.
		Assert.Equal(new[] { 38f, 10f }, goods.Select(g => g.price));
		Assert.Equal(30f, goods[0].discountPrice);
		// The amount left starts at each good's purchase limit, and one buy grants the row's
		// amount of 3.
		Assert.Equal(new[] { 2, 1 }, goods.Select(g => g.currentAmount));
		Assert.Equal(3, goods[1].rewardData.Value);
	}

	[Fact]
	public void SubscriptionRewardCanBeClaimedOncePerCalendarDay()
	{
		SubscribeBanner banner = OpenShop().subscribeBanner[0];
		long now = Utility.CurrentUnixTime();
		// This is the start of the current Unix day, in UTC.
		long midnight = now - now % 86400;
		// Sets record 1, redraws the banner, and returns its label, + or - for the claim button,
		// and the remaining text.
		Func<long, long, string> claim = (expire, last) =>
		{
			MainGameController.RunningGame.subscribeRecord["1"] = new SubscribeRecord(JSON.Parse(
				"{\"subscription_id\":1,\"subscription_expire_time\":" + expire + ",\"last_collected_time\":" + last + "}"));
			banner.Setup(1);
			return banner.getButtonLabel.text + (banner.mothlyGetButton.isEnabled ? "+" : "-") + banner.remainLabel.text;
		};

		Assert.Equal("claim+remain1day", claim(midnight + 3 * 86400 - 1, 0));
		// A claim a second before today began makes the reward claimable again.
		Assert.Equal("claim+remain1day", claim(midnight + 3 * 86400 - 1, midnight - 1));
		// A claim at the very start of today counts as claimed, and the button is turned off.
		Assert.Equal("claimedAlready-remain1day", claim(midnight + 3 * 86400 - 1, midnight));
		Assert.StartsWith("claim+", claim(midnight + 86400, midnight - 31 * 86400));
		// Once the subscription expired a second ago, the buy button comes back and the days show
		// as --.
		claim(now - 1, midnight - 1);
		Assert.True(banner.mothlyBuyButton.gameObject.activeSelf);
		Assert.Equal("remain--day", banner.remainLabel.text);
	}
}
