// Stands in for the game's server: pets, gods, items and teams. The pet setting ("pet_setting" in the
// state; DefaultPetSetting when the seed has none) lists the pet and god kinds, the fragments each
// star costs, the draw machines with their pools, the items' kinds, the choose-a-reward boxes and the
// spirit recycle rates. A user keeps "pets" (serial, pet_id, level, star_id, quality), "gods",
// "items", "pet_souls" (fragments by pet id), "god_souls", "teams" (pet and god serials a slot),
// "leader_pet", "gems", "coin", "spirit_point", "god_spirit_point" and "next_free_draw". Each call
// answers what it changed in "updated" (pet rows, items, currencies) as pet/user shapes them; the item a
// call spends is left out of it (the pages take it off themselves). The setting's "glyph_sets" give each
// pet kind its glyph sets.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

public partial class GameServer
{
	public const int OpeningTimeExpired = 11024, NotEnoughAsset = 3101, PetNotFound = 3102, StarNotReady = 3103,
		ItemUseLimit = 3104, BadTeam = 3105, RecycleMismatch = 3106;

	public const string TicketItem = "9003004";
	const int FreeDrawCooldown = 86400;

	public JObject PetSetting
	{
		get
		{
			if (State["pet_setting"] == null) State["pet_setting"] = DefaultPetSetting();
			return (JObject)State["pet_setting"];
		}
	}

	/// <summary>The pet setting when the seed has none.</summary>
	static JObject DefaultPetSetting()
	{
		return JObject.Parse(@"{
			""pets"": [
				{ ""pet_id"": ""1001"", ""name"": ""pet_1001"", ""rarity"": 4, ""property"": 1, ""clans"": [11], ""default_star"": 3, ""collect_type"": 1, ""attack"": 120, ""hp"": 900, ""rhp"": 30, ""speed"": 10,
				  ""skill"": { ""skill_id"": ""6"", ""cd"": 3, ""properties"": [ { ""conditions"": [], ""affects"": [ { ""type"": ""50"", ""faction"": [5], ""characteristic"": [5], ""value"": [300], ""unit"": [1] } ] } ] } },
				{ ""pet_id"": ""1012"", ""name"": ""pet_1012"", ""rarity"": 2, ""property"": 3, ""clans"": [12], ""default_star"": 1, ""collect_type"": 1, ""attack"": 60, ""hp"": 500, ""rhp"": 20, ""speed"": 12,
				  ""skill"": { ""skill_id"": ""7"", ""cd"": 2, ""properties"": [ { ""conditions"": [], ""affects"": [ { ""type"": ""126"", ""faction"": [1], ""characteristic"": [2], ""value"": [100, 2], ""unit"": [1, 4] } ] } ] } },
				{ ""pet_id"": ""1020"", ""name"": ""pet_1020"", ""rarity"": 1, ""property"": 2, ""clans"": [13], ""default_star"": 1, ""collect_type"": 1, ""attack"": 40, ""hp"": 400, ""rhp"": 15, ""speed"": 11 },
				{ ""pet_id"": ""1030"", ""name"": ""pet_1030"", ""rarity"": 3, ""property"": 4, ""clans"": [14], ""default_star"": 2, ""collect_type"": 2, ""attack"": 90, ""hp"": 700, ""rhp"": 25, ""speed"": 9 },
				{ ""pet_id"": ""1048"", ""name"": ""pet_1048"", ""rarity"": 3, ""property"": 2, ""clans"": [11], ""default_star"": 2, ""collect_type"": 1, ""attack"": 80, ""hp"": 650, ""rhp"": 25, ""speed"": 10,
				  ""skill"": { ""skill_id"": ""5"", ""cd"": 2, ""properties"": [ { ""conditions"": [], ""affects"": [ { ""type"": ""71"", ""faction"": [2], ""characteristic"": [8], ""value"": [300], ""unit"": [1] } ] } ] } }
			],
			""gods"": [
				{ ""pet_id"": ""5001"", ""name"": ""god_5001"", ""rarity"": 3, ""property"": 1, ""clans"": [11], ""collect_type"": 1, ""attack"": 50, ""hp"": 800, ""rhp"": 40,
				  ""skill"": { ""skill_id"": ""8"", ""cd"": 3, ""properties"": [ { ""conditions"": [], ""affects"": [ { ""type"": ""71"", ""faction"": [2], ""characteristic"": [9], ""value"": [200], ""unit"": [1] } ] } ] } },
				{ ""pet_id"": ""5002"", ""name"": ""god_5002"", ""rarity"": 2, ""property"": 5, ""clans"": [15], ""collect_type"": 2, ""attack"": 30, ""hp"": 600, ""rhp"": 30 }
			],
			""rarity"": {
				""1"": { ""-1"": { ""pet"": 10, ""god"": 10 }, ""1"": { ""pet"": 5, ""god"": 5 }, ""2"": { ""pet"": 10, ""god"": 10 }, ""3"": { ""pet"": 20, ""god"": 20 }, ""4"": { ""pet"": 40, ""god"": 40 }, ""5"": { ""pet"": 60, ""god"": 60 }, ""6"": { ""pet"": 80, ""god"": 80 } },
				""2"": { ""-1"": { ""pet"": 20, ""god"": 20 }, ""1"": { ""pet"": 10, ""god"": 10 }, ""2"": { ""pet"": 20, ""god"": 20 }, ""3"": { ""pet"": 30, ""god"": 30 }, ""4"": { ""pet"": 50, ""god"": 50 }, ""5"": { ""pet"": 70, ""god"": 70 }, ""6"": { ""pet"": 90, ""god"": 90 } },
				""3"": { ""-1"": { ""pet"": 30, ""god"": 30 }, ""1"": { ""pet"": 15, ""god"": 15 }, ""2"": { ""pet"": 25, ""god"": 25 }, ""3"": { ""pet"": 40, ""god"": 40 }, ""4"": { ""pet"": 60, ""god"": 60 }, ""5"": { ""pet"": 80, ""god"": 80 }, ""6"": { ""pet"": 100, ""god"": 100 } },
				""4"": { ""-1"": { ""pet"": 50, ""god"": 50 }, ""1"": { ""pet"": 20, ""god"": 20 }, ""2"": { ""pet"": 30, ""god"": 30 }, ""3"": { ""pet"": 50, ""god"": 50 }, ""4"": { ""pet"": 80, ""god"": 80 }, ""5"": { ""pet"": 100, ""god"": 100 }, ""6"": { ""pet"": 120, ""god"": 120 } }
			},
			""fragments_for_owned"": 10,
			""draw_machines"": [
				{ ""id"": 1, ""start_time"": 0, ""expire_time"": 0, ""menu_banner"": ""banner_normal"", ""banners"": [""/summon/normal_1.png""], ""description"": ""summon_pool_normal"",
				  ""free_draw"": true, ""multi_draw"": true, ""ticket"": true,
				  ""single_cost"": { ""asset_type"": 1, ""asset_id"": """", ""value"": 30 }, ""multi_cost"": { ""asset_type"": 1, ""asset_id"": """", ""value"": 270 },
				  ""pool"": [ { ""asset_type"": 4, ""asset_id"": ""1020"", ""weight"": 50 }, { ""asset_type"": 4, ""asset_id"": ""1012"", ""weight"": 30 }, { ""asset_type"": 4, ""asset_id"": ""1048"", ""weight"": 15 }, { ""asset_type"": 7, ""asset_id"": ""5002"", ""weight"": 5 } ] },
				{ ""id"": 2, ""start_time"": 0, ""expire_time"": 1, ""menu_banner"": ""banner_old"", ""banners"": [], ""description"": ""summon_pool_old"",
				  ""free_draw"": false, ""multi_draw"": false, ""ticket"": false,
				  ""single_cost"": { ""asset_type"": 1, ""asset_id"": """", ""value"": 10 }, ""pool"": [ { ""asset_type"": 4, ""asset_id"": ""1030"", ""weight"": 1 } ] }
			],
			""items"": {
				""1"": { ""type"": 1, ""consumable"": 1, ""effect_value"": 10, ""name"": ""item_ap"" },
				""7"": { ""type"": 2, ""name"": ""item_stone"" },
				""9004004"": { ""type"": 2, ""name"": ""item_sweep_ticket"" },
				""9004001"": { ""type"": 2, ""name"": ""item_key"" },
				""9003004"": { ""type"": 3, ""name"": ""item_ticket"", ""machine"": 1 },
				""9001001"": { ""type"": 4, ""name"": ""item_gacha_box"", ""box"": [ { ""asset_type"": 0, ""asset_id"": """", ""value"": 100 }, { ""asset_type"": 5, ""asset_id"": ""7"", ""value"": 1 } ] },
				""9001002"": { ""type"": 6, ""effect_value"": 1, ""name"": ""item_select_box"" }
			},
			""select_box"": { ""9001002"": [ { ""asset_type"": 3, ""asset_id"": ""1001"", ""value"": 10 }, { ""asset_type"": 1, ""asset_id"": """", ""value"": 50 } ] },
			""recycle"": { ""summon"": { ""1"": 1, ""2"": 2, ""3"": 5, ""4"": 10 }, ""event"": { ""1"": 2, ""2"": 4, ""3"": 10, ""4"": 20 } },
			""skills"": [], ""guild_buildings"": {}, ""kizuna"": [],
			""glyph_sets"": [ { ""pet_id"": ""1001"" }, { ""pet_id"": ""1012"" }, { ""pet_id"": ""1020"" }, { ""pet_id"": ""1030"" }, { ""pet_id"": ""1048"" } ],
			""glyphs"": [ { ""id"": ""3001"", ""name"": ""glyph_3001"", ""icon_path"": ""/glyph/3001.png"" } ],
			""quality"": { ""0"": { ""items"": [ { ""item_id"": ""7"", ""count"": 1 } ], ""coins"": 200 }, ""1"": { ""items"": [ { ""item_id"": ""7"", ""count"": 2 } ], ""coins"": 500 },
				""2"": { ""items"": [ { ""item_id"": ""7"", ""count"": 4 } ], ""coins"": 1000 }, ""3"": { ""items"": [ { ""item_id"": ""7"", ""count"": 8 } ], ""coins"": 2000 },
				""4"": { ""items"": [ { ""item_id"": ""7"", ""count"": 16 } ], ""coins"": 4000 }, ""5"": { ""items"": [], ""coins"": 0 } },
			""limits"": { ""pet_star"": 6, ""god_star"": 6, ""pet_quality"": 5, ""item_use"": 10, ""ap_item_use"": 5, ""pvp_tower_team_min"": 3 }
		}");
	}

	/// <summary>What a user gets of the pet state when the seed has none of it.</summary>
	static void EnsurePetState(JObject user)
	{
		if (user["pets"] == null) user["pets"] = new JArray();
		if (user["gods"] == null) user["gods"] = new JArray(new JObject { ["serial"] = "g1", ["pet_id"] = "5001", ["level"] = 1, ["star_id"] = 1 });
		if (user["items"] == null) user["items"] = new JArray();
		if (user["pet_souls"] == null) user["pet_souls"] = new JObject();
		if (user["god_souls"] == null) user["god_souls"] = new JObject();
		if (user["teams"] == null)
		{
			JArray teams = new JArray();
			for (int i = 0; i < 8; i++) teams.Add(new JObject { ["pets"] = new JArray(), ["gods"] = new JArray() });
			JToken leader = user["leader_pet"];
			if (leader != null) teams[0]["pets"] = new JArray((string)leader);
			user["teams"] = teams;
		}
		if (user["next_free_draw"] == null) user["next_free_draw"] = 0;
	}

	[Api("setting/pet")]
	JToken GetPetSetting(Request req)
	{
		return PetSetting.DeepClone();
	}

	[Api("pet/user")]
	JToken GetUserPetData(Request req)
	{
		JObject user = SignedUser(req);
		EnsurePetState(user);
		JObject data = Updated(user, PetRows(user, null), GodRows(user, null), ItemRows(user, null));
		data["teams"] = user["teams"].DeepClone();
		data["selected_team"] = (int?)user["selected_team"] ?? 0;
		return data;
	}

	/// <summary>What the client reads after a change: the given rows and the currencies.</summary>
	JObject Updated(JObject user, JArray pets, JArray gods, JArray items)
	{
		return new JObject
		{
			["pets"] = pets, ["gods"] = gods, ["items"] = items,
			["gems"] = Gems(user), ["coins"] = (int?)user["coin"] ?? 0,
			["spirit_point"] = (int?)user["spirit_point"] ?? 0, ["god_spirit_point"] = (int?)user["god_spirit_point"] ?? 0,
			["leader_pet"] = (string)user["leader_pet"] ?? "", ["next_free_draw"] = (long?)user["next_free_draw"] ?? 0,
		};
	}

	JToken Kind(string list, string petId)
	{
		return PetSetting[list].FirstOrDefault(k => (string)k["pet_id"] == petId);
	}

	/// <summary>
	/// The user's pets as the client reads them (the kind's fields, the owned pet's, its fragments and
	/// stats: base * (1 + (level-1)/10) * (1 + star/5) * (1 + quality/10)); a kind held only as fragments is a row of
	/// serial "soul_" + pet_id and star -1. Each row names its owner (user_id, as a god's does). only:
	/// the pet ids to answer (null: all).
	/// </summary>
	JArray PetRows(JObject user, ICollection<string> only)
	{
		JArray rows = new JArray();
		JObject souls = (JObject)user["pet_souls"];
		HashSet<string> inTeam = new HashSet<string>(user["teams"].SelectMany(t => t["pets"]).Select(s => (string)s));
		HashSet<string> owned = new HashSet<string>();
		foreach (JToken p in user["pets"])
		{
			string petId = (string)p["pet_id"];
			owned.Add(petId);
			if (only != null && !only.Contains(petId)) continue;
			rows.Add(Row(Kind("pets", petId), p, (int?)souls[petId] ?? 0, inTeam.Contains((string)p["serial"])));
		}
		foreach (JProperty s in souls.Properties())
		{
			if (owned.Contains(s.Name) || (int)s.Value <= 0 || (only != null && !only.Contains(s.Name))) continue;
			JObject soulOnly = new JObject { ["serial"] = "soul_" + s.Name, ["pet_id"] = s.Name, ["level"] = 1, ["star_id"] = -1, ["quality"] = 0 };
			rows.Add(Row(Kind("pets", s.Name), soulOnly, (int)s.Value, false));
		}
		foreach (JToken r in rows) r["user_id"] = user["user_id"];
		return rows;
	}

	JArray GodRows(JObject user, ICollection<string> only)
	{
		JArray rows = new JArray();
		JObject souls = (JObject)user["god_souls"];
		foreach (JToken g in user["gods"])
		{
			string petId = (string)g["pet_id"];
			if (only != null && !only.Contains(petId)) continue;
			rows.Add(Row(Kind("gods", petId), g, (int?)souls[petId] ?? 0, false));
		}
		foreach (JToken r in rows) r["user_id"] = user["user_id"];
		return rows;
	}

	static JObject Row(JToken kind, JToken owned, int souls, bool inTeam)
	{
		JObject row = kind != null ? (JObject)kind.DeepClone() : new JObject();
		foreach (JProperty f in ((JObject)owned).Properties()) row[f.Name] = f.Value.DeepClone();
		row["serial"] = (string)owned["serial"];
		row["pet_id"] = (string)owned["pet_id"];
		row["star_soul"] = souls;
		row["in_team"] = inTeam;
		int level = (int?)owned["level"] ?? 1, star = Math.Max(0, (int?)owned["star_id"] ?? 0), quality = (int?)owned["quality"] ?? 0;
		double grow = (1 + (level - 1) / 10.0) * (1 + star / 5.0) * (1 + quality / 10.0);
		row["attack"] = (int)(((int?)row["attack"] ?? 0) * grow);
		row["hp"] = (int)(((int?)row["hp"] ?? 0) * grow);
		row["full_hp"] = row["hp"];
		row["rhp"] = (int)(((int?)row["rhp"] ?? 0) * grow);
		row["max_level"] = 10 * (star + 1);
		return row;
	}

	JArray ItemRows(JObject user, ICollection<string> only)
	{
		JArray rows = new JArray();
		foreach (JToken i in user["items"])
		{
			string id = (string)i["item_id"];
			if (only != null && !only.Contains(id)) continue;
			JObject row = PetSetting["items"][id] != null ? (JObject)PetSetting["items"][id].DeepClone() : new JObject();
			row["item_id"] = id;
			row["count"] = (int)i["count"];
			rows.Add(row);
		}
		return rows;
	}

	static int ItemCount(JObject user, string id)
	{
		JToken i = user["items"].FirstOrDefault(x => (string)x["item_id"] == id);
		return i == null ? 0 : (int)i["count"];
	}

	/// <summary>
	/// A draw: "type" once or ten on machine "id"; "cost_type" 1 free (once a day, machines with a
	/// free draw), 2 a ticket (machines taking tickets), else the machine's gem cost. A machine past
	/// its expire time answers OpeningTimeExpired. Each draw of a pet the user has gives fragments
	/// instead. Answers the rewards, the cost and what changed.
	/// </summary>
	[Api("pet/summon")]
	JToken SummonPet(Request req)
	{
		JObject user = SignedUser(req);
		EnsurePetState(user);
		JToken machine = PetSetting["draw_machines"].FirstOrDefault(m => (string)m["id"] == req.Need("id"));
		if (machine == null) throw new ApiError(BadRequest, "No such machine");
		long now = Now();
		if (now < (long)machine["start_time"] || ((long)machine["expire_time"] != 0 && now >= (long)machine["expire_time"]))
			throw new ApiError(OpeningTimeExpired, "The machine is closed");
		bool ten = req.Need("type") == "ten";
		if (ten && !(bool)machine["multi_draw"]) throw new ApiError(BadRequest, "No multi draw here");
		int costType = ten ? 0 : int.Parse(req["cost_type"] ?? "0");
		JObject cost;
		List<string> changedItems = new List<string>();
		if (costType == 1)
		{
			if (!(bool)machine["free_draw"] || (long)user["next_free_draw"] > now) throw new ApiError(NotEnoughAsset, "No free draw now");
			user["next_free_draw"] = now + FreeDrawCooldown;
			cost = Reward(9999, "", 0);
		}
		else if (costType == 2)
		{
			if (!(bool)machine["ticket"] || ItemCount(user, TicketItem) < 1) throw new ApiError(NotEnoughAsset, "No ticket");
			AddAsset(user, Reward(5, TicketItem, -1));
			cost = Reward(5, TicketItem, 1);
		}
		else
		{
			cost = (JObject)machine[ten ? "multi_cost" : "single_cost"].DeepClone();
			if ((int)cost["asset_type"] == 1 && Gems(user) < (int)cost["value"]) throw new ApiError(NotEnoughAsset, "Not enough gems");
			AddAsset(user, Reward((int)cost["asset_type"], (string)cost["asset_id"], -(int)cost["value"]));
		}
		JArray rewards = Draw(user, machine, ten ? 10 : 1);
		if (ten)
		{
			if (user["meta"] == null) user["meta"] = new JObject();
			JObject meta = (JObject)user["meta"];
			meta["gachapon_10_draw_count"] = ((int?)meta["gachapon_10_draw_count"] ?? 0) + 1;
		}
		return new JObject { ["rewards"] = rewards, ["cost"] = new JArray(cost), ["updated"] = RewardUpdate(user, rewards, changedItems) };
	}

	/// <summary>Draws count times from the machine's pool by weight (the state's "draw_seed" keeps the draws repeatable) and grants them.</summary>
	JArray Draw(JObject user, JToken machine, int count)
	{
		int seed = (int?)State["draw_seed"] ?? 7;
		Random rng = new Random(seed);
		State["draw_seed"] = rng.Next();
		JArray pool = (JArray)machine["pool"];
		int total = pool.Sum(p => (int)p["weight"]);
		JArray rewards = new JArray();
		for (int i = 0; i < count; i++)
		{
			int roll = rng.Next(total);
			JToken pick = pool.First(p => (roll -= (int)p["weight"]) < 0);
			rewards.Add(GrantPetOrGod(user, (int)pick["asset_type"], (string)pick["asset_id"]));
		}
		return rewards;
	}

	/// <summary>A new pet (4) or god (7), or fragments of it when the user has it already.</summary>
	JObject GrantPetOrGod(JObject user, int type, string petId)
	{
		bool god = type == 7;
		JArray list = (JArray)user[god ? "gods" : "pets"];
		int fragments = (int?)PetSetting["fragments_for_owned"] ?? 10;
		if (list.Any(p => (string)p["pet_id"] == petId))
		{
			JObject souls = (JObject)user[god ? "god_souls" : "pet_souls"];
			souls[petId] = ((int?)souls[petId] ?? 0) + fragments;
			return Reward(god ? 8 : 3, petId, fragments);
		}
		int serial = (int?)State["next_pet_serial"] ?? 1000;
		State["next_pet_serial"] = serial + 1;
		JToken kind = Kind(god ? "gods" : "pets", petId);
		list.Add(new JObject
		{
			["serial"] = (god ? "g" : "") + serial, ["pet_id"] = petId, ["level"] = 1, ["quality"] = 0,
			["star_id"] = kind != null ? ((int?)kind["default_star"] ?? 1) : 1, ["create_time"] = Now(), ["update_time"] = Now(),
		});
		return Reward(type, petId, 1);
	}

	/// <summary>What rewards changed, as "updated": the pets, gods and items they touched and the currencies.</summary>
	JObject RewardUpdate(JObject user, JArray rewards, List<string> items)
	{
		HashSet<string> pets = new HashSet<string>(), gods = new HashSet<string>();
		foreach (JToken r in rewards)
		{
			int t = (int)r["asset_type"];
			if (t == 3 || t == 4) pets.Add((string)r["asset_id"]);
			else if (t == 7 || t == 8) gods.Add((string)r["asset_id"]);
			else if (t == 5) items.Add((string)r["asset_id"]);
		}
		return Updated(user, PetRows(user, pets), GodRows(user, gods), ItemRows(user, items));
	}

	/// <summary>Grants a reward of any kind: pets and gods (and their fragments) here, the rest as the shop grants them.</summary>
	JObject GrantAny(JObject user, JToken reward)
	{
		int t = (int)reward["asset_type"];
		if (t == 4 || t == 7) return GrantPetOrGod(user, t, (string)reward["asset_id"]);
		AddAsset(user, reward);
		return (JObject)reward.DeepClone();
	}

	/// <summary>
	/// A star-up of pet "pet_serial_id" at star "star" (its current one): takes the fragments the
	/// rarity's star step costs and raises the star. Answers the pet row as "pet"."pet_serial" only, no
	/// "updated": the detail page sets the pet from it after its effect, once it read the stats before.
	/// </summary>
	[Api("pet/star_up")]
	JToken PetStarUp(Request req)
	{
		JObject user = SignedUser(req);
		EnsurePetState(user);
		JToken pet = user["pets"].FirstOrDefault(p => (string)p["serial"] == req.Need("pet_serial_id"));
		if (pet == null) throw new ApiError(PetNotFound, "No such pet");
		int star = (int)pet["star_id"];
		if (req["star"] != null && int.Parse(req["star"]) != star) throw new ApiError(BadRequest, "Star changed");
		if (star < 0 || star >= (int)PetSetting["limits"]["pet_star"]) throw new ApiError(StarNotReady, "The star cannot rise");
		string petId = (string)pet["pet_id"];
		int need = (int)PetSetting["rarity"][(string)Kind("pets", petId)["rarity"]][star.ToString()]["pet"];
		JObject souls = (JObject)user["pet_souls"];
		int have = (int?)souls[petId] ?? 0;
		if (have < need) throw new ApiError(StarNotReady, "Not enough fragments");
		souls[petId] = have - need;
		pet["star_id"] = star + 1;
		pet["update_time"] = Now();
		return new JObject { ["pet"] = new JObject { ["pet_serial"] = PetRows(user, new[] { petId })[0].DeepClone() } };
	}

	/// <summary>Coins a pet's level-up costs from that level.</summary>
	public static int LevelUpCoins(int level) { return 100 * level; }

	/// <summary>
	/// A level-up of pet "pet_serial_id" at level "level" (its current one): one level for LevelUpCoins of
	/// "coin", up to the star's cap (10 a star). Answers the pet row as "pet"."pet_serial".
	/// </summary>
	[Api("pet/level_up")]
	JToken PetLevelUp(Request req)
	{
		JObject user = SignedUser(req);
		EnsurePetState(user);
		JToken pet = OwnedPet(user, req.Need("pet_serial_id"));
		int level = (int?)pet["level"] ?? 1;
		if (req["level"] != null && int.Parse(req["level"]) != level) throw new ApiError(BadRequest, "Level changed");
		if (level >= 10 * (Math.Max(0, (int)pet["star_id"]) + 1)) throw new ApiError(StarNotReady, "The level is at its cap");
		int coins = (int?)user["coin"] ?? 0;
		if (coins < LevelUpCoins(level)) throw new ApiError(NotEnoughAsset, "Not enough coins");
		user["coin"] = coins - LevelUpCoins(level);
		pet["level"] = level + 1;
		return PetChanged(user, pet, new JArray());
	}

	/// <summary>
	/// A quality step of pet "pet_serial_id" at quality "quality" (its current one): takes the items and
	/// coins the setting's "quality" row of that quality lists, up to the quality limit.
	/// </summary>
	[Api("pet/quality_up")]
	JToken PetQualityUp(Request req)
	{
		JObject user = SignedUser(req);
		EnsurePetState(user);
		JToken pet = OwnedPet(user, req.Need("pet_serial_id"));
		int quality = (int?)pet["quality"] ?? 0;
		if (req["quality"] != null && int.Parse(req["quality"]) != quality) throw new ApiError(BadRequest, "Quality changed");
		JToken step = PetSetting["quality"][quality.ToString()];
		if (step == null || quality >= (int)PetSetting["limits"]["pet_quality"]) throw new ApiError(StarNotReady, "The quality cannot rise");
		int coins = (int?)user["coin"] ?? 0, needCoins = (int?)step["coins"] ?? 0;
		if (coins < needCoins || step["items"].Any(i => ItemCount(user, (string)i["item_id"]) < (int)i["count"]))
			throw new ApiError(NotEnoughAsset, "Not enough items or coins");
		user["coin"] = coins - needCoins;
		List<string> spent = new List<string>();
		foreach (JToken i in step["items"])
		{
			JToken held = user["items"].First(x => (string)x["item_id"] == (string)i["item_id"]);
			held["count"] = (int)held["count"] - (int)i["count"];
			spent.Add((string)i["item_id"]);
		}
		pet["quality"] = quality + 1;
		return PetChanged(user, pet, ItemRows(user, spent));
	}

	JToken OwnedPet(JObject user, string serial)
	{
		JToken pet = user["pets"].FirstOrDefault(p => (string)p["serial"] == serial && (int)p["star_id"] >= 0);
		if (pet == null) throw new ApiError(PetNotFound, "No such pet");
		return pet;
	}

	// the answer of a change to one pet: its row, and what changed
	JObject PetChanged(JObject user, JToken pet, JArray items)
	{
		pet["update_time"] = Now();
		JArray rows = PetRows(user, new[] { (string)pet["pet_id"] });
		return new JObject { ["pet"] = new JObject { ["pet_serial"] = rows[0].DeepClone() }, ["updated"] = Updated(user, rows, new JArray(), items) };
	}

	/// <summary>Makes pet "serial" the player's leader.</summary>
	[Api("pet/set_leader")]
	JToken SetLeaderPet(Request req)
	{
		JObject user = SignedUser(req);
		EnsurePetState(user);
		JToken pet = user["pets"].FirstOrDefault(p => (string)p["serial"] == req.Need("serial") && (int)p["star_id"] >= 0);
		if (pet == null) throw new ApiError(PetNotFound, "No such pet");
		user["leader_pet"] = (string)pet["serial"];
		return new JObject { ["updated"] = Updated(user, new JArray(), new JArray(), new JArray()) };
	}

	/// <summary>
	/// Uses "amount" of item "itemID" (at most the setting's item_use limit a time, ap_item_use for AP
	/// items): an AP item adds its effect to "ap", a ticket draws once on its machine a ticket, a gacha
	/// box gives its contents each time, a choose-a-reward box the reward "selected_asset_type" /
	/// "selected_asset_id" of its options. Answers the rewards and what changed.
	/// </summary>
	[Api("item/use")]
	JToken UseItem(Request req)
	{
		JObject user = SignedUser(req);
		EnsurePetState(user);
		string id = req.Need("itemID");
		int amount = int.Parse(req.Need("amount"));
		JToken setting = PetSetting["items"][id];
		if (setting == null || amount <= 0) throw new ApiError(BadRequest, "Unknown item");
		int type = (int?)setting["type"] ?? 2;
		bool ap = type == 1 && (int?)setting["consumable"] == 1;
		int limit = (int)PetSetting["limits"][ap ? "ap_item_use" : "item_use"];
		if (amount > limit) throw new ApiError(ItemUseLimit, "At most " + limit + " at a time");
		if (ItemCount(user, id) < amount) throw new ApiError(NotEnoughAsset, "Not enough items");
		AddAsset(user, Reward(5, id, -amount));
		JArray rewards = new JArray();
		List<string> items = new List<string>();
		if (type == 1)
		{
			int value = ((int?)setting["effect_value"] ?? 0) * amount;
			if (ap) user["ap"] = ((int?)user["ap"] ?? 0) + value;
			else rewards.Add(GrantAny(user, Reward(0, "", value)));
		}
		else if (type == 3)
		{
			JToken machine = PetSetting["draw_machines"].First(m => (int)m["id"] == (int)setting["machine"]);
			foreach (JToken r in Draw(user, machine, amount)) rewards.Add(r);
		}
		else if (type == 4)
		{
			for (int i = 0; i < amount; i++) foreach (JToken r in setting["box"]) rewards.Add(GrantAny(user, r));
		}
		else if (type == 6)
		{
			JToken pick = PetSetting["select_box"][id].FirstOrDefault(o =>
				(string)o["asset_type"] == req["selected_asset_type"] && (string)o["asset_id"] == (req["selected_asset_id"] ?? ""));
			if (pick == null) throw new ApiError(BadRequest, "Not one of the box's rewards");
			JObject times = (JObject)pick.DeepClone();
			times["value"] = (int)pick["value"] * amount;
			rewards.Add(GrantAny(user, times));
		}
		else throw new ApiError(BadRequest, "The item cannot be used");
		return new JObject { ["rewards"] = rewards, ["ap"] = (int?)user["ap"] ?? 0, ["updated"] = RewardUpdate(user, rewards, items) };
	}

	/// <summary>Sets team "team_id" (from 1) to the pets of "pet_team" (a JSON array of serials of summoned pets, at most 4, no pet twice).</summary>
	[Api("team/update")]
	JToken UpdateTeam(Request req)
	{
		JObject user = SignedUser(req);
		EnsurePetState(user);
		JToken team = TeamOf(user, req);
		JArray serials = JArray.Parse(req.Need("pet_team"));
		if (serials.Count > 4 || serials.Select(s => (string)s).Distinct().Count() != serials.Count) throw new ApiError(BadTeam, "Bad team");
		foreach (JToken s in serials)
			if (!user["pets"].Any(p => (string)p["serial"] == (string)s && (int)p["star_id"] >= 0)) throw new ApiError(BadTeam, "Not your pet " + s);
		team["pets"] = serials;
		return new JObject { ["team"] = team.DeepClone() };
	}

	/// <summary>Sets the god of team "team_id" (from 1): "pet_god_team" a JSON array of one god (its serial or pet id).</summary>
	[Api("team/update_god")]
	JToken UpdateGodTeam(Request req)
	{
		JObject user = SignedUser(req);
		EnsurePetState(user);
		JToken team = TeamOf(user, req);
		JArray ids = JArray.Parse(req.Need("pet_god_team"));
		if (ids.Count > 1) throw new ApiError(BadTeam, "One god a team");
		JArray serials = new JArray();
		foreach (JToken g in ids)
		{
			JToken god = user["gods"].FirstOrDefault(x => (string)x["serial"] == (string)g || (string)x["pet_id"] == (string)g);
			if (god == null) throw new ApiError(BadTeam, "Not your god " + g);
			serials.Add((string)god["serial"]);
		}
		team["gods"] = serials;
		return new JObject { ["team"] = team.DeepClone() };
	}

	static JToken TeamOf(JObject user, Request req)
	{
		int index = int.Parse(req.Need("team_id")) - 1;
		JArray teams = (JArray)user["teams"];
		if (index < 0 || index >= teams.Count) throw new ApiError(BadTeam, "No such team");
		return teams[index];
	}

	[Api("spirit/recycle_pet")]
	JToken RecyclePetSpirit(Request req) { return Recycle(req, false); }

	[Api("spirit/recycle_god")]
	JToken RecycleGodSpirit(Request req) { return Recycle(req, true); }

	/// <summary>
	/// Turns the fragments of every pet (god) at the star limit into spirit points: fragments times
	/// the rate of its rarity (summoned kinds at the "summon" rates, event kinds at the "event" ones).
	/// The client's total ("target_pet_spirit_point" / "target_pet_god_spirit_point") must match.
	/// </summary>
	JToken Recycle(Request req, bool god)
	{
		JObject user = SignedUser(req);
		EnsurePetState(user);
		int target = int.Parse(req.Need(god ? "target_pet_god_spirit_point" : "target_pet_spirit_point"));
		int limit = (int)PetSetting["limits"][god ? "god_star" : "pet_star"];
		JObject souls = (JObject)user[god ? "god_souls" : "pet_souls"];
		int total = 0;
		List<string> recycled = new List<string>();
		foreach (JToken p in user[god ? "gods" : "pets"])
		{
			string petId = (string)p["pet_id"];
			int have = (int?)souls[petId] ?? 0;
			if ((int)p["star_id"] < limit || have <= 0 || recycled.Contains(petId)) continue;
			JToken kind = Kind(god ? "gods" : "pets", petId);
			string rates = (int?)kind["collect_type"] == 2 ? "event" : "summon";
			total += have * (int)PetSetting["recycle"][rates][(string)kind["rarity"]];
			recycled.Add(petId);
		}
		if (total != target) throw new ApiError(RecycleMismatch, "The totals differ");
		foreach (string petId in recycled) souls[petId] = 0;
		string key = god ? "god_spirit_point" : "spirit_point";
		user[key] = ((int?)user[key] ?? 0) + total;
		JArray rows = god ? GodRows(user, recycled) : PetRows(user, recycled);
		JArray changed = new JArray();
		foreach (JToken r in rows) changed.Add(new JObject { [god ? "pet_god_id" : "pet_serial_id"] = r["serial"], ["pet_id"] = r["pet_id"], ["star_soul"] = r["star_soul"] });
		return new JObject
		{
			[key] = user[key],
			[god ? "pet_god_serial" : "pet_serial"] = changed,
			["updated"] = Updated(user, god ? new JArray() : rows, god ? rows : new JArray(), new JArray()),
		};
	}
}
