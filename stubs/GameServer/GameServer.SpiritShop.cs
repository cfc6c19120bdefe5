// Stands in for the game's server: the spirit shops of the spirit recycle page. The goods ("spirit_shop" in the
// state, by shop type "pet" and "god"; DefaultSpiritShop when the seed has none) are priced in the shop's points,
// the user's "spirit_point" or "god_spirit_point"; each user keeps what was bought of each good in
// "spirit_shop_record". A purchase takes the points, grants the good and answers what changed in "updated".
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

public partial class GameServer
{
	public JObject SpiritShopGoods
	{
		get
		{
			if (State["spirit_shop"] == null) State["spirit_shop"] = DefaultSpiritShop();
			return (JObject)State["spirit_shop"];
		}
	}

	/// <summary>The spirit shops when the seed has none: pet fragments and a stone for spirit, god fragments for god spirit (purchase_limit 0: none).</summary>
	static JObject DefaultSpiritShop()
	{
		return JObject.Parse(@"{
			""pet"": [ { ""gift_id"": ""sp1"", ""asset_type"": 3, ""asset_id"": ""1012"", ""value"": 5, ""cost"": 20, ""purchase_limit"": 3 },
				{ ""gift_id"": ""sp2"", ""asset_type"": 5, ""asset_id"": ""7"", ""value"": 1, ""cost"": 10, ""purchase_limit"": 0 } ],
			""god"": [ { ""gift_id"": ""sg1"", ""asset_type"": 8, ""asset_id"": ""5001"", ""value"": 5, ""cost"": 30, ""purchase_limit"": 2 } ]
		}");
	}

	JArray SpiritGoods(Request req)
	{
		JArray goods = (JArray)SpiritShopGoods[req.Need("type")];
		if (goods == null) throw new ApiError(BadRequest, "No such shop");
		return goods;
	}

	static JObject SpiritRecord(JObject user)
	{
		if (user["spirit_shop_record"] == null) user["spirit_shop_record"] = new JObject();
		return (JObject)user["spirit_shop_record"];
	}

	/// <summary>The goods of the shop "type", each with what the user bought of it.</summary>
	[Api("spirit/shop")]
	JToken SpiritShop(Request req)
	{
		JObject record = SpiritRecord(SignedUser(req));
		JArray items = new JArray();
		foreach (JToken good in SpiritGoods(req))
		{
			JToken copy = good.DeepClone();
			copy["bought"] = (int?)record[(string)good["gift_id"]] ?? 0;
			items.Add(copy);
		}
		return new JObject { ["items"] = items };
	}

	/// <summary>Buys good "gift_id" of the shop "type" once, within its limit, for its cost in the shop's points.</summary>
	[Api("spirit/shop_purchase")]
	JToken SpiritShopPurchase(Request req)
	{
		JObject user = SignedUser(req);
		EnsurePetState(user);
		JToken good = SpiritGoods(req).FirstOrDefault(g => (string)g["gift_id"] == req.Need("gift_id"));
		if (good == null) throw new ApiError(BadRequest, "No such good");
		JObject record = SpiritRecord(user);
		string id = (string)good["gift_id"];
		int bought = (int?)record[id] ?? 0, limit = (int)good["purchase_limit"];
		if (limit > 0 && bought >= limit) throw new ApiError(SoldOut, "Sold out");
		string key = req["type"] == "god" ? "god_spirit_point" : "spirit_point";
		int points = (int?)user[key] ?? 0;
		if (points < (int)good["cost"]) throw new ApiError(NotEnoughAsset, "Not enough spirit points");
		user[key] = points - (int)good["cost"];
		record[id] = bought + 1;
		JArray rewards = new JArray(GrantAny(user, Reward((int)good["asset_type"], (string)good["asset_id"], (int)good["value"])));
		return new JObject { ["bought"] = bought + 1, ["rewards"] = rewards, ["updated"] = RewardUpdate(user, rewards, new List<string>()) };
	}
}
