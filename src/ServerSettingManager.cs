using System.Linq;
using SimpleJSON;
using GameEngine_Pet;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// What the server's system properties say: the server list and the announcements. Set to null
/// to read them again.
/// </summary>
public partial class ServerSettingManager
{
    public static ServerSettingManager sharedSettingManager;

    public static ServerSettingManager SharedManager
    {
        get
        {
            if (sharedSettingManager == null) sharedSettingManager = new ServerSettingManager();
            return sharedSettingManager;
        }
    }

    public Dictionary<int, ServerData> dict_AllAPIServer = new Dictionary<int, ServerData>();

    public string announcementLink;
    public string announcementEventLatestId;
    public string announcementImportantLatestId;
    public string announcementStatusLatestId;

    /// <summary>
    /// True when a kind of announcement has a newer id than the one last read (the announcement
    /// page keeps the read ids in the player prefs "AnnouncementRead_" + kind).
    /// </summary>
    public bool hasAnnouncementUpdate
    {
        get
        {
            return Unread("event", announcementEventLatestId)
                || Unread("important", announcementImportantLatestId)
                || Unread("status", announcementStatusLatestId);
        }
    }

    static bool Unread(string kind, string latestId)
    {
        return !string.IsNullOrEmpty(latestId) && PlayerPrefs.GetString("AnnouncementRead_" + kind) != latestId;
    }

	/// <summary>The mall's settings by id: gem offers, packages and subscriptions.</summary>
	public Dictionary<int, MallItemSetting> dict_MallItemSetting = new Dictionary<int, MallItemSetting>();
	public Dictionary<int, MallPackageSetting> dict_MallPackageSetting = new Dictionary<int, MallPackageSetting>();
	public Dictionary<int, MallSubscribeSetting> dict_MallSubscribeSetting = new Dictionary<int, MallSubscribeSetting>();

	/// <summary>The player level that unlocks the exploration (and its tutorial).</summary>
	public int exploreUnlockRank = 20;

	/// <summary>Action points come back APRegenUnit at a time, every APRegenTime seconds.</summary>
	public int APRegenUnit = 1;
	public int APRegenTime = 300;

	/// <summary>The gift code input shows in the settings (system property "show_gift_code").</summary>
	public bool showGiftCodeInput = true;

	/// <summary>The highest player level.</summary>
	public int maxRank = 99;

	/// <summary>How many battle missions there are in all (the profile's mission count is out of it).</summary>
	public int battleMission = 300;

	/// <summary>The name key (for Localization) of each battle, by battle id.</summary>
	public Dictionary<string, string> battleName = new Dictionary<string, string>();

	/// <summary>The rotating stores' settings, by store id.</summary>
	public Dictionary<string, StoreSetting> dict_StoreSetting = new Dictionary<string, StoreSetting>();

	/// <summary>What a star step of a rarity costs: pet fragments (PetSpiritNeeded) or god fragments (PetGodSpiritNeeded). Step -1 is the summon of a fragment-only kind.</summary>
	public class PetStarSetting
	{
		public int PetSpiritNeeded;
		public int PetGodSpiritNeeded;
	}

	/// <summary>Every pet kind by pet_id: the owned pet itself (a PetSerializedData_v2) once the player has one.</summary>
	public Dictionary<string, CharacterBaseInfo_v2> dict_AllPetBaseInfo = new Dictionary<string, CharacterBaseInfo_v2>();
	/// <summary>Every god kind by pet_id: the owned god itself once the player has one.</summary>
	public Dictionary<string, GodBaseInfo> dict_AllGodBaseInfo = new Dictionary<string, GodBaseInfo>();
	/// <summary>Fragments each star step costs, by rarity then star id.</summary>
	public Dictionary<Rarity, Dictionary<int, PetStarSetting>> dict_AllPetRaritySettings = new Dictionary<Rarity, Dictionary<int, PetStarSetting>>();
	/// <summary>The draw machines by machine id.</summary>
	public Dictionary<int, DataDrawMachine> dict_GachaSettings = new Dictionary<int, DataDrawMachine>();
	/// <summary>Every item's kind (name, icon, type) by item id (the pet setting's "items").</summary>
	public Dictionary<string, ItemData> dict_AllItemBaseInfo = new Dictionary<string, ItemData>();
	/// <summary>The rewards a choose-a-reward item offers, by item id.</summary>
	public Dictionary<string, List<RewardData>> dict_SelectBoxSetting = new Dictionary<string, List<RewardData>>();
	/// <summary>Spirit points one fragment of a rarity recycles to: summoned kinds and event kinds.</summary>
	public Dictionary<Rarity, int> dict_SummonPetSpiritRecycle = new Dictionary<Rarity, int>();
	public Dictionary<Rarity, int> dict_EventPetSpiritRecycle = new Dictionary<Rarity, int>();
	/// <summary>The guild's buildings and what they add to pets, by building key.</summary>
	public Dictionary<string, GuildBuildingItem> dict_GuildBuildingsInfo = new Dictionary<string, GuildBuildingItem>();
	/// <summary>The skills by skill id as the skill setting lists them.</summary>
	public Dictionary<string, JSONNode> dict_SkillSetting = new Dictionary<string, JSONNode>();

	public int pet_star_limit = 6;
	public int god_star_limit = 6;
	public int pet_quality_limit = 5;
	/// <summary>How many of an item one multi-use takes at most (AP items: apItemUseLimit).</summary>
	public int itemUseLimit = 10;
	public int apItemUseLimit = 5;
	public int pvpTowerBattleTeamPetMinCount = 3;

	/// <summary>
	/// Reads the pet setting: "pets"/"gods" (kinds), "rarity" ({rarity: {star: {pet, god}}}),
	/// "draw_machines", "select_box" ({item_id: [reward..]}), "recycle" ({"summon": {rarity: pts},
	/// "event": {..}}), "skills", "guild_buildings", "limits", "quality" ({id: [item..]}), "items" (the item kinds by item id),
	/// "glyphs" (the glyph kinds).
	/// </summary>
	public void SetPetSetting(JSONNode s)
	{
		if (s["items"] != null)
		{
			dict_AllItemBaseInfo.Clear();
			// the item kinds by item id
			foreach (KeyValuePair<string, JSONNode> i in s["items"].JSONDict)
			{
				ItemData item = new ItemData(i.Value);
				item.Item_id = i.Key;
				dict_AllItemBaseInfo[i.Key] = item;
			}
		}
		dict_AllPetBaseInfo.Clear();
		foreach (JSONNode p in s["pets"].AsArray) dict_AllPetBaseInfo[p["pet_id"].Value] = new CharacterBaseInfo_v2(p);
		dict_AllGodBaseInfo.Clear();
		foreach (JSONNode g in s["gods"].AsArray) dict_AllGodBaseInfo[g["pet_id"].Value] = new GodBaseInfo(g);
		dict_AllPetRaritySettings.Clear();
		foreach (KeyValuePair<string, JSONNode> r in s["rarity"].JSONDict)
		{
			Dictionary<int, PetStarSetting> steps = new Dictionary<int, PetStarSetting>();
			foreach (KeyValuePair<string, JSONNode> st in r.Value.JSONDict)
				steps[int.Parse(st.Key)] = new PetStarSetting { PetSpiritNeeded = st.Value["pet"].AsInt, PetGodSpiritNeeded = st.Value["god"].AsInt };
			dict_AllPetRaritySettings[(Rarity)int.Parse(r.Key)] = steps;
		}
		dict_GachaSettings.Clear();
		foreach (JSONNode m in s["draw_machines"].AsArray)
		{
			DataDrawMachine machine = new DataDrawMachine(m);
			dict_GachaSettings[machine.MachineID] = machine;
		}
		dict_SelectBoxSetting.Clear();
		foreach (KeyValuePair<string, JSONNode> b in s["select_box"].JSONDict)
		{
			List<RewardData> options = new List<RewardData>();
			foreach (JSONNode r in b.Value.AsArray) options.Add(new RewardData(r));
			dict_SelectBoxSetting[b.Key] = options;
		}
		ReadRecycle(s["recycle"]["summon"], dict_SummonPetSpiritRecycle);
		ReadRecycle(s["recycle"]["event"], dict_EventPetSpiritRecycle);
		dict_SkillSetting.Clear();
		foreach (JSONNode k in s["skills"].AsArray) dict_SkillSetting[k["skill_id"].Value] = k;
		dict_GuildBuildingsInfo.Clear();
		foreach (KeyValuePair<string, JSONNode> b in s["guild_buildings"].JSONDict) dict_GuildBuildingsInfo[b.Key] = new GuildBuildingItem(b.Value);
		ServerSetingDefaultValue.PetQualityDataMapping.Clear();
		foreach (KeyValuePair<string, JSONNode> q in s["quality"].JSONDict)
		{
			PetQualityData data = new PetQualityData(int.Parse(q.Key));
			foreach (JSONNode i in q.Value["items"].AsArray) data.MaterialList.Add(new ItemData(i));
			ServerSetingDefaultValue.PetQualityDataMapping[data.Id] = data;
			ServerSetingDefaultValue.QualityRequirement[data.Id] = new int[] { q.Value["coins"].AsInt };
		}
		KizunaManager.Set(s["kizuna"]);
		List<PetGlyphSetting> glyphSettings = new List<PetGlyphSetting>();
		foreach (JSONNode g in s["glyph_sets"].AsArray) glyphSettings.Add(new PetGlyphSetting(g));
		InfoManagerOf<PetGlyphSetting>.instance.Set(glyphSettings);
		InfoManagerOf<GlyphInfo>.instance.Set(s["glyphs"].AsArray.Childs.Select(g => new GlyphInfo(g)));
		JSONNode limits = s["limits"];
		if (limits["pet_star"] != null) pet_star_limit = limits["pet_star"].AsInt;
		if (limits["god_star"] != null) god_star_limit = limits["god_star"].AsInt;
		if (limits["pet_quality"] != null) pet_quality_limit = limits["pet_quality"].AsInt;
		if (limits["item_use"] != null) itemUseLimit = limits["item_use"].AsInt;
		if (limits["ap_item_use"] != null) apItemUseLimit = limits["ap_item_use"].AsInt;
		if (limits["pvp_tower_team_min"] != null) pvpTowerBattleTeamPetMinCount = limits["pvp_tower_team_min"].AsInt;
	}

	static void ReadRecycle(JSONNode node, Dictionary<Rarity, int> into)
	{
		into.Clear();
		if (node == null) return;
		foreach (KeyValuePair<string, JSONNode> r in node.JSONDict) into[(Rarity)int.Parse(r.Key)] = r.Value.AsInt;
	}

	/// <summary>Makes the owned pet the entry of its kind (keeping the kind's name, rarity and clans when the pet lacks them).</summary>
	public void LinkOwnedPet(PetSerializedData_v2 pet)
	{
		CharacterBaseInfo_v2 kind;
		if (dict_AllPetBaseInfo.TryGetValue(pet.pet_id, out kind) && kind != pet) CopyKind(kind, pet);
		dict_AllPetBaseInfo[pet.pet_id] = pet;
	}

	public void LinkOwnedGod(GodSerializedData god)
	{
		GodBaseInfo kind;
		if (dict_AllGodBaseInfo.TryGetValue(god.pet_id, out kind) && kind != god) CopyKind(kind, god);
		dict_AllGodBaseInfo[god.pet_id] = god;
	}

	static void CopyKind(CharacterBaseInfo_v2 kind, CharacterBaseInfo_v2 owned)
	{
		if (string.IsNullOrEmpty(owned.Name)) owned.Name = kind.Name;
		if (owned.PropertyList.Count == 0) owned.PropertyList.AddRange(kind.PropertyList);
		if (owned.ClanList.Count == 0) owned.ClanList.AddRange(kind.ClanList);
	}

	/// <summary>The player's glyphs by serial.</summary>
	public InfoManagerOf<UserGlyph> userGlyphManager { get { return InfoManagerOf<UserGlyph>.instance; } }

	/// <summary>The last chapter of the story (0: no limit); the chapter map offers no page past it.</summary>
	public int finalChapterId;

	/// <summary>What each progression (VIP) level allows, by level.</summary>
	public Dictionary<int, ProgressionSetting> dict_ProgressionSetting = new Dictionary<int, ProgressionSetting>();

	/// <summary>Seconds an expedition takes for each AP it spends.</summary>
	public int expeditionTimePerAP = 6;

	/// <summary>
	/// Reads the system config, kept as the settings' sys_config: "battle_mission_setting" (each battle
	/// mission's description by mission id), "progression_setting" (what each progression level allows)
	/// and "expedition_time_per_ap".
	/// </summary>
	public void SetSysConfig(JSONNode json)
	{
		Config.CurrentSetting[ConfigKey.kSysConfig] = json;
		dict_ProgressionSetting.Clear();
		foreach (JSONNode p in json["progression_setting"].AsArray) dict_ProgressionSetting[p["level"].AsInt] = new ProgressionSetting(p);
		if (json["expedition_time_per_ap"] != null) expeditionTimePerAP = json["expedition_time_per_ap"].AsInt;
	}

	/// <summary>Sweep tickets one purchase brings, and its gem price by the purchases made today (the n-th purchase costs sweepPurchaseCost[n]).</summary>
	public int sweepPurchaseValue = 10;
	public List<int> sweepPurchaseCost = new List<int>();

	/// <summary>What each event shop stage (chapter 998) sells, by stage id.</summary>
	public Dictionary<string, JSONNode> dict_EventShopContentSetting = new Dictionary<string, JSONNode>();

	/// <summary>The guild raid's battles as the server gave them last.</summary>
	public JSONNode guildRaidNode;

	/// <summary>What the stores sell, by store item id.</summary>
	public Dictionary<string, StoreItemSetting> dict_StoreItemSetting = new Dictionary<string, StoreItemSetting>();
	/// <summary>A store item's amount, limit and discount in each pool: [pool id][store item id].</summary>
	public Dictionary<string, Dictionary<string, StoreItemDiscountSetting>> dict_StoreDiscountSetting = new Dictionary<string, Dictionary<string, StoreItemDiscountSetting>>();
	/// <summary>The event currencies by id.</summary>
	public Dictionary<string, GameCurrencySetting> dict_GameCurrencySetting = new Dictionary<string, GameCurrencySetting>();
	/// <summary>The ids (as strings) of the gem offers the player bought once; until then an offer shows its first-purchase bonus.</summary>
	public List<string> firstPurchaseGemRecord = new List<string>();
	/// <summary>Whether the shop pages show the add-on banner.</summary>
	public bool showAddonBanner;

	/// <summary>
	/// Reads the shop's settings answer: "mall" {"items","packages","subscriptions"}, "stores",
	/// "store_items", "store_discounts", "currencies" (lists of settings), "first_purchase_gem_record"
	/// (the ids bought) and "show_addon_banner". Each table is replaced.
	/// </summary>
	public void SetShopSetting(JSONNode json)
	{
		dict_MallItemSetting.Clear();
		foreach (JSONNode n in json["mall"]["items"].Childs) dict_MallItemSetting[n["id"].AsInt] = new MallItemSetting(n);
		dict_MallPackageSetting.Clear();
		foreach (JSONNode n in json["mall"]["packages"].Childs) dict_MallPackageSetting[n["id"].AsInt] = new MallPackageSetting(n);
		dict_MallSubscribeSetting.Clear();
		foreach (JSONNode n in json["mall"]["subscriptions"].Childs) dict_MallSubscribeSetting[n["id"].AsInt] = new MallSubscribeSetting(n);

		dict_StoreSetting.Clear();
		foreach (JSONNode n in json["stores"].Childs)
		{
			StoreSetting s = new StoreSetting(n);
			s.expireTime = n["expire_time"].AsLong;
			dict_StoreSetting[s.storeID.ToString()] = s;
		}
		dict_StoreItemSetting.Clear();
		foreach (JSONNode n in json["store_items"].Childs) dict_StoreItemSetting[n["id"].Value] = new StoreItemSetting(n);
		dict_StoreDiscountSetting.Clear();
		foreach (JSONNode n in json["store_discounts"].Childs)
		{
			StoreItemDiscountSetting d = new StoreItemDiscountSetting(n);
			if (!dict_StoreDiscountSetting.ContainsKey(d.poolID)) dict_StoreDiscountSetting[d.poolID] = new Dictionary<string, StoreItemDiscountSetting>();
			dict_StoreDiscountSetting[d.poolID][d.storeItemID] = d;
		}
		dict_GameCurrencySetting.Clear();
		foreach (JSONNode n in json["currencies"].Childs) dict_GameCurrencySetting[n["id"].Value] = new GameCurrencySetting(n);

		firstPurchaseGemRecord.Clear();
		foreach (JSONNode n in json["first_purchase_gem_record"].Childs) firstPurchaseGemRecord.Add(n.Value);
		showAddonBanner = json["show_addon_banner"].AsBool;
	}

	/// <summary>The sign-in events by id ("99" the first week).</summary>
	public Dictionary<string, SignInEventData> dict_AllSignInEventInfo = new Dictionary<string, SignInEventData>();
	/// <summary>The quests of the quest events: event id, then quest id.</summary>
	public Dictionary<string, Dictionary<string, EventQuestSetting>> dict_EventQuestSettings = new Dictionary<string, Dictionary<string, EventQuestSetting>>();
	/// <summary>The item exchange events by id.</summary>
	public Dictionary<int, ExchangeItemSetting> dict_AllExchangeItemSettings = new Dictionary<int, ExchangeItemSetting>();
	/// <summary>The online-time reward events by id.</summary>
	public Dictionary<string, OnlineRewardEventSetting> dict_OnlineRewardEventSetting = new Dictionary<string, OnlineRewardEventSetting>();

	/// <summary>
	/// The player's online-time status as the settings brought it (the main page hands it to
	/// OnlineRewardManager.SetOnlineDuration when it starts; the settings do so when it is up).
	/// </summary>
	public OnlineEventStatus[] onlineEventStatus = new OnlineEventStatus[0];

	/// <summary>
	/// Takes the welfare settings and the player's records of them (the answer of
	/// MainGameController.GetWelfareSettings): sign-in events and records, the reward settings
	/// (growing pack), pack buyers' reward events and progress, exchange events, online-time
	/// events and status, and wheel events.
	/// </summary>
	public void SetWelfareSettings(JSONNode json)
	{
		PlayerData player = MainGameController.RunningGame.playerInfo;

		dict_AllSignInEventInfo = new Dictionary<string, SignInEventData>();
		foreach (JSONNode n in json["sign_in_event"].AsArray) dict_AllSignInEventInfo[n["id"].Value] = new SignInEventData(n);
		player.signInRecord = new Dictionary<string, SignInRecord>();
		foreach (KeyValuePair<string, JSONNode> pair in json["sign_in_record"].JSONDict) player.signInRecord[pair.Key] = new SignInRecord(pair.Value);

		if (json["reward_setting"] != null) Config.CurrentSetting[ConfigKey.kRewardSetting] = json["reward_setting"];

		InfoManagerOf<GlobalRewardSetting>.instance.Set(json["global_reward_setting"].AsArray.Childs.Select(n => new GlobalRewardSetting(n)));
		player.globalRewardProgress = json["global_reward_progress"].AsArray.Childs.Select(n => new GlobalRewardProgress(n)).ToDictionary(p => p.eventId);

		dict_AllExchangeItemSettings = new Dictionary<int, ExchangeItemSetting>();
		foreach (JSONNode n in json["exchange_item_setting"].AsArray) dict_AllExchangeItemSettings[n["id"].AsInt] = new ExchangeItemSetting(n);

		dict_OnlineRewardEventSetting = json["online_reward_event"].AsArray.Childs.Select(n => new OnlineRewardEventSetting(n)).ToDictionary(e => e.event_id);
		onlineEventStatus = json["online_status"].AsArray.Childs.Select(n => new OnlineEventStatus(n)).ToArray();
		if (MainPageController.instance != null) OnlineRewardManager.instance.SetOnlineDuration(onlineEventStatus);

		WheelEventManager.Instance.events = json["wheel_event"].AsArray.Childs.Select(n => new WheelEventSetting(n)).ToList();
	}

	// the arena: free refreshes a day, then refreshes cost pvp_refresh_gem_cost doubling up to
	// pvp_refresh_cap steps; refills cost pvp_refill_cost_dict["1"], ["2"]...; the challenge cooldown in seconds
	public int pvp_refresh_opponent_limit = 3;
	public int pvp_refresh_gem_cost = 10;
	public int pvp_refresh_cap = 4;
	public Dictionary<string, int> pvp_refill_cost_dict = new Dictionary<string, int> { { "1", 50 }, { "2", 100 }, { "3", 200 } };
	public int pvp_challenge_cooldown = 600;

	// the tower: the levels that unlock it and its hard mode, the energy one battle takes, the pool's
	// minimum, the gem price of each reset of a day, the gem price of each card draw after a win
	public int pvpTowerNormalUnlockLevel = 10;
	public int pvpTowerHardUnlockLevel = 30;
	public int pvpTowerPetActionCost = 1;
	public int pvpTowerPetPoolMinCount = 3;
	public int[] pvpTowerResetCost = { 0, 50, 100 };
	public int[] pvpTowerCardDrawCost = { 0, 20, 50, 100 };

	// the death match: the level that unlocks it, its shop's items (by gift id)
	public int deathMatchUnlockLevel = 10;
	public Dictionary<string, ShopItemData> dict_DeathMatchShopSetting = new Dictionary<string, ShopItemData>();

}
