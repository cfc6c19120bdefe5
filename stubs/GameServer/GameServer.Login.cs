// Stands in for the game's server: the start of the game. Version check, system properties (server list,
// languages, announcements), the asset list and its downloads, accounts (check, create, signed login, leader
// pets of each server), the character on a server (check, register, login), the game's init, the loaders the
// login waits for (each answers the user's own section of that path), announcements and the client logs (the guide
// log of the prologue's end, "993-end", marks the user guide finished).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json.Linq;

public partial class GameServer
{
	// error codes (the game's APIErrorCode)
	public const int AccountNotFound = 2001, WrongPassword = 2002, InvalidSign = 2003, AccountExists = 2004;
	public const int UserNotFound = 2101, UserExists = 2102;

	/// <summary>The salt the game signs its login with.</summary>
	const string LoginSignSalt = "LOGIN_SIGN_SALT_PLACEHOLDER";

	// session cookie value -> acc_id, set by the account login
	readonly Dictionary<string, int> sessions = new Dictionary<string, int>();
	readonly Dictionary<string, byte[]> assetFiles = new Dictionary<string, byte[]>();

	partial void ResetArea()
	{
		sessions.Clear();
		assetFiles.Clear();
	}

	JArray Accounts { get { return (JArray)State["accounts"]; } }
	JArray Users { get { return (JArray)State["users"]; } }

	// ----- version check, system properties, announcements -----

	/// <summary>The version check (/api/?version=&amp;platform=): answers the system-property address.</summary>
	[Page("api")]
	Reply VersionCheck(Request req)
	{
		return new Reply { Body = Encoding.UTF8.GetBytes(BaseUrl + "/sys/") };
	}

	[Api("system/property")]
	JToken SystemProperty(Request req)
	{
		int build;
		int.TryParse(req["build"], out build);
		JArray servers = new JArray();
		foreach (JObject s in State["servers"])
		{
			JObject server = (JObject)s.DeepClone();
			server["api_domain"] = BaseUrl + "/" + s["prefix"] + "/";
			servers.Add(server);
		}
		JObject data = new JObject
		{
			["is_need_update"] = build < (int)State["min_build"],
			["version"] = new JObject { ["url"] = State["update_url"] },
			["servers"] = servers,
			["languages"] = State["languages"].DeepClone(),
			["announcement_url"] = BaseUrl + "/announcement/",
		};
		foreach (string kind in new[] { "event", "important", "status" })
		{
			JToken latest = State["announcements"].Where(a => (string)a["kind"] == kind).LastOrDefault();
			if (latest != null) data["announcement_" + kind + "_latest_id"] = latest["id"];
		}
		return data;
	}

	/// <summary>The announcement page (announcement_url, which the game's announcement page shows): each title and its text.</summary>
	[Page("announcement")]
	Reply Announcements(Request req)
	{
		StringBuilder text = new StringBuilder();
		foreach (JToken a in State["announcements"])
			text.AppendFormat("{0}\n{1}\n\n", a["title"], a["text"]);
		return new Reply { ContentType = "text/plain; charset=utf-8", Body = Encoding.UTF8.GetBytes(text.ToString()) };
	}

	// ----- assets -----

	[Api("asset/list")]
	JToken AssetList(Request req)
	{
		JArray files = new JArray();
		foreach (JToken f in State["assets"]["files"])
		{
			byte[] zip = AssetFile((string)f["filename"]);
			files.Add(new JObject
			{
				["filename"] = f["filename"],
				["url"] = BaseUrl + "/assets/" + f["filename"],
				["size"] = zip.Length,
				["md5"] = Md5(zip),
				["landing"] = f["landing"],
			});
		}
		return new JObject { ["version"] = State["assets"]["version"], ["files"] = files };
	}

	/// <summary>The asset downloads: each zip is made from the entries the seed gives it.</summary>
	[Page("assets")]
	Reply Asset(Request req)
	{
		JToken f = State["assets"]["files"].FirstOrDefault(x => (string)x["filename"] == req.Path);
		if (f == null) return new Reply { Status = 404 };
		return new Reply { ContentType = "application/zip", Body = AssetFile(req.Path) };
	}

	byte[] AssetFile(string name)
	{
		byte[] bytes;
		if (assetFiles.TryGetValue(name, out bytes)) return bytes;
		JToken f = State["assets"]["files"].First(x => (string)x["filename"] == name);
		MemoryStream ms = new MemoryStream();
		using (ZipArchive zip = new ZipArchive(ms, ZipArchiveMode.Create, true))
		{
			foreach (JProperty entry in f["entries"])
			{
				ZipArchiveEntry e = zip.CreateEntry(entry.Name);
				e.LastWriteTime = new DateTimeOffset(2020, 1, 1, 0, 0, 0, TimeSpan.Zero);
				using (StreamWriter w = new StreamWriter(e.Open(), new UTF8Encoding(false))) w.Write((string)entry.Value);
			}
		}
		return assetFiles[name] = ms.ToArray();
	}

	public static string Md5(byte[] bytes)
	{
		using (MD5 md5 = MD5.Create())
			return BitConverter.ToString(md5.ComputeHash(bytes)).Replace("-", "").ToLowerInvariant();
	}

	static string Md5(string text) { return Md5(Encoding.UTF8.GetBytes(text)); }

	// ----- accounts -----

	JObject Account(string username)
	{
		return (JObject)Accounts.FirstOrDefault(a => (string)a["username"] == username);
	}

	JObject AccountById(string accId)
	{
		return (JObject)Accounts.FirstOrDefault(a => (string)a["acc_id"] == accId);
	}

	[Api("account/check")]
	JToken CheckAccount(Request req)
	{
		JObject acc = Account(req["username"]);
		return new JObject { ["exists"] = acc != null && (string)acc["login_id"] == req["login_id"] };
	}

	[Api("account/create")]
	JToken CreateAccount(Request req)
	{
		string username = req.Need("username");
		if (Account(username) != null) throw new ApiError(AccountExists, "The account exists already");
		int accId = Accounts.Select(a => (int)a["acc_id"]).DefaultIfEmpty(0).Max() + 1;
		int type;
		int.TryParse(req["account_type"], out type);
		Accounts.Add(new JObject { ["acc_id"] = accId, ["username"] = username, ["login_id"] = req.Need("login_id"), ["account_type"] = type });
		return new JObject { ["acc_id"] = accId.ToString() };
	}

	/// <summary>The signed account login: sign = md5(md5(login_id + login_time + salt) + salt). Starts a session.</summary>
	[Api("account/login")]
	JToken LoginAccount(Request req)
	{
		string loginId = req["login_id"] ?? "";
		string expected = Md5(Md5(loginId + req["login_time"] + LoginSignSalt) + LoginSignSalt);
		if (req["sign"] != expected) throw new ApiError(InvalidSign, "Invalid sign");
		JObject acc = Account(req["username"]);
		if (acc == null) throw new ApiError(AccountNotFound, "No such account");
		if ((string)acc["login_id"] != loginId) throw new ApiError(WrongPassword, "Wrong password");
		string session = Guid.NewGuid().ToString("N");
		sessions[session] = (int)acc["acc_id"];
		req.SetCookie = "session=" + session;
		return new JObject { ["acc_id"] = (string)acc["acc_id"] };
	}

	/// <summary>The leader pet of each server the account plays on, by server group: {"group_1":{"SVA":{...}}}; a group without one is "null".</summary>
	[Api("account/leader_pets")]
	JToken LeaderPets(Request req)
	{
		string accId = req.Need("acc_id");
		JObject list = new JObject();
		int groups = State["servers"].Max(s => (int)s["group"]);
		for (int g = 1; g <= groups; g++)
		{
			JObject group = new JObject();
			foreach (JToken s in State["servers"].Where(s => (int)s["group"] == g))
			{
				JObject user = User(accId, (string)s["prefix"]);
				if (user == null) continue;
				JToken pet = user["pets"].First(p => (int)p["serial"] == (int)user["leader_pet"]);
				group[(string)s["prefix"]] = pet.DeepClone();
			}
			list["group_" + g] = group.Count > 0 ? (JToken)group : "null";
		}
		return new JObject { ["leader_pet_list"] = list };
	}

	// ----- the character on a server -----

	JObject User(string accId, string prefix)
	{
		return (JObject)Users.FirstOrDefault(u => (string)u["acc_id"] == accId && (string)u["server_prefix"] == prefix);
	}

	/// <summary>The user of the call's id and token.</summary>
	JObject SignedUser(Request req)
	{
		JObject user = (JObject)Users.FirstOrDefault(u => (string)u["user_id"] == req["user_id"]);
		if (user == null || string.IsNullOrEmpty(req["token"]) || (string)user["token"] != req["token"]) throw new ApiError(InvalidToken, "Please log in again");
		return user;
	}

	static string Prefix(Request req) { return req["server_prefix"] ?? req.Domain; }

	[Api("user/check")]
	JToken CheckUser(Request req)
	{
		return new JObject { ["exists"] = User(req.Need("acc_id"), Prefix(req)) != null };
	}

	[Api("user/login")]
	JToken LoginUser(Request req)
	{
		JObject user = User(req.Need("acc_id"), Prefix(req));
		if (user == null) throw new ApiError(UserNotFound, "No character on this server");
		return Signed(user);
	}

	/// <summary>Creates the account's character on the server (the account of the session), with the chosen pet as its leader.</summary>
	[Api("user/register")]
	JToken RegisterUser(Request req)
	{
		int accId;
		string session;
		if (!req.Cookies.TryGetValue("session", out session) || !sessions.TryGetValue(session, out accId))
			throw new ApiError(AccountNotFound, "Please log in again");
		string prefix = Prefix(req);
		if (User(accId.ToString(), prefix) != null) throw new ApiError(UserExists, "The character exists already");
		string petId = req.Need("target_pet_id");
		JObject user = (JObject)State["new_user"].DeepClone();
		user["acc_id"] = accId;
		user["server_prefix"] = prefix;
		user["user_id"] = (Users.Select(u => (int)u["user_id"]).DefaultIfEmpty(1000).Max() + 1).ToString();
		user["display_name"] = req.Need("display_name");
		JObject pet = new JObject { ["serial"] = 1, ["pet_id"] = int.Parse(petId), ["level"] = 1, ["star_id"] = 1, ["quality"] = 1 };
		JToken kind = State["pet_table"][petId];
		pet["property"] = kind != null ? kind["property"] : 0;
		pet["rarity"] = kind != null ? kind["rarity"] : 0;
		user["pets"] = new JArray(pet);
		user["leader_pet"] = 1;
		Users.Add(user);
		return Signed(user);
	}

	// A new token for the user; the answer of a login.
	static JToken Signed(JObject user)
	{
		user["token"] = Guid.NewGuid().ToString("N");
		user["signed_in_at"] = Now();	// online from now (the online-time reward counts it)
		return new JObject { ["server_prefix"] = user["server_prefix"], ["user_id"] = user["user_id"], ["token"] = user["token"] };
	}

	/// <summary>The experience a level starts at (each level L takes 100 * L more to the next).</summary>
	public static int LevelBaseExp(int level) { return 50 * level * (level - 1); }

	/// <summary>Adds experience: the user goes up a level each time it reaches the next level's start.</summary>
	static void GainExp(JObject user, int exp)
	{
		user["exp"] = ((int?)user["exp"] ?? 0) + exp;
		int level = (int?)user["level"] ?? 1;
		while ((int)user["exp"] >= LevelBaseExp(level + 1)) level++;
		user["level"] = level;
	}

	/// <summary>The game's init after the login: the profile (its experience with the totals its level and the next start at), and when the carnival ends.</summary>
	[Api("user/init_game")]
	JToken InitGame(Request req)
	{
		JObject user = SignedUser(req);
		MapProgress(user);
		int level = (int?)user["level"] ?? 1;
		return new JObject
		{
			["user"] = new JObject
			{
				["display_name"] = user["display_name"],
				["level"] = user["level"],
				["exp"] = (int?)user["exp"] ?? LevelBaseExp(level),
				["level_base_exp"] = LevelBaseExp(level),
				["next_level_base_exp"] = LevelBaseExp(level + 1),
				["meta"] = user["meta"],
				["is_expedition"] = user["is_expedition"],
				["gems"] = (int?)user["gems"] ?? 0,
				["ap"] = (int?)user["ap"] ?? 0,
			},
			["carnival"] = new JObject { ["end_time"] = State["carnival_end_time"] },
		};
	}

	/// <summary>What the login loads: the signed user's section of the path (new users get the seed's "new_user" sections).</summary>
	[Api("setting/battle_banner"), Api("guild/user"), Api("pvp/last_season"), Api("setting/quest"), Api("setting/guild_raid_skill"),
	 Api("explore/user"), Api("setting/event_shop"), Api("event_shop/user"), Api("package/record"), Api("subscription/record"),
	 Api("package/growth_record"), Api("event/topup_record"), Api("event/spending_record"), Api("event/single_consumer_record"),
	 Api("setting/event_quest"), Api("exchange/getUserRecord"), Api("death_match/season"), Api("glyph/user"),
	 Api("consecutive_event/progress"), Api("expedition/record"), Api("carnival/purchase_record")]
	JToken Section(Request req)
	{
		JToken section = SignedUser(req)["sections"][req.Path];
		return section != null ? section.DeepClone() : new JObject();
	}

	// ----- logs -----

	/// <summary>The client's logs, kept in order in "logs" ({path, params}).</summary>
	[Api("log/client"), Api("log/guide"), Api("log/crash")]
	JToken Log(Request req)
	{
		JObject entry = new JObject { ["path"] = req.Path };
		foreach (KeyValuePair<string, string> p in req.Params) entry[p.Key] = p.Value;
		((JArray)State["logs"]).Add(entry);
		// the prologue's end: the user has finished the user guide (the next login goes to the main scene)
		if (req.Path == "log/guide" && req["data"] == "993-end") SignedUser(req)["meta"]["user_guide_finished"] = true;
		return new JObject();
	}
}
