// Stands in for the game's server: a battle's start data and its end. Each battle the map hands out carries its
// enemy waves (the battle's "waves" in the map settings, else its own below, else the default waves) and a fresh
// battle log id, kept in the state's "battle_logs": a retry plays the battle the game holds again, with its id (the
// game asks for no new one), so an id stays good for each end of its battle. An end is posted as the single field "e"
// (the JSON body XOR the key "ThreadSave", in Base64) with battle_log_id and win: "battle/end" (a stage battle) spends
// the battle's AP and, on a win, clears the battle (the user's "meta"."completed_battle_id"), keeps the missions done
// (MapMissionsDone), grants its rewards pool, coins and experience (what they changed as "updated"); "pvp/battle_end"
// moves the arena score and honour; "pvp_tower/battle_end" moves the tower's run on and answers its points and card
// draw. Each end is kept in the state's "battle_results". "user/update_game_meta" keeps the player's best combo and damage.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Newtonsoft.Json.Linq;

public partial class GameServer
{
	public const int BattleLogUnknown = 3301;

	const string DefaultWaves = @"[
  { ""pets"": [ { ""pet_id"": ""2001"", ""property"": 1, ""attack"": 40, ""hp"": 120, ""cd"": 2 },
                { ""pet_id"": ""2002"", ""property"": 2, ""attack"": 40, ""hp"": 120, ""cd"": 3 } ] },
  { ""is_boss"": true, ""pets"": [ { ""pet_id"": ""2003"", ""property"": 4, ""attack"": 60, ""hp"": 200, ""cd"": 2, ""is_boss"": true } ] }
]";

	// the elite battle 1003: sturdy enemies (a battle long enough for the pets' skills); battle 1006 (stage 3): enemies
	// that beat the seed's team in a few moves
	const string StageWaves = @"{
  ""1003"": [ { ""pets"": [ { ""pet_id"": ""2004"", ""property"": 4, ""attack"": 150, ""hp"": 2500, ""cd"": 2 },
                          { ""pet_id"": ""2005"", ""property"": 3, ""attack"": 150, ""hp"": 2500, ""cd"": 2 } ] } ],
  ""1006"": [ { ""pets"": [ { ""pet_id"": ""2006"", ""property"": 5, ""attack"": 1200, ""hp"": 30000, ""cd"": 1 },
                          { ""pet_id"": ""2007"", ""property"": 5, ""attack"": 1200, ""hp"": 30000, ""cd"": 1 } ] } ]
}";

	/// <summary>The battle's enemy waves: the map settings' own, else the battle's below, else the default waves.</summary>
	JArray BattleWaves(string battleId)
	{
		JToken waves = MapSettings["battles"][battleId]?["waves"] ?? JObject.Parse(StageWaves)[battleId];
		return waves != null ? (JArray)waves.DeepClone() : JArray.Parse(DefaultWaves);
	}

	/// <summary>Gives the battle (as the map hands it out) its waves and a new battle log id.</summary>
	void BattleSetup(JObject battle, string battleId)
	{
		if (battle["waves"] == null) battle["waves"] = BattleWaves(battleId);
		if (State["battle_logs"] == null) State["battle_logs"] = new JObject();
		string logId = "BL" + (((JObject)State["battle_logs"]).Count + 1) + "_" + battleId;
		State["battle_logs"][logId] = battleId;
		if (battle["meta"] == null) battle["meta"] = new JObject();
		battle["meta"]["battle_log_id"] = logId;
	}

	/// <summary>The posted end ("e"), read back.</summary>
	static JObject BattleEndBody(Request req)
	{
		byte[] bytes = Convert.FromBase64String(req.Need("e"));
		byte[] key = Encoding.UTF8.GetBytes("ThreadSave");
		for (int i = 0; i < bytes.Length; i++) bytes[i] ^= key[i % key.Length];
		return JObject.Parse(Encoding.UTF8.GetString(bytes));
	}

	static bool BattleWin(JObject body)
	{
		JToken win = body["win"];
		return win != null && (win.Type == JTokenType.Boolean ? (bool)win : string.Equals((string)win, "true", StringComparison.OrdinalIgnoreCase));
	}

	void BattleRecord(JObject user, string path, JObject body, bool win)
	{
		if (State["battle_results"] == null) State["battle_results"] = new JArray();
		((JArray)State["battle_results"]).Add(new JObject
		{
			["user_id"] = user["user_id"], ["path"] = path, ["battle_log_id"] = body["battle_log_id"], ["win"] = win,
			["reason_lose"] = body["reason_lose"], ["rounds"] = body["action_log"]?["log"]?.Count() ?? 0,
		});
	}

	/// <summary>A stage battle's end: its AP is spent; a win clears it and grants its rewards, coins (10 an AP) and experience (10 an AP).</summary>
	[Api("battle/end")]
	JToken BattleEnd(Request req)
	{
		JObject user = SignedUser(req);
		JObject body = BattleEndBody(req);
		string logId = (string)body["battle_log_id"];
		string battleId = logId != null ? (string)State["battle_logs"]?[logId] : null;
		if (battleId == null) throw new ApiError(BattleLogUnknown, "No such battle log");
		bool win = BattleWin(body);
		JObject battle = MapBattle(battleId);
		int ap = (int?)battle["meta"]["ap_cost"] ?? 0;
		user["ap"] = Math.Max(0, MapAP(user) - ap);
		JObject answer = new JObject { ["win"] = win, ["ap"] = user["ap"], ["rewards"] = new JArray() };
		if (win)
		{
			JObject completed = (JObject)(user["meta"]["completed_battle_id"] ?? (user["meta"]["completed_battle_id"] = new JObject()));
			int count = (int?)completed[battleId]?["count"] ?? 0;
			completed[battleId] = new JObject { ["completed"] = "True", ["count"] = count + 1 };
			JObject rewards = MapRewards(user, battleId, 1);
			int coins = ap * 10, exp = ap * 10;
			user["coin"] = ((int?)user["coin"] ?? 0) + coins;
			GainExp(user, exp);
			answer["rewards"] = rewards["reward_list"]["1"];
			answer["items"] = rewards["items"];
			answer["updated"] = RewardUpdate(user, (JArray)answer["rewards"], new List<string>());
			answer["reward_coin"] = coins;
			answer["reward_exp"] = exp;
			answer["pet_reward_exp"] = exp;
			answer["user_add_exp"] = new JObject { ["exp"] = exp, ["level"] = user["level"] };
			if (body["mission"] is JObject missions)
			{
				answer["completed_missions"] = new JArray(missions.Properties().Where(p => p.Value.Type == JTokenType.Boolean ? (bool)p.Value : (string)p.Value == "true").Select(p => p.Name));
				MapMissionsDone(user, battleId, (JArray)answer["completed_missions"]);
			}
		}
		answer["coins"] = (int?)user["coin"] ?? 0;
		answer["gems"] = (int?)user["gems"] ?? 0;
		BattleRecord(user, req.Path, body, win);
		return answer;
	}

	/// <summary>A battle's record of the player's (max_combo, highest_dmg): kept in the user's "meta"."game_meta" (where the profile reads it) when higher.</summary>
	[Api("user/update_game_meta")]
	JToken UpdateGameMeta(Request req)
	{
		JObject user = SignedUser(req);
		string key = req.Need("key");
		long value = long.Parse(req.Need("value"));
		JObject game = (JObject)(user["meta"]["game_meta"] ?? (user["meta"]["game_meta"] = new JObject()));
		if (value > ((long?)game[key] ?? 0)) game[key] = value;
		return new JObject { [key] = game[key] };
	}

	/// <summary>An arena battle's end: a win adds 10 to the score and 20 honour, a loss takes 10 off the score; its pvp_data is kept as an attack record.</summary>
	[Api("pvp/battle_end")]
	JToken PvpBattleEnd(Request req)
	{
		JObject user = SignedUser(req);
		JObject body = BattleEndBody(req);
		bool win = BattleWin(body);
		JObject pvp = PvpOf(user);
		double before = (double)pvp["elo_score"];
		JObject detail = new JObject { ["elo_score"] = before, ["ranking"] = 50 };
		pvp["elo_score"] = before + (win ? 10 : -10);
		int honor = win ? 20 : 0;
		pvp["honor"] = (int)pvp["honor"] + honor;
		// the battle's sheet (pvp_data: the opponent attacked) becomes the player's attack record, with its outcome
		string sheet = (string)body["pvp_data"];
		if (!string.IsNullOrEmpty(sheet))
		{
			JObject data = JObject.Parse(sheet);
			data["is_win"] = win;
			data["score_change"] = win ? 10 : -10;
			((JArray)pvp["attack_records"]).Add(new JObject { ["battle_time"] = Now(), ["pvp_data"] = data });
		}
		BattleRecord(user, req.Path, body, win);
		return new JObject
		{
			["win"] = win, ["my_new_score"] = pvp["elo_score"], ["my_pvp_detail"] = detail,
			["my_current_ranking"] = win ? 49 : 50, ["exploits_add"] = honor, ["rewards"] = new JArray(),
		};
	}

	/// <summary>A tower battle's end: the tower's run moves on (TowerBattleResult); a win gives 10 tower points and the card draw.</summary>
	[Api("pvp_tower/battle_end")]
	JToken TowerBattleEnd(Request req)
	{
		JObject user = SignedUser(req);
		JObject body = BattleEndBody(req);
		bool win = BattleWin(body);
		JObject answer = TowerBattleResult(user, body, win);
		BattleRecord(user, req.Path, body, win);
		answer["win"] = win;
		answer["pvp_tower_reward_currency"] = win ? TowerWinPoint : 0;
		answer["rewards"] = new JArray();
		return answer;
	}
}
