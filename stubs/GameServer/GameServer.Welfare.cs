// Stands in for the game's server: the welfare events. The welfare settings (the state's "welfare", or the
// defaults below when the seed has none) are answered with the player's records of them by "setting/welfare":
// the first-week sign-in, the growing pack's levels (the mall's package 35) and its pack buyers' reward tiers,
// the item exchange, the online-time reward and the wheel of fortune. Each player's records are kept in the
// user ("welfare"), and in the sections the login's loaders answer: "package/growth_record" (the growing
// pack's claimed levels), "consecutive_event/progress" (the daily top-up event), "setting/battle_banner" (the
// main page's banners). The quest events (the seven-day mission) are answered by "event_quest/data". Claims
// check what they claim is due, mark it and grant its rewards (answered with the player's gems). Dates are the
// server's wall clock.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json.Linq;

public partial class GameServer
{
	public const int WelfareClaimed = 4101, WelfareNotReached = 4102, WelfareNotBought = 4103, WelfareNotEnough = 4104, WelfareNoSuchEvent = 4105, WelfareDayLocked = 4106;

	/// <summary>The mall package of the growing pack.</summary>
	public const int GrowingPackId = 35;

	const string WelfareDateFormat = "yyyy-MM-dd HH:mm:ss";

	static string WelfareDate(DateTime t) { return t.ToString(WelfareDateFormat, CultureInfo.InvariantCulture); }

	static JArray WelfareSlot(DateTime from, DateTime to)
	{
		return new JArray(new JObject { ["type"] = 3, ["regular_day"] = 0, ["start_datetime"] = WelfareDate(from), ["end_datetime"] = WelfareDate(to), ["start_time"] = "00:00:00", ["end_time"] = "00:00:00" });
	}

	static JObject WelfareReward(int type, string id, int value) { return Reward(type, id, value); }

	public JObject Welfare
	{
		get
		{
			if (State["welfare"] == null) State["welfare"] = DefaultWelfare();
			JObject welfare = (JObject)State["welfare"];
			JToken pack = welfare["growing_pack"];
			if (!Mall["packages"].Any(p => (int)p["id"] == GrowingPackId)) ((JArray)Mall["packages"]).Add(pack.DeepClone());
			return welfare;
		}
	}

	/// <summary>
	/// The welfare events when the seed has none: all open from 2020 to 2099 but the seven-day mission, which
	/// started two days ago (at midnight).
	/// </summary>
	static JObject DefaultWelfare()
	{
		DateTime always = new DateTime(2020, 1, 1), never = new DateTime(2099, 12, 31);
		JArray open = WelfareSlot(always, never);
		DateTime sevenFrom = DateTime.Now.Date.AddDays(-2);

		JArray normal = new JArray();
		for (int d = 1; d <= 7; d++) normal.Add(new JArray(WelfareReward(1, "gem", 10 * d)));

		JObject levels = new JObject(), levelRewards = new JObject();
		foreach (int[] l in new[] { new[] { 1, 5 }, new[] { 2, 10 }, new[] { 3, 20 }, new[] { 33, 40 } })
		{
			levels[l[0].ToString()] = new JObject { ["id"] = l[0], ["level"] = l[1] };
			levelRewards[l[0].ToString()] = new JObject { ["reward_list"] = new JArray(WelfareReward(1, "gem", 100 * l[1])) };
		}

		JArray quests = new JArray(new JObject { ["id"] = "700", ["event_id"] = "7", ["event_cat"] = 0, ["description"] = "sevenDay_final", ["total_count"] = 7, ["system_id"] = 26, ["reward_list"] = new JArray(WelfareReward(4, "1001", 1)) });
		for (int d = 1; d <= 7; d++)
		{
			quests.Add(new JObject { ["id"] = (700 + d * 10 + 1).ToString(), ["event_id"] = "7", ["event_cat"] = d, ["description"] = "sevenDay_battle", ["total_count"] = d, ["system_id"] = 2, ["reward_list"] = new JArray(WelfareReward(1, "gem", 20)) });
			quests.Add(new JObject { ["id"] = (700 + d * 10 + 2).ToString(), ["event_id"] = "7", ["event_cat"] = d, ["description"] = "sevenDay_summon", ["total_count"] = 1, ["system_id"] = 11, ["reward_list"] = new JArray(WelfareReward(0, "coin", 500)) });
		}

		return new JObject
		{
			["sign_in_event"] = new JArray(new JObject { ["id"] = "99", ["group_id"] = "99", ["normal_rewards"] = normal, ["final_rewards"] = new JArray(WelfareReward(5, "7", 1)) }),
			["reward_setting"] = new JObject { ["package_growth_setting"] = levels, ["package_growth_reward_setting"] = levelRewards },
			["growing_pack"] = new JObject { ["id"] = GrowingPackId, ["name"] = "growing_pack", ["price"] = 9.99, ["item_code"] = "pack_growth", ["track_code"] = "trk_growth", ["usd"] = 9.99, ["package_type"] = 0, ["purchase_limit"] = 1, ["asset_type"] = 15, ["reward_list"] = new JArray() },
			["global_reward_setting"] = new JArray(new JObject
			{
				["id"] = 5, ["target_package_id"] = new JArray(GrowingPackId), ["timeslot_detail"] = open.DeepClone(),
				["setting"] = new JObject
				{
					["1"] = new JObject { ["setting_id"] = 1, ["target_amount"] = 10, ["reward_list"] = new JArray(WelfareReward(1, "gem", 50)) },
					["2"] = new JObject { ["setting_id"] = 2, ["target_amount"] = 100, ["reward_list"] = new JArray(WelfareReward(1, "gem", 100)) },
					["3"] = new JObject { ["setting_id"] = 3, ["target_amount"] = 1000, ["reward_list"] = new JArray(WelfareReward(1, "gem", 500)) },
				},
			}),
			// buyers counted besides this server's users
			["global_reward_buyers"] = new JObject { ["5"] = 120 },
			["exchange_item_setting"] = new JArray(new JObject
			{
				["id"] = 1, ["event_id"] = "9", ["banner_url"] = "Welfare_TopBG_9.png", ["timeslot_detail"] = open.DeepClone(),
				["items"] = new JArray(
					new JObject { ["setting_id"] = 1, ["cost_list"] = new JArray(WelfareReward(5, "7", 2)), ["reward_list"] = new JArray(WelfareReward(1, "gem", 50)), ["limit"] = 1 },
					new JObject { ["setting_id"] = 2, ["cost_list"] = new JArray(WelfareReward(5, "1", 10)), ["reward_list"] = new JArray(WelfareReward(0, "coin", 1000)), ["limit"] = 0 }),
			}),
			["quest_event"] = new JArray(new JObject { ["id"] = "7", ["type"] = 0, ["banner_url"] = "", ["timeslot_detail"] = WelfareSlot(sevenFrom, sevenFrom.AddDays(7)) }),
			["event_quest"] = quests,
			["consecutive_event"] = new JObject
			{
				["id"] = "3", ["banner_url"] = "", ["timeslot_detail"] = open.DeepClone(),
				["quests"] = new JArray(
					Enumerable.Range(1, 5).Select(d => (JToken)new JObject { ["quest_id"] = d.ToString(), ["quest_type"] = 1, ["game_system"] = 14, ["target_score"] = 1, ["description"] = "dailyTopup_day", ["reward_list"] = new JArray(WelfareReward(1, "gem", 30 * d)) })
					.Concat(new[] {
						(JToken)new JObject { ["quest_id"] = "11", ["quest_type"] = 2, ["game_system"] = 14, ["target_score"] = 100, ["description"] = "topup_total", ["reward_list"] = new JArray(WelfareReward(1, "gem", 100)) },
						new JObject { ["quest_id"] = "12", ["quest_type"] = 2, ["game_system"] = 14, ["target_score"] = 500, ["description"] = "topup_total", ["reward_list"] = new JArray(WelfareReward(1, "gem", 500)) } })),
			},
			["online_reward_event"] = new JArray(new JObject
			{
				["event_id"] = "1", ["timeslot_detail"] = open.DeepClone(), ["duration_list"] = new JArray(10, 30, 60),
				["reward_list"] = new JArray(new JArray(WelfareReward(1, "gem", 5)), new JArray(WelfareReward(1, "gem", 10)), new JArray(WelfareReward(2, "ap", 20))),
			}),
			["wheel_event"] = new JArray(new JObject
			{
				["id"] = "1", ["type"] = 1, ["cost"] = 1, ["multi_cost"] = 9, ["timeslot_detail"] = open.DeepClone(),
				["rewards"] = new JArray(
					new JObject { ["id"] = "w1", ["asset_type"] = 1, ["asset_id"] = "gem", ["value"] = 5 },
					new JObject { ["id"] = "w2", ["asset_type"] = 0, ["asset_id"] = "coin", ["value"] = 100 },
					new JObject { ["id"] = "w3", ["asset_type"] = 23, ["asset_id"] = "chip", ["value"] = 1 }),
				["shop"] = new JArray(
					new JObject { ["setting_id"] = "1", ["amount"] = 1, ["cost"] = 5, ["limit"] = 0 },
					new JObject { ["setting_id"] = "2", ["amount"] = 10, ["cost"] = 40, ["limit"] = 1 }),
			}),
			["battle_banner"] = new JArray(
				new JObject { ["id"] = "1", ["img_path"] = "banner_welfare.png", ["event_start_time"] = 1577836800, ["event_end_time"] = 4102358400, ["system"] = 27, ["sub_system_id"] = 0 },
				new JObject { ["id"] = "2", ["img_path"] = "banner_summon.png", ["event_start_time"] = 1577836800, ["event_end_time"] = 4102358400, ["system"] = 11, ["sub_system_id"] = 0 },
				new JObject { ["id"] = "3", ["img_path"] = "banner_mall.png", ["event_start_time"] = 1577836800, ["event_end_time"] = 4102358400, ["system"] = 14, ["sub_system_id"] = 1 }),
			// what a new player's records start from
			["user"] = new JObject
			{
				["sign_in_record"] = new JObject { ["99"] = new JObject { ["count"] = "", ["update_time"] = "0000-00-00 00:00:00" } },
				["global_reward_progress"] = new JObject { ["5"] = new JObject { ["event_id"] = 5, ["reward_data_1"] = "0", ["reward_data_2"] = "0" } },
				["exchange_record"] = new JObject(),
				["online_status"] = new JObject { ["1"] = new JObject { ["event_id"] = "1", ["completed_step"] = 0, ["online_seconds"] = 900 } },
				["wheel_record"] = new JObject { ["1"] = new JObject { ["coin"] = 10, ["chip"] = 0, ["spin_count"] = 0 } },
				["wheel_purchase"] = new JObject(),
				["event_quest"] = new JObject { ["711"] = new JObject { ["count"] = 1, ["status"] = 0 }, ["712"] = new JObject { ["count"] = 1, ["status"] = 0 }, ["721"] = new JObject { ["count"] = 1, ["status"] = 0 }, ["742"] = new JObject { ["count"] = 1, ["status"] = 0 } },
				["consecutive_progress"] = new JObject
				{
					["progress"] = new JObject { ["1"] = new JObject { ["count"] = 1, ["status"] = 1 }, ["2"] = new JObject { ["count"] = 1, ["status"] = 0 }, ["11"] = new JObject { ["count"] = 150, ["status"] = 0 }, ["12"] = new JObject { ["count"] = 150, ["status"] = 0 } },
					["daily_progress"] = 2, ["purchase_today"] = true,
				},
			},
		};
	}

	/// <summary>The user's welfare records (a new player's from the defaults), and the login sections they feed.</summary>
	JObject WelfareOf(JObject user)
	{
		JObject welfare = Welfare;
		if (user["welfare"] == null) user["welfare"] = welfare["user"].DeepClone();
		JObject growth = UserSection(user, "package/growth_record");
		if (!(growth["user_package_growth_record"] is JObject) || !growth["user_package_growth_record"].HasValues)
			growth["user_package_growth_record"] = new JObject { ["reward_data_1"] = "0", ["reward_data_2"] = "0", ["reward_data_3"] = "0" };
		JObject progress = UserSection(user, "consecutive_event/progress");
		if (!progress.HasValues)
		{
			foreach (JProperty p in user["welfare"]["consecutive_progress"]) progress[p.Name] = p.Value.DeepClone();
			progress["event"] = welfare["consecutive_event"].DeepClone();
		}
		JObject banners = UserSection(user, "setting/battle_banner");
		if (!banners.HasValues) banners["battle_banner"] = welfare["battle_banner"].DeepClone();
		return (JObject)user["welfare"];
	}

	static JArray WelfareValues(JToken dict) { return new JArray(((JObject)dict).Properties().Select(p => p.Value.DeepClone())); }

	static JArray WelfareGrant(JObject user, JToken rewards)
	{
		JArray granted = new JArray();
		foreach (JToken r in rewards)
		{
			AddAsset(user, r);
			granted.Add(r.DeepClone());
		}
		return granted;
	}

	/// <summary>How many of each item of the exchanges' costs the user holds.</summary>
	JObject WelfareOwned(JObject user)
	{
		JObject owned = new JObject();
		foreach (JToken setting in Welfare["exchange_item_setting"])
			foreach (JToken item in setting["items"])
				foreach (JToken cost in item["cost_list"])
				{
					string id = (string)cost["asset_id"];
					JToken held = user["items"]?.FirstOrDefault(i => (string)i["item_id"] == id);
					owned[id] = held != null ? (int)held["count"] : 0;
				}
		return owned;
	}

	[Api("setting/welfare")]
	JToken WelfareSetting(Request req)
	{
		JObject user = SignedUser(req);
		JObject mine = WelfareOf(user);
		JObject welfare = Welfare;
		JArray exchange = new JArray();
		foreach (JToken s in welfare["exchange_item_setting"])
		{
			JObject e = (JObject)s.DeepClone();
			e["owned"] = WelfareOwned(user);
			e["user_record"] = WelfareValues(mine["exchange_record"]);
			exchange.Add(e);
		}
		return new JObject
		{
			["sign_in_event"] = welfare["sign_in_event"].DeepClone(),
			["sign_in_record"] = mine["sign_in_record"].DeepClone(),
			["reward_setting"] = welfare["reward_setting"].DeepClone(),
			["global_reward_setting"] = welfare["global_reward_setting"].DeepClone(),
			["global_reward_progress"] = WelfareValues(mine["global_reward_progress"]),
			["exchange_item_setting"] = exchange,
			["online_reward_event"] = welfare["online_reward_event"].DeepClone(),
			["online_status"] = new JArray(((JObject)mine["online_status"]).Properties().Select(p => OnlineStatus(user, p.Value))),
			["wheel_event"] = welfare["wheel_event"].DeepClone(),
		};
	}

	// ----- first-week sign-in -----

	/// <summary>Signs the next day of the group's sign-in event, once a day; the day's rewards (the last day's: the final ones) are granted.</summary>
	[Api("sign_in/get_reward")]
	JToken SignInReward(Request req)
	{
		JObject user = SignedUser(req);
		JObject mine = WelfareOf(user);
		string group = req.Need("group_id");
		JToken ev = Welfare["sign_in_event"].FirstOrDefault(e => (string)e["group_id"] == group);
		if (ev == null) throw new ApiError(WelfareNoSuchEvent, "No such sign-in event");
		string id = (string)ev["id"];
		JObject record = (JObject)mine["sign_in_record"][id];
		if (record == null) mine["sign_in_record"][id] = record = new JObject { ["count"] = "", ["update_time"] = "0000-00-00 00:00:00" };
		DateTime last;
		if (DateTime.TryParseExact((string)record["update_time"], WelfareDateFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out last) && last.Date >= DateTime.Now.Date)
			throw new ApiError(WelfareClaimed, "Signed today already");
		string count = (string)record["count"];
		JArray days = (JArray)ev["normal_rewards"];
		if (count.Length > days.Count) throw new ApiError(WelfareClaimed, "Every day is signed");
		JToken rewards = count.Length < days.Count ? days[count.Length] : ev["final_rewards"];
		record["count"] = count + "1";
		record["update_time"] = WelfareDate(DateTime.Now);
		return new JObject { ["sign_in_reward"] = new JObject { [id] = record.DeepClone() }, ["reward_list"] = WelfareGrant(user, rewards), ["gems"] = Gems(user) };
	}

	// ----- growing pack -----

	[Api("reward/get_user_package_growth_record")]
	JToken GrowthRecord(Request req)
	{
		JObject user = SignedUser(req);
		WelfareOf(user);
		return UserSection(user, "package/growth_record").DeepClone();
	}

	/// <summary>
	/// Claims a growing-pack level: the pack must be bought and the level reached. Level id N is bit
	/// (N % 32 - 1) of reward_data_(N / 32 + 1) (the client's layout: id 32 is bit 31 of reward_data_2).
	/// </summary>
	[Api("reward/claim_package_growth_reward")]
	JToken ClaimGrowthReward(Request req)
	{
		JObject user = SignedUser(req);
		WelfareOf(user);
		int id = int.Parse(req.Need("id"));
		JToken level = Welfare["reward_setting"]["package_growth_setting"][id.ToString()];
		if (level == null) throw new ApiError(WelfareNoSuchEvent, "No such level");
		JObject bought = PackageRecord(user, Mall["packages"].First(p => (int)p["id"] == GrowingPackId), false);
		if (bought == null || (int)bought["purchase_count"] <= 0) throw new ApiError(WelfareNotBought, "The growing pack is not bought");
		if ((int)user["level"] < (int)level["level"]) throw new ApiError(WelfareNotReached, "The level is not reached");
		JObject record = (JObject)UserSection(user, "package/growth_record")["user_package_growth_record"];
		string word = "reward_data_" + (id / 32 + 1);
		uint bits = uint.Parse((string)record[word] ?? "0");
		uint bit = 1u << ((id % 32 - 1) & 31);
		if ((bits & bit) != 0) throw new ApiError(WelfareClaimed, "Claimed already");
		record[word] = (bits | bit).ToString();
		return new JObject { ["reward_list"] = WelfareGrant(user, Welfare["reward_setting"]["package_growth_reward_setting"][id.ToString()]["reward_list"]), ["gems"] = Gems(user) };
	}

	// ----- pack buyers' rewards -----

	int WelfareBuyers(int eventId)
	{
		JToken setting = Welfare["global_reward_setting"].First(s => (int)s["id"] == eventId);
		int count = (int?)Welfare["global_reward_buyers"][eventId.ToString()] ?? 0;
		foreach (JObject u in Users)
		{
			if (setting["target_package_id"].Any(id => Mall["packages"].Any(p => (int)p["id"] == (int)id && ((int?)PackageRecord(u, p, false)?["purchase_count"] ?? 0) > 0)))
				count++;
		}
		return count;
	}

	[Api("global_reward/count")]
	JToken GlobalRewardCount(Request req)
	{
		SignedUser(req);
		int eventId = int.Parse(req.Need("event_id"));
		if (!Welfare["global_reward_setting"].Any(s => (int)s["id"] == eventId)) throw new ApiError(WelfareNoSuchEvent, "No such event");
		return new JObject { ["count"] = WelfareBuyers(eventId) };
	}

	/// <summary>Claims a tier once the buyers reach its target: tier N is bit (N - 1) of reward_data_1, or of reward_data_2 past 31.</summary>
	[Api("global_reward/claim")]
	JToken ClaimGlobalReward(Request req)
	{
		JObject user = SignedUser(req);
		JObject mine = WelfareOf(user);
		int eventId = int.Parse(req.Need("event_id"));
		string settingId = req.Need("setting_id");
		JToken setting = Welfare["global_reward_setting"].FirstOrDefault(s => (int)s["id"] == eventId);
		JToken tier = setting?["setting"]?[settingId];
		if (tier == null) throw new ApiError(WelfareNoSuchEvent, "No such tier");
		if (WelfareBuyers(eventId) < (int)tier["target_amount"]) throw new ApiError(WelfareNotReached, "Not enough buyers yet");
		JObject progress = (JObject)mine["global_reward_progress"][eventId.ToString()];
		if (progress == null) mine["global_reward_progress"][eventId.ToString()] = progress = new JObject { ["event_id"] = eventId, ["reward_data_1"] = "0", ["reward_data_2"] = "0" };
		int n = int.Parse(settingId);
		string word = n > 31 ? "reward_data_2" : "reward_data_1";
		uint bits = uint.Parse((string)progress[word]);
		uint bit = 1u << ((n - 1) & 31);
		if ((bits & bit) != 0) throw new ApiError(WelfareClaimed, "Claimed already");
		progress[word] = (bits | bit).ToString();
		return new JObject { ["reward_list"] = WelfareGrant(user, tier["reward_list"]), ["global_reward_progress"] = progress.DeepClone(), ["gems"] = Gems(user) };
	}

	// ----- item exchange -----

	/// <summary>Makes an exchange: takes its cost items (which the user must hold) and grants its rewards, up to its limit; what both changed as "updated".</summary>
	[Api("exchange/exchangeItem")]
	JToken ExchangeItem(Request req)
	{
		JObject user = SignedUser(req);
		JObject mine = WelfareOf(user);
		string settingId = req.Need("setting_id");
		JToken item = Welfare["exchange_item_setting"].Where(s => (string)s["event_id"] == req.Need("event_id"))
			.SelectMany(s => s["items"]).FirstOrDefault(i => (string)i["setting_id"] == settingId);
		if (item == null) throw new ApiError(WelfareNoSuchEvent, "No such exchange");
		JObject record = (JObject)mine["exchange_record"][settingId];
		if (record == null) mine["exchange_record"][settingId] = record = new JObject { ["setting_id"] = int.Parse(settingId), ["count"] = 0, ["status"] = 0 };
		int limit = (int)item["limit"];
		if (limit > 0 && (int)record["count"] >= limit) throw new ApiError(WelfareClaimed, "Exchanged as often as it may be");
		JObject owned = WelfareOwned(user);
		if (item["cost_list"].Any(c => (int)owned[(string)c["asset_id"]] < (int)c["value"])) throw new ApiError(WelfareNotEnough, "Not enough items");
		foreach (JToken c in item["cost_list"])
		{
			JToken held = user["items"].First(i => (string)i["item_id"] == (string)c["asset_id"]);
			held["count"] = (int)held["count"] - (int)c["value"];
		}
		record["count"] = (int)record["count"] + 1;
		if (limit > 0 && (int)record["count"] >= limit) record["status"] = 1;
		JArray rewards = WelfareGrant(user, item["reward_list"]);
		List<string> spent = item["cost_list"].Select(c => (string)c["asset_id"]).ToList();
		return new JObject { ["user_record"] = record.DeepClone(), ["owned"] = WelfareOwned(user), ["reward_list"] = rewards, ["gems"] = Gems(user), ["updated"] = RewardUpdate(user, rewards, spent) };
	}

	// ----- quest events (seven-day mission) -----

	/// <summary>
	/// The quest events, their quests and the user's records; the final quest (event_cat 0) counts the days
	/// whose quests are all reached.
	/// </summary>
	[Api("event_quest/data")]
	JToken EventQuestData(Request req)
	{
		JObject user = SignedUser(req);
		JObject records = (JObject)WelfareOf(user)["event_quest"];
		foreach (JToken final in Welfare["event_quest"].Where(q => (int)q["event_cat"] == 0))
		{
			var days = Welfare["event_quest"].Where(q => (string)q["event_id"] == (string)final["event_id"] && (int)q["event_cat"] > 0).GroupBy(q => (int)q["event_cat"]);
			int done = days.Count(d => d.All(q => records[(string)q["id"]] != null && (int)records[(string)q["id"]]["count"] >= (int)q["total_count"]));
			JObject record = (JObject)records[(string)final["id"]];
			if (record == null) records[(string)final["id"]] = record = new JObject { ["status"] = 0 };
			record["count"] = done;
		}
		return new JObject { ["quest_event"] = Welfare["quest_event"].DeepClone(), ["event_quest"] = Welfare["event_quest"].DeepClone(), ["user_event_quest"] = records.DeepClone() };
	}

	/// <summary>Claims a reached quest's reward once, its day open (day N of the event opens N - 1 days after its start date).</summary>
	[Api("event_quest/claim")]
	JToken ClaimEventQuest(Request req)
	{
		JObject user = SignedUser(req);
		EventQuestData(req);
		JObject records = (JObject)WelfareOf(user)["event_quest"];
		JToken quest = Welfare["event_quest"].FirstOrDefault(q => (string)q["id"] == req.Need("quest_id") && (string)q["event_id"] == req.Need("event_id"));
		if (quest == null) throw new ApiError(WelfareNoSuchEvent, "No such quest");
		JToken ev = Welfare["quest_event"].FirstOrDefault(e => (string)e["id"] == (string)quest["event_id"]);
		DateTime from = DateTime.ParseExact((string)ev["timeslot_detail"][0]["start_datetime"], WelfareDateFormat, CultureInfo.InvariantCulture);
		if (DateTime.Now < from.Date.AddDays(Math.Max(0, (int)quest["event_cat"] - 1))) throw new ApiError(WelfareDayLocked, "The day is not open yet");
		JObject record = (JObject)records[(string)quest["id"]];
		if (record == null || (int)record["count"] < (int)quest["total_count"]) throw new ApiError(WelfareNotReached, "The quest is not done");
		if ((int)record["status"] == 1) throw new ApiError(WelfareClaimed, "Claimed already");
		record["status"] = 1;
		return new JObject { ["record"] = record.DeepClone(), ["reward_list"] = WelfareGrant(user, quest["reward_list"]), ["gems"] = Gems(user) };
	}

	// ----- consecutive (daily top-up) event -----

	/// <summary>Claims a reached quest of the daily top-up event; answers the user's whole progress.</summary>
	[Api("consecutive_event/claim")]
	JToken ClaimConsecutiveQuest(Request req)
	{
		JObject user = SignedUser(req);
		WelfareOf(user);
		JObject progress = UserSection(user, "consecutive_event/progress");
		JToken quest = progress["event"]["quests"].FirstOrDefault(q => (string)q["quest_id"] == req.Need("quest_id"));
		if (quest == null || (string)progress["event"]["id"] != req.Need("event_id")) throw new ApiError(WelfareNoSuchEvent, "No such quest");
		JObject record = (JObject)progress["progress"][(string)quest["quest_id"]];
		if (record == null || (int)record["count"] < (int)quest["target_score"]) throw new ApiError(WelfareNotReached, "The quest is not done");
		if ((int?)record["status"] == 1) throw new ApiError(WelfareClaimed, "Claimed already");
		record["status"] = 1;
		return new JObject { ["progress"] = progress.DeepClone(), ["reward_list"] = WelfareGrant(user, quest["reward_list"]), ["gems"] = Gems(user) };
	}

	// ----- online-time reward (socket) -----

	/// <summary>
	/// The seconds the user has been online toward the status's next step: those counted (up to its "counted_at")
	/// and those since (the user is online from its sign-in, "signed_in_at").
	/// </summary>
	static long OnlineSeconds(JObject user, JToken status)
	{
		long since = Math.Max((long?)status["counted_at"] ?? 0, (long?)user["signed_in_at"] ?? Now());
		return (long)status["online_seconds"] + Math.Max(0, Now() - since);
	}

	static JObject OnlineStatus(JObject user, JToken status)
	{
		return new JObject { ["event_id"] = status["event_id"], ["completed_step"] = status["completed_step"], ["online_seconds"] = OnlineSeconds(user, status) };
	}

	/// <summary>
	/// Claims the next step of an online-time event once the user has been online its minutes: answers the steps
	/// done and the step's rewards; before that, the seconds left ("remain_seconds"); {} when it is not the next step.
	/// </summary>
	[SocketEvent("online_bonus_claim")]
	JToken OnlineBonusClaim(SocketClient client, JToken data)
	{
		JObject user = (JObject)Users.FirstOrDefault(u => (string)u["user_id"] == (string)data["user_id"]);
		if (user == null) return new JObject();
		JObject mine = WelfareOf(user);
		string eventId = (string)data["event_id"];
		JToken ev = Welfare["online_reward_event"].FirstOrDefault(e => (string)e["event_id"] == eventId);
		JObject status = (JObject)mine["online_status"][eventId];
		int step = (int)data["step"];
		if (ev == null || status == null || step != (int)status["completed_step"] || step >= ((JArray)ev["duration_list"]).Count) return new JObject();
		long left = (int)ev["duration_list"][step] * 60L - OnlineSeconds(user, status);
		if (left > 0) return new JObject { ["event_id"] = eventId, ["remain_seconds"] = left };
		status["completed_step"] = step + 1;
		status["online_seconds"] = 0;
		status["counted_at"] = Now();
		return new JObject { ["event_id"] = eventId, ["completed_step"] = step + 1, ["reward_list"] = WelfareGrant(user, ev["reward_list"][step]) };
	}

	// ----- wheel of fortune -----

	readonly Random welfareWheelRandom = new Random(7);

	JObject WelfareWheelRecord(JObject user, string type)
	{
		JObject records = (JObject)WelfareOf(user)["wheel_record"];
		if (records[type] == null) records[type] = new JObject { ["coin"] = 0, ["chip"] = 0, ["spin_count"] = 0 };
		return (JObject)records[type];
	}

	[Api("wheel/user_record")]
	JToken WheelUserRecord(Request req)
	{
		return new JObject { ["user_record"] = WelfareWheelRecord(SignedUser(req), req.Need("type")).DeepClone() };
	}

	/// <summary>
	/// Buys a pack of the wheel shop (the wheel of the type's pack of that amount and cost) with gems, up to
	/// its limit: its wheel coins join the record, the purchase is counted (answered with the player's gems).
	/// </summary>
	[Api("wheel/purchase_token")]
	JToken PurchaseWheelToken(Request req)
	{
		JObject user = SignedUser(req);
		string type = req.Need("type"), amount = req.Need("amount"), cost = req.Need("cost");
		JToken ev = Welfare["wheel_event"].FirstOrDefault(e => (string)e["type"] == type);
		JToken pack = ev?["shop"]?.FirstOrDefault(p => (string)p["amount"] == amount && (string)p["cost"] == cost);
		if (pack == null) throw new ApiError(WelfareNoSuchEvent, "No such wheel pack");
		JObject bought = Child(Child(WelfareOf(user), "wheel_purchase"), (string)ev["id"]);
		JObject count = Child(bought, (string)pack["setting_id"]);
		int times = (int?)count["purchase_count"] ?? 0, limit = (int?)pack["limit"] ?? 0;
		if (limit > 0 && times >= limit) throw new ApiError(WelfareClaimed, "Bought up to its limit");
		if (Gems(user) < (int)pack["cost"]) throw new ApiError(WelfareNotEnough, "Not enough gems");
		user["gems"] = Gems(user) - (int)pack["cost"];
		JObject record = WelfareWheelRecord(user, type);
		record["coin"] = (int)record["coin"] + (int)pack["amount"];
		count["setting_id"] = pack["setting_id"];
		count["purchase_count"] = times + 1;
		return new JObject { ["user_record"] = record.DeepClone(), ["gems"] = user["gems"] };
	}

	[Api("wheel/purchase_record")]
	JToken WheelPurchaseRecord(Request req)
	{
		JObject mine = WelfareOf(SignedUser(req));
		JToken record = mine["wheel_purchase"][req.Need("wheel_id")];
		return record != null ? new JObject { ["user_shop_record"] = record.DeepClone() } : new JObject();
	}

	/// <summary>One spin (ten when multi is 1) of the wheel event: takes its cost in wheel coins, grants a reward a spin (chips become the record's).</summary>
	[Api("wheel/spin")]
	JToken SpinWheel(Request req)
	{
		JObject user = SignedUser(req);
		JToken ev = Welfare["wheel_event"].FirstOrDefault(e => (string)e["id"] == req.Need("id"));
		if (ev == null) throw new ApiError(WelfareNoSuchEvent, "No such wheel");
		bool multi = req["multi"] == "1";
		int cost = multi ? (int)ev["multi_cost"] : (int)ev["cost"];
		JObject record = WelfareWheelRecord(user, (string)ev["type"]);
		if ((int)record["coin"] < cost) throw new ApiError(WelfareNotEnough, "Not enough wheel coins");
		record["coin"] = (int)record["coin"] - cost;
		JArray rewards = new JArray();
		for (int i = 0; i < (multi ? 10 : 1); i++)
		{
			JToken r = ev["rewards"][welfareWheelRandom.Next(((JArray)ev["rewards"]).Count)];
			rewards.Add(r.DeepClone());
			if ((int)r["asset_type"] == 23) record["chip"] = (int)record["chip"] + (int)r["value"];
			else AddAsset(user, r);
		}
		record["spin_count"] = (int)record["spin_count"] + rewards.Count;
		return new JObject { ["reward_list"] = rewards, ["user_record"] = record.DeepClone() };
	}
}
