// Stands in for the game's server: the chapter map. Chapters (the story's 1, 2, ..., the clock tower's 997 daily
// and 998 event) and their stages, each stage's battles, the battles themselves, key-locked battles unlocked with
// key items, sweeps (a sweep ticket and the battle's AP a run, its rewards pool a run), sweep tickets bought with
// gems, expeditions (started on a won battle, over after the battle's AP times expedition_time_per_ap seconds a
// run, then claimed for the runs' rewards and experience), the system config (the battle missions' descriptions,
// the progression levels), the guild raid's battles and the opening tutorial's stories. The map's settings are the
// state's "map" (the defaults below when the seed has none); what the player did is kept on the user:
// "meta"."completed_battle_id", "meta"."battle_mission" and "event_battle_mission" (the missions done), "items",
// "ap", "gems", "event_battles" (the records of the limited battles) and the expedition, kept as the user's
// "expedition/record" section (the login's loader of that path answers it).
using System;
using System.Linq;
using Newtonsoft.Json.Linq;

public partial class GameServer
{
	public const int MapNotFound = 3201, BattleNotWon = 3202, MapNoKeys = 3203, MapNoTickets = 3204, MapNoAP = 3205,
		ExpeditionRunning = 3206, ExpeditionNotOver = 3207, MapNoGems = 3208, SweepPurchaseLimit = 3209;

	public const string SweepTicketId = "9004004";

	const string DefaultMap = @"{
  ""expedition_time_per_ap"": 6, ""expedition_exp_per_ap"": 10, ""sweep_purchase_value"": 10, ""sweep_purchase_cost"": [ 20, 40, 80 ],
  ""battle_mission_setting"": { ""1"": { ""description"": ""battle_mission_1"" } },
  ""progression_setting"": [ { ""level"": 0, ""total_expeditions"": 5 }, { ""level"": 1, ""total_expeditions"": 10 } ],
  ""chapters"": {
    ""1"": { ""chapter_name"": ""chapter_1"", ""chapter_crown_rewards"": { ""crown_required_1"": 2, ""crown_required_2"": 4, ""crown_required_3"": 6 },
      ""stages"": [ { ""stage_id"": ""1"", ""name"": ""stage_1"", ""position"": 1, ""battle_ids"": [ ""1001"", ""1002"", ""1003"" ], ""meta"": {} },
                    { ""stage_id"": ""2"", ""name"": ""stage_2"", ""position"": 2, ""battle_ids"": [ ""1004"", ""1005"", ""1008"" ], ""meta"": {} },
                    { ""stage_id"": ""3"", ""name"": ""stage_3"", ""position"": 3, ""battle_ids"": [ ""1006"" ], ""meta"": {} } ] },
    ""2"": { ""chapter_name"": ""chapter_2"", ""stages"": [ { ""stage_id"": ""4"", ""name"": ""stage_4"", ""position"": 1, ""battle_ids"": [ ""2001"" ], ""meta"": {} } ] },
    ""997"": { ""chapter_name"": ""clock_tower"", ""stages"": [ { ""stage_id"": ""9701"", ""name"": ""stage_9701"", ""position"": 1, ""battle_ids"": [ ""97001"" ], ""meta"": {},
      ""timeslot_detail"": [ { ""type"": 3, ""start_datetime"": ""2020-01-01 00:00:00"", ""end_datetime"": ""2099-12-30 00:00:00"" } ] } ] },
    ""998"": { ""chapter_name"": ""event_chapter"", ""stages"": [ { ""stage_id"": ""9801"", ""name"": ""event_shop_stage"", ""position"": 1, ""battle_ids"": [ ""98001"" ], ""meta"": { ""has_event_shop"": 1 },
      ""timeslot_detail"": [ { ""type"": 3, ""start_datetime"": ""2020-01-01 00:00:00"", ""end_datetime"": ""2099-12-30 00:00:00"" } ] } ] }
  },
  ""battles"": {
    ""1001"": { ""name"": ""battle_1001"", ""number"": ""1-1"", ""ss_type"": ""story"", ""meta"": { ""ap_cost"": 5, ""missions"": [ { ""mission_id"": ""1"", ""serial"": ""10011"" } ], ""rewards_pool"": [ { ""asset_type"": 0, ""asset_id"": ""coin"", ""value"": 100 } ] } },
    ""1002"": { ""name"": ""battle_1002"", ""number"": ""1-2"", ""ss_type"": ""story"", ""meta"": { ""ap_cost"": 5, ""missions"": [], ""rewards_pool"": [ { ""asset_type"": 5, ""asset_id"": ""7"", ""value"": 1 } ] } },
    ""1003"": { ""name"": ""battle_1003"", ""number"": ""1-3"", ""ss_type"": ""elite"", ""meta"": { ""ap_cost"": 6, ""missions"": [], ""rewards_pool"": [ { ""asset_type"": 3, ""asset_id"": ""1048"", ""value"": 2 } ] } },
    ""1004"": { ""name"": ""battle_1004"", ""number"": ""2-1"", ""ss_type"": ""evo"", ""meta"": { ""ap_cost"": 8, ""need_unlock"": 1, ""key_type"": ""9004001"", ""key_amount"": 1, ""missions"": [], ""rewards_pool"": [ { ""asset_type"": 5, ""asset_id"": ""7"", ""value"": 2 } ] } },
    ""1005"": { ""name"": ""battle_1005"", ""number"": ""2-2"", ""ss_type"": ""coop"", ""meta"": { ""ap_cost"": 10, ""daily_entering"": 3, ""missions"": [], ""rewards_pool"": [] } },
    ""1008"": { ""name"": ""battle_1008"", ""number"": ""2-3"", ""ss_type"": ""evo"", ""meta"": { ""ap_cost"": 8, ""need_unlock"": 1, ""key_type"": ""9004001"", ""key_amount"": 1, ""missions"": [], ""rewards_pool"": [ { ""asset_type"": 5, ""asset_id"": ""7"", ""value"": 2 } ] } },
    ""1006"": { ""name"": ""battle_1006"", ""number"": ""3-1"", ""ss_type"": ""story"", ""meta"": { ""ap_cost"": 10, ""missions"": [], ""rewards_pool"": [] } },
    ""2001"": { ""name"": ""battle_2001"", ""number"": ""1-1"", ""ss_type"": ""story"", ""meta"": { ""ap_cost"": 10, ""missions"": [], ""rewards_pool"": [ { ""asset_type"": 3, ""asset_id"": ""1001"", ""value"": 2 } ] } },
    ""97001"": { ""name"": ""battle_97001"", ""number"": ""1"", ""ss_type"": ""normal"", ""meta"": { ""ap_cost"": 8, ""missions"": [ { ""mission_id"": ""1"", ""serial"": ""970011"" } ], ""rewards_pool"": [ { ""asset_type"": 8, ""asset_id"": ""5001"", ""value"": 1 } ] } },
    ""98001"": { ""name"": ""battle_98001"", ""number"": ""1"", ""ss_type"": ""normal"", ""meta"": { ""ap_cost"": 8, ""missions"": [], ""rewards_pool"": [] } }
  },
  ""guide_battles"": {
    ""990"": { ""waves"": [
      { ""pets"": [ { ""pet_id"": ""1048"", ""property"": 1, ""current_hp"": 300, ""current_atk"": 60, ""current_rhp"": 5, ""cd"": 1 } ] },
      { ""pets"": [ { ""pet_id"": ""2001"", ""property"": 3, ""attack"": 5, ""hp"": 60, ""cd"": 3 } ] } ] },
    ""992"": { ""waves"": [
      { ""pets"": [ { ""pet_id"": ""1048"", ""property"": 1, ""current_hp"": 300, ""current_atk"": 60, ""current_rhp"": 5, ""cd"": 1 },
                    { ""pet_id"": ""1006"", ""property"": 2, ""current_hp"": 300, ""current_atk"": 60, ""current_rhp"": 5, ""cd"": 1 } ] },
      { ""pets"": [ { ""pet_id"": ""2001"", ""property"": 3, ""attack"": 5, ""hp"": 60, ""cd"": 3 } ] },
      { ""is_boss"": true, ""pets"": [ { ""pet_id"": ""2003"", ""property"": 4, ""attack"": 5, ""hp"": 90, ""cd"": 3, ""is_boss"": true } ] } ] },
    ""993"": { ""waves"": [
      { ""pets"": [ { ""pet_id"": ""1048"", ""property"": 1, ""current_hp"": 300, ""current_atk"": 60, ""current_rhp"": 5, ""cd"": 1 },
                    { ""pet_id"": ""1006"", ""property"": 2, ""current_hp"": 300, ""current_atk"": 60, ""current_rhp"": 5, ""cd"": 1 } ] },
      { ""is_boss"": true, ""pets"": [ { ""pet_id"": ""2003"", ""property"": 4, ""attack"": 30, ""hp"": 150, ""cd"": 2, ""is_boss"": true } ] } ] },
    ""991"": { ""waves"": [
      { ""pets"": [ { ""pet_id"": ""1048"", ""property"": 1, ""current_hp"": 300, ""current_atk"": 60, ""current_rhp"": 5, ""cd"": 1 },
                    { ""pet_id"": ""1006"", ""property"": 2, ""current_hp"": 300, ""current_atk"": 60, ""current_rhp"": 5, ""cd"": 1 } ] },
      { ""pets"": [ { ""pet_id"": ""2001"", ""property"": 3, ""attack"": 5, ""hp"": 60, ""cd"": 3 } ] },
      { ""is_boss"": true, ""pets"": [ { ""pet_id"": ""2003"", ""property"": 4, ""attack"": 5, ""hp"": 90, ""cd"": 3, ""is_boss"": true } ] } ] }
  },
  ""guild_boss_battles"": [ { ""battle_id"": ""5001"", ""name"": ""guild_boss_1"" } ],
  ""stories"": {
    ""54"": { ""id"": 54, ""pages"": [ { ""text"": ""prologue_54"" } ] },
    ""55"": { ""id"": 55, ""pages"": [ { ""text"": ""prologue_55"" } ] },
    ""56"": { ""id"": 56, ""pages"": [ { ""text"": ""prologue_56"" } ] }
  }
}";

	public JObject MapSettings
	{
		get
		{
			if (State["map"] == null) State["map"] = JObject.Parse(DefaultMap);
			return (JObject)State["map"];
		}
	}

	// ----- chapters, stages, battles -----

	/// <summary>A chapter with its stages; a stage is completed when the user won all its battles, enabled when it is the first or the one before is completed.</summary>
	[Api("chapter/info")]
	JToken MapChapter(Request req)
	{
		JObject user = SignedUser(req);
		string id = req.Need("chapter_id");
		JObject chapter = (JObject)MapSettings["chapters"][id];
		if (chapter == null) throw new ApiError(MapNotFound, "No such chapter");
		JObject answer = new JObject { ["chapter_id"] = id, ["chapter_name"] = chapter["chapter_name"] };
		if (chapter["chapter_crown_rewards"] != null) answer["chapter_crown_rewards"] = chapter["chapter_crown_rewards"].DeepClone();
		JArray stages = new JArray();
		bool before = true;
		foreach (JObject s in chapter["stages"])
		{
			JObject stage = (JObject)s.DeepClone();
			stage["chapter_id"] = id;
			bool completed = s["battle_ids"].All(b => MapWon(user, (string)b));
			stage["completed"] = completed;
			stage["enable"] = before;
			stage["total_crowns"] = s["battle_ids"].Sum(b => MapBattle((string)b)["meta"]["missions"].Count());
			before = completed;
			stages.Add(stage);
		}
		answer["stage_list"] = stages;
		return answer;
	}

	/// <summary>A stage's battles (with the user's tries of each) and the user's records of its limited battles.</summary>
	[Api("stage/info")]
	JToken MapStage(Request req)
	{
		JObject user = SignedUser(req);
		string stageId = req.Need("stage_id");
		JToken stage = MapSettings["chapters"].Children<JProperty>().SelectMany(c => c.Value["stages"]).FirstOrDefault(s => (string)s["stage_id"] == stageId);
		if (stage == null) throw new ApiError(MapNotFound, "No such stage");
		JArray battles = new JArray(), records = new JArray();
		foreach (JToken b in stage["battle_ids"])
		{
			JObject battle = MapBattleOf(user, (string)b);
			battles.Add(battle);
			JToken record = MapEventBattles(user)[(string)b];
			if (record != null) records.Add(record.DeepClone());
		}
		return new JObject { ["battle_list"] = battles, ["event_battle_list"] = records };
	}

	[Api("battle/info")]
	JToken MapBattleInfo(Request req)
	{
		return new JObject { ["battle"] = MapBattleOf(SignedUser(req), req.Need("battle_id")) };
	}

	/// <summary>Unlocks a key-locked battle: takes its keys (error when the user holds too few).</summary>
	[Api("battle/unlock")]
	JToken MapUnlockBattle(Request req)
	{
		JObject user = SignedUser(req);
		string id = req.Need("battle_id");
		JToken meta = MapBattle(id)["meta"];
		string key = (string)meta["key_type"];
		int amount = (int?)meta["key_amount"] ?? 0;
		if (MapItemCount(user, key) < amount) throw new ApiError(MapNoKeys, "Not enough keys");
		MapAddItem(user, key, -amount);
		JObject record = MapEventBattle(user, id);
		record["is_locked"] = false;
		record["unlock_count"] = (int)record["unlock_count"] + 1;
		return new JObject { ["event_battle"] = record.DeepClone(), ["items"] = new JArray(MapItemRow(user, key)) };
	}

	/// <summary>Sweeps a won battle once ("multi" 0), ten times ("multi" 1) or "count" times: a ticket and the battle's AP a run, its rewards a run.</summary>
	[Api("battle/raid")]
	JToken MapRaid(Request req)
	{
		JObject user = SignedUser(req);
		string id = req.Need("battle_id");
		int runs = req["count"] != null ? int.Parse(req["count"]) : req["multi"] == "1" ? 10 : 1;
		if (!MapWon(user, id)) throw new ApiError(BattleNotWon, "The battle is not won yet");
		if (MapItemCount(user, SweepTicketId) < runs) throw new ApiError(MapNoTickets, "Not enough sweep tickets");
		int ap = runs * (int)MapBattle(id)["meta"]["ap_cost"];
		if (MapAP(user) < ap) throw new ApiError(MapNoAP, "Not enough AP");
		MapAddItem(user, SweepTicketId, -runs);
		user["ap"] = MapAP(user) - ap;
		JObject answer = MapRewards(user, id, runs);
		answer["ap"] = user["ap"];
		JObject record = MapEventBattle(user, id, false);
		if (record != null) record["daily_complete_count"] = (int)record["daily_complete_count"] + runs;
		return answer;
	}

	/// <summary>Buys sweep tickets for the gem price of today's n-th purchase.</summary>
	[Api("battle/purchase_sweep_ticket")]
	JToken MapPurchaseTickets(Request req)
	{
		JObject user = SignedUser(req);
		int bought = (int?)user["sweep_purchase_count"] ?? 0;
		JArray costs = (JArray)MapSettings["sweep_purchase_cost"];
		if (bought >= costs.Count) throw new ApiError(SweepPurchaseLimit, "No more purchases today");
		int cost = (int)costs[bought];
		int gems = (int?)user["gems"] ?? 0;
		if (gems < cost) throw new ApiError(MapNoGems, "Not enough gems");
		user["gems"] = gems - cost;
		user["sweep_purchase_count"] = bought + 1;
		MapAddItem(user, SweepTicketId, (int)MapSettings["sweep_purchase_value"]);
		return new JObject { ["gems"] = user["gems"], ["sweep_purchase_count"] = user["sweep_purchase_count"], ["items"] = new JArray(MapItemRow(user, SweepTicketId)) };
	}

	/// <summary>The system config: each battle mission's description by mission id, what each progression level allows, the seconds an expedition takes an AP.</summary>
	[Api("setting/sys_config")]
	JToken MapSysConfig(Request req)
	{
		return new JObject
		{
			["battle_mission_setting"] = MapSettings["battle_mission_setting"].DeepClone(),
			["progression_setting"] = MapSettings["progression_setting"].DeepClone(),
			["expedition_time_per_ap"] = MapSettings["expedition_time_per_ap"],
		};
	}

	// ----- expeditions -----

	/// <summary>Sends a won battle on an expedition of "amount" runs: takes their AP; it ends after AP x expedition_time_per_ap seconds.</summary>
	[Api("expedition/start")]
	JToken MapStartExpedition(Request req)
	{
		JObject user = SignedUser(req);
		string id = req.Need("battle_id");
		int amount = Math.Max(1, int.Parse(req.Need("amount")));
		if (MapExpedition(user) != null) throw new ApiError(ExpeditionRunning, "An expedition runs already");
		if (!MapWon(user, id)) throw new ApiError(BattleNotWon, "The battle is not won yet");
		int ap = amount * (int)MapBattle(id)["meta"]["ap_cost"];
		if (MapAP(user) < ap) throw new ApiError(MapNoAP, "Not enough AP");
		user["ap"] = MapAP(user) - ap;
		long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
		JObject record = new JObject
		{
			["battle_id"] = id, ["amount"] = amount, ["start_time"] = now,
			["end_time"] = now + ap * (int)MapSettings["expedition_time_per_ap"], ["status"] = "processing",
		};
		MapSections(user)["expedition/record"] = new JObject { ["expedition_record"] = record };
		user["is_expedition"] = true;
		return new JObject { ["expedition_record"] = record.DeepClone(), ["ap"] = user["ap"] };
	}

	/// <summary>Claims an expedition whose time is over: its runs' rewards and AP x expedition_exp_per_ap experience; the expedition ends.</summary>
	[Api("expedition/claim")]
	JToken MapClaimExpedition(Request req)
	{
		JObject user = SignedUser(req);
		JObject record = MapExpedition(user);
		if (record == null || (string)record["status"] == "finished") throw new ApiError(MapNotFound, "No expedition to claim");
		if (DateTimeOffset.UtcNow.ToUnixTimeSeconds() < (long)record["end_time"]) throw new ApiError(ExpeditionNotOver, "The expedition is not over");
		string id = (string)record["battle_id"];
		int amount = (int)record["amount"];
		JObject answer = MapRewards(user, id, amount);
		int exp = amount * (int)MapBattle(id)["meta"]["ap_cost"] * (int)MapSettings["expedition_exp_per_ap"];
		for (int run = 1; run <= amount; run++)
			((JArray)answer["reward_list"][run.ToString()]).Add(new JObject { ["asset_type"] = 11, ["asset_id"] = "exp", ["value"] = exp / amount });
		GainExp(user, exp);
		answer["user_add_exp"] = new JObject { ["exp"] = exp, ["level"] = user["level"] };
		record["status"] = "finished";
		((JObject)user["sections"]).Remove("expedition/record");
		user["is_expedition"] = false;
		return answer;
	}

	// ----- the guild raid, the tutorial's stories -----

	[Api("guild/boss_battle")]
	JToken MapGuildBoss(Request req)
	{
		SignedUser(req);
		return new JObject { ["coop_battle_list"] = MapSettings["guild_boss_battles"].DeepClone() };
	}

	/// <summary>An opening tutorial battle ("guide_battles" of the map): its first wave is the player's team (each pet's
	/// current_hp, current_atk, current_rhp), the waves after it the enemies.</summary>
	[Api("system/pet_test")]
	JToken MapGuideBattle(Request req)
	{
		JToken battle = MapSettings["guide_battles"]?[req.Need("battle_id")];
		if (battle == null) throw new ApiError(MapNotFound, "No such battle");
		return battle.DeepClone();
	}

	[Api("story/54"), Api("story/55"), Api("story/56")]
	JToken MapStory(Request req)
	{
		JToken story = MapSettings["stories"][req.Path.Substring("story/".Length)];
		if (story == null) throw new ApiError(MapNotFound, "No such story");
		return new JObject { ["story"] = story.DeepClone() };
	}

	// ----- helpers -----

	JObject MapBattle(string id)
	{
		JObject battle = (JObject)MapSettings["battles"][id];
		if (battle == null) throw new ApiError(MapNotFound, "No such battle");
		return battle;
	}

	/// <summary>The battle as the game reads it: its ids, its settings, the user's tries of it.</summary>
	JObject MapBattleOf(JObject user, string id)
	{
		JObject battle = (JObject)MapBattle(id).DeepClone();
		battle["battle_id"] = id;
		JProperty chapter = MapChapterOf(id);
		if (chapter != null)
		{
			battle["chapter_id"] = chapter.Name;
			battle["stage_id"] = chapter.Value["stages"].First(s => s["battle_ids"].Any(b => (string)b == id))["stage_id"];
		}
		JToken won = user["meta"]["completed_battle_id"]?[id];
		battle["battle_count"] = won != null ? (int?)won["count"] ?? 1 : 0;
		BattleSetup(battle, id);
		return battle;
	}

	JProperty MapChapterOf(string battleId)
	{
		return MapSettings["chapters"].Children<JProperty>().FirstOrDefault(c => c.Value["stages"].Any(s => s["battle_ids"].Any(b => (string)b == battleId)));
	}

	/// <summary>Keeps the missions done in a won battle (their serials) in the user's "meta": "battle_mission"
	/// ({chapter: {battle: [serials]}}), "event_battle_mission" for the clock tower's chapters (997, 998).</summary>
	void MapMissionsDone(JObject user, string battleId, JArray serials)
	{
		string chapter = MapChapterOf(battleId)?.Name;
		if (chapter == null) return;
		string key = chapter == "997" || chapter == "998" ? "event_battle_mission" : "battle_mission";
		JObject byChapter = Child((JObject)user["meta"], key), byBattle = Child(byChapter, chapter);
		JArray done = (JArray)(byBattle[battleId] ?? (byBattle[battleId] = new JArray()));
		foreach (JToken serial in serials) if (!done.Any(d => (string)d == (string)serial)) done.Add(serial);
	}

	/// <summary>The user's progress on the map, kept in "meta": "completed_chapter", the chapters (1, 2, ...) whose
	/// battles are all won, and "current_chapter_id", the chapter after them (the last one when all are won).</summary>
	void MapProgress(JObject user)
	{
		int completed = 0, count = 0;
		while (MapSettings["chapters"][(count + 1).ToString()] != null) count++;
		while (completed < count && MapSettings["chapters"][(completed + 1).ToString()] is JObject chapter
			&& chapter["stages"].All(s => s["battle_ids"].All(b => MapWon(user, (string)b))))
			completed++;
		if (!(user["meta"] is JObject)) user["meta"] = new JObject();
		user["meta"]["completed_chapter"] = completed;
		user["meta"]["current_chapter_id"] = Math.Min(completed + 1, count);
	}

	static bool MapWon(JObject user, string battleId)
	{
		JToken record = user["meta"]?["completed_battle_id"]?[battleId];
		return record != null && string.Equals((string)record["completed"], "true", StringComparison.OrdinalIgnoreCase);
	}

	static JObject MapSections(JObject user)
	{
		if (user["sections"] == null) user["sections"] = new JObject();
		return (JObject)user["sections"];
	}

	static JObject MapExpedition(JObject user)
	{
		return (JObject)MapSections(user)["expedition/record"]?["expedition_record"];
	}

	static int MapAP(JObject user) { return (int?)user["ap"] ?? 0; }

	static JObject MapEventBattles(JObject user)
	{
		if (user["event_battles"] == null) user["event_battles"] = new JObject();
		return (JObject)user["event_battles"];
	}

	/// <summary>The user's record of a limited battle (made, locked, when create is set).</summary>
	JObject MapEventBattle(JObject user, string battleId, bool create = true)
	{
		JObject records = MapEventBattles(user);
		if (records[battleId] == null && create)
			records[battleId] = new JObject { ["battle_id"] = battleId, ["version"] = (int?)MapBattle(battleId)["meta"]["version"] ?? 0, ["is_locked"] = true,
				["unlock_count"] = 0, ["complete_count"] = 0, ["daily_complete_count"] = 0 };
		return (JObject)records[battleId];
	}

	static JArray MapItems(JObject user)
	{
		if (user["items"] == null) user["items"] = new JArray();
		return (JArray)user["items"];
	}

	static int MapItemCount(JObject user, string itemId)
	{
		JToken row = MapItems(user).FirstOrDefault(i => (string)i["item_id"] == itemId);
		return row != null ? (int)row["count"] : 0;
	}

	static void MapAddItem(JObject user, string itemId, int add)
	{
		JToken row = MapItems(user).FirstOrDefault(i => (string)i["item_id"] == itemId);
		if (row == null) MapItems(user).Add(row = new JObject { ["item_id"] = itemId, ["count"] = 0 });
		row["count"] = (int)row["count"] + add;
	}

	static JObject MapItemRow(JObject user, string itemId)
	{
		return new JObject { ["item_id"] = itemId, ["count"] = MapItemCount(user, itemId) };
	}

	/// <summary>The battle's rewards pool once a run, given to the user as any reward is (coins, gems, items, pets and their
	/// fragments): {"reward_list":{"1":[..],..}, "items":[changed item rows, the tickets first]}.</summary>
	JObject MapRewards(JObject user, string battleId, int runs)
	{
		JObject byRun = new JObject();
		JArray pool = (JArray)MapBattle(battleId)["meta"]["rewards_pool"] ?? new JArray();
		var changed = new System.Collections.Generic.List<string> { SweepTicketId };
		EnsurePetState(user);
		for (int run = 1; run <= runs; run++)
		{
			byRun[run.ToString()] = pool.DeepClone();
			foreach (JToken r in pool)
			{
				GrantAny(user, r);
				if ((int)r["asset_type"] == 5 && !changed.Contains((string)r["asset_id"])) changed.Add((string)r["asset_id"]);
			}
		}
		return new JObject
		{
			["reward_list"] = byRun,
			["items"] = new JArray(changed.Select(i => MapItemRow(user, i))),
			["coins"] = (int?)user["coin"] ?? 0,
			["gems"] = (int?)user["gems"] ?? 0,
		};
	}
}
