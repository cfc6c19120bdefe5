// Stands in for the game's server: the PvP arena, the PvP tower and the death match. Each user keeps its
// own part ("pvp", "pvp_tower", "death_match" on the user); what all share (the arena's opponents and
// honour exchange, the tower's levels, the death match's season, players and shop) is in the state's
// "pvp_world", made from the defaults below when the seed has none. Prices are the client's defaults
// (ServerSettingManager): a call whose price or count differs from the server's answers a failure with
// the server's numbers in "modified".
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

public partial class GameServer
{
	public const int PvpNotEnough = 4001, PvpRefused = 4002, PvpOutOfSync = 4003;

	// the arena's prices: free refreshes, then the gem price doubling up to the cap; refills; cooldown
	const int RefreshFree = 3, RefreshGem = 10, RefreshCap = 4, CdReduceGem = 20, ChallengeCooldown = 600, ChallengeLimit = 5;
	static readonly int[] RefillGem = { 50, 100, 200 };
	// the tower's: the pool's minimum, energy, reset prices, card draw prices
	const int TowerPoolMin = 3, TowerEnergy = 5, TowerActionCost = 1, TowerWinPoint = 10;
	static readonly int[] TowerResetGem = { 0, 50, 100 };
	static readonly int[] CardDrawGem = { 0, 20, 50, 100 };

	public JObject PvpWorld
	{
		get
		{
			if (State["pvp_world"] == null) State["pvp_world"] = DefaultPvpWorld();
			return (JObject)State["pvp_world"];
		}
	}

	static JObject Team(params int[] levels)
	{
		return new JObject
		{
			["pet_serial"] = new JArray(levels.Select((lv, i) => new JObject { ["serial"] = "e" + (i + 1), ["pet_id"] = 1001 + i, ["level"] = lv, ["hp"] = lv * 100, ["attack"] = lv * 10, ["ability"] = lv * 10 })),
			["pet_god_serial"] = new JArray(),
			["team_speed"] = levels.Sum() * 3,
		};
	}

	static JObject Player(string id, string name, string prefix, int level, double elo, params int[] levels)
	{
		JObject p = Team(levels);
		p["user_id"] = id;
		p["display_name"] = name;
		p["server_prefix"] = prefix;
		p["level"] = level;
		p["elo_score"] = elo;
		return p;
	}

	static JObject DefaultPvpWorld()
	{
		JObject world = new JObject();
		world["opponents"] = new JArray(
			Player("2001", "Rook", "SVA", 14, 1420, 10, 12, 9),
			Player("2002", "Mira", "SVB", 11, 1180, 8, 9),
			Player("2003", "Tomo", "SVA", 16, 1560, 15, 14, 13),
			Player("2004", "Vale", "SVB", 9, 1010, 6),
			Player("2005", "Quill", "SVA", 20, 1850, 20, 18, 18, 17));
		world["season_rewards"] = new JArray(
			new JObject { ["rank"] = 4, ["rewards"] = new JArray(Reward(1, "gem", 500)) },
			new JObject { ["rank"] = 3, ["rewards"] = new JArray(Reward(1, "gem", 300)) },
			new JObject { ["rank"] = 2, ["rewards"] = new JArray(Reward(1, "gem", 200)) },
			new JObject { ["rank"] = 1, ["rewards"] = new JArray(Reward(1, "gem", 100)) },
			new JObject { ["rank"] = 0, ["rewards"] = new JArray(Reward(1, "gem", 50)) });
		// store_id: the rank needed (PvPData.ERank); qty_limit < 0: no limit; expiry_time 2000000000: never
		world["gifts"] = new JArray(
			Gift(1, 5, "7", 1, 0, 3, 50, 2000000000),
			Gift(2, 5, "1", 5, 0, -1, 10, 2000000000),
			Gift(3, 1, "gem", 100, 3, 1, 80, 2000000000),
			Gift(4, 5, "7", 2, 0, 5, 30, 1),
			Gift(5, 5, "1", 1, 0, 5, 200, 2000000000));
		world["tower_levels"] = new JArray(
			new JArray(Enumerable.Range(1, 5).Select(i => TowerWave("31" + i, "Guard " + i, 5 + i * 2))),
			new JArray(Enumerable.Range(1, 5).Select(i => TowerWave("32" + i, "Warden " + i, 15 + i * 3))));
		world["tower_shop"] = new JArray(
			new JObject { ["gift_id"] = "t1", ["asset_type"] = 5, ["asset_id"] = "7", ["value"] = 1, ["price"] = 30, ["limit"] = 3 });
		world["death_match"] = DefaultDeathMatch();
		return world;
	}

	static JObject Gift(int id, int type, string asset, int value, int rank, int limit, int cost, long expiry)
	{
		return new JObject
		{
			["gift_id"] = id, ["asset_type"] = type, ["asset_id"] = asset, ["value"] = value, ["store_id"] = rank,
			["qty_limit"] = limit, ["exploits_cost"] = cost, ["expiry_time"] = expiry,
		};
	}

	static JObject TowerWave(string id, string name, int level)
	{
		JObject wave = Player(id, name, "SVA", level, 0, level, level, level - 1);
		int hp = wave["pet_serial"].Sum(p => (int)p["hp"]);
		wave["current_hp"] = hp;
		wave["client_full_hp"] = hp;
		wave["rewards_list"] = new JArray(Reward(1, "gem", 10), Reward(5, "7", 1), Reward(20, "", 30), Reward(0, "", 500));
		return wave;
	}

	// ----- the arena -----

	JObject PvpOf(JObject user)
	{
		if (user["pvp"] == null)
		{
			user["pvp"] = new JObject
			{
				["elo_score"] = 1350, ["challenge_remain"] = ChallengeLimit, ["challenge_limit"] = ChallengeLimit,
				["refresh_opponent"] = 0, ["pvp_refill_count"] = 0, ["pvp_last_used_time"] = 0, ["honor"] = 500,
				["opponent_start"] = 0, ["gift_records"] = new JObject(),
				["attack_records"] = new JArray(), ["defend_records"] = new JArray(
					new JObject { ["battle_time"] = Now() - 3600, ["pvp_data"] = new JObject { ["is_attack"] = false, ["is_win"] = false, ["score_change"] = -12,
						["opponent"] = new JObject { ["user_id"] = "2003", ["display_name"] = "Tomo", ["level"] = 16 } } }),
			};
		}
		return (JObject)user["pvp"];
	}

	static int RefreshPrice(int count)
	{
		if (count < RefreshFree) return 0;
		return RefreshGem << Math.Min(count - RefreshFree, RefreshCap - 1);
	}

	static void Pay(JObject user, int gems)
	{
		if (Gems(user) < gems) throw new ApiError(PvpNotEnough, "Not enough gems");
		user["gems"] = Gems(user) - gems;
	}

	static int Int(Request req, string key)
	{
		int v;
		int.TryParse(req[key], out v);
		return v;
	}

	JObject Me(JObject pvp)
	{
		JObject me = new JObject();
		foreach (string k in new[] { "elo_score", "challenge_remain", "challenge_limit", "refresh_opponent", "pvp_refill_count", "pvp_last_used_time", "honor" })
			me[k] = pvp[k];
		return me;
	}

	[Api("pvp/init")]
	JToken PvpInit(Request req)
	{
		JObject user = SignedUser(req);
		return new JObject { ["me"] = Me(PvpOf(user)), ["quarter_end_time"] = Now() + 20 * 86400, ["gems"] = Gems(user) };
	}

	JObject Opponents(JObject pvp)
	{
		JArray all = (JArray)PvpWorld["opponents"];
		int start = (int)pvp["opponent_start"];
		return new JObject { ["user_info"] = new JArray(Enumerable.Range(0, 3).Select(i => all[(start + i) % all.Count].DeepClone())) };
	}

	[Api("pvp/opponent_list")]
	JToken PvpOpponents(Request req)
	{
		return new JObject { ["pvp_meta_value"] = Opponents(PvpOf(SignedUser(req))) };
	}

	[Api("pvp/refresh_opponent")]
	JToken PvpRefresh(Request req)
	{
		JObject user = SignedUser(req);
		JObject pvp = PvpOf(user);
		int count = (int)pvp["refresh_opponent"];
		if (Int(req, "gem_cost") != RefreshPrice(count)) throw OutOfSync(new JObject { ["me"] = Me(pvp) });
		Pay(user, RefreshPrice(count));
		pvp["refresh_opponent"] = count + 1;
		pvp["opponent_start"] = (int)pvp["opponent_start"] + 3;
		return new JObject { ["pvp_meta_value"] = Opponents(pvp), ["gems"] = Gems(user) };
	}

	// a failure that carries the server's fresh data ("modified")
	static ApiError OutOfSync(JObject modified)
	{
		return new ApiError(PvpOutOfSync, "Your data changed, it is updated now") { Modified = modified };
	}

	[Api("pvp/refill")]
	JToken PvpRefill(Request req)
	{
		JObject user = SignedUser(req);
		JObject pvp = PvpOf(user);
		int count = (int)pvp["pvp_refill_count"];
		if (count >= RefillGem.Length) throw new ApiError(PvpRefused, "No refill left today");
		if (Int(req, "gem_cost") != RefillGem[count]) throw OutOfSync(new JObject { ["me"] = Me(pvp) });
		Pay(user, RefillGem[count]);
		pvp["pvp_refill_count"] = count + 1;
		pvp["challenge_remain"] = pvp["challenge_limit"];
		return new JObject { ["me"] = Me(pvp), ["gems"] = Gems(user) };
	}

	[Api("pvp/cd_reduce")]
	JToken PvpCdReduce(Request req)
	{
		JObject user = SignedUser(req);
		JObject pvp = PvpOf(user);
		if (Now() >= (long)pvp["pvp_last_used_time"] + ChallengeCooldown) throw OutOfSync(new JObject { ["me"] = Me(pvp) });
		if (Int(req, "gem_cost") != CdReduceGem) throw new ApiError(PvpRefused, "Wrong price");
		Pay(user, CdReduceGem);
		pvp["pvp_last_used_time"] = 0;
		return new JObject { ["gems"] = Gems(user) };
	}

	// the signed user of a call whose user_id names another player: the one its token is of
	JObject TokenUser(Request req)
	{
		JObject user = (JObject)Users.FirstOrDefault(u => !string.IsNullOrEmpty(req["token"]) && (string)u["token"] == req["token"]);
		if (user == null) throw new ApiError(InvalidToken, "Please log in again");
		return user;
	}

	/// <summary>The start of an arena battle against user_id: a challenge is used and the cooldown starts.</summary>
	[Api("pvp/battle_start")]
	JToken PvpBattleStart(Request req)
	{
		JObject pvp = PvpOf(TokenUser(req));
		if ((int)pvp["challenge_remain"] <= 0) throw new ApiError(PvpRefused, "No challenge left");
		if (Now() < (long)pvp["pvp_last_used_time"] + ChallengeCooldown) throw new ApiError(PvpRefused, "Cooling down");
		pvp["challenge_remain"] = (int)pvp["challenge_remain"] - 1;
		pvp["pvp_last_used_time"] = Now();
		return new JObject { ["me"] = Me(pvp) };
	}

	[Api("pvp/battle_record")]
	JToken PvpRecords(Request req)
	{
		JObject pvp = PvpOf(SignedUser(req));
		return new JObject { ["attack_records"] = pvp["attack_records"].DeepClone(), ["defend_records"] = pvp["defend_records"].DeepClone() };
	}

	[Api("pvp/season_reward")]
	JToken PvpSeasonReward(Request req)
	{
		SignedUser(req);
		return new JObject { ["reward_list"] = PvpWorld["season_rewards"].DeepClone() };
	}

	JArray Gifts(JObject pvp)
	{
		JArray list = new JArray();
		foreach (JToken g in PvpWorld["gifts"])
		{
			JToken copy = g.DeepClone();
			copy["current_count"] = (int?)pvp["gift_records"][(string)g["gift_id"]] ?? 0;
			list.Add(copy);
		}
		return list;
	}

	[Api("pvp/gift_list")]
	JToken PvpGiftList(Request req)
	{
		JObject pvp = PvpOf(SignedUser(req));
		return new JObject { ["honor"] = pvp["honor"], ["gift_list"] = Gifts(pvp) };
	}

	static int EloRank(double score)
	{
		double[] starts = { 0, 1200, 1500, 1800, 2100 };
		int rank = 0;
		for (int i = 0; i < starts.Length; i++) if (score >= starts[i]) rank = i;
		return rank;
	}

	[Api("pvp/purchase_gift")]
	JToken PvpPurchaseGift(Request req)
	{
		JObject user = SignedUser(req);
		JObject pvp = PvpOf(user);
		JToken gift = Gifts(pvp).FirstOrDefault(g => (string)g["gift_id"] == req.Need("gift_id"));
		if (gift == null) throw new ApiError(PvpRefused, "No such item");
		int amount = Math.Max(1, Int(req, "amount"));
		int limit = (int)gift["qty_limit"], count = (int)gift["current_count"];
		if ((int)gift["store_id"] > EloRank((double)pvp["elo_score"])) throw new ApiError(PvpRefused, "Rank too low");
		if (limit > 0 && count + amount > limit) throw new ApiError(PvpRefused, "Sold out");
		if ((long)gift["expiry_time"] != 2000000000 && (long)gift["expiry_time"] < Now()) throw new ApiError(PvpRefused, "Expired");
		int cost = (int)gift["exploits_cost"] * amount;
		if ((int)pvp["honor"] < cost) throw new ApiError(PvpNotEnough, "Not enough honour");
		pvp["honor"] = (int)pvp["honor"] - cost;
		pvp["gift_records"][(string)gift["gift_id"]] = count + amount;
		AddAsset(user, Reward((int)gift["asset_type"], (string)gift["asset_id"], (int)gift["value"] * amount));
		return new JObject { ["amount"] = amount, ["honor"] = pvp["honor"] };
	}

	// ----- the tower -----

	JObject TowerOf(JObject user)
	{
		if (user["pvp_tower"] == null) user["pvp_tower"] = new JObject { ["reset_count"] = 0, ["eligible_difficulty"] = 0, ["shop_record"] = new JObject(), ["point"] = 0 };
		return (JObject)user["pvp_tower"];
	}

	static JObject TowerDetail(JObject tower)
	{
		JObject detail = new JObject { ["reset_count"] = tower["reset_count"], ["eligible_difficulty"] = tower["eligible_difficulty"] };
		if (tower["run"] == null) return detail;
		foreach (JProperty p in ((JObject)tower["run"]).Properties()) detail[p.Name] = p.Value.DeepClone();
		return detail;
	}

	[Api("pvp_tower/detail")]
	JToken TowerDetail(Request req)
	{
		return TowerDetail(TowerOf(SignedUser(req)));
	}

	[Api("pvp_tower/init")]
	JToken TowerInit(Request req)
	{
		JObject user = SignedUser(req);
		JObject tower = TowerOf(user);
		if (tower["run"] != null) throw new ApiError(PvpRefused, "A run is on");
		int difficulty = Int(req, "difficulty");
		if (difficulty < 0 || difficulty > (int)tower["eligible_difficulty"]) throw new ApiError(PvpRefused, "Difficulty locked");
		HashSet<string> owned = new HashSet<string>(user["pets"].Select(p => (string)p["serial"]));
		List<string> pool = JArray.Parse(req.Need("pet_serial_id_list")).Select(s => (string)s).Distinct().ToList();
		if (pool.Any(s => !owned.Contains(s))) throw new ApiError(PvpRefused, "Not your pet");
		if (pool.Count < TowerPoolMin) throw new ApiError(PvpRefused, "The pool needs " + TowerPoolMin + " pets");
		tower["run"] = new JObject
		{
			["difficulty"] = difficulty,
			["completed_level"] = -1,
			["waves"] = PvpWorld["tower_levels"][difficulty].DeepClone(),
			["my_team"] = new JObject
			{
				["pets"] = new JArray(pool.Select(s => new JObject { ["pet_serial_id"] = s, ["battle_energy"] = TowerEnergy })),
				["pet_gods"] = new JArray(),
			},
			["previous_pet_list"] = new JArray(),
			["previous_god_list"] = new JArray(),
		};
		return TowerDetail(tower);
	}

	[Api("pvp_tower/reset")]
	JToken TowerReset(Request req)
	{
		JObject user = SignedUser(req);
		JObject tower = TowerOf(user);
		int count = (int)tower["reset_count"];
		if (count >= TowerResetGem.Length) throw new ApiError(PvpRefused, "No reset left today");
		if (Int(req, "gem_cost") != TowerResetGem[count]) throw OutOfSync(TowerDetail(tower));
		Pay(user, TowerResetGem[count]);
		tower["reset_count"] = count + 1;
		tower.Remove("run");
		tower.Remove("card");
		return new JObject { ["gems"] = Gems(user) };
	}

	/// <summary>
	/// A tower battle's end (pvp_tower/battle_end's body): the pets that acted in it (the action log's
	/// player turns) lose energy and are kept as the run's last team; a loss leaves the level's team
	/// the HP it has left (enemy_hp of client_full_hp); a win clears the level and opens the card draw
	/// of its rewards (answered as special_reward_list), and the last level unlocks the next difficulty.
	/// </summary>
	JObject TowerBattleResult(JObject user, JObject body, bool win)
	{
		JObject tower = TowerOf(user);
		JObject run = (JObject)tower["run"];
		if (run == null) throw new ApiError(PvpRefused, "No run");
		IEnumerable<JToken> turns = body["action_log"]?["log"] ?? new JArray();
		List<string> team = turns.Where(t => (string)t["turn"] == "player" && !(bool)t["is_god"]).Select(t => (string)t["who"]).Distinct().ToList();
		foreach (string s in team)
		{
			JToken pet = run["my_team"]["pets"].FirstOrDefault(p => (string)p["pet_serial_id"] == s);
			if (pet != null) pet["battle_energy"] = Math.Max(0, (int)pet["battle_energy"] - TowerActionCost);
		}
		run["previous_pet_list"] = new JArray(team);
		int level = (int)run["completed_level"] + 1;
		JToken wave = run["waves"][level];
		JObject answer = new JObject();
		if (!win)
		{
			wave["current_hp"] = Int(body, "enemy_hp");
			wave["client_full_hp"] = Int(body, "client_full_hp");
			return answer;
		}
		run["completed_level"] = level;
		tower["point"] = (int)tower["point"] + TowerWinPoint;
		JToken rewards = wave["rewards_list"];
		tower["card"] = new JObject { ["rewards"] = rewards.DeepClone(), ["drew"] = new JArray() };
		answer["special_reward_list"] = new JObject { ["full_items_list"] = rewards.DeepClone(), ["draw_cost_list"] = new JArray(CardDrawGem.Take(rewards.Count())) };
		if (level + 1 >= run["waves"].Count() && (int)run["difficulty"] + 1 > (int)tower["eligible_difficulty"] && (int)run["difficulty"] + 1 < PvpWorld["tower_levels"].Count())
			tower["eligible_difficulty"] = (int)run["difficulty"] + 1;
		return answer;
	}

	static int Int(JObject body, string key)
	{
		int v;
		int.TryParse((string)body[key], out v);
		return v;
	}

	/// <summary>A card of the open draw: the draw_count-th at its price; the server picks among the rewards not drawn yet.</summary>
	[Api("pvp_tower/card_draw")]
	JToken TowerCardDraw(Request req)
	{
		JObject user = SignedUser(req);
		JObject tower = TowerOf(user);
		JObject card = (JObject)tower["card"];
		if (card == null) throw new ApiError(PvpRefused, "No card draw");
		JArray drew = (JArray)card["drew"];
		List<JToken> left = card["rewards"].ToList();
		foreach (JToken d in drew)
		{
			JToken same = left.FirstOrDefault(r => JToken.DeepEquals(r, d));
			if (same != null) left.Remove(same);
		}
		if (left.Count == 0) throw new ApiError(PvpRefused, "Every card is open");
		int price = CardDrawGem[Math.Min(drew.Count, CardDrawGem.Length - 1)];
		if (Int(req, "draw_count") != drew.Count + 1 || Int(req, "cost") != price)
			throw OutOfSync(new JObject { ["draw_count"] = drew.Count, ["drew_item_list"] = new JArray(left.Select(r => r.DeepClone())) });
		Pay(user, price);
		JToken reward = left[new Random().Next(left.Count)].DeepClone();
		drew.Add(reward);
		AddAsset(user, reward);
		return new JObject { ["reward"] = reward, ["gems"] = Gems(user) };
	}

	[Api("pvp_tower/shop")]
	JToken TowerShop(Request req)
	{
		JObject tower = TowerOf(SignedUser(req));
		JArray items = new JArray();
		foreach (JToken i in PvpWorld["tower_shop"])
		{
			JToken copy = i.DeepClone();
			copy["bought"] = (int?)tower["shop_record"][(string)i["gift_id"]] ?? 0;
			items.Add(copy);
		}
		return new JObject { ["point"] = tower["point"], ["items"] = items };
	}

	[Api("pvp_tower/shop_purchase")]
	JToken TowerShopPurchase(Request req)
	{
		JObject user = SignedUser(req);
		JObject tower = TowerOf(user);
		JToken item = PvpWorld["tower_shop"].FirstOrDefault(i => (string)i["gift_id"] == req.Need("gift_id"));
		if (item == null) throw new ApiError(PvpRefused, "No such item");
		int bought = (int?)tower["shop_record"][(string)item["gift_id"]] ?? 0;
		if (bought >= (int)item["limit"]) throw new ApiError(PvpRefused, "Sold out");
		if ((int)tower["point"] < (int)item["price"]) throw new ApiError(PvpNotEnough, "Not enough points");
		tower["point"] = (int)tower["point"] - (int)item["price"];
		tower["shop_record"][(string)item["gift_id"]] = bought + 1;
		AddAsset(user, Reward((int)item["asset_type"], (string)item["asset_id"], (int)item["value"]));
		return new JObject { ["point"] = tower["point"] };
	}

	// ----- the death match -----

	static JObject DmPlayer(string id, string name, string prefix, int score, int lv)
	{
		JObject p = new JObject { ["user_id"] = id, ["display_name"] = name, ["server_prefix"] = prefix, ["level"] = lv, ["score"] = score, ["point"] = 10 + lv };
		p["teams"] = new JArray(Enumerable.Range(0, 3).Select(i => Team(lv - i, lv - i - 1)));
		return p;
	}

	static JObject DefaultDeathMatch()
	{
		return new JObject
		{
			// phase: DeathMatchPhase (0 preliminary, 1 trial, 2 classic, 3 finals); status: DeathMatchStatus (2 battling)
			["season"] = 3, ["phase"] = 1, ["status"] = 2, ["challenge_limit"] = 3,
			["players"] = new JArray(
				DmPlayer("3001", "Ash", "SVA", 420, 18), DmPlayer("3002", "Bree", "SVB", 380, 16),
				DmPlayer("3003", "Cole", "SVA", 300, 12), DmPlayer("3004", "Dina", "SVB", 260, 9),
				DmPlayer("3005", "Eli", "SVA", 200, 8), DmPlayer("3006", "Fay", "SVB", 150, 7),
				DmPlayer("3007", "Gus", "SVA", 90, 5), DmPlayer("3008", "Hal", "SVB", 40, 4)),
			["season_rewards"] = new JArray(
				new JObject { ["rank_min"] = 1, ["rank_max"] = 1, ["rewards"] = new JArray(Reward(1, "gem", 1000)) },
				new JObject { ["rank_min"] = 2, ["rank_max"] = 10, ["rewards"] = new JArray(Reward(1, "gem", 500), Reward(22, "", 200)) },
				new JObject { ["rank_min"] = 11, ["rank_max"] = 100, ["rewards"] = new JArray(Reward(22, "", 100)) }),
			["shop"] = new JArray(
				new JObject { ["gift_id"] = "d1", ["asset_type"] = 3, ["asset_id"] = "1048", ["value"] = 5, ["cost"] = 20, ["purchase_limit"] = 5, ["sort"] = 2 },
				new JObject { ["gift_id"] = "d2", ["asset_type"] = 1, ["asset_id"] = "gem", ["value"] = 50, ["cost"] = 100, ["purchase_limit"] = 1, ["sort"] = 1 }),
		};
	}

	JObject Dm { get { return (JObject)PvpWorld["death_match"]; } }

	JObject DmOf(JObject user)
	{
		if (user["death_match"] == null)
			user["death_match"] = new JObject
			{
				["score"] = 100, ["point"] = 300, ["challenge_remain"] = Dm["challenge_limit"], ["records"] = new JArray(),
				["fought"] = new JObject(), ["shop_record"] = new JObject(), ["my_teams"] = new JArray(), ["next_record"] = 1,
			};
		return (JObject)user["death_match"];
	}

	// everybody of the season with the user among them, by score (the user's entry has no teams)
	List<JObject> DmStanding(JObject user)
	{
		List<JObject> all = Dm["players"].Select(p => (JObject)p.DeepClone()).ToList();
		all.Add(new JObject
		{
			["user_id"] = user["user_id"], ["display_name"] = user["display_name"], ["server_prefix"] = user["server_prefix"],
			["level"] = user["level"], ["score"] = DmOf(user)["score"], ["point"] = 0, ["teams"] = new JArray(),
		});
		all = all.OrderByDescending(p => (int)p["score"]).ToList();
		for (int i = 0; i < all.Count; i++) all[i]["rank"] = i + 1;
		return all;
	}

	bool DmBattling { get { int st = (int)Dm["status"]; return st == 2 || st == 3; } }

	// the final 32 (of this small season: the eight players): places by score, the quarter finals' matches
	List<JObject> DmFinalists()
	{
		List<JObject> top = Dm["players"].Select(p => (JObject)p.DeepClone()).OrderByDescending(p => (int)p["score"]).ToList();
		int[] places = { 1, 2, 4, 4, 8, 8, 8, 8 };
		for (int i = 0; i < top.Count; i++)
		{
			top[i]["rank"] = i + 1;
			top[i]["status"] = i < places.Length ? places[i] : 32;
			top[i]["group_id"] = "g" + (i % 4 + 1);
		}
		return top;
	}

	JArray DmFinalRecords()
	{
		List<JObject> f = DmFinalists();
		JArray matches = new JArray();
		for (int i = 0; i + 4 < f.Count && i < 4; i++)
		{
			JObject a = (JObject)f[i].DeepClone(), b = (JObject)f[i + 4].DeepClone();
			a["battle_status"] = 1;
			b["battle_status"] = 2;
			matches.Add(new JObject
			{
				["group_id"] = a["group_id"], ["round"] = 1, ["player"] = a, ["opponent"] = b,
				["battle_detail"] = new JObject { ["battles"] = new JArray(Enumerable.Range(0, 3).Select(k => new JObject
				{
					["index"] = k, ["is_win"] = true, ["team_speed"] = a["teams"][k]["team_speed"], ["my_team"] = a["teams"][k], ["enemy_team"] = b["teams"][k],
					["detail"] = new JObject { ["seed"] = k },
				})) },
			});
		}
		return matches;
	}

	JObject DmInfo(JObject user)
	{
		JObject dm = DmOf(user);
		List<JObject> standing = DmStanding(user);
		bool finals = (int)Dm["phase"] == 3;
		JArray opponents = new JArray();
		foreach (JObject p in standing.Where(p => (string)p["user_id"] != (string)user["user_id"]).Take(3))
		{
			p["battle_status"] = (int?)dm["fought"][(string)p["user_id"]] ?? 0;
			opponents.Add(p);
		}
		return new JObject
		{
			["season"] = Dm["season"], ["phase"] = Dm["phase"], ["status"] = Dm["status"],
			["can_challenge"] = DmBattling && !finals && (int)dm["challenge_remain"] > 0,
			["my_rank"] = standing.First(p => (string)p["user_id"] == (string)user["user_id"])["rank"],
			["my_score"] = dm["score"], ["challenge_remain"] = dm["challenge_remain"], ["death_match_point"] = dm["point"],
			["opponents"] = finals ? new JArray() : opponents,
			// the records without their battles (record_detail loads them)
			["records"] = new JArray(dm["records"].Select(r => { JObject c = (JObject)r.DeepClone(); c.Remove("battles"); return c; })),
			["final32"] = finals ? new JArray(DmFinalists()) : new JArray(),
			["final32_records"] = finals ? DmFinalRecords() : new JArray(),
			["season_rewards"] = Dm["season_rewards"].DeepClone(),
			["shop_setting"] = Dm["shop"].DeepClone(),
			["my_teams"] = dm["my_teams"].DeepClone(),
		};
	}

	[Api("death_match/info")]
	JToken DeathMatchInfo(Request req)
	{
		return DmInfo(SignedUser(req));
	}

	/// <summary>The ranking of a phase: rank_type 0 the top 50, 1 the places around the user's.</summary>
	[Api("death_match/ranking")]
	JToken DeathMatchRanking(Request req)
	{
		JObject user = SignedUser(req);
		List<JObject> standing = DmStanding(user);
		int mine = standing.FindIndex(p => (string)p["user_id"] == (string)user["user_id"]);
		IEnumerable<JObject> list = Int(req, "rank_type") == 1 ? standing.Skip(Math.Max(0, mine - 2)).Take(5) : standing.Take(50);
		// a row's teams are its player's detail (player_detail)
		foreach (JObject p in list) p.Remove("teams");
		return new JObject { ["user_rank"] = mine + 1, ["rank_list"] = new JArray(list) };
	}

	// a team of the user's pets (serials) as the death match shows teams
	JObject DmTeam(JObject user, IEnumerable<string> serials)
	{
		List<JToken> pets = serials.Select(s => user["pets"].First(p => (string)p["serial"] == s)).ToList();
		return new JObject
		{
			["pet_serial"] = new JArray(pets.Select(p => Row(Kind("pets", (string)p["pet_id"]), p, 0, false))), ["pet_god_serial"] = new JArray(),
			["team_speed"] = pets.Sum(p => (int)p["level"]) * 3,
		};
	}

	// the player asked of is the call's user_id (the signed user is known by its token); the user's own teams are its last
	[Api("death_match/player_detail"), Api("death_match/finals_player_detail")]
	JToken DeathMatchPlayerDetail(Request req)
	{
		JObject user = TokenUser(req);
		string uid = req.Need("user_id");
		if (uid == (string)user["user_id"])
			return new JObject { ["team_detail"] = new JArray(DmOf(user)["my_teams"].Select(t => DmTeam(user, t.Select(s => (string)s)))) };
		JToken player = Dm["players"].FirstOrDefault(p => (string)p["user_id"] == uid);
		if (player == null) throw new ApiError(PvpRefused, "No such player");
		return new JObject { ["team_detail"] = player["teams"].DeepClone() };
	}

	[Api("death_match/record_detail")]
	JToken DeathMatchRecordDetail(Request req)
	{
		JObject dm = DmOf(SignedUser(req));
		JToken record = dm["records"].FirstOrDefault(r => (string)r["record_id"] == req.Need("record_id"));
		if (record == null) throw new ApiError(PvpRefused, "No such record");
		return new JObject { ["battles"] = record["battles"].DeepClone() };
	}

	/// <summary>
	/// A challenge with the user's three teams (pet serials, each pet once): team against team, the
	/// higher sum of levels wins (a tie goes to the challenger); two won battles win the fight and its points.
	/// </summary>
	[Api("death_match/challenge")]
	JToken DeathMatchChallenge(Request req)
	{
		JObject user = SignedUser(req);
		JObject dm = DmOf(user);
		if (!DmBattling || (int)Dm["phase"] == 3) throw new ApiError(PvpRefused, "No challenge now");
		if ((int)dm["challenge_remain"] <= 0) throw new ApiError(PvpRefused, "No challenge left");
		string uid = req.Need("opponent_id");
		JObject opponent = (JObject)Dm["players"].FirstOrDefault(p => (string)p["user_id"] == uid);
		if (opponent == null) throw new ApiError(PvpRefused, "No such player");
		if (dm["fought"][uid] != null) throw new ApiError(PvpRefused, "Fought already");
		List<List<string>> teams = JArray.Parse(req.Need("teams")).Select(t => t.Select(s => (string)s).ToList()).ToList();
		Dictionary<string, JToken> pets = user["pets"].ToDictionary(p => (string)p["serial"]);
		List<string> used = teams.SelectMany(t => t).ToList();
		if (teams.Count != 3 || teams.Any(t => t.Count == 0) || used.Distinct().Count() != used.Count || used.Any(s => !pets.ContainsKey(s)))
			throw new ApiError(PvpRefused, "Three teams of your own pets, each pet once");
		JArray battles = new JArray();
		int wins = 0;
		for (int i = 0; i < 3; i++)
		{
			JToken enemy = opponent["teams"][i];
			JObject team = DmTeam(user, teams[i]);
			bool win = (int)team["team_speed"] >= (int)enemy["team_speed"];
			if (win) wins++;
			battles.Add(new JObject
			{
				["index"] = i, ["is_win"] = win, ["team_speed"] = team["team_speed"], ["my_team"] = team,
				["enemy_team"] = enemy.DeepClone(), ["detail"] = new JObject { ["seed"] = i },
			});
		}
		bool isWin = wins >= 2;
		int add = isWin ? (int)opponent["point"] : 0;
		JObject foe = (JObject)opponent.DeepClone();
		foe.Remove("teams");
		foe["rank"] = DmStanding(user).First(p => (string)p["user_id"] == uid)["rank"];
		JObject record = new JObject
		{
			["record_id"] = dm["next_record"], ["opponent"] = foe, ["is_win"] = isWin, ["add_score"] = add, ["time"] = Now(), ["battles"] = battles,
		};
		dm["next_record"] = (int)dm["next_record"] + 1;
		((JArray)dm["records"]).Add(record);
		dm["fought"][uid] = isWin ? 1 : 2;
		dm["score"] = (int)dm["score"] + add;
		dm["challenge_remain"] = (int)dm["challenge_remain"] - 1;
		dm["my_teams"] = new JArray(teams.Select(t => new JArray(t)));
		JObject info = DmInfo(user);
		return new JObject
		{
			["record"] = record.DeepClone(), ["my_score"] = dm["score"], ["my_rank"] = info["my_rank"],
			["challenge_remain"] = dm["challenge_remain"], ["can_challenge"] = info["can_challenge"],
		};
	}

	[Api("death_match/shop")]
	JToken DeathMatchShop(Request req)
	{
		JObject dm = DmOf(SignedUser(req));
		return new JObject { ["shop_record"] = dm["shop_record"].DeepClone(), ["death_match_point"] = dm["point"] };
	}

	/// <summary>Buys amount of an item for cost death match points (its price times the amount), within its limit.</summary>
	[Api("death_match/shop_purchase")]
	JToken DeathMatchShopPurchase(Request req)
	{
		JObject user = SignedUser(req);
		JObject dm = DmOf(user);
		JToken item = Dm["shop"].FirstOrDefault(i => (string)i["gift_id"] == req.Need("gift_id"));
		if (item == null) throw new ApiError(PvpRefused, "No such item");
		int amount = Math.Max(1, Int(req, "amount"));
		int bought = (int?)dm["shop_record"][(string)item["gift_id"]] ?? 0;
		if (bought + amount > (int)item["purchase_limit"]) throw new ApiError(PvpRefused, "Sold out");
		if (Int(req, "cost") != (int)item["cost"] * amount) throw OutOfSync(new JObject { ["shop_record"] = dm["shop_record"].DeepClone() });
		if ((int)dm["point"] < Int(req, "cost")) throw new ApiError(PvpNotEnough, "Not enough points");
		dm["point"] = (int)dm["point"] - Int(req, "cost");
		dm["shop_record"][(string)item["gift_id"]] = bought + amount;
		AddAsset(user, Reward((int)item["asset_type"], (string)item["asset_id"], (int)item["value"] * amount));
		return new JObject { ["shop_record"] = new JObject { ["gift_id"] = item["gift_id"], ["count"] = bought + amount }, ["death_match_point"] = dm["point"] };
	}
}
