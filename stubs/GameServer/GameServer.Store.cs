// Stands in for the game's server: the shop's settings and what is bought with gems and points. The
// shop's settings ("setting/shop"): the mall of GameServer.Shop.cs and the rotating stores, their goods and
// pools, the event currencies ("store" in the state, defaults below). A rotating store is open in its hour
// slot of the day (server wall clock; hours before the first store's start hour count as the day before);
// each user's record of a slot ("store/record" section) holds the goods drawn from the store's pool, what
// was bought and how often the goods were redrawn (a refresh, paid with gems at a growing cost). Also the
// subscriptions' daily claim and the carnival shop (points in the "carnival/purchase_record" section).
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

public partial class GameServer
{
	// StoreClosed is the game's APIErrorCode._OPENING_TIME_EXPIRED
	public const int NotEnoughGems = 3004, StoreClosed = 11024, SoldOut = 3302, PriceChanged = 3303, NoMoreRefresh = 3304,
		NotSubscribed = 3305, ClaimedToday = 3306, NotEnoughPoints = 3307;

	readonly Random storeRandom = new Random();

	public JObject Store
	{
		get
		{
			if (State["store"] == null) State["store"] = DefaultStore();
			return (JObject)State["store"];
		}
	}

	/// <summary>The stores when the seed has none: three 8-hour slots from 04:00 on one pool, the goods, one event currency and its carnival shop.</summary>
	static JObject DefaultStore()
	{
		return JObject.Parse(@"{
			""pool_size"": 3,
			""stores"": [
				{ ""id"": 1, ""pool_id"": ""day"", ""triggered"": 0, ""start_hour"": 4, ""duration"": 480, ""refresh_cost_list"": [ 10, 20, 50 ] },
				{ ""id"": 2, ""pool_id"": ""day"", ""triggered"": 0, ""start_hour"": 12, ""duration"": 480, ""refresh_cost_list"": [ 10, 20, 50 ] },
				{ ""id"": 3, ""pool_id"": ""day"", ""triggered"": 0, ""start_hour"": 20, ""duration"": 480, ""refresh_cost_list"": [ 10, 20, 50 ] } ],
			""store_items"": [
				{ ""id"": ""s1"", ""asset_type"": 5, ""asset_id"": ""1"", ""price"": 10 },
				{ ""id"": ""s2"", ""asset_type"": 5, ""asset_id"": ""7"", ""price"": 12.5 },
				{ ""id"": ""s3"", ""asset_type"": 0, ""asset_id"": ""0"", ""price"": 0.1 },
				{ ""id"": ""s4"", ""asset_type"": 3, ""asset_id"": ""1048"", ""price"": 8 } ],
			""store_discounts"": [
				{ ""pool_id"": ""day"", ""store_item_id"": ""s1"", ""amount"": 2, ""purchase_limit"": 3, ""discount"": 0, ""discounted_price"": 0 },
				{ ""pool_id"": ""day"", ""store_item_id"": ""s2"", ""amount"": 3, ""purchase_limit"": 2, ""discount"": 20, ""discounted_price"": 30 },
				{ ""pool_id"": ""day"", ""store_item_id"": ""s3"", ""amount"": 1000, ""purchase_limit"": 5, ""discount"": 0, ""discounted_price"": 0 },
				{ ""pool_id"": ""day"", ""store_item_id"": ""s4"", ""amount"": 5, ""purchase_limit"": 1, ""discount"": 50, ""discounted_price"": 20 } ],
			""currencies"": [ { ""id"": ""carnival_coin"", ""name"": ""carnival_coin"", ""icon_path"": ""icons/carnival_coin.png"" } ],
			""carnival"": { ""currency_id"": ""carnival_coin"", ""products"": [
				{ ""id"": 1, ""asset_type"": 0, ""asset_id"": ""0"", ""value"": 500, ""cost"": 30, ""purchase_limit"": 2, ""sort"": 2 },
				{ ""id"": 2, ""asset_type"": 3, ""asset_id"": ""1048"", ""value"": 10, ""cost"": 50, ""purchase_limit"": 0, ""sort"": 1 },
				{ ""id"": 3, ""asset_type"": 18, ""asset_id"": ""101"", ""value"": 1, ""cost"": 80, ""purchase_limit"": 1, ""sort"": 3 },
				{ ""id"": 4, ""asset_type"": 5, ""asset_id"": ""1"", ""value"": 2, ""cost"": 20, ""purchase_limit"": 0, ""sort"": 4 } ] },
			""show_addon_banner"": false
		}");
	}

	/// <summary>The shop's settings for the signed user (with the gem offers the user bought once).</summary>
	[Api("setting/shop")]
	JToken ShopSetting(Request req)
	{
		JObject user = SignedUser(req);
		JArray bought = new JArray(Orders.Where(o => (string)o["user_id"] == (string)user["user_id"] && (int)o["product_type"] == 1 && (string)o["status"] == "collected")
			.Select(o => (string)o["setting_id"]).Distinct());
		return new JObject
		{
			["mall"] = new JObject { ["items"] = Mall["items"], ["packages"] = Mall["packages"], ["subscriptions"] = Mall["subscriptions"] },
			["stores"] = Store["stores"],
			["store_items"] = Store["store_items"],
			["store_discounts"] = Store["store_discounts"],
			["currencies"] = Store["currencies"],
			["first_purchase_gem_record"] = bought,
			["show_addon_banner"] = Store["show_addon_banner"],
		};
	}

	// ----- rotating stores -----

	/// <summary>The start of the store's slot open now; null when it is closed (a triggered store: until its expire_time).</summary>
	DateTime? SlotStart(JToken store, DateTime now)
	{
		if ((int)store["triggered"] != 0)
			return Now() < ((long?)store["expire_time"] ?? 0) ? now.Date : (DateTime?)null;
		int first = (int)Store["stores"].First(s => (int)s["triggered"] == 0)["start_hour"];
		bool dayBefore = now.Hour < first;
		int hour = dayBefore ? now.Hour + 24 : now.Hour;
		int start = (int)store["start_hour"];
		if (hour < start || hour >= start + (int)store["duration"] / 60) return null;
		return now.Date.AddDays(dayBefore ? -1 : 0).AddHours(start);
	}

	JToken StoreSetting(string id)
	{
		JToken store = Store["stores"].FirstOrDefault(s => (string)s["id"] == id);
		if (store == null) throw new ApiError(BadRequest, "No such store");
		return store;
	}

	/// <summary>The user's record of the store's open slot (a new one, with goods drawn, when the slot changed).</summary>
	JObject StoreRecord(JObject user, JToken store)
	{
		DateTime? start = SlotStart(store, DateTime.Now);
		if (start == null) throw new ApiError(StoreClosed, "The store is closed now");
		string slot = start.Value.ToString("yyyy-MM-dd HH:mm");
		JObject records = UserSection(user, "store/record");
		string id = (string)store["id"];
		JObject record = (JObject)records[id];
		if (record == null || (string)record["slot"] != slot)
		{
			record = new JObject { ["slot"] = slot, ["reset_count"] = 0 };
			Redraw(record, store);
			records[id] = record;
		}
		return record;
	}

	/// <summary>Draws the goods of the store's pool anew (pool_size of them, at random) and clears the purchases.</summary>
	void Redraw(JObject record, JToken store)
	{
		string pool = (string)store["pool_id"];
		List<string> goods = Store["store_discounts"].Where(d => (string)d["pool_id"] == pool).Select(d => (string)d["store_item_id"]).ToList();
		int size = Math.Min(goods.Count, (int?)Store["pool_size"] ?? goods.Count);
		record["item_pool"] = new JArray(goods.OrderBy(g => storeRandom.Next()).Take(size));
		record["purchase_record"] = new JObject();
	}

	static JObject StoreAnswer(JObject user, JObject record)
	{
		return new JObject { ["gems"] = Gems(user), ["store_record"] = record.DeepClone() };
	}

	[Api("store/data")]
	JToken StoreData(Request req)
	{
		JObject user = SignedUser(req);
		return StoreAnswer(user, StoreRecord(user, StoreSetting(req.Need("store_id"))));
	}

	/// <summary>
	/// Buys "amount" of a good of the store's slot at "cost" gems each: the cost must be the good's
	/// price now (its discounted price, or the unit price times the amount it gives, rounded up) and
	/// the purchases stay within its limit. What the good changed comes as "updated".
	/// </summary>
	[Api("store/purchase")]
	JToken StorePurchase(Request req)
	{
		JObject user = SignedUser(req);
		JToken store = StoreSetting(req.Need("store_id"));
		JObject record = StoreRecord(user, store);
		string good = req.Need("item_id");
		int amount = int.Parse(req.Need("amount"));
		if (amount < 1 || !record["item_pool"].Any(g => (string)g == good)) throw new ApiError(BadRequest, "Not on sale");
		JToken item = Store["store_items"].First(i => (string)i["id"] == good);
		JToken deal = Store["store_discounts"].First(d => (string)d["pool_id"] == (string)store["pool_id"] && (string)d["store_item_id"] == good);
		int units = (int)deal["amount"];
		int price = (int)deal["discount"] > 0 ? (int)deal["discounted_price"] : (int)Math.Ceiling((int)((double)item["price"] * 1000) * units / 1000.0);
		if (int.Parse(req.Need("cost")) != price) throw new ApiError(PriceChanged, "The price changed");
		int bought = (int?)record["purchase_record"][good] ?? 0;
		if (bought + amount > (int)deal["purchase_limit"]) throw new ApiError(SoldOut, "Sold out");
		if (Gems(user) < price * amount) throw new ApiError(NotEnoughGems, "Not enough gems");
		user["gems"] = Gems(user) - price * amount;
		JObject reward = Reward((int)item["asset_type"], (string)item["asset_id"], units * amount);
		AddAsset(user, reward);
		record["purchase_record"][good] = bought + amount;
		JObject answer = StoreAnswer(user, record);
		answer["updated"] = RewardUpdate(user, new JArray(reward), new List<string>());
		return answer;
	}

	/// <summary>Redraws the slot's goods for the next cost of the store's list (the n-th refresh of the slot costs its n-th entry).</summary>
	[Api("store/refresh")]
	JToken StoreRefresh(Request req)
	{
		JObject user = SignedUser(req);
		JToken store = StoreSetting(req.Need("store_id"));
		JObject record = StoreRecord(user, store);
		int count = (int)record["reset_count"];
		JArray costs = (JArray)store["refresh_cost_list"];
		if (count >= costs.Count) throw new ApiError(NoMoreRefresh, "No refresh left in this slot");
		int cost = (int)costs[count];
		if (int.Parse(req.Need("cost")) != cost) throw new ApiError(PriceChanged, "The price changed");
		if (Gems(user) < cost) throw new ApiError(NotEnoughGems, "Not enough gems");
		user["gems"] = Gems(user) - cost;
		record["reset_count"] = count + 1;
		Redraw(record, store);
		return StoreAnswer(user, record);
	}

	// ----- subscriptions -----

	/// <summary>The daily reward of an active subscription, once a day (UTC day of the server clock).</summary>
	[Api("subscription/collect")]
	JToken CollectSubscription(Request req)
	{
		JObject user = SignedUser(req);
		string id = req.Need("id");
		JObject rec = (JObject)UserSection(user, "subscription/record")[id];
		long now = Now();
		if (rec == null || (long)rec["subscription_expire_time"] < now) throw new ApiError(NotSubscribed, "Not subscribed");
		DateTime last = DateTimeOffset.FromUnixTimeSeconds((long?)rec["last_collected_time"] ?? 0).UtcDateTime;
		if (last.Date >= DateTimeOffset.FromUnixTimeSeconds(now).UtcDateTime.Date) throw new ApiError(ClaimedToday, "Claimed today already");
		JArray rewards = new JArray();
		foreach (JToken r in MallEntry("subscriptions", id)["daily_assets"] ?? new JArray())
			if (r.Type == JTokenType.Object) rewards.Add(r.DeepClone());
		foreach (JToken r in rewards) AddAsset(user, r);
		rec["last_collected_time"] = now;
		return new JObject { ["gems"] = Gems(user), ["rewards"] = rewards };
	}

	// ----- carnival shop -----

	[Api("carnival/setting")]
	JToken CarnivalSetting(Request req)
	{
		SignedUser(req);
		return Store["carnival"].DeepClone();
	}

	/// <summary>Buys "amount" of a carnival product with the user's carnival points, within its limit (0: none); what it changed as "updated".</summary>
	[Api("carnival/purchase")]
	JToken CarnivalPurchase(Request req)
	{
		JObject user = SignedUser(req);
		string id = req.Need("id");
		int amount = int.Parse(req.Need("amount"));
		JToken product = Store["carnival"]["products"].FirstOrDefault(p => (string)p["id"] == id);
		if (product == null || amount < 1) throw new ApiError(BadRequest, "No such product");
		JObject section = UserSection(user, "carnival/purchase_record");
		if (section["record"] == null) section["record"] = new JObject();
		int bought = (int?)section["record"][id] ?? 0;
		int limit = (int)product["purchase_limit"];
		if (limit > 0 && bought + amount > limit) throw new ApiError(SoldOut, "Sold out");
		int cost = (int)product["cost"] * amount;
		int points = (int?)section["currency"] ?? 0;
		if (points < cost) throw new ApiError(NotEnoughPoints, "Not enough points");
		section["currency"] = points - cost;
		section["record"][id] = bought + amount;
		JObject reward = Reward((int)product["asset_type"], (string)product["asset_id"], (int)product["value"] * amount);
		AddAsset(user, reward);
		return new JObject { ["currency"] = section["currency"], ["bought"] = bought + amount, ["updated"] = RewardUpdate(user, new JArray(reward), new List<string>()) };
	}
}
