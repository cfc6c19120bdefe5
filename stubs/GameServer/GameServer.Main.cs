// The server stand-in's answers to the main scene: the user's meta (the tutorial's steps), the push token,
// the login's completion, gift codes (a gift comes as a mail), a mail's claim, the rename, the friends, the battle friends,
// the guild's buildings and the progression record. A user's mails are kept as its "mail/new" section
// ({"new_mail_list":[...]}), which the mail poll reads.
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

public partial class GameServer
{
	public const int GiftCodeInvalid = 4001, GiftCodeUsed = 4002, NameInvalid = 4101, RenameGemsShort = 4102, MailNotFound = 4201;

	/// <summary>Gems a rename costs (the game's Config.renameCost).</summary>
	public const int RenameCost = 100;

	/// <summary>The longest name (in characters).</summary>
	public const int NameMaxLength = 16;

	/// <summary>Sets one key of the user's meta (the value as sent, a string); answers the whole meta.</summary>
	[Api("user/update_meta")]
	JToken UpdateMeta(Request req)
	{
		JObject user = SignedUser(req);
		if (!(user["meta"] is JObject)) user["meta"] = new JObject();
		user["meta"][req.Need("key")] = req["value"] ?? "";
		return new JObject { ["user_meta"] = user["meta"].DeepClone() };
	}

	[Api("user/push_token")]
	JToken PushToken(Request req)
	{
		JObject user = SignedUser(req);
		user["push"] = new JObject { ["device_token"] = req.Need("device_token"), ["platform"] = req["platform"] ?? "" };
		return new JObject();
	}

	/// <summary>Counts the logins that reached the main scene.</summary>
	[Api("user/login_complete")]
	JToken LoginComplete(Request req)
	{
		JObject user = SignedUser(req);
		user["login_complete_count"] = ((int?)user["login_complete_count"] ?? 0) + 1;
		return new JObject();
	}

	/// <summary>
	/// A gift code of the state's "gift_codes" ({"CODE": {"title", "reward_list"}}), once a user:
	/// its rewards come in a new mail.
	/// </summary>
	[Api("user/gift_code")]
	JToken GiftCode(Request req)
	{
		JObject user = SignedUser(req);
		string code = (req["code"] ?? "").Trim().ToUpperInvariant();
		JToken gift = State["gift_codes"] != null ? State["gift_codes"][code] : null;
		if (code.Length == 0 || gift == null) throw new ApiError(GiftCodeInvalid, "The gift code is not valid");
		if (!(user["used_gift_codes"] is JArray)) user["used_gift_codes"] = new JArray();
		JArray used = (JArray)user["used_gift_codes"];
		if (used.Any(c => (string)c == code)) throw new ApiError(GiftCodeUsed, "The gift code was used already");
		used.Add(code);
		AddMail(user, (string)gift["title"] ?? "Gift", "", (JArray)gift["reward_list"]);
		return new JObject();
	}

	/// <summary>Puts a mail in the user's mailbox (its id one above the highest).</summary>
	public void AddMail(JObject user, string title, string content, JArray rewards)
	{
		JArray mails = Mails(user);
		int id = mails.Select(m => (int)m["mail_id"]).DefaultIfEmpty(0).Max() + 1;
		mails.Add(new JObject
		{
			["mail_id"] = id, ["title"] = title, ["content"] = content, ["sender"] = "system",
			["send_time"] = System.DateTimeOffset.UtcNow.ToUnixTimeSeconds(),
			["attachment_list"] = rewards != null ? rewards.DeepClone() : new JArray(),
		});
	}

	/// <summary>Claims mail "mail_id": its attachments are granted and the mail dropped; answers them and what changed.</summary>
	[Api("mail/claim")]
	JToken ClaimMail(Request req)
	{
		JObject user = SignedUser(req);
		JToken mail = Mails(user).FirstOrDefault(m => (string)m["mail_id"] == req.Need("mail_id"));
		if (mail == null) throw new ApiError(MailNotFound, "No such mail");
		JArray rewards = new JArray(mail["attachment_list"].Select(r => GrantAny(user, r)));
		mail.Remove();
		return new JObject { ["reward_list"] = rewards, ["updated"] = RewardUpdate(user, rewards, new List<string>()) };
	}

	static JArray Mails(JObject user)
	{
		if (!(user["sections"] is JObject)) user["sections"] = new JObject();
		JObject section = user["sections"]["mail/new"] as JObject;
		if (section == null) user["sections"]["mail/new"] = section = new JObject();
		if (!(section["new_mail_list"] is JArray)) section["new_mail_list"] = new JArray();
		return (JArray)section["new_mail_list"];
	}

	/// <summary>A new display name for RenameCost gems: not empty, at most NameMaxLength characters.</summary>
	[Api("user/rename")]
	JToken Rename(Request req)
	{
		JObject user = SignedUser(req);
		string name = (req["display_name"] ?? "").Trim();
		if (name.Length == 0 || name.Length > NameMaxLength) throw new ApiError(NameInvalid, "The name is not valid");
		int gems = (int?)user["gems"] ?? 0;
		if (gems < RenameCost) throw new ApiError(RenameGemsShort, "Not enough gems");
		user["gems"] = gems - RenameCost;
		user["display_name"] = name;
		return new JObject { ["display_name"] = name, ["gems"] = user["gems"] };
	}

	/// <summary>The user's friends (the ids in its "friends").</summary>
	[Api("friend/added_list")]
	JToken AddedFriends(Request req)
	{
		JObject user = SignedUser(req);
		JArray list = new JArray();
		foreach (JToken id in (user["friends"] as JArray) ?? new JArray())
		{
			JToken friend = Users.FirstOrDefault(u => (string)u["user_id"] == (string)id);
			if (friend != null) list.Add(Profile(friend));
		}
		return new JObject { ["fd_list"] = list };
	}

	/// <summary>The other players of the user's server, offered as battle friends, each with its "leader_pet".</summary>
	[Api("friend/battle_list")]
	JToken BattleFriends(Request req)
	{
		JObject user = SignedUser(req);
		JArray list = new JArray();
		foreach (JObject other in Users.Where(u => u != user && (string)u["server_prefix"] == (string)user["server_prefix"]))
		{
			// with the leader pet the friend lends (its row as pet/user answers it)
			JObject friend = Profile(other);
			EnsurePetState(other);
			string leader = (string)other["leader_pet"];
			JToken pet = leader == null ? null : other["pets"].FirstOrDefault(p => (string)p["serial"] == leader);
			if (pet != null) friend["leader_pet"] = PetRows(other, new[] { (string)pet["pet_id"] })[0];
			list.Add(friend);
		}
		return new JObject { ["friend_list"] = list };
	}

	static JObject Profile(JToken user)
	{
		return new JObject { ["user_id"] = user["user_id"], ["display_name"] = user["display_name"], ["level"] = user["level"] };
	}

	/// <summary>The buildings of the user's guild (the guild's "buildings" of the state's "guilds").</summary>
	[Api("guild/building_detail")]
	JToken GuildBuildings(Request req)
	{
		JObject user = SignedUser(req);
		string guildId = (string)user["guild_id"];
		JToken guild = State["guilds"] != null && guildId != null ? State["guilds"][guildId] : null;
		return new JObject { ["meta_value"] = guild != null && guild["buildings"] != null ? guild["buildings"].DeepClone() : new JObject() };
	}

	/// <summary>The user's progression (VIP) level and points.</summary>
	[Api("user/progression_record")]
	JToken ProgressionRecord(Request req)
	{
		JObject user = SignedUser(req);
		return new JObject
		{
			["level"] = (int?)user["progression_level"] ?? 0,
			["points"] = (int?)user["progression_points"] ?? 0,
			["next_level_points"] = (int?)user["progression_next_points"] ?? 100,
		};
	}
}
