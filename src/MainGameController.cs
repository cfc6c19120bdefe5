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
    public UserEventShopData userEventShopData = new UserEventShopData();
    public JSONNode packageRecord;
    /// <summary>The player's subscriptions by subscription id (as a string).</summary>
    public Dictionary<string, SubscribeRecord> subscribeRecord = new Dictionary<string, SubscribeRecord>();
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
                LoadProfileSettings();
            },
            (www, error) =>
            {
                apiIsFail = true;
                apiErrorCode = error.code;
                apiErrorMessage = error.message;
                _isInitingMainGameScene = false;
            });
    }

    // What the profile load needs beside the profile, one after the other: the welfare settings, the pet
    // setting, the player's pets, then the system config; the load ends with the last of them (or with the
    // first that fails).
    static void LoadProfileSettings()
    {
        // the routes ("where to get it") start loading with the profile: the pages read them at their first look
        _ = RedirectSetting.SharedSetting;
        LoadForProfile(APIPath.GetWelfareSetting, (welfare) =>
        {
            ServerSettingManager.SharedManager.SetWelfareSettings(welfare);
            LoadForProfile(APIPath.GetPetSetting, (pet) =>
            {
                ServerSettingManager.SharedManager.SetPetSetting(pet);
                LoadForProfile(APIPath.GetUserPetData, (pets) =>
                {
                    RunningGame.playerInfo.SetPetData(pets);
                    LoadForProfile(APIPath.GetSysConfig, (sys) =>
                    {
                        ServerSettingManager.SharedManager.SetSysConfig(sys);
                        _isInitingMainGameScene = false;
                    });
                });
            });
        });
    }

    static void LoadForProfile(string path, Action<JSONNode> then)
    {
        APIRequest req = new APIRequest(path, NetworkHandler.HTTP_METHOD_GET);
        req.dontShowError = true;
        APIRequester.Instance.SendAPIRequestWithResponse(req, (json) => then(json), (www, error) =>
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
    /// <summary>The player's guild (null "guild": none), kept as the server's node and as the player's guild.</summary>
    public static void GetGuildData()
    {
        Load(APIPath.GetGuildData, (json) => RunningGame.playerInfo.guildData = RunningGame.playerGuildData = json);
    }
    public static void initQuestSettings() { Load(APIPath.GetQuestSetting, (json) => RunningGame.questSettings = json); }
    public static void GetGuilldRaidSkillSetting() { Load(APIPath.GetGuildRaidSkillSetting, (json) => RunningGame.guildRaidSkillSetting = json); }
    public static void GetPlayerExploreData() { Load(APIPath.GetPlayerExploreData, (json) => RunningGame.playerExploreData = json); }
    public static void GetEventShopSettings() { Load(APIPath.GetEventShopSetting, (json) => RunningGame.eventShopSetting = json); }
    public static void GetUserEventShopData() { Load(APIPath.GetUserEventShopData, (json) => RunningGame.userEventShopData = new UserEventShopData(json)); }
    /// <summary>Loads the shop's settings and the package records (read against the mall's packages).</summary>
    public static void GetUserPackageRecord() { GetShopSetting(); Load(APIPath.GetUserPackageRecord, GetUserPackageRecordCallBack); }
    public static void GetUserSubscriptionRecord() { Load(APIPath.GetUserSubscriptionRecord, GetUserSubscriptionRecordCallBack); }
    public static void GetUserPackageGrowthRecord() { Load(APIPath.GetUserPackageGrowthRecord, (json) => RunningGame.userPackageGrowthRecord = json["user_package_growth_record"]); }
    public static void GetUserTopupEventRecord() { Load(APIPath.GetUserTopupEventRecord, (json) => RunningGame.topupEventRecord = json); }
    public static void GetUserSpendingEventRecord() { Load(APIPath.GetUserSpendingEventRecord, (json) => RunningGame.spendingEventRecord = json); }
    public static void GetUserSingleConsumerEventRecord() { Load(APIPath.GetUserSingleConsumerEventRecord, (json) => RunningGame.singleConsumerEventRecord = json); }
    public static void GetEventQuestSettings() { Load(APIPath.GetEventQuestSetting, (json) => RunningGame.eventQuestSetting = json); }
    public static void GetUseCollectAndExchangeItemEventRecord() { Load(APIPath.GetCollectAndExchangeItemRecord, (json) => RunningGame.collectAndExchangeItemRecord = json); }
    /// <summary>Loads the player's glyphs ({"glyphs": [..]}) into the glyph manager.</summary>
    public static void GetUserGlyphData() { Load(APIPath.GetUserGlyphData, (json) => { RunningGame.glyphData = json; RunningGame.playerInfo.UpdatePlayerData(json); }); }
    /// <summary>Loads the running expedition's record (the player's ExpeditionRecord).</summary>
    public static void GetExpeditionData()
    {
        Load(APIPath.GetExpeditionRecord, (json) =>
        {
            RunningGame.expeditionRecord = json["expedition_record"];
            RunningGame.playerInfo.ExpeditionRecord = new ExpeditionData(json["expedition_record"]);
        });
    }

    public static void GetPlayerLastPvpData()
    {
        Load(APIPath.GetPlayerLastPvpData, (json) =>
        {
            RunningGame.pvpLastSeasonRank = json["rank"].AsInt;
            RunningGame.pvpLastSeasonScore = json["score"].AsDouble;
        });
    }

    /// <summary>Goes on to the menu: loads the main scene, or the tutorial's map for a player who has not finished the user guide.</summary>
    public static void NextMenuScene()
    {
        SceneManager.LoadSceneAsync((RunningGame.playerInfo.IsUserGuideFinished() ? GameSceneLevel.MainGameScene : GameSceneLevel.MainGame_UserGuideScene).ToString());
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

	/// <summary>The main scene's page manager (null outside the main scene).</summary>
	public PagesManager pageManager { get; set; }

	/// <summary>The systems still locked for the player (GameSystemBlocker.checkSystemIsBlock).</summary>
	public Dictionary<GameSystemBlocker.BlockedSystemType, BlockSysGuide> dict_blockSysGuide = new Dictionary<GameSystemBlocker.BlockedSystemType, BlockSysGuide>();

	/// <summary>The battle-gated systems locked at the first check of this login (null until then).</summary>
	public Dictionary<GameSystemBlocker.BlockedSystemType, BlockSysGuide> dict_oriBlockSysGuide;

	/// <summary>The player's explorations by quest id.</summary>
	public Dictionary<string, ExploreQuestData> dict_PlayerExploreQuest = new Dictionary<string, ExploreQuestData>();

	/// <summary>The restore is done: the next return goes to the main page (RestorePageAction's PageId None).</summary>
	public void RestorePageActionEnd()
	{
		RestorePageAction = new RestorePageAction();
	}

	/// <summary>A mail came that the player has not opened the mailbox for.</summary>
	public bool m_HasNewMail;

	/// <summary>
	/// Logs in again: back to the login scene (the main scene's pages go), which logs straight on
	/// when autoLogin and else waits at its start.
	/// </summary>
	public static void ReloginUser(bool autoLogin)
	{
		LoginManager.AUTO_LOGIN = autoLogin;
		RunningGame.RestorePageActionEnd();
		Utility.hideHalfLoadingIndicator();
		Application.LoadLevel("RegisterScene");
	}

	/// <summary>Where the main scene opens when the player comes back to it (from a battle): the page and what it needs.</summary>
	public RestorePageAction RestorePageAction;

	/// <summary>The chapters loaded so far, by chapter id.</summary>
	public Dictionary<string, ChapterData> dict_Chapters = new Dictionary<string, ChapterData>();

	/// <summary>True from the start of a battle until the game is back at the main scene (the back key waits).</summary>
	public static bool enterBattle;

	/// <summary>Starts the prepared battle (BattleManager's current one): it is marked started and its scene (PvP ones Game_PVP, co-op ones Game_Coop_LinkMatch) loads.</summary>
	public static void StartBattle()
	{
		GameEngine_Battle.BattleObject battle = GameEngine_Battle.BattleManager.GetCurrentBattle();
		if (battle == null) return;
		enterBattle = true;
		// an arena attack first takes a challenge on the server (its cooldown starts); a refusal stays on the page
		if (battle.IsPVPArena && !battle.Meta.IsReplay)
		{
			Hashtable fields = new Hashtable();
			fields.Add("user_id", battle.OpponentUserId);
			APIRequest.APICall(APIPath.PVP_BattleStart, NetworkHandler.HTTP_METHOD_POST, fields, node =>
			{
				RunningGame.playerInfo.PvPInfo.SetData(node["me"]);
				GameEngine_Battle.BattleManager.StartBattle();
				RunningGame.SwitchToLevelAsyncly(GameSceneLevel.Game_PVP);
			}, () => enterBattle = false);
			return;
		}
		GameEngine_Battle.BattleManager.StartBattle();
		RunningGame.SwitchToLevelAsyncly(battle.IsPVPBattle ? GameSceneLevel.Game_PVP : battle.IsCoopBattle ? GameSceneLevel.Game_Coop_LinkMatch : GameSceneLevel.Game_LinkMatch);
	}

	/// <summary>Loads the scene of that level (a battle scene, the tutorial's scenes, the main scene).</summary>
	public AsyncOperation SwitchToLevelAsyncly(GameSceneLevel level)
	{
		if (level == GameSceneLevel.MainGameScene) enterBattle = false;
		return SceneManager.LoadSceneAsync(level.ToString());
	}

	/// <summary>Loads the player's game again (initMainGameScene()); with backToMainScene the main scene follows once it came.</summary>
	public static void initMainGameScene(bool backToMainScene)
	{
		initMainGameScene();
		if (backToMainScene) RunningGame.StartCoroutine(RunningGame.SwitchToMainSceneWhenInited());
	}

	IEnumerator SwitchToMainSceneWhenInited()
	{
		while (_isInitingMainGameScene) yield return null;
		SwitchToLevelAsyncly(GameSceneLevel.MainGameScene);
	}

	PromptInspector _godInspector;
	/// <summary>Tells which gods have something to do.</summary>
	public PromptInspector godInspector { get { return _godInspector ?? (_godInspector = new PromptInspector()); } }

	PromptInspector _petInspector;
	/// <summary>Tells which pets have something to do (a star-up they can afford).</summary>
	public PromptInspector petInspector { get { return _petInspector ?? (_petInspector = new PromptInspector()); } }

	/// <summary>Loads the pet setting (kinds, rarities, draw machines, ...) into ServerSettingManager.</summary>
	public static void GetPetSetting(Action done = null)
	{
		APIRequest.APICall(APIPath.GetPetSetting, NetworkHandler.HTTP_METHOD_GET, new Hashtable(), (json) =>
		{
			ServerSettingManager.SharedManager.SetPetSetting(json);
			if (done != null) done();
		});
	}

	/// <summary>Loads the player's pets, gods, items, currencies and teams (after the pet setting).</summary>
	public static void GetUserPetData(Action done = null)
	{
		APIRequest.APICall(APIPath.GetUserPetData, NetworkHandler.HTTP_METHOD_GET, new Hashtable(), (json) =>
		{
			RunningGame.playerInfo.SetPetData(json);
			if (done != null) done();
		});
	}

	/// <summary>Set when the player comes back from a battle to the menus; the chapter map clears it on its first appearance.</summary>
	public bool gameplayBackToMenu;

	/// <summary>The story to show on the chapter map after the battle that just ended (null when none).</summary>
	public static JSONNode postBattleStory;

	/// <summary>The main scene's controller (null outside the main scene).</summary>
	public MainSceneController GetMainScene()
	{
		return MainSceneController.Instance;
	}

	/// <summary>Loads the shop's settings (ServerSettingManager.SetShopSetting).</summary>
	public static void GetShopSetting()
	{
		APIRequest.APICall(APIPath.GetShopSetting, NetworkHandler.HTTP_METHOD_GET, new System.Collections.Hashtable(),
			(json) => ServerSettingManager.SharedManager.SetShopSetting(json));
	}

	/// <summary>
	/// Reads the package/record answer into the tables of each reset cycle: {"normal"|"daily"|
	/// "weekly"|"monthly": {"ID": {"purchase_count": N, "expiry_time": T}}}. A cycle absent from the
	/// answer is emptied.
	/// </summary>
	public static void GetUserPackageRecordCallBack(JSONNode json)
	{
		MainGameController game = RunningGame;
		game.packageRecord = json;
		ReadPackageTable(json["normal"], game.packageNormal);
		ReadPackageTable(json["daily"], game.packageDaily);
		ReadPackageTable(json["weekly"], game.packageWeekly);
		ReadPackageTable(json["monthly"], game.packageMonthly);
	}

	static void ReadPackageTable(JSONNode node, Dictionary<string, PurchasedPackage> table)
	{
		table.Clear();
		if (node == null) return;
		foreach (KeyValuePair<string, JSONNode> p in node.JSONDict)
			table[p.Key] = new PurchasedPackage { purchaseCount = p.Value["purchase_count"].AsInt, expiryTime = p.Value["expiry_time"].AsLong };
	}

	/// <summary>Loads the package records; onSuccess runs after they are read, onFail on a failure.</summary>
	public static void GetUserPackageRecord(Action onSuccess, Action onFail)
	{
		APIRequest.APICall(APIPath.GetUserPackageRecord, NetworkHandler.HTTP_METHOD_GET, new System.Collections.Hashtable(), (json) =>
		{
			GetUserPackageRecordCallBack(json);
			if (onSuccess != null) onSuccess();
		}, onFail);
	}

	/// <summary>Reads the subscription/record answer ({"ID": SubscribeRecord's fields}) into subscribeRecord.</summary>
	public static void GetUserSubscriptionRecordCallBack(JSONNode json)
	{
		Dictionary<string, SubscribeRecord> records = RunningGame.subscribeRecord;
		records.Clear();
		foreach (KeyValuePair<string, JSONNode> p in json.JSONDict) records[p.Key] = new SubscribeRecord(p.Value);
	}

	/// <summary>Loads the subscription records; onDone runs after they are read.</summary>
	public static void GetUserSubscriptionRecord(Action onDone)
	{
		APIRequest.APICall(APIPath.GetUserSubscriptionRecord, NetworkHandler.HTTP_METHOD_GET, new System.Collections.Hashtable(), (json) =>
		{
			GetUserSubscriptionRecordCallBack(json);
			if (onDone != null) onDone();
		});
	}

	/// <summary>
	/// The packages the player can buy now: open (a package with time slots only while one is
	/// open), unlocked (by level and by the package it needs bought first), and under its purchase
	/// limit (a triggered one only while its trigger lasts).
	/// </summary>
	public static List<MallPackageSetting> GetCanBuyPackage()
	{
		List<MallPackageSetting> result = new List<MallPackageSetting>();
		int level = RunningGame.playerInfo.Level;
		foreach (MallPackageSetting p in ServerSettingManager.SharedManager.dict_MallPackageSetting.Values)
		{
			if (level < p.levelRequirement || !p.UnlockByPackage() || !p.CouldBuy()) continue;
			bool open = p.timeslot.Count == 0;
			foreach (PlayerData.Timeslot t in p.timeslot) open |= t.inTime();
			if (open) result.Add(p);
		}
		return result;
	}

	/// <summary>
	/// True when every first-purchase package is bought by the records held (the first purchase
	/// has nothing left to grant); false while one is not, so a purchase should reload the records.
	/// </summary>
	public static bool CheckFirstPurchasePackageRecord()
	{
		foreach (MallPackageSetting p in ServerSettingManager.SharedManager.dict_MallPackageSetting.Values)
			if (p.packageType == MallPackageSetting.PackageType.FristPurchase && !p.Bought()) return false;
		return true;
	}

	/// <summary>The running spending and single-consumer events (the top-up one is currentTopupEvent); never null.</summary>
	public WelfareEventData currentSpendingEvent = new WelfareEventData();
	public WelfareEventData currentSingleConsumerEvent = new WelfareEventData();

	/// <summary>Loads the welfare settings and the player's records of them (ServerSettingManager.SetWelfareSettings).</summary>
	public static void GetWelfareSettings()
	{
		Load(APIPath.GetWelfareSetting, (json) => ServerSettingManager.SharedManager.SetWelfareSettings(json));
	}

	// A loaded event record {"event_id","setting":{...},"record":{...}} into the event's data.
	static void UpdateEventID(WelfareEventData data, JSONNode loaded)
	{
		if (loaded == null || loaded["event_id"] == null)
		{
			data.eventId = string.Empty;
			data.setting = null;
			data.record = null;
			return;
		}
		data.eventId = loaded["event_id"].Value;
		data.setting = loaded["setting"];
		data.rewardSetting = loaded["reward_setting"];
		data.record = loaded["record"];
	}

	/// <summary>Sets the running top-up event from its loaded record (before the welfare page opens).</summary>
	public static void UpdateTopupEventID() { UpdateEventID(RunningGame.currentTopupEvent, RunningGame.topupEventRecord); }
	public static void UpdateSpendingEventID() { UpdateEventID(RunningGame.currentSpendingEvent, RunningGame.spendingEventRecord); }
	public static void UpdateSingleConsumerEventID() { UpdateEventID(RunningGame.currentSingleConsumerEvent, RunningGame.singleConsumerEventRecord); }

    /// <summary>
    /// Logs a co-op room entry: owner or member, whether it worked, the room kind ("1" password,
    /// "2" near rank, "3" open), the battle and the room (written to the log).
    /// </summary>
    public static void SendCoopRoomLog(bool owner, bool success, string roomKind, string battleId, int lobbyId)
    {
        Debug.Log(string.Format("coop room log: owner={0} success={1} kind={2} battle={3} room={4}", owner, success, roomKind, battleId, lobbyId));
    }
}
