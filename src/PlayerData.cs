using GameEngine_Battle;
using UnityEngine;
using GameEngine_Pet;
using System;
using System.Collections.Generic;
using System.Globalization;
using SimpleJSON;

/// <summary>The signed-in player: who it is on which server (from the login) and its profile (from the profile load).</summary>
public partial class PlayerData
{
    public string ServerPrefix = string.Empty;
    public string UserID = string.Empty;
    public string UserToken = string.Empty;

    public string PlayerName = string.Empty;
    /// <summary>The user's meta data as the server keeps it (guide progress and the like).</summary>
    public JSONNode MetaNode = new JSONClass();
    /// <summary>True while an expedition runs (from the profile, then as ExpeditionRecord is set or cleared).</summary>
    public bool IsExpedition;

    /// <summary>Reads the profile of the game's init answer.</summary>
    public void SetProfile(JSONNode user)
    {
        PlayerName = user["display_name"].Value;
        if (user["meta"] != null) MetaNode = user["meta"];
        IsExpedition = user["is_expedition"].AsBool;
        Level = user["level"].AsInt;
        SyncAssets(user);
        SetProgress(user);
    }

    public bool IsUserGuideFinished()
    {
        return MetaNode["user_guide_finished"].AsBool;
    }

	/// <summary>
	/// When something is open (a package, an event, a stage), read from a "timeslot_detail" array.
	/// Each entry has a "type": 1 daily (every day between start_time and end_time), 2 weekly (on
	/// regular_day, 0 Sunday, between start_time and end_time), any other (3 special, 0, or 4
	/// for a triggered one) the whole date range. "start_datetime" and "end_datetime"
	/// ("yyyy-MM-dd HH:mm:ss", server time; absent or "0000-00-00 00:00:00" for no bound) bound
	/// every type; a "start_time"/"end_time" of 00:00:00 leaves that side of the day open. Times
	/// are the server's wall clock: the count-down clock (GameTime.ServerDateTimeForCountDown,
	/// which runs on between syncs) or the last synced one (GameTime.ServerTime).
	/// </summary>
	public class Timeslot
	{
		const string DateFormat = "yyyy-MM-dd HH:mm:ss";
		const string NoDate = "0000-00-00 00:00:00";

		/// <summary>The id of what the slot belongs to (a package id), empty when not given.</summary>
		public string id = string.Empty;
		/// <summary>The earliest start of the entries (DateTime.MinValue when one has none).</summary>
		public DateTime from = DateTime.MaxValue;
		/// <summary>The latest end of the entries (DateTime.MaxValue when one has none).</summary>
		public DateTime to = DateTime.MinValue;

		readonly List<Entry> entries = new List<Entry>();

		class Entry
		{
			public int type;
			public int regularDay;
			public DateTime start = DateTime.MinValue;
			public DateTime end = DateTime.MaxValue;
			public TimeSpan startTime;
			public TimeSpan endTime;
		}

		/// <summary>One opening: from start to end (DateTime.MaxValue: no end).</summary>
		public class Period
		{
			public DateTime start;
			public DateTime end;
			/// <summary>How the entry it comes from opens.</summary>
			public PeriodType type;

			public Period(DateTime start, DateTime end)
			{
				this.start = start;
				this.end = end;
			}

			/// <summary>True when the period is open at now + offsetSeconds on the count-down clock.</summary>
			public bool inTime(int offsetSeconds = 0)
			{
				DateTime now = GameTime.ServerDateTimeForCountDown.AddSeconds(offsetSeconds);
				return start <= now && now < end;
			}

			/// <summary>
			/// Time left until the period ends, never negative; TimeSpan.MaxValue when it has no end.
			/// forDisplayIcon counts on the count-down clock (what a banner shows), otherwise on
			/// the last synced server time.
			/// </summary>
			public TimeSpan GetRemain(bool forDisplayIcon = false)
			{
				if (end == DateTime.MaxValue) return TimeSpan.MaxValue;
				TimeSpan left = end - Now(forDisplayIcon);
				return left < TimeSpan.Zero ? TimeSpan.Zero : left;
			}
		}

		public Timeslot(JSONNode detail) : this(string.Empty, detail)
		{
		}

		public Timeslot(string id, JSONNode detail)
		{
			this.id = id ?? string.Empty;
			if (detail != null)
			{
				foreach (JSONNode n in detail.AsArray)
				{
					Entry e = new Entry();
					e.type = n["type"].AsInt;
					e.regularDay = n["regular_day"].AsInt;
					e.start = ReadDate(n["start_datetime"].Value, DateTime.MinValue);
					e.end = ReadDate(n["end_datetime"].Value, DateTime.MaxValue);
					if (!TimeSpan.TryParse(n["start_time"].Value, CultureInfo.InvariantCulture, out e.startTime)) e.startTime = TimeSpan.Zero;
					if (!TimeSpan.TryParse(n["end_time"].Value, CultureInfo.InvariantCulture, out e.endTime)) e.endTime = TimeSpan.Zero;
					entries.Add(e);
					if (e.start < from) from = e.start;
					if (e.end > to) to = e.end;
				}
			}
			if (entries.Count == 0)
			{
				from = DateTime.MinValue;
				to = DateTime.MaxValue;
			}
		}

		static DateTime ReadDate(string text, DateTime none)
		{
			DateTime d;
			if (string.IsNullOrEmpty(text) || text == NoDate) return none;
			if (!DateTime.TryParseExact(text, DateFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out d)) return none;
			return DateTime.SpecifyKind(d, DateTimeKind.Local);
		}

		static DateTime Now(bool countDownClock)
		{
			return countDownClock ? GameTime.ServerDateTimeForCountDown : GameTime.ServerTime;
		}

		/// <summary>
		/// True when the slot is open now (offsetSeconds later); a slot without entries is always
		/// open. countDownClock picks the clock (see the class).
		/// </summary>
		public bool inTime(int offsetSeconds = 0, bool countDownClock = true)
		{
			if (entries.Count == 0) return true;
			DateTime now = Now(countDownClock).AddSeconds(offsetSeconds);
			foreach (Entry e in entries)
			{
				Period p = Current(e, now);
				if (p != null && p.start <= now && now < p.end) return true;
			}
			return false;
		}

		/// <summary>True when the slot closes at some time (its latest end is bounded).</summary>
		public bool HasEnd()
		{
			return to != DateTime.MaxValue;
		}

		/// <summary>The period open now or, when none is, the next to open; null when none is left.</summary>
		public Period GetNext()
		{
			DateTime now = Now(true);
			Period best = null;
			foreach (Entry e in entries)
			{
				Period p = Current(e, now);
				if (p != null && (best == null || p.start < best.start)) best = p;
			}
			return best;
		}

		/// <summary>Time left until the open (or next) period ends; TimeSpan.MaxValue when it has no end or none is left.</summary>
		public TimeSpan GetRemainTime()
		{
			Period p = GetNext();
			return p == null ? TimeSpan.MaxValue : p.GetRemain(true);
		}

		// The entry's period open at now or the next one after it, within its date range.
		static Period Current(Entry e, DateTime now)
		{
			if (now >= e.end) return null;
			if (e.type != 1 && e.type != 2) return new Period(e.start, e.end) { type = (PeriodType)e.type };

			DateTime day = (now > e.start ? now : e.start).Date;
			for (int i = 0; i < 8; i++, day = day.AddDays(1))
			{
				if (e.type == 2 && (int)day.DayOfWeek != e.regularDay) continue;
				DateTime s = day + e.startTime;
				DateTime t = e.endTime == TimeSpan.Zero ? day.AddDays(1) : day + e.endTime;
				if (s < e.start) s = e.start;
				if (t > e.end) t = e.end;
				if (s >= e.end) return null;
				if (now < t && s < t) return new Period(s, t) { type = (PeriodType)e.type };
			}
			return null;
		}
	}

    /// <summary>The player's level (the profile's "level"); world chat needs 10.</summary>
    public int Level;

	/// <summary>True when the user's meta records the battle as completed.</summary>
	public bool IsCompleteBattle(string battleId)
	{
		JSONNode record = MetaNode[PlayerMetaKey.COMPLETED_BATTLE];
		return record != null && record[battleId] != null && record[battleId]["completed"].AsBool;
	}
	/// <summary>Action points now, their cap, and the Unix time of the last regen tick.</summary>
	public int APAmount;
	public int APMaxLimit;
	public long APLastTime;

	/// <summary>The Unix time of the next free summon; a free summon can be drawn once it is past.</summary>
	public long NextFreeDraw;
	public bool CanFreeDraw { get { return NextFreeDraw <= GameTime.ServerUnixForCountDown; } }

	/// <summary>The running expedition (endTime 0 when none runs): set when one starts, null once claimed; IsExpedition follows it.</summary>
	public ExpeditionRecord ExpeditionRecord
	{
		get { return expeditionRecord; }
		set { expeditionRecord = value; IsExpedition = value != null; }
	}
	ExpeditionRecord expeditionRecord = new ExpeditionRecord();

	/// <summary>The player's mails by mail id, and the rewards attached to each.</summary>
	public Dictionary<int, MailData> MailList = new Dictionary<int, MailData>();
	public Dictionary<int, List<RewardData>> MailAttachments = new Dictionary<int, List<RewardData>>();

	/// <summary>The user ids of the player's friends.</summary>
	public List<string> FriendIDList = new List<string>();

	/// <summary>The player's guild id (empty when the player is in none).</summary>
	public string GuildId { get { return guildData != null ? guildData.GuildId : string.Empty; } }

	/// <summary>The player's experience, and the totals the current and the next level start at (the profile's "exp", "level_base_exp", "next_level_base_exp").</summary>
	public float ExpAmount;
	public int CurrentLevelBaseExp;
	public int NextLevelBaseExp;

	/// <summary>The player's progression (VIP) level (the profile's "progression_level").</summary>
	public int progressionLevel;

	/// <summary>Reads the profile's experience and progression (SetProfile calls it).</summary>
	public void SetProgress(SimpleJSON.JSONNode user)
	{
		ExpAmount = user["exp"].AsFloat;
		CurrentLevelBaseExp = user["level_base_exp"].AsInt;
		NextLevelBaseExp = user["next_level_base_exp"].AsInt;
		progressionLevel = user["progression_level"].AsInt;
	}

	/// <summary>What a battle is for; the team page picks its team slot by it.</summary>
	public enum PlayerBattleMode
	{
		Story,
		FreeMisson,
		SevenDayMisson,
		PVP_ATK,
		PVP_DEF,
		PVP_TOWER,
	}

	/// <summary>Team slots and tutorial marks kept on the device (player prefs, per user).</summary>
	public class LocalSetting
	{
		readonly PlayerData owner;
		public LocalSetting(PlayerData owner) { this.owner = owner; }

		string Key(string name) { return "LocalSetting_" + owner.UserID + "_" + name; }
		int Get(string name, int fallback) { return PlayerPrefs.GetInt(Key(name), fallback); }
		void Set(string name, int value) { PlayerPrefs.SetInt(Key(name), value); PlayerPrefs.Save(); }

		public int NormalTeamID { get { return Get("NormalTeamID", 0); } set { Set("NormalTeamID", value); } }
		public int SevenDayTeamID { get { return Get("SevenDayTeamID", 0); } set { Set("SevenDayTeamID", value); } }
		public int PVP_ATK_TeamID { get { return Get("PVP_ATK_TeamID", 5); } set { Set("PVP_ATK_TeamID", value); } }
		public int PVP_DEF_TeamID { get { return Get("PVP_DEF_TeamID", 6); } set { Set("PVP_DEF_TeamID", value); } }
		public int CurrentTutorialID { get { return Get("CurrentTutorialID", 0); } set { Set("CurrentTutorialID", value); } }

		public bool isSystemTutorialFinished(GameSystemBlocker.BlockedSystemType system)
		{
			return Get("SystemTutorial_" + (int)system, 0) == 1;
		}

		public void setTutorialID(GameSystemBlocker.BlockedSystemType system, bool finished)
		{
			Set("SystemTutorial_" + (int)system, finished ? 1 : 0);
		}
	}

	LocalSetting _localSetting;
	public LocalSetting localSetting { get { return _localSetting ?? (_localSetting = new LocalSetting(this)); } }

	/// <summary>The player's pets by serial (star -1: a kind held only as fragments).</summary>
	public Dictionary<string, PetSerializedData_v2> PetList = new Dictionary<string, PetSerializedData_v2>();
	/// <summary>The player's gods by serial.</summary>
	public Dictionary<string, GodSerializedData> GodPetList = new Dictionary<string, GodSerializedData>();
	/// <summary>The player's items by item id.</summary>
	public Dictionary<string, ItemData> itemDict = new Dictionary<string, ItemData>();
	/// <summary>The eight team slots (0-4 normal, 5 PvP attack, 6 PvP defence, 7 explore).</summary>
	public List<PlayerBattleTeam> battleTeams = new List<PlayerBattleTeam>();
	public int SelectedTeamIndex;
	public string leaderPetSerial = string.Empty;
	public int GemsAmount;
	public int CoinsAmount;
	public int SpiritPoint;
	public int GodSpiritPoint;
	public PlayerBattleMode currentBattleMode = PlayerBattleMode.Story;
	/// <summary>The friend chosen to battle with (null: none).</summary>
	public TeamateData selectedTeamateData;

	/// <summary>
	/// Reads the player's pets, gods, items, currencies, teams and leader from the server's
	/// pet data ("pets", "gods", "items", "gems", "coins", "spirit_point", "god_spirit_point",
	/// "leader_pet", "teams": [{"pets": [serial..], "gods": [serial..]}], "selected_team",
	/// "next_free_draw"), and links each owned kind into the base-info tables.
	/// </summary>
	public void SetPetData(JSONNode data)
	{
		PetList.Clear();
		GodPetList.Clear();
		itemDict.Clear();
		UpdatePlayerData(data);
		if (data["teams"] != null)
		{
			battleTeams.Clear();
			foreach (JSONNode t in data["teams"].AsArray) battleTeams.Add(new PlayerBattleTeam(t["pets"], t["gods"], PetList, GodPetList));
			while (battleTeams.Count < 8) battleTeams.Add(new PlayerBattleTeam());
			MarkTeamPets();
		}
		if (data["selected_team"] != null) SelectedTeamIndex = data["selected_team"].AsInt;
	}

	/// <summary>
	/// Applies what a call changed: pet and god rows (added or replaced by serial), item counts
	/// (replaced by id; a count of 0 stays with 0), currencies, the leader and the next free draw.
	/// </summary>
	public void UpdatePlayerData(JSONNode data)
	{
		if (data == null) return;
		if (data["pets"] != null)
			foreach (JSONNode p in data["pets"].AsArray)
			{
				PetSerializedData_v2 pet;
				string serial = p["serial"].Value;
				if (PetList.TryGetValue(serial, out pet)) pet.setupData(p);
				else PetList[serial] = pet = new PetSerializedData_v2(p);
				ServerSettingManager.SharedManager.LinkOwnedPet(pet);
			}
		if (data["gods"] != null)
			foreach (JSONNode g in data["gods"].AsArray)
			{
				GodSerializedData god;
				string serial = g["serial"].Value;
				if (GodPetList.TryGetValue(serial, out god)) god.setupData(g);
				else GodPetList[serial] = god = new GodSerializedData(g);
				ServerSettingManager.SharedManager.LinkOwnedGod(god);
			}
		if (data["items"] != null)
			foreach (JSONNode i in data["items"].AsArray)
			{
				ItemData item;
				string id = i["item_id"].Value;
				if (itemDict.TryGetValue(id, out item)) item.ItemQTY = i["count"].AsInt;
				else itemDict[id] = new ItemData(i);
			}
		if (data["glyphs"] != null)
		{
			List<UserGlyph> glyphs = new List<UserGlyph>();
			foreach (JSONNode g in data["glyphs"].AsArray) glyphs.Add(new UserGlyph(g));
			InfoManagerOf<UserGlyph>.instance.Set(glyphs);
		}
		if (data["gems"] != null) GemsAmount = data["gems"].AsInt;
		if (data["coins"] != null) CoinsAmount = data["coins"].AsInt;
		if (data["spirit_point"] != null) SpiritPoint = data["spirit_point"].AsInt;
		if (data["god_spirit_point"] != null) GodSpiritPoint = data["god_spirit_point"].AsInt;
		if (data["leader_pet"] != null) leaderPetSerial = data["leader_pet"].Value;
		// the leader is the pet of that serial once the player holds it
		PetSerializedData_v2 leader;
		if (PetList.TryGetValue(leaderPetSerial ?? string.Empty, out leader)) LeaderPetData = leader;
		if (data["next_free_draw"] != null) NextFreeDraw = data["next_free_draw"].AsLong;
	}

	/// <summary>Marks the pets that stand in any team.</summary>
	public void MarkTeamPets()
	{
		foreach (PetSerializedData_v2 pet in PetList.Values) pet.IsTeamPet = false;
		foreach (PlayerBattleTeam team in battleTeams)
			foreach (PetSerializedData_v2 pet in team.PetList)
				if (pet != null) pet.IsTeamPet = true;
	}

	/// <summary>The pets of the PvP defence team as the server keeps them for others to see: a
	/// star-up of one of them sends the team again.</summary>
	public static void UploadPvpDefKizuna(string petId)
	{
		PlayerData me = MainGameController.RunningGame.playerInfo;
		if (me.battleTeams.Count <= me.localSetting.PVP_DEF_TeamID) return;
		PlayerBattleTeam team = me.battleTeams[me.localSetting.PVP_DEF_TeamID];
		if (!team.PetList.Exists(p => p != null && p.pet_id == petId)) return;
		System.Collections.Hashtable par = new System.Collections.Hashtable();
		par.Add("team_id", me.localSetting.PVP_DEF_TeamID + 1);
		par.Add("pet_team", team.PetList.ConvertAll(p => p.SerialId));
		APIRequester.Instance.SendAPIRequestWithResponse(new APIRequest(APIPath.UpdateTeam, NetworkHandler.HTTP_METHOD_POST, par), null, null, false);
	}

	/// <summary>Whether the player holds value of the asset (gems, coins, an item, spirit points); other kinds count as held.</summary>
	public bool HasEnoughAsset(RewardType type, string assetId, int value)
	{
		switch (type)
		{
			case RewardType.Gem: return GemsAmount >= value;
			case RewardType.Coin: return CoinsAmount >= value;
			case RewardType.SpiritPoint: return SpiritPoint >= value;
			case RewardType.GodSpiritPoint: return GodSpiritPoint >= value;
			case RewardType.Item:
				ItemData item;
				return itemDict.TryGetValue(assetId ?? string.Empty, out item) && item.ItemQTY >= value;
			default: return true;
		}
	}

	/// <summary>How many friends the player may have (grows with the level).</summary>
	public int FriendLimit;

	/// <summary>The player's records of the limited battles (key-locked, daily, capped), by battle id.</summary>
	public Dictionary<string, DataEventBattle> DataEventBattleList = new Dictionary<string, DataEventBattle>();

	/// <summary>Sweep tickets bought today (each costs more: ServerSettingManager.sweepPurchaseCost).</summary>
	public int SweepPurchaseCount;

	/// <summary>When each timed stage is open, by stage id.</summary>
	public Dictionary<string, Timeslot> stageTimeslots = new Dictionary<string, Timeslot>();

	/// <summary>True when the user's meta records the battle as played (won or not).</summary>
	public bool IsPlayedBattle(string battleId)
	{
		JSONNode record = MetaNode[PlayerMetaKey.COMPLETED_BATTLE];
		return record != null && record[battleId] != null;
	}

	/// <summary>Takes a spent asset off what the player holds (an item's count, gems, coins, AP).</summary>
	public void ReduceAsset(RewardType type, string assetId, int value)
	{
		switch (type)
		{
			case RewardType.Item:
				ItemData item;
				if (itemDict.TryGetValue(assetId, out item)) item.ItemQTY = System.Math.Max(0, item.ItemQTY - value);
				break;
			case RewardType.Gem: GemsAmount -= value; break;
			case RewardType.Coin: CoinsAmount -= value; break;
			case RewardType.AP: APAmount -= value; break;
		}
	}

	/// <summary>Reads what a battle call changed: the items and currencies (UpdatePlayerData), the AP and the sweep tickets bought.</summary>
	public void UpdateBattleAssets(JSONNode data)
	{
		UpdatePlayerData(data);
		if (data["ap"] != null) APAmount = data["ap"].AsInt;
		if (data["sweep_purchase_count"] != null) SweepPurchaseCount = data["sweep_purchase_count"].AsInt;
	}

	/// <summary>Takes the player's currencies from a profile or an answer that carries them ("gems"); absent ones stay.</summary>
	public void SyncAssets(JSONNode node)
	{
		if (node == null) return;
		if (node["gems"] != null) GemsAmount = node["gems"].AsInt;
		if (node["ap"] != null) APAmount = node["ap"].AsInt;
		if (node["guild_coin"] != null) GuildCoin = node["guild_coin"].AsInt;
		if (node["pvp_tower_point"] != null) PVPTowerPoint = node["pvp_tower_point"].AsInt;
		if (node["death_match_point"] != null) DeathMatchPoint = node["death_match_point"].AsInt;
	}

	/// <summary>The guild's coins and the PvP tower's points the player holds (shop currencies).</summary>
	public int GuildCoin;
	public int PVPTowerPoint;

	/// <summary>The player's record of the normal wheel (its coins buy in the wheel shop).</summary>
	public UserWheelData WheelRecord { get { return WheelEventHelper.GetUserRecord(WheelType.Normal); } }

	/// <summary>The player's sign-in records by sign-in event id ("99" the first week).</summary>
	public Dictionary<string, SignInRecord> signInRecord = new Dictionary<string, SignInRecord>();

	/// <summary>The record of the daily sign-in (the running sign-in event other than the first week's "99"); null when none.</summary>
	public SignInRecord playerDailySignInRecord
	{
		get
		{
			foreach (string id in ServerSettingManager.SharedManager.dict_AllSignInEventInfo.Keys)
			{
				SignInRecord record;
				if (id != "99" && signInRecord.TryGetValue(id, out record)) return record;
			}
			return null;
		}
	}

	/// <summary>True when a daily sign-in event (other than the first week's) runs today.</summary>
	public bool HasSignInToday()
	{
		foreach (string id in ServerSettingManager.SharedManager.dict_AllSignInEventInfo.Keys) if (id != "99") return true;
		return false;
	}

	/// <summary>The growing pack's claimed levels, one bit a level (as the server's reward_data_1/2).</summary>
	public uint allLevelMissionStatus1;
	public uint allLevelMissionStatus2;

	/// <summary>The player's claimed tiers of each pack-buyers' reward event, by event id.</summary>
	public Dictionary<int, GlobalRewardProgress> globalRewardProgress = new Dictionary<int, GlobalRewardProgress>();

	public PlayerData()
	{
	}

	/// <summary>Another player as the server sends one (an opponent); null gives an empty player.</summary>
	public PlayerData(JSONNode node)
	{
		if (node != null) SetPlayerInfo(node);
	}

	/// <summary>The player's arena standing.</summary>
	public PvPData PvPInfo = new PvPData();

	/// <summary>Challenge refills bought today (the next costs pvp_refill_cost_dict[count + 1]).</summary>
	public int m_PvPRefillCount;

	/// <summary>Honour (the arena's currency of the honour exchange) and death match points.</summary>
	public int HonorCrystalAmout;
	public int DeathMatchPoint;

	/// <summary>Reads another player's facts: {user_id, display_name, level, server_prefix, elo_score}.</summary>
	public void SetPlayerInfo(JSONNode node)
	{
		UserID = node["user_id"].Value;
		PlayerName = node["display_name"].Value;
		Level = node["level"].AsInt;
		ServerPrefix = node["server_prefix"].Value;
		if (node["elo_score"] != null) PvPInfo.ELOScore = node["elo_score"].AsFloat;
	}

	/// <summary>Reads the player's arena standing from the arena's answer ({me: {elo_score, challenge_remain, challenge_limit, honor}}).</summary>
	public void SetPvPInfo(JSONNode node)
	{
		JSONNode me = node["me"];
		PvPInfo.SetData(me);
		if (me["honor"] != null) HonorCrystalAmout = me["honor"].AsInt;
		if (node["gems"] != null) GemsAmount = node["gems"].AsInt;
	}

	/// <summary>Sets another player's pets from the server's list of whole pets (keyed by serial).</summary>
	public void SetPetList(JSONArray pets)
	{
		PetList.Clear();
		foreach (JSONNode p in pets)
		{
			PetSerializedData_v2 pet = new PetSerializedData_v2(p);
			PetList[pet.SerialId] = pet;
		}
	}

	/// <summary>Sets another player's gods from the server's list of whole gods (keyed by serial).</summary>
	public void SetGodPetList(JSONArray gods)
	{
		GodPetList.Clear();
		foreach (JSONNode g in gods)
		{
			GodSerializedData god = new GodSerializedData(g);
			GodPetList[god.SerialId] = god;
		}
	}

    /// <summary>The leader of the player's team (its icon shows beside the player's chat messages).</summary>
    public GameEngine_Pet.PetSerializedData_v2 LeaderPetData;

    /// <summary>The player's guild; null when the player is in none.</summary>
    public GuildData guildData;
}
