using System.Collections.Generic;
using System.Globalization;
using System;
using System.Collections;
using SimpleJSON;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The running game across scenes: the signed-in player and what the login loads for the menu.
/// Each loader keeps the server's answer as it came (the screens that read it turn it into their
/// own data).
/// </summary>
public partial class MainGameController : MonoBehaviour
{
    static MainGameController running;

    public static MainGameController RunningGame
    {
        get
        {
            if (running == null)
            {
                GameObject go = new GameObject("MainGameController");
                DontDestroyOnLoad(go);
                running = go.AddComponent<MainGameController>();
            }
            return running;
        }
    }

    public PlayerData playerInfo = new PlayerData();

    /// <summary>Set by the login: the main scene tells the server once that the login completed.</summary>
    public static bool shouldAPI_LoginComplete;
    public static bool _isInitingMainGameScene;
    public static bool apiIsFail;
    public static APIErrorCode apiErrorCode;
    public static string apiErrorMessage;

    // what the loaders keep
    public JSONNode battleBannerSetting;
    public JSONNode playerGuildData;
    public int pvpLastSeasonRank;
    public double pvpLastSeasonScore;
    public JSONNode questSettings;
    public JSONNode guildRaidSkillSetting;
    public JSONNode playerExploreData;
    public JSONNode eventShopSetting;
    public JSONNode userEventShopData;
    public JSONNode packageRecord;
    public JSONNode subscribeRecord;
    public JSONNode userPackageGrowthRecord;
    public JSONNode topupEventRecord;
    public JSONNode spendingEventRecord;
    public JSONNode singleConsumerEventRecord;
    public JSONNode eventQuestSetting;
    public JSONNode collectAndExchangeItemRecord;
    public JSONNode glyphData;
    public JSONNode expeditionRecord;

    /// <summary>
    /// Loads the player's game (profile, meta, running events); _isInitingMainGameScene is true
    /// until the answer came, apiIsFail tells a failure.
    /// </summary>
    public static void initMainGameScene()
    {
        _isInitingMainGameScene = true;
        apiIsFail = false;
        APIRequest req = new APIRequest(APIPath.InitGame, NetworkHandler.HTTP_METHOD_GET);
        req.dontShowError = true;
        APIRequester.Instance.SendAPIRequestWithResponse(req,
            (json) =>
            {
                RunningGame.playerInfo.SetProfile(json["user"]);
                CarnivalManager.instance.endTime = json["carnival"]["end_time"].AsLong;
                _isInitingMainGameScene = false;
            },
            (www, error) =>
            {
                apiIsFail = true;
                apiErrorCode = error.code;
                apiErrorMessage = error.message;
                _isInitingMainGameScene = false;
            });
    }

    static void Load(string path, Action<JSONNode> keep)
    {
        APIRequest.APICall(path, NetworkHandler.HTTP_METHOD_GET, new Hashtable(), keep);
    }

    public static void GetBattleBannerSetting() { Load(APIPath.GetBattleBannerSetting, (json) => RunningGame.battleBannerSetting = json); }
    public static void GetGuildData() { Load(APIPath.GetGuildData, (json) => RunningGame.playerGuildData = json); }
    public static void initQuestSettings() { Load(APIPath.GetQuestSetting, (json) => RunningGame.questSettings = json); }
    public static void GetGuilldRaidSkillSetting() { Load(APIPath.GetGuildRaidSkillSetting, (json) => RunningGame.guildRaidSkillSetting = json); }
    public static void GetPlayerExploreData() { Load(APIPath.GetPlayerExploreData, (json) => RunningGame.playerExploreData = json); }
    public static void GetEventShopSettings() { Load(APIPath.GetEventShopSetting, (json) => RunningGame.eventShopSetting = json); }
    public static void GetUserEventShopData() { Load(APIPath.GetUserEventShopData, (json) => RunningGame.userEventShopData = json); }
    public static void GetUserPackageRecord() { Load(APIPath.GetUserPackageRecord, (json) => RunningGame.packageRecord = json); }
    public static void GetUserSubscriptionRecord() { Load(APIPath.GetUserSubscriptionRecord, (json) => RunningGame.subscribeRecord = json); }
    public static void GetUserPackageGrowthRecord() { Load(APIPath.GetUserPackageGrowthRecord, (json) => RunningGame.userPackageGrowthRecord = json["user_package_growth_record"]); }
    public static void GetUserTopupEventRecord() { Load(APIPath.GetUserTopupEventRecord, (json) => RunningGame.topupEventRecord = json); }
    public static void GetUserSpendingEventRecord() { Load(APIPath.GetUserSpendingEventRecord, (json) => RunningGame.spendingEventRecord = json); }
    public static void GetUserSingleConsumerEventRecord() { Load(APIPath.GetUserSingleConsumerEventRecord, (json) => RunningGame.singleConsumerEventRecord = json); }
    public static void GetEventQuestSettings() { Load(APIPath.GetEventQuestSetting, (json) => RunningGame.eventQuestSetting = json); }
    public static void GetUseCollectAndExchangeItemEventRecord() { Load(APIPath.GetCollectAndExchangeItemRecord, (json) => RunningGame.collectAndExchangeItemRecord = json); }
    public static void GetUserGlyphData() { Load(APIPath.GetUserGlyphData, (json) => RunningGame.glyphData = json); }
    public static void GetExpeditionData() { Load(APIPath.GetExpeditionRecord, (json) => RunningGame.expeditionRecord = json["expedition_record"]); }

    public static void GetPlayerLastPvpData()
    {
        Load(APIPath.GetPlayerLastPvpData, (json) =>
        {
            RunningGame.pvpLastSeasonRank = json["rank"].AsInt;
            RunningGame.pvpLastSeasonScore = json["score"].AsDouble;
        });
    }

    /// <summary>Goes on to the menu: loads the main scene.</summary>
    public static void NextMenuScene()
    {
        SceneManager.LoadSceneAsync(GameSceneLevel.MainGameScene.ToString());
    }

	/// <summary>
	/// The player's package purchases by package id (as a string), one table per reset cycle of
	/// MallPackageSetting.PackageType: Normal and FristPurchase share packageNormal.
	/// </summary>
	public Dictionary<string, PurchasedPackage> packageNormal = new Dictionary<string, PurchasedPackage>();
	public Dictionary<string, PurchasedPackage> packageDaily = new Dictionary<string, PurchasedPackage>();
	public Dictionary<string, PurchasedPackage> packageWeekly = new Dictionary<string, PurchasedPackage>();
	public Dictionary<string, PurchasedPackage> packageMonthly = new Dictionary<string, PurchasedPackage>();

	/// <summary>
	/// The running top-up event (the welfare page's daily top-up): its setting and the player's
	/// record ("current_score": what was paid so far). Never null; empty when none runs.
	/// </summary>
	public WelfareEventData currentTopupEvent = new WelfareEventData();

	/// <summary>
	/// Counts a real-money purchase of that price in the single-consumer event's record: its
	/// "record" holds the number of purchases at each price ({"4.99":2}). Nothing when no such
	/// event runs (no record).
	/// </summary>
	public static void UpdateSingleSingleConsumerEventRecord(float price)
	{
		JSONNode record = RunningGame.singleConsumerEventRecord;
		if (record == null || record["record"] == null) return;
		string key = price.ToString(CultureInfo.InvariantCulture);
		record["record"][key].AsInt = record["record"][key].AsInt + 1;
	}
}
