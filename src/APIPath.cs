using System;

/// <summary>
/// Where the game's server is and the paths of its API. The version server's address comes from
/// the setting GAME_SERVER_URL (set by the host); the version check answers the system-property
/// address, and the server chosen in the server list gives the address of every other call
/// (APIRequester). A path that is not a whole URL is joined to that address.
/// </summary>
public static partial class APIPath
{
    public const string ServerUrlSetting = "GAME_SERVER_URL";

    static string ServerUrl
    {
        get
        {
            string url = Environment.GetEnvironmentVariable(ServerUrlSetting);
            if (string.IsNullOrEmpty(url)) throw new InvalidOperationException(ServerUrlSetting + " is not set");
            return url.TrimEnd('/');
        }
    }

    /// <summary>The scheme of the version server, "http://".</summary>
    public static string API_PROTO
    {
        get
        {
            int i = ServerUrl.IndexOf("://", StringComparison.Ordinal);
            return i < 0 ? "http://" : ServerUrl.Substring(0, i + 3);
        }
    }

    /// <summary>The host (and port) of the version server.</summary>
    public static string VERSION_DOMAIN
    {
        get
        {
            int i = ServerUrl.IndexOf("://", StringComparison.Ordinal);
            return i < 0 ? ServerUrl : ServerUrl.Substring(i + 3);
        }
    }

    static string sysProperty;

    /// <summary>Address of the system-property server, as the version check answered it.</summary>
    public static string API_SYS_PROPERTY
    {
        get { return sysProperty ?? ServerUrl + "/sys/"; }
        set { sysProperty = value; }
    }

    public static string SystemProperty { get { return API_SYS_PROPERTY + "system/property"; } }

    // account (before a server is chosen)
    public const string CheckAccountCreate = "account/check";
    public const string RegisterGameAccount = "account/create";
    public const string LoginGameAccount = "account/login";
    public const string GetAccountLeaderPets = "account/leader_pets";

    // character on the chosen server
    public const string CheckUesrCreate = "user/check";
    public const string RegisterUser = "user/register";
    public const string LoginUser = "user/login";
    public const string InitGame = "user/init_game";

    // assets
    public const string AssetList = "asset/list";

    // logs
    [Obsolete]
    public const string ClientLog = "log/client";
    public const string GuideLog = "log/guide";

    // what the profile load fetches after the login
    public const string GetBattleBannerSetting = "setting/battle_banner";
    public const string GetGuildData = "guild/user";
    public const string GetPlayerLastPvpData = "pvp/last_season";
    public const string GetQuestSetting = "setting/quest";
    public const string GetGuildRaidSkillSetting = "setting/guild_raid_skill";
    public const string GetPlayerExploreData = "explore/user";
    public const string GetEventShopSetting = "setting/event_shop";
    public const string GetUserEventShopData = "event_shop/user";
    public const string GetUserPackageRecord = "package/record";
    public const string GetUserSubscriptionRecord = "subscription/record";
    public const string GetUserPackageGrowthRecord = "package/growth_record";
    public const string GetUserTopupEventRecord = "event/topup_record";
    public const string GetUserSpendingEventRecord = "event/spending_record";
    public const string GetUserSingleConsumerEventRecord = "event/single_consumer_record";
    public const string GetEventQuestSetting = "setting/event_quest";
    public const string GetCollectAndExchangeItemRecord = "exchange/getUserRecord";
    public const string GetDeathMatchSeasonInfo = "death_match/season";
    public const string GetUserGlyphData = "glyph/user";
    public const string GetConsecutiveEventProgress = "consecutive_event/progress";
    public const string GetExpeditionRecord = "expedition/record";
    public const string GetCarnivalPurchaseRecord = "carnival/purchase_record";

	// real-money purchases: open an order, then collect it once paid or cancel it
	public const string PurchaseGem = "mall/purchase_gem";
	public const string PurchasePackage = "mall/purchase_package";
	public const string PurchaseSubscribe = "mall/purchase_subscribe";
	public const string CollectTransaction = "transaction/collect";
	public const string CancelTransaction = "transaction/cancel";

    // where each reward can be earned (the redirect data)
    public const string GetRederictData = "setting/item_source";

    // guild chat room
    public const string GuildChatRoom_SendMessage = "guild/chat/send";

    // what the API load test (Bob_ServerTestWork) offers besides the login's paths
    public const string PVP_Init = "pvp/init";
    public const string GetGuildDetail = "guild/detail";
    public const string GetNewMails = "mail/new";
    public const string GetTopupEventSettings = "setting/topup_event";

	public const string UpdateUserMeta = "user/update_meta";
	public const string UpdatePushNotification = "user/push_token";
	public const string LoginComplete = "user/login_complete";
	public const string CalimGift = "user/gift_code";
	public const string ClaimMail = "mail/claim";
	public const string AddedFdList = "friend/added_list";
	public const string GuildBuildingDetail = "guild/building_detail";

	public const string GetBattleFriends = "friend/battle_list";
	public const string ChangeNickname = "user/rename";
	public const string GetUserProgressionRecord = "user/progression_record";

	// a battle's end, by kind of battle (the body carries battle_log_id, win and the action log)
	public const string BattleEnd = "battle/end";
	public const string CoopBattleEnd = "coop/battle_end";
	public const string PVP_BattleEnd = "pvp/battle_end";
	public const string PVPTower_BattleEnd = "pvp_tower/battle_end";
	/// <summary>Keeps one record of the player's game (key, value): max_combo, highest_dmg.</summary>
	public const string UpdateGameMeta = "user/update_game_meta";

	// pets: the setting and the player's pets, gods, items and teams
	public const string GetPetSetting = "setting/pet";
	/// <summary>The system config (battle missions, progression levels, expedition time), kept as the settings' sys_config.</summary>
	public const string GetSysConfig = "setting/sys_config";
	public const string GetUserPetData = "pet/user";
	public const string SummonPet = "pet/summon";
	public const string PetStarUp = "pet/star_up";
	public const string PetLevelUp = "pet/level_up";
	public const string PetQualityUp = "pet/quality_up";
	public const string UseItem = "item/use";
	public const string UpdateTeam = "team/update";
	public const string UpdateGodTeam = "team/update_god";
	public const string RecyclePetSpirit = "spirit/recycle_pet";
	public const string RecycleGodSpirit = "spirit/recycle_god";
	// the spirit shops ("type" pet or god): their goods, a purchase with the spirit points
	public const string SpiritShop = "spirit/shop";
	public const string SpiritShopPurchase = "spirit/shop_purchase";
	public const string SetLeaderPet = "pet/set_leader";

	// the chapter map and its stages (the id goes in the query)
	public const string Chapter = "chapter/info?chapter_id=%CHAPTER_ID%";
	public const string Stage = "stage/info?stage_id=%STAGE_ID%";
	public const string GetBattleObj = "battle/info";
	public const string UnlockBattle = "battle/unlock";
	public const string BattleRaid = "battle/raid";
	public const string PurchaseSweepTicket = "battle/purchase_sweep_ticket";
	// expeditions (their record is GetExpeditionRecord)
	public const string StartExpedition = "expedition/start";
	public const string ClaimExpedition = "expedition/claim";
	// the guild raid's battles
	public const string GetGuildBossBattle = "guild/boss_battle";

	/// <summary>The shop's settings: the mall (gem offers, packages, subscriptions), the rotating stores, the event currencies.</summary>
	public const string GetShopSetting = "setting/shop";
	public const string CollectSubscriptionReward = "subscription/collect";
	public const string GetStoreData = "store/data";
	public const string StorePurchaseItem = "store/purchase";
	public const string StoreRefreshItem = "store/refresh";
	public const string GetCarnivalSetting = "carnival/setting";
	public const string CarnivalPurchase = "carnival/purchase";

	// welfare: settings and records, first-week sign-in, pack buyers' rewards, exchange
	public const string GetWelfareSetting = "setting/welfare";
	public const string SiginGetReward = "sign_in/get_reward";
	public const string GetGlobalRewardCount = "global_reward/count";
	public const string ClaimGlobalReward = "global_reward/claim";
	public const string ExchangeItem = "exchange/exchangeItem";
	// quest events (seven-day mission) and the consecutive (daily top-up) event
	public const string GetEventQuestData = "event_quest/data";
	public const string ClaimEventQuest = "event_quest/claim";
	public const string ClaimConsecutiveQuest = "consecutive_event/claim";
	// wheel of fortune
	public const string WheelPurchaseRecrod = "wheel/purchase_record";
	public const string QueryUserWheelRecord = "wheel/user_record";
	public const string PurchaseWheelToken = "wheel/purchase_token";
	public const string SpinWheel = "wheel/spin";

	// the arena (PVP_Init = "pvp/init" is the tools helper's)
	public const string PVP_OpponentList = "pvp/opponent_list";
	public const string PVP_RefreshOpponent = "pvp/refresh_opponent";
	public const string PVP_Refill = "pvp/refill";
	public const string PVP_CDReduce = "pvp/cd_reduce";
	public const string PVP_battle_record = "pvp/battle_record";
	public const string PVP_BattleStart = "pvp/battle_start";
	public const string PVP_SeasonReward = "pvp/season_reward";
	public const string PVP_GiftList = "pvp/gift_list";
	public const string PVP_purchase_gift = "pvp/purchase_gift";

	// the tower
	public const string PVPTower_GetDetail = "pvp_tower/detail";
	public const string PVPTower_InitTower = "pvp_tower/init";
	public const string PVPTower_ResetBattle = "pvp_tower/reset";
	public const string PVPTower_CardDraw = "pvp_tower/card_draw";
	public const string PVPTower_ShopList = "pvp_tower/shop";
	public const string PVPTower_ShopPurchase = "pvp_tower/shop_purchase";

	// the death match
	public const string DeathMatchInfo = "death_match/info";
	public const string DeathMatchRankingList = "death_match/ranking";
	public const string DeathMatchRankingPlayerDetail = "death_match/player_detail";
	public const string DeathMatchRankingFinalsPlayerDetail = "death_match/finals_player_detail";
	public const string DeathMatchRecordDetail = "death_match/record_detail";
	public const string DeathMatchChallenge = "death_match/challenge";
	public const string GetDeathMatchShopData = "death_match/shop";
	public const string DeathMatchShopPurchaseItem = "death_match/shop_purchase";

    public const string CoopBattleList = "coop/battle_list";
    public const string GuildChatRoom_GetMessage = "guild/chat/list";
}
