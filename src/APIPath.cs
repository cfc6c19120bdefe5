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
}
