// Stands in for the game's server: real-money purchases, and packages priced in gems (bought at once). An
// order is opened for a gem offer, a package or a subscription of the mall ("mall" in the state: "items",
// "packages", "subscriptions", in the shape the game's MallItemSetting, MallPackageSetting and
// MallSubscribeSetting read); the game then has the store bill it and either collects the order (the
// grant: gems, the package's rewards and its purchase record, or the subscription's bonus and its record)
// or cancels it. Orders are kept in "orders". An order is granted only once the store's paid notice for it
// has come (the billing stand-in's QuasaRiaDK.PaidNotice, sent only when it answers paid); until then a
// collect answers retry "1".
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

public partial class GameServer
{
	public const int OrderNotFound = 3001, OrderClosed = 3002, MallItemNotFound = 3003;

	static readonly string[] PackageCycles = { "normal", "daily", "normal", "weekly", "monthly" };

	public JObject Mall
	{
		get
		{
			if (State["mall"] == null) State["mall"] = DefaultMall();
			return (JObject)State["mall"];
		}
	}

	bool hearsStore;

	JArray Orders
	{
		get
		{
			if (!hearsStore)
			{
				QuasaRiaDK.PaidNotice += StorePaid;
				hearsStore = true;
			}
			if (State["orders"] == null) State["orders"] = new JArray();
			return (JArray)State["orders"];
		}
	}

	/// <summary>The mall when the seed has none: one gem offer, a real-money and a gem-priced package, one subscription (subscription ids are the shop's banner slots, from 1).</summary>
	static JObject DefaultMall()
	{
		return JObject.Parse(@"{
			""items"": [ { ""id"": 1, ""price"": 0.99, ""gems"": 60, ""bonus"": 0, ""item_code"": ""gem_60"", ""track_code"": ""trk_gem"", ""usd"": 0.99 } ],
			""packages"": [ { ""id"": 11, ""name"": ""starter_pack"", ""price"": 4.99, ""asset_type"": 15, ""item_code"": ""pack_starter"", ""track_code"": ""trk_pack"", ""usd"": 4.99,
				""package_type"": 0, ""purchase_limit"": 1,
				""reward_list"": [ { ""asset_type"": 1, ""asset_id"": ""gem"", ""value"": 300 }, { ""asset_type"": 5, ""asset_id"": ""7"", ""value"": 2 } ] },
				{ ""id"": 12, ""name"": ""daily_gem_pack"", ""price"": 100, ""asset_type"": 1, ""package_type"": 1, ""purchase_limit"": 1,
				""reward_list"": [ { ""asset_type"": 5, ""asset_id"": ""1"", ""value"": 5 } ] } ],
			""subscriptions"": [ { ""id"": 1, ""name"": ""monthly_card"", ""price"": 4.99, ""item_code"": ""sub_month"", ""track_code"": ""trk_sub"", ""usd"": 4.99,
				""duration_days"": 30, ""bonus_assets"": [ { ""asset_type"": 1, ""asset_id"": ""gem"", ""value"": 300 } ],
				""daily_assets"": [ { ""asset_type"": 1, ""asset_id"": ""gem"", ""value"": 100 } ] } ]
		}");
	}

	static long Now() { return DateTimeOffset.UtcNow.ToUnixTimeSeconds(); }

	[Api("mall/purchase_gem")]
	JToken PurchaseGem(Request req) { return OpenOrder(req, "items", 1); }

	/// <summary>
	/// A package priced in gems ("asset_type" 1, "price" gems) is bought at once: the gems taken, the
	/// rewards and the purchase record granted (what they changed as "updated"). Any other package opens an order for the store.
	/// </summary>
	[Api("mall/purchase_package")]
	JToken PurchasePackage(Request req)
	{
		JToken package = MallEntry("packages", req.Need("id"));
		if (((int?)package["asset_type"] ?? 0) != 1) return OpenOrder(req, "packages", 2);
		JObject user = SignedUser(req);
		CheckPackageLimit(user, package);
		int price = (int)Math.Ceiling((double?)package["price"] ?? 0);
		if (Gems(user) < price) throw new ApiError(NotEnoughGems, "Not enough gems");
		user["gems"] = Gems(user) - price;
		JArray rewards = new JArray(package["reward_list"].Select(r => r.DeepClone()));
		foreach (JToken r in rewards) AddAsset(user, r);
		JObject record = PackageRecord(user, package, true);
		record["purchase_count"] = ((int?)record["purchase_count"] ?? 0) + 1;
		return new JObject { ["gems"] = Gems(user), ["reward_list"] = rewards, ["updated"] = RewardUpdate(user, rewards, new List<string>()) };
	}

	[Api("mall/purchase_subscribe")]
	JToken PurchaseSubscribe(Request req) { return OpenOrder(req, "subscriptions", 5); }

	/// <summary>Opens an order for the mall entry of "id" (product type 1 gem, 2 package, 5 subscription).</summary>
	JToken OpenOrder(Request req, string list, int productType)
	{
		JObject user = SignedUser(req);
		JToken setting = MallEntry(list, req.Need("id"));
		if (list == "packages") CheckPackageLimit(user, setting);
		string transaction = Guid.NewGuid().ToString("N");
		Orders.Add(new JObject
		{
			["transaction_id"] = transaction,
			["user_id"] = user["user_id"],
			["product_type"] = productType,
			["setting_id"] = setting["id"],
			["product_id"] = req["product_id"] ?? (string)setting["item_code"],
			["status"] = "open",
			["created"] = Now(),
		});
		return new JObject { ["transaction_id"] = transaction };
	}

	JToken MallEntry(string list, string id)
	{
		JToken setting = Mall[list].FirstOrDefault(s => (string)s["id"] == id);
		if (setting == null) throw new ApiError(MallItemNotFound, "No such offer");
		return setting;
	}

	JObject UserOrder(Request req, JObject user)
	{
		JObject order = (JObject)Orders.FirstOrDefault(o => (string)o["transaction_id"] == req.Need("transaction_id") && (string)o["user_id"] == (string)user["user_id"]);
		if (order == null) throw new ApiError(OrderNotFound, "No such order");
		return order;
	}

	/// <summary>The store's paid notice of an order: the order may be collected.</summary>
	void StorePaid(string transaction)
	{
		lock (Lock)
		{
			JToken order = Orders.FirstOrDefault(o => (string)o["transaction_id"] == transaction);
			if (order != null && (string)order["status"] == "open") order["status"] = "paid";
		}
	}

	/// <summary>
	/// Collects a paid order: grants it once and answers what was granted with the player's gems.
	/// While the store's paid notice has not come, answers retry "1"; an order collected already answers
	/// retry "0" and grants nothing again.
	/// </summary>
	[Api("transaction/collect")]
	JToken CollectTransaction(Request req)
	{
		JObject user = SignedUser(req);
		JObject order = UserOrder(req, user);
		string status = (string)order["status"];
		if (status == "cancelled") throw new ApiError(OrderClosed, "The order was cancelled");
		if (status == "collected") return new JObject { ["retry"] = "0", ["gems"] = Gems(user), ["reward_list"] = new JArray() };
		if (status == "open") return new JObject { ["retry"] = "1" };
		JArray granted = Grant(user, order);
		order["status"] = "collected";
		order["collected"] = Now();
		return new JObject { ["retry"] = "0", ["transaction_id"] = order["transaction_id"], ["gems"] = Gems(user), ["reward_list"] = granted };
	}

	/// <summary>Cancels an open order, keeping the store's reason.</summary>
	[Api("transaction/cancel")]
	JToken CancelTransaction(Request req)
	{
		JObject user = SignedUser(req);
		JObject order = UserOrder(req, user);
		if ((string)order["status"] == "collected") throw new ApiError(OrderClosed, "The order was collected");
		order["status"] = "cancelled";
		order["reason"] = req["reason"] ?? "";
		return new JObject { ["transaction_id"] = order["transaction_id"] };
	}

	static int Gems(JObject user) { return (int?)user["gems"] ?? 0; }

	JArray Grant(JObject user, JObject order)
	{
		string id = (string)order["setting_id"];
		JArray rewards = new JArray();
		switch ((int)order["product_type"])
		{
			case 1:
				JToken item = MallEntry("items", id);
				rewards.Add(Reward(1, "gem", ((int?)item["gems"] ?? 0) + ((int?)item["bonus"] ?? 0)));
				break;
			case 2:
				JToken package = MallEntry("packages", id);
				foreach (JToken r in package["reward_list"]) rewards.Add(r.DeepClone());
				JObject record = PackageRecord(user, package, true);
				record["purchase_count"] = ((int?)record["purchase_count"] ?? 0) + 1;
				break;
			case 5:
				JToken sub = MallEntry("subscriptions", id);
				if (sub["bonus_assets"] != null)
					foreach (JToken r in sub["bonus_assets"]) if (r.Type == JTokenType.Object) rewards.Add(r.DeepClone());
				JObject subs = UserSection(user, "subscription/record");
				JObject rec = (JObject)subs[id] ?? new JObject { ["subscription_id"] = (int)sub["id"], ["last_collected_time"] = 0 };
				long from = Math.Max(Now(), (long?)rec["subscription_expire_time"] ?? 0);
				rec["subscription_expire_time"] = from + ((int?)sub["duration_days"] ?? 0) * 86400L;
				subs[id] = rec;
				break;
		}
		foreach (JToken r in rewards) AddAsset(user, r);
		return rewards;
	}

	static JObject Reward(int type, string assetId, int value)
	{
		return new JObject { ["asset_type"] = type, ["asset_id"] = assetId, ["value"] = value };
	}

	/// <summary>
	/// Adds a reward to the user: gems (1), coins (0), items (5: "items" by item_id), pet and god fragments (3, 8: "pet_souls",
	/// "god_souls" by pet id), spirit points (17, 19); other kinds in "assets" by "type:id".
	/// </summary>
	static void AddAsset(JObject user, JToken reward)
	{
		int type = (int)reward["asset_type"];
		int value = (int)reward["value"];
		string assetId = (string)reward["asset_id"];
		if (type == 1) user["gems"] = Gems(user) + value;
		else if (type == 0) user["coin"] = ((int?)user["coin"] ?? 0) + value;
		else if (type == 5)
		{
			if (user["items"] == null) user["items"] = new JArray();
			JToken item = user["items"].FirstOrDefault(i => (string)i["item_id"] == assetId);
			if (item == null) ((JArray)user["items"]).Add(new JObject { ["item_id"] = int.Parse(assetId), ["count"] = value });
			else item["count"] = (int)item["count"] + value;
		}
		else if (type == 3 || type == 8)
		{
			string kind = type == 8 ? "god_souls" : "pet_souls";
			if (user[kind] == null) user[kind] = new JObject();
			user[kind][assetId] = ((int?)user[kind][assetId] ?? 0) + value;
		}
		else if (type == 17) user["spirit_point"] = ((int?)user["spirit_point"] ?? 0) + value;
		else if (type == 19) user["god_spirit_point"] = ((int?)user["god_spirit_point"] ?? 0) + value;
		else
		{
			if (user["assets"] == null) user["assets"] = new JObject();
			string key = type + ":" + assetId;
			user["assets"][key] = ((int?)user["assets"][key] ?? 0) + value;
		}
	}

	/// <summary>A user's section of a path (created empty), as the login's loaders answer it.</summary>
	static JObject UserSection(JObject user, string path)
	{
		if (user["sections"] == null) user["sections"] = new JObject();
		if (user["sections"][path] == null) user["sections"][path] = new JObject();
		return (JObject)user["sections"][path];
	}

	/// <summary>
	/// The user's record of a package in "package/record": {"normal"|"daily"|"weekly"|"monthly":
	/// {"ID":{"purchase_count":N,"expiry_time":T}}}, the cycle by the package's package_type. Null
	/// when there is none and create is false.
	/// </summary>
	static JObject PackageRecord(JObject user, JToken package, bool create)
	{
		int type = (int?)package["package_type"] ?? 0;
		string cycle = type >= 0 && type < PackageCycles.Length ? PackageCycles[type] : "normal";
		string id = (string)package["id"];
		JToken existing = user["sections"]?["package/record"]?[cycle]?[id];
		if (existing != null || !create) return (JObject)existing;
		JObject records = UserSection(user, "package/record");
		if (records[cycle] == null) records[cycle] = new JObject();
		return (JObject)(records[cycle][id] = new JObject { ["purchase_count"] = 0, ["expiry_time"] = 0 });
	}

	/// <summary>A package with a purchase limit (default 1, 0 or less for none) is refused once bought that often.</summary>
	static void CheckPackageLimit(JObject user, JToken package)
	{
		int limit = (int?)package["purchase_limit"] ?? 1;
		JObject record = PackageRecord(user, package, false);
		if (limit > 0 && record != null && ((int?)record["purchase_count"] ?? 0) >= limit)
			throw new ApiError(OrderClosed, "The package was bought as often as it may be");
	}
}
