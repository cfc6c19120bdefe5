/*
 * Drives the main menu scene. It owns the bottom tab bar and swaps page controllers into one
 * shared container. It keeps each tab's lock in step with the blocked-system dictionary on the
 * running game. Start reopens the page the player was on before leaving the scene, connects the
 * sockets and sends several startup requests. Update polls for new mail, watches for a day
 * rollover that forces a relogin, and routes the Escape key. Tutorial guidance runs through
 * CheckTutorialFinger, which clones a tab button, points a finger at it and then rechecks every
 * tab lock, while the static Instance set in Awake lets other code reach this controller.
 */
using UnityEngine;
using System;
using System.Collections;
using Beebyte.Obfuscator;
using System.Collections.Generic;
using System.Linq;
using SimpleJSON;

public class MainSceneController : MonoBehaviour
{
    /// <summary>
    /// Seconds between automatic new-mail requests. Update compares the shared counter against this
    /// value, and the mail helpers further down set the counter relative to it.
    /// </summary>
    const int REFRESH_MAIL_LIST_PERIOD = 180;
    static float REFRESH_MAIL_COUNTER = 0; //WARNING: this is shared between all instances

    /// <summary>
    /// Unix time in seconds recorded when the app pauses. Zero means no pause is pending, and
    /// OnApplicationPause measures the time away from this value when the app resumes.
    /// </summary>
    public long lostFouseTime = 0;

    /// <summary>
    /// Time.time of the last once-per-second day rollover check made in Update.
    /// </summary>
    public float timer;
    /// <summary>
    /// While set, a relogin alert is in progress, so Update and OnApplicationPause skip their day
    /// and pause checks. ShowRelogin sets it, and its alert handler clears it before relogging in.
    /// </summary>
    public static bool goRelogin = false;
    /// <summary>
    /// While set, Update, OnApplicationPause and CheckNewDayRelogin all skip their relogin checks.
    /// </summary>
    public static bool goBattle = false;
    
    public AnchorNine ScreenAnchor;

    public GameObject _controllerContainer;
    public GameObject _navBarObject;

    public Dictionary<string, Texture> dict_ChapterMaps = new Dictionary<string, Texture>();
    private static MainSceneController _instance;
    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so it is null outside this scene's lifetime. The
    /// static helpers near the end check for that and do nothing when it is null.
    /// </summary>
    public static MainSceneController Instance
    {
        get { return _instance; }
    }

    public UIRoot uiRoot;

    [SerializeField] private GameObject _settingPagePrefab;

    [SerializeField] private UIButton _mainBtn;
    [SerializeField] private UIButton _characterBtn;
    [SerializeField] private UIButton _summonBtn;
    [SerializeField] private UIButton _storeBtn;
    [SerializeField] private UIButton _GuildBtn;
    [SerializeField] private UIButton _FriendBtn;

	/// <summary>
	/// Badges for a newly unlocked guild or friend system. CheckTutorialFinger turns them on, and
	/// the guild and friend tab handlers turn them off.
	/// </summary>
	public UISprite NewUnlockGuildIcon;
	public UISprite NewUnlockFriendIcon;
    public UIButton MainBtn { get { return _mainBtn; } }
    public UIButton CharacterBtn { get { return _characterBtn; } }
    public UIButton SummonBtn { get { return _summonBtn; } }
    public UIButton StoreBtn { get { return _storeBtn; } }
    public UIButton GuildBtn { get { return _GuildBtn; } }
    public UIButton FriendBtn { get { return _FriendBtn; } }

    [SerializeField] private GameObject _tapFinger;

    [SerializeField] public GameObject _GuideMask;

    [SerializeField] protected GameObject _DailySigninPrefab;

    private GameObject _currentDisaplyController;

    /// <summary>
    /// The tab button last selected. startMenuBtnAnimate scales this object, so BottomIconParticle
    /// must set it before that coroutine starts.
    /// </summary>
    private GameObject _selectedBtnObj;

    /// <summary>
    /// Each lock field is non-null while its system is blocked and holds that block's guide, whose
    /// Tips text is shown on a blocked tap. checkSystemLock sets and clears these fields, and
    /// isFunctionLocked treats non-null as locked.
    /// </summary>
    public BlockSysGuide lockSummon;
    public BlockSysGuide lockGuild;
    public BlockSysGuide lockFriend;
    public BlockSysGuide lockShop;
    public BlockSysGuide lockTeamEdit;

    public UILabel lb_debug;
    /// <summary>
    /// The tab now shown. The tab handlers compare against it, so a second tap on the current tab
    /// pops back to the root page or does nothing instead of reloading the page.
    /// </summary>
    public MenuPageEnum currentPage;

    UI2DSprite debugBase;
    /// <summary>
    /// True until the first tab is selected. BottomIconParticle uses it to skip the click sound and
    /// bounce for the initial tab.
    /// </summary>
    private bool firstTab = true;

    /// <summary>
    /// True while the setting page is pushed. CloseSetting and checkStartMenuBtnAnimation use it so
    /// that a tab tap first closes settings.
    /// </summary>
    public bool isShowingSetting;
    /// <summary>
    /// When set, Update ignores the Escape key entirely.
    /// </summary>
    public bool blockBackButton;
    public NoticeCenter noticeCenter;

    public Action ReceviceCallBack;
    public Action<string, string> ReceviceFriendChatCallBack;
    public Action TalkCallBack;

    public AssetBundle bundleTower;
    public GameObject[] prefabChapter;
    [HeaderAttribute(" - Prefabs - ")]
    public GameObject prefabTeamEditor;
    public GameObject prefabExploreTeamEditor;
    public GameObject prefabDeathMatchTeamEditor;
    public GameObject prefabBackPack;
    public GameObject prefabPetBackPack;
    public GameObject prefabFriends;
    public GameObject prefabGodDetail;
    public GameObject prefabPetDetail;
    public GameObject prefabProfile;
    public GameObject prefabGuild;
    public GameObject prefabCreateGuild;
    public GameObject prefabItemPack;
    public GameObject prefabMultiSummonResult;

    /// <summary>
    /// Badge on the summon tab. CountDownFreeDraw and EnableDrawPrompt switch it on and off.
    /// </summary>
    public PromptRoot summonPromptRoot;
    public PromptRoot charPromptRoot;
    [HeaderAttribute(" - 各個頁面GameObject - ")]

    [Tooltip("Inactive page storage")]
    public Transform pageStore;
    /// <summary>
    /// Root tab pages. The tab handlers move these objects themselves into the container, without
    /// cloning them.
    /// </summary>
    public GameObject pageMain;
    public GameObject pageTeam;
    public GameObject pageSummon;
    public GameObject pageShop;
    public GameObject pageGuild;
    public GameObject pageCreateGuild;
    public GameObject pageFriend;
    public GameObject pageProfile;

    [HeaderAttribute(" - 副頁 - ")]
    public GameObject teamEditor;
    public GameObject exploreTeamEditor;
    public GameObject deathMatchTeamEditor;
    public GameObject godList;
    public GameObject summonedList;
    public GameObject nonSummonList;
    public GameObject friendList;
    public GameObject godDetail;
    public GameObject petDetail;
    public GameObject multiSummonResult;
    public StoryPlayer storyPlayer;

    private bool _storyDidShow;

    /// <summary>
    /// Called by the notification manager once the device has a push registration id. The id and
    /// the provider name are posted to the server, and both response callbacks are empty, so a
    /// failed upload is not retried or reported.
    /// </summary>
    void OnSendRegistrationIdHandler(string providerName, string registrationId) {
        Utility.Log("providerName: " + providerName + "; registrationId received");
        Hashtable data = new Hashtable();
        data.Add("device_token", registrationId);
        data.Add("platform", providerName);
        APIRequest request = new APIRequest(APIPath.UpdatePushNotification, NetworkHandler.HTTP_METHOD_POST, data);
        APIRequester.Instance.SendAPIRequestWithResponse(request, delegate(JSONNode responseJSONNode) {
        }, delegate(WWW www, APIError apiError) {
        }, null, 10f, false);
    }

    /// <summary>
    /// Awake runs before any Start, so Instance and the block dictionary filled by
    /// UpdateBottomButton are ready for other objects' Start code. The death-match state is cleared
    /// each time the scene loads.
    /// </summary>
    void Awake() {
        _instance = this;
        UpdateBottomButton();
        DeathMatchManager.instance.Clear();
    }

    /// <summary>
    /// Set at the end of Start. OnBottomBarItemClicked only enforces tab locks once it is true.
    /// </summary>
    private bool _inited = false;
    /// <summary>
    /// To get the In App Payment list
    /// </summary>
    /// <returns></returns>
    public IEnumerator GetIABProduect() {
        // Without Play Services no product query is made.
        if (!Config.IsPlayServicesAvailable()) {
            yield break;
        }

        // Product ids are split into lists of at most 20, and each list is sent as one query.
        // Example: 45 ids give lists of 20, 20 and 5.
        int perListCount = 20;
        int index = 0;

        List<List<string>> productIds = new List<List<string>>();

        productIds.Add(new List<string>());
        // Ids from the item, package and subscription settings share one running list, so a single
        // batch can mix all three kinds.
        foreach (MallItemSetting setting in ServerSettingManager.SharedManager.dict_MallItemSetting.Values) {
            productIds[index].Add(setting.productId);
            if (productIds[index].Count == perListCount) {
                index++;
                productIds.Add(new List<string>());
            }
        }

        foreach (MallPackageSetting setting in ServerSettingManager.SharedManager.dict_MallPackageSetting.Values) {
            productIds[index].Add(setting.productId);
            if (productIds[index].Count == perListCount) {
                index++;
                productIds.Add(new List<string>());
            }
        }

        foreach (MallSubscribeSetting setting in ServerSettingManager.SharedManager.dict_MallSubscribeSetting.Values) {
            productIds[index].Add(setting.productId);
            if (productIds[index].Count == perListCount) {
                index++;
                productIds.Add(new List<string>());
            }
        }

        // The callback only clears the flag. The loop yields frame by frame until the callback
        // fires, so batches are requested one at a time, each after the previous answer arrives,
        // and the coroutine keeps waiting as long as no answer comes.
        bool wait = true;
        foreach (List<string> idList in productIds) {
            QuasaRiaDK.instance.GetProducts(idList, delegate(string msgStr) {
                wait = false;
            });

            while (wait) {
                yield return null;
            }

            // Reset before the next batch so the next wait loop does not fall straight through.
            wait = true;
        }
    }

    /// <summary>
    /// Rebuilds the blocked-system dictionary from the player info, then refreshes each tab's tint
    /// and lock field from it. The store tab uses lockShop and the character tab uses lockTeamEdit.
    /// </summary>
    public void UpdateBottomButton() {
        MainGameController.RunningGame.dict_blockSysGuide =
            GameSystemBlocker.checkSystemIsBlock(MainGameController.RunningGame.playerInfo);

        checkSystemLock(SummonBtn, GameSystemBlocker.BlockedSystemType.Summon, ref lockSummon);
        checkSystemLock(GuildBtn, GameSystemBlocker.BlockedSystemType.Guild, ref lockGuild);
        checkSystemLock(StoreBtn, GameSystemBlocker.BlockedSystemType.Shop, ref lockShop);
        checkSystemLock(CharacterBtn, GameSystemBlocker.BlockedSystemType.TeamPetEdit, ref lockTeamEdit);
        checkSystemLock(FriendBtn, GameSystemBlocker.BlockedSystemType.Friend, ref lockFriend);

    }

    /// <summary>
    /// Clears Instance, so the static helpers do nothing once this scene is gone.
    /// </summary>
    void OnDestroy() {
        _instance = null;
    }

    void Start () {

        // On tablets the root fits height instead of width.
        if (Utility.isIpadOrTablet()) {
            //開放手機原本的長寬比
            uiRoot.fitWidth = false;
            uiRoot.fitHeight = true;
        }

        // A pending restore page shows the loading screen while that page is rebuilt below.
        if (MainGameController.RunningGame.RestorePageAction.PageId != RestorePageId.None) {
            SceneLoading.Show();
        }
        
        UTNotifications.Manager.Instance.SetNotificationsEnabled(true);
        UTNotifications.Manager.Instance.OnSendRegistrationId += new UTNotifications.Manager.OnSendRegistrationIdHandler(OnSendRegistrationIdHandler);
        UTNotifications.Manager.Instance.Initialize(true);

        BundleManager.GetInstance().Remapping();

        // login_complete is sent only once per login, because the static flag is cleared right
        // after the call.
        if (MainGameController.shouldAPI_LoginComplete) {
            Debug.Log("[API] Login_Complete");
            APIRequest.APICall("user/login_complete", NetworkHandler.HTTP_METHOD_GET, new Hashtable(), null, null, 30f, false, false, false, null);
            MainGameController.shouldAPI_LoginComplete = false;
        }

        SoundManger.SharedInstance.ResetVolumn();
        SoundManger.PlayBackgroundMusic(SoundManger.MainSceneBackgroundMusicName);
        NavBar nav = NavBar.shardedNavBar;
        nav.navTopBar.Visible();
        nav.navBottomBar.Visible();
        nav.navTitleBar.Visible(false);
        nav.navBackButton.Visible(false);
        nav.navChatButton.Visible(false);
        

        // A first page is chosen only when the container is empty, and the choice depends on the
        // restore page id. Guild ids open the guild tab; team, pet and god ids open the team tab;
        // Summon opens the summon tab. Every other id, ItemBackpack included, opens the main tab.
        if (_controllerContainer.transform.childCount == 0) {

            if (MainGameController.RunningGame.RestorePageAction.PageId == RestorePageId.GuildBoss ||
                MainGameController.RunningGame.RestorePageAction.PageId == RestorePageId.GuildBuilding) {
                OnClick_PageGuild();
            }

            else if (MainGameController.RunningGame.RestorePageAction.PageId == RestorePageId.GodLevelUp ||
                MainGameController.RunningGame.RestorePageAction.PageId == RestorePageId.PetMenu ||
                MainGameController.RunningGame.RestorePageAction.PageId == RestorePageId.GodDetail ||
                MainGameController.RunningGame.RestorePageAction.PageId == RestorePageId.PetDetail_Summoned ||
                MainGameController.RunningGame.RestorePageAction.PageId == RestorePageId.PetDetail_nonSummoned ||
                MainGameController.RunningGame.RestorePageAction.PageId == RestorePageId.Pet_QualityUp ||
                MainGameController.RunningGame.RestorePageAction.PageId == RestorePageId.Pet_QualityUp_RedirectPopup) {
                OnClick_PageTeam();

                // The pet menu restore ends here once the team tab is open, while the other team
                // ids leave the restore action pending for their pages.
                if (MainGameController.RunningGame.RestorePageAction.PageId == RestorePageId.PetMenu) {
                    MainGameController.RunningGame.RestorePageActionEnd();
                }
            } else if (MainGameController.RunningGame.RestorePageAction.PageId == RestorePageId.Summon) {
                OnClick_PageSummon();
            }
            else if (MainGameController.RunningGame.RestorePageAction.PageId == RestorePageId.ItemBackpack) {
                OnClick_PageMain();
            } else {
                OnClick_PageMain();
            }
        }

        // With no restore page and a tutorial step active, the loading screen is closed right
        // away.
        if (MainGameController.RunningGame.RestorePageAction.PageId == RestorePageId.None &&
            TutorialManager.CurrentTutorial.CurrentTutorialStep() != TutorialStepID.NONE) {
            SceneLoading.Close();
        }

        // Connect NodeServer. put it after OnClick_PageMain
        ConnectNodeServer();

        PlayerData me = MainGameController.RunningGame.playerInfo;
        // Only guild members ask for building details. Each known building gets its meta and a
        // bonus of (Level - 1) times its per-level addition: level 3 at 5 per level gives 10, and
        // level 1 gives 0. Buildings missing from the settings dictionary are ignored.
        if (me.guildData != null && !string.IsNullOrEmpty(me.guildData.GuildId)) {
            APIRequest.APICall(APIPath.GuildBuildingDetail, NetworkHandler.HTTP_METHOD_GET, new Hashtable(), delegate(JSONNode json) {
                if (json["meta_value"] != null) {
                    foreach (string key in json["meta_value"].Keys) {
                        if (ServerSettingManager.SharedManager.dict_GuildBuildingsInfo.ContainsKey(key)) {
                            GuildBuildingItem building = ServerSettingManager.SharedManager.dict_GuildBuildingsInfo[key];
                            building.UpdateMeta(json["meta_value"][key]);
                            building.Addition.Value = (building.Level - 1) * building._additionPerLv;
                        }
                    }
                }
            }, null, 10f, false, false, false, null);
        }

		APIBattleFriends.Share.RequestList();

        // Each user id in fd_list is added to the player's friend id list. A response without
        // fd_list leaves the list unchanged.
        APIRequest.APICall(APIPath.AddedFdList, NetworkHandler.HTTP_METHOD_GET, new Hashtable(), delegate(JSONNode json) {
			
			if (json["fd_list"] != null) {

				foreach (JSONNode rawPlayer in json["fd_list"].AsArray) {
					me.FriendIDList.Add(rawPlayer["user_id"].Value);
				}

            }
        }, null, 10f, false, false, false, null);

        // Tutorial fingers and the sign-in check run from here only when a page is being restored.
        if (MainGameController.RunningGame.RestorePageAction.PageId != RestorePageId.None)
            restorePageCheck();

        _inited = true;
    }

    /// <summary>
    /// Hides the free-draw badge, then shows it only when summon is unlocked and a free draw is
    /// available. Otherwise it schedules EnableDrawPrompt after the seconds left: a next free draw
    /// at 1000 with the time now at 940 gives a 60 second delay.
    /// </summary>
    public void CountDownFreeDraw() {
        summonPromptRoot.gameObject.SetActive(false);

        if (isFunctionLocked(SummonBtn.gameObject)) {
            return;
        }

        if (MainGameController.RunningGame.playerInfo.CanFreeDraw) {
            summonPromptRoot.gameObject.SetActive(true);
        } else {
            summonPromptRoot.gameObject.SetActive(false);
            Invoke("EnableDrawPrompt", MainGameController.RunningGame.playerInfo.NextFreeDraw - Utility.CurrentUnixTime(false, true));
        }
    }

    /// <summary>
    /// Called by name through Invoke, so its name must match the string used in CountDownFreeDraw.
    /// </summary>
    [SkipRename]
    public void EnableDrawPrompt() {
        summonPromptRoot.gameObject.SetActive(true);
    }

    // Unity Callback
    void OnApplicationPause(bool pause) {

        // Skipped in the editor and while a relogin or a battle is under way.
        if (!Application.isEditor && !goRelogin && !goBattle) {
        
            long currentTime = Utility.CurrentUnixTime(false, true);
            
            // On resume after a recorded pause, a day rollover is handled first. Otherwise more
            // than 600 seconds away asks for a relogin, and more than 10 seconds runs
            // BackPageMain. Example: 15 seconds away only runs BackPageMain, while 700 seconds
            // shows the relogin alert.
            if (!pause && lostFouseTime > 0) {

                long subTime = currentTime - lostFouseTime;
                
                if (CheckNewDayRelogin(true)) {
                } else if (subTime > 10 * 60) {
                    string title = Localization.Get("notice");
                    string message = Localization.Get("longtimenosee");
                    string tips = string.Empty;
                    Action handler = delegate() {
                        MainGameController.ReloginUser(false);
                    };
                    Utility.ShowAlertMessageBox(title, message, tips, handler, NGUIText.Alignment.Center, 5);
                } else if (subTime > 10) {
                    StartCoroutine(BackPageMain());
                }
                // Cleared so a later resume does not measure from the same pause.
                lostFouseTime = 0;
            } else {                
                // A pause, or a resume with no recorded pause, stores the current time.
                lostFouseTime = currentTime;
            }
        }
    }

    /// <summary>
    /// Returns the cached team editor unless it has been moved out of pageStore, meaning it is in
    /// use. In that case a new editor marked to destroy itself when popped is returned, and the
    /// cache is kept. A null cache creates and caches a fresh editor.
    /// </summary>
    public GameObject GetTeamEditor() {
        // CheckPageInStore is true for null, so a null editor gives false here and the new object
        // goes into the cache.
        bool storeInPage = !CheckPageInStore(teamEditor);

        if (teamEditor == null || storeInPage) {
            GameObject go = (GameObject)Instantiate(prefabTeamEditor);
            go.transform.parent = pageStore;
            go.transform.Reset();

            TeamArrangementPage teamEditPage = go.GetComponent<TeamArrangementPage>();
            teamEditPage.destroyWhenPop = storeInPage;
            if (storeInPage) {
                return go;
            } else {
                teamEditor = go;
            }
        }
        return teamEditor;
    }

    /// <summary>
    /// With forceNew, a throwaway editor marked destroyWhenPop is returned and the cached one is
    /// left alone. Without it, the cached editor is created once and reused.
    /// </summary>
    public GameObject GetExploreTeamEditor(bool forceNew = false) {
        if (exploreTeamEditor == null || forceNew) {
            GameObject go = (GameObject)Instantiate(prefabExploreTeamEditor);
            go.transform.parent = pageStore;
            go.transform.Reset();

            ExploreTeamArrangementPage teamEditPage = go.GetComponent<ExploreTeamArrangementPage>();
            teamEditPage.destroyWhenPop = forceNew;
            if (forceNew) {
                return go;
            } else {
                exploreTeamEditor = go;
            }
        }
        return exploreTeamEditor;
    }

    /// <summary>
    /// Same caching rule as GetExploreTeamEditor, applied to the death-match editor.
    /// </summary>
    public GameObject GetDeathMatchTeamEditor(bool forceNew = false) {
        if (deathMatchTeamEditor == null || forceNew) {
            GameObject go = (GameObject)Instantiate(prefabDeathMatchTeamEditor);
            go.transform.parent = pageStore;
            go.transform.Reset();

            DeathMatchTeamArrangementPage teamEditPage = go.GetComponent<DeathMatchTeamArrangementPage>();
            teamEditPage.destroyWhenPop = forceNew;
            if (forceNew) {
                return go;
            } else {
                deathMatchTeamEditor = go;
            }
        }
        return deathMatchTeamEditor;
    }

    /// <summary>
    /// The backpack is set to the all-gods mode. forceNew returns a throwaway copy that destroys
    /// itself when popped; otherwise the cached list is returned.
    /// </summary>
    public GameObject GetGodList(bool forceNew = false) {
        if (godList == null || forceNew) {
            GameObject go = (GameObject)Instantiate(prefabBackPack);
            go.transform.parent = pageStore;
            go.transform.Reset();

            CharacterBackpackPage backpackPage = go.GetComponent<CharacterBackpackPage>();
            backpackPage.Mode = CharacterBackpackPage.CharacterBackpackMode.AllGodBackpack;
            backpackPage.destroyWhenPop = forceNew;
            if (forceNew) {
                return go;
            } else {
                godList = go;
            }
        }

        return godList;
    }

    /// <summary>
    /// Built from the pet backpack prefab with setupPetListOutMode(true), under the same forceNew
    /// rule as the god list.
    /// </summary>
    public GameObject GetSummonList(bool forceNew = false) {
        if (summonedList == null || forceNew) {
            GameObject go = (GameObject)Instantiate(prefabPetBackPack);
            go.transform.parent = pageStore;
            go.transform.Reset();

            CharacterBackpackPage backpackPage = go.GetComponent<CharacterBackpackPage>();
            backpackPage.setupPetListOutMode(true);
            backpackPage.destroyWhenPop = forceNew;
            if (forceNew) {
                return go;
            } else {
                summonedList = go;
            }
        }

        return summonedList;
    }

    /// <summary>
    /// Built from the same backpack prefab as the god list but set up with
    /// setupPetListOutMode(false). It is created once and never replaced.
    /// </summary>
    public GameObject GetNonSummonList() {
        if (nonSummonList == null) {
            nonSummonList = (GameObject)Instantiate(prefabBackPack);
            nonSummonList.transform.parent = pageStore;
            nonSummonList.transform.Reset();

            CharacterBackpackPage backPackPage = nonSummonList.GetComponent<CharacterBackpackPage>();
            backPackPage.setupPetListOutMode(false);
        }
        return nonSummonList;
    }

    /// <summary>
    /// Created once, parked under pageStore, then reused.
    /// </summary>
    public GameObject GetFriendList() {
        if (friendList == null) {
            friendList = (GameObject)Instantiate(prefabFriends);
            friendList.transform.parent = pageStore;
            friendList.transform.Reset();
        }
        return friendList;
    }

    /// <summary>
    /// Same rule as GetTeamEditor: when the cached detail page is already outside pageStore, a
    /// fresh copy that destroys itself when popped is returned instead.
    /// </summary>
    public GameObject GetGodDetail() {
        bool storeInPage = !CheckPageInStore(godDetail);
        if (godDetail == null || storeInPage) {
            GameObject go = (GameObject)Instantiate(prefabGodDetail);
            go.transform.parent = pageStore;
            go.transform.Reset();

            GodDetailPage_v2 godDetailPage = go.GetComponent<GodDetailPage_v2>();
            godDetailPage.destroyWhenPop = storeInPage;
            if (storeInPage) {
                return go;
            } else {
                godDetail = go;
            }
        }
        return godDetail;
    }

    /// <summary>
    /// Same forceNew rule as the backpack getters.
    /// </summary>
    public GameObject GetPetDetail(bool forceNew = false) {
        if (petDetail == null || forceNew) {
            GameObject go = (GameObject)Instantiate(prefabPetDetail);
            go.transform.parent = pageStore;
            go.transform.Reset();

            PetDetailPage_v2 petDetailPage = go.GetComponent<PetDetailPage_v2>();
            petDetailPage.destroyWhenPop = forceNew;
            if (forceNew) {
                return go;
            } else {
                petDetail = go;
            }
        }

        return petDetail;
    }

    /// <summary>
    /// Created once, parked under pageStore, then reused.
    /// </summary>
    public GameObject GetMultiSummonPage() {
        if (multiSummonResult == null) {
            multiSummonResult = (GameObject)Instantiate(prefabMultiSummonResult);
            multiSummonResult.transform.parent = pageStore;
            multiSummonResult.transform.Reset();
        }

        return multiSummonResult;
    }

    /// <summary>
    /// Public entry to the private check, so other pages can run it again.
    /// </summary>
    public void RestorePageCheck() {
        restorePageCheck();
    }

    private void restorePageCheck() {
        bool needCheckFinger = true;
        TutorialStepID tutorialStep = TutorialManager.CurrentTutorial.CurrentTutorialStep();

        // With no restore page and daily sign-in not blocked, the check stops early and shows no
        // finger. This happens when the sign-in record exists, can sign at the server time, and
        // HasSignInToday is true.
        if (MainGameController.RunningGame.RestorePageAction.PageId == RestorePageId.None &&
            !MainGameController.RunningGame.dict_blockSysGuide.ContainsKey(GameSystemBlocker.BlockedSystemType.DailySignin)) {
            SignInRecord signInRecord = MainGameController.RunningGame.playerInfo.playerDailySignInRecord;
            if (signInRecord != null && signInRecord.canSign(GameTime.ServerTime) && MainGameController.RunningGame.playerInfo.HasSignInToday()) {
                return;
            }
        }


        // Coming back from a story on the DrawPet or PetLevelUp step skips the finger check.
        if (MainGameController.RunningGame.RestorePageAction.PageId == RestorePageId.Story) {
            if (tutorialStep == TutorialStepID.DrawPet || tutorialStep == TutorialStepID.PetLevelUp) {
                needCheckFinger = false;
            }
        }

        // The finger is deferred through Invoke by method name, and it is skipped while a
        // post-battle story is pending.
        if (needCheckFinger && MainGameController.postBattleStory == null) {
            Invoke("CheckTutorialFinger", 0.01f);
        }
        
    }

    /// <summary>
    /// 呼叫 TutorialControl 的 ShowFingerOnTarget 時，
    /// finger 的 parent 會設為點擊物件的 parent，所以 Prefab 會有新舊兩種顯示結果。
    /// 為了統一顯示結果，是統用的複製 Prefab 方法。
    /// </summary>
    /// <returns>clone prefab</returns>
    /// <param name="target">finger's parent</param>
    /// <param name="fingerPrefab">finger prefab</param>
    GameObject CloneForClone(GameObject target, GameObject fingerPrefab) {
        // The clone sits under the same parent at the target's local position, so the finger
        // attached to it appears over the real button. Callers destroy the clone from the finger
        // callback.
        GameObject clone = Instantiate(target) as GameObject;
        clone.transform.parent = target.transform.parent;
        clone.transform.Reset();
        clone.transform.localPosition = target.transform.localPosition;

        // The finger is a copy of the nav bar icon passed in, parented to the clone.
        GameObject finger = Instantiate(fingerPrefab) as GameObject;
        finger.transform.parent = clone.transform;
        finger.transform.Reset();

        return clone;
    }

	/// <summary>
	/// Check tutorial to show the finger.
	/// </summary>
    [SkipRename]
    void CheckTutorialFinger() {
        // Uses the finger control on the page manager. Each case that shows a finger builds a
        // clone of a tab button and destroys it when the finger callback fires.
        PagesManager pagesManager = MainGameController.RunningGame.pageManager;

        #region New tutorial steps

        TutorialStepID tutorialStep = TutorialManager.CurrentTutorial.CurrentTutorialStep();

        // Cases act on the current tutorial step. Steps not listed, and the listed empty ones, do
        // nothing here, but the lock checks after the switch still run.
        switch (tutorialStep) {
                
            case TutorialStepID.DrawPet:
                // 第一次 直接切頁      第二次 點完可能會進到其他頁面

                if (currentPage != MenuPageEnum.Summon) {
                    GameObject prefab = CloneForClone(SummonBtn.gameObject, NavBar.shardedNavBar.navBottomBar.iconSummon.gameObject);

                    GuideDialog.ShowGuideText(Localization.Get("guide_msg_5.01.0"), GuideDialogPosition.Bottom,
                        () => {
                            GuideDialog.DismissGuideText();
                            pagesManager.TutorialControl.ShowFingerOnTarget(prefab.GetComponent<UIWidget>(), TutorialManager.TutorialMode.Forcibly,
                                (EventDelegate.Callback)(() => {
                                    prefab.SetActive(false);
                                    Destroy(prefab);  // Clone 都要砍掉， 不然物件可以卡很深的廢物
                                }), false);
                            pagesManager.TutorialControl.FingerScale = new Vector3(1, -1, 1);
                        });
                }    
                break;
                
            case TutorialStepID.TeamEdit:
                // The guide text shows even on the team tab. Instance is checked again inside the
                // callback, which runs after the dialog closes. This finger's callback also hides
                // the tutorial control.
                GuideDialog.ShowGuideText(Localization.Get("guide_msg_5.02.0"), GuideDialogPosition.Center, () => {
                    GuideDialog.DismissGuideText();

                    if (MainSceneController.Instance != null) {
                        GameObject prefab = CloneForClone(CharacterBtn.gameObject, NavBar.shardedNavBar.navBottomBar.iconTeam.gameObject);

                        MainGameController.RunningGame.pageManager.TutorialControl.ShowFingerOnTarget(prefab.GetComponent<UIWidget>(), TutorialManager.TutorialMode.Forcibly,
                                (EventDelegate.Callback)(() => {
                                    MainGameController.RunningGame.pageManager.TutorialControl.Hide();
                                    prefab.SetActive(false);
                                    Destroy(prefab);  // Clone 都要砍掉， 不然物件可以卡很深的廢物
                                }), true);
                    }
                });
                break;
            // Both steps point at the main tab unless it is already shown.
            case TutorialStepID.SetRepresent:
            case TutorialStepID.Stage2Battle1: // stage 左下角箭頭
                if (currentPage != MenuPageEnum.Main) {
                    GameObject prefab = CloneForClone(MainBtn.gameObject, NavBar.shardedNavBar.navBottomBar.iconMain.gameObject);

                    pagesManager.TutorialControl.ShowFingerOnTarget(prefab.GetComponent<UIWidget>(), TutorialManager.TutorialMode.Forcibly,
                        (EventDelegate.Callback)(() => {
                            prefab.SetActive(false);
                            Destroy(prefab);  // Clone 都要砍掉， 不然物件可以卡很深的廢物
                        }), false);
                }
                break;

            // Points at the main tab when another tab is shown, then ends the restore action
            // either way.
            case TutorialStepID.AchievementReard:
                if (currentPage != MenuPageEnum.Main) {
                    GameObject prefab = CloneForClone(MainBtn.gameObject, NavBar.shardedNavBar.navBottomBar.iconMain.gameObject);

                    pagesManager.TutorialControl.ShowFingerOnTarget(prefab.GetComponent<UIWidget>(), TutorialManager.TutorialMode.Forcibly,
                        (EventDelegate.Callback)(() => {
                            prefab.SetActive(false);
                            Destroy(prefab);  // Clone 都要砍掉， 不然物件可以卡很深的廢物
                        }), false);
                    pagesManager.TutorialControl.FingerScale = new Vector3(1, -1, 1);
                }
                MainGameController.RunningGame.RestorePageActionEnd();
                break;

            // When any battle team has at least one god, the step is marked done on the server.
            // Otherwise two guide texts lead to a finger on the team tab.
            case TutorialStepID.GodPetAddTeam:
                bool isFill = false;
                foreach (PlayerBattleTeam team in MainGameController.RunningGame.playerInfo.battleTeams) {
                    if (team != null) {
                        // The |= keeps isFill true once any team qualifies. Null teams and null
                        // god lists count as empty.
                        isFill |= (team.GodList != null && team.GodList.Count > 0);
                    }
                }
                
                if (isFill) {
                    Utility.showLoadingIndicator();
                    TutorialManager.CurrentTutorial.SetTutorialStep(TutorialStepID.GodPetAddTeam, true.ToString(), delegate(bool success) {
                        Utility.hideHalfLoadingIndicator();
                    });
                } else {
                    GuideDialog.ShowGuideText(Localization.Get("guide_msg_ConfirmPetGod.1"), GuideDialogPosition.Bottom, () => {
                        GuideDialog.ShowGuideText(Localization.Get("guide_msg_ConfirmPetGod.2"), GuideDialogPosition.Bottom, () => {
                            GuideDialog.DismissGuideText();
                            GameObject prefab = CloneForClone(CharacterBtn.gameObject, NavBar.shardedNavBar.navBottomBar.iconTeam.gameObject);
                            pagesManager.TutorialControl.ShowFingerOnTarget(prefab.GetComponent<UIWidget>(), TutorialManager.TutorialMode.Forcibly,
                                (EventDelegate.Callback)(() => {
                                    prefab.SetActive(false);
                                    Destroy(prefab);  // Clone 都要砍掉， 不然物件可以卡很深的廢物
                                }), false);
                        });
                    });
                }
                break;

            case TutorialStepID.LeavePetLevelUp:
                // The step is saved first. The finger on the main tab appears in the save
                // callback, and only when another tab is shown.
                Utility.showLoadingIndicator();
                TutorialManager.CurrentTutorial.SetTutorialStep(TutorialStepID.LeavePetLevelUp, true.ToString(), delegate(bool success) {

                    if (currentPage != MenuPageEnum.Main) {
                        Utility.hideHalfLoadingIndicator();
                        GameObject prefab = CloneForClone(MainBtn.gameObject, NavBar.shardedNavBar.navBottomBar.iconMain.gameObject);

                        pagesManager.TutorialControl.ShowFingerOnTarget(prefab.GetComponent<UIWidget>(), TutorialManager.TutorialMode.Forcibly,
                            (EventDelegate.Callback)delegate() {
                                prefab.SetActive(false);
                                Destroy(prefab);  // Clone 都要砍掉， 不然物件可以卡很深的廢物
                            }, false);
                    }
                });
                break;

            case TutorialStepID.LeaveGodPetAddTeam:
                {
                    // Points at the main tab without checking which page is current.
                    GameObject prefab = CloneForClone(MainBtn.gameObject, NavBar.shardedNavBar.navBottomBar.iconMain.gameObject);

                    pagesManager.TutorialControl.ShowFingerOnTarget(prefab.GetComponent<UIWidget>(), TutorialManager.TutorialMode.Forcibly,
                        (EventDelegate.Callback)(() => {
                            prefab.SetActive(false);
                            Destroy(prefab);  // Clone 都要砍掉， 不然物件可以卡很深的廢物
                        }), false);
                }
                break;
            case TutorialStepID.PetLevelUp: // 召喚獸天賦晉階(2)   左側選單>點提示>打開天賦晉階面板
            case TutorialStepID.PetQualityUp: // 召喚獸輔助QTE(3)    左側選單>點提示>打開輔助技能面板
            case TutorialStepID.PetStarUp: // 召喚獸星級晉階(5)        左側選單>點提示>打開星級晉階面板
            case TutorialStepID.GodPetSummon: // 神獸召喚(12)         左側選單>點提示>打開神獸召喚面板
                // 不在 Char 頁面
                if (currentPage != MenuPageEnum.Team) {
                    if (TutorialManager.CurrentTutorial.CurrentTutorialStep() == TutorialStepID.PetLevelUp) {
                        GuideDialog.ShowGuideText(Localization.Get("guide_msg_5.04.0"), GuideDialogPosition.Bottom, () => {
                            GuideDialog.DismissGuideText();

                            GameObject prefab = CloneForClone(CharacterBtn.gameObject, NavBar.shardedNavBar.navBottomBar.iconTeam.gameObject);
                             
                            pagesManager.TutorialControl.ShowFingerOnTarget(prefab.GetComponent<UIWidget>(), TutorialManager.TutorialMode.Forcibly,
                                (EventDelegate.Callback)(() => {
                                        prefab.SetActive(false);
                                        Destroy(prefab);  // Clone 都要砍掉， 不然物件可以卡很深的廢物
                                }), false);
                            pagesManager.TutorialControl.FingerScale = new Vector3(1, -1, 1);
                        });
                    }else if (TutorialManager.CurrentTutorial.CurrentTutorialStep() == TutorialStepID.PetQualityUp) {

                        GuideDialog.ShowGuideText(Localization.Get("guide_msg_5.06.0"), GuideDialogPosition.Center, () => {
                            GuideDialog.DismissGuideText();

                            GameObject prefab = CloneForClone(CharacterBtn.gameObject, NavBar.shardedNavBar.navBottomBar.iconTeam.gameObject);

                            pagesManager.TutorialControl.ShowFingerOnTarget(prefab.GetComponent<UIWidget>(), TutorialManager.TutorialMode.Forcibly,
                                (EventDelegate.Callback)(() => {
                                            prefab.SetActive(false);
                                            Destroy(prefab);  // Clone 都要砍掉， 不然物件可以卡很深的廢物
                                }), false);
                            pagesManager.TutorialControl.FingerScale = new Vector3(1, -1, 1);
                        });
                    } else {
                        GameObject prefab = CloneForClone(CharacterBtn.gameObject, NavBar.shardedNavBar.navBottomBar.iconTeam.gameObject);

                        pagesManager.TutorialControl.ShowFingerOnTarget(prefab.GetComponent<UIWidget>(), TutorialManager.TutorialMode.Forcibly,
                            (EventDelegate.Callback)(() => {
                                prefab.SetActive(false);
                                Destroy(prefab);  // Clone 都要砍掉， 不然物件可以卡很深的廢物
                            }), false);
                        pagesManager.TutorialControl.FingerScale = new Vector3(1, -1, 1);
                    }
                }
                break;

            case TutorialStepID.PetStarUpDone: // 升星教學
                // Saves the step, shows a guide text, then points at the main tab if another tab
                // is shown.
                Utility.showLoadingIndicator();
                TutorialManager.CurrentTutorial.SetTutorialStep(TutorialStepID.PetStarUpDone, true.ToString(), delegate(bool success) {
                    Utility.hideHalfLoadingIndicator();
                    GuideDialog.ShowGuideText(Localization.Get("guide_msg_6.02.2"), GuideDialogPosition.Bottom, () => {
                        GuideDialog.DismissGuideText();
                        if (currentPage != MenuPageEnum.Main) {
                            GameObject prefab = CloneForClone(MainBtn.gameObject, NavBar.shardedNavBar.navBottomBar.iconMain.gameObject);
                            pagesManager.TutorialControl.ShowFingerOnTarget(prefab.GetComponent<UIWidget>(), TutorialManager.TutorialMode.Forcibly,
                                (EventDelegate.Callback)(() => {
                                    prefab.SetActive(false);
                                    Destroy(prefab);  // Clone 都要砍掉， 不然物件可以卡很深的廢物
                                }), false);
                            pagesManager.TutorialControl.FingerScale = new Vector3(1, -1, 1);
                        }
                    });
                });
                break;

            case TutorialStepID.CoopIntro:
                // Same as the achievement case: a finger on the main tab when another tab is
                // shown, then the restore action ends either way.
                if (currentPage != MenuPageEnum.Main) {
                    GameObject prefab = CloneForClone(MainBtn.gameObject, NavBar.shardedNavBar.navBottomBar.iconMain.gameObject);

                    pagesManager.TutorialControl.ShowFingerOnTarget(prefab.GetComponent<UIWidget>(), TutorialManager.TutorialMode.Forcibly,
                        (EventDelegate.Callback)(() => {
                            prefab.SetActive(false);
                            Destroy(prefab);  // Clone 都要砍掉， 不然物件可以卡很深的廢物
                        }), false);
                    pagesManager.TutorialControl.FingerScale = new Vector3(1, -1, 1);
                }
                MainGameController.RunningGame.RestorePageActionEnd();
                break;

            case TutorialStepID.StageClockTowerBattle1: // 時鐘塔第一隻怪殺戮後
                break;

            case TutorialStepID.StageClockTowerResult: // 時鐘塔第一戰鬥完結算
                break;

            case TutorialStepID.Stage10Battle1: // 巡迴賽副本第一場戰鬥左下角箭頭
                break;

            case TutorialStepID.ReceiveGodPet: // 獲得第一張神獸提示
                break;
        }
        

        // if Blocked
        if (MainGameController.RunningGame != null && MainGameController.RunningGame.dict_blockSysGuide != null) {
            checkSystemLock(_summonBtn, GameSystemBlocker.BlockedSystemType.Summon, ref lockSummon);

            // Team edit is rechecked only once summon is unlocked and team edit is still locked.
            if (lockSummon == null && lockTeamEdit != null) {  // 召喚開啟時回來檢查人物的鎖
                checkSystemLock(_characterBtn, GameSystemBlocker.BlockedSystemType.TeamPetEdit, ref lockTeamEdit);
            }

            checkSystemLock(_GuildBtn, GameSystemBlocker.BlockedSystemType.Guild, ref lockGuild);

			// A newly unlocked guild that the user has not opened gets its badge.
			// OnClick_PageGuild sets UserCheckedOut and hides the badge.
			if (MainGameController.RunningGame.dict_oriBlockSysGuide.ContainsKey(GameSystemBlocker.BlockedSystemType.Guild)
				&& MainGameController.RunningGame.dict_oriBlockSysGuide[GameSystemBlocker.BlockedSystemType.Guild].JustCompleted
				&& !MainGameController.RunningGame.dict_oriBlockSysGuide[GameSystemBlocker.BlockedSystemType.Guild].UserCheckedOut) {

				this.NewUnlockGuildIcon.gameObject.SetActive(true);
			}

			checkSystemLock(_FriendBtn, GameSystemBlocker.BlockedSystemType.Friend, ref lockFriend);

			if (MainGameController.RunningGame.dict_oriBlockSysGuide.ContainsKey(GameSystemBlocker.BlockedSystemType.Friend)
				&& MainGameController.RunningGame.dict_oriBlockSysGuide[GameSystemBlocker.BlockedSystemType.Friend].JustCompleted
				&& !MainGameController.RunningGame.dict_oriBlockSysGuide[GameSystemBlocker.BlockedSystemType.Friend].UserCheckedOut) {

				this.NewUnlockFriendIcon.gameObject.SetActive(true);
			}
            
            checkSystemLock(_storeBtn, GameSystemBlocker.BlockedSystemType.Shop, ref lockShop);

            // When guild is unlocked and the guild intro is not done, the unlock popup shows once,
            // recorded through the UnlockGuild step. Later calls point straight at the guild tab.
            // Both paths end the restore action.
            if (lockGuild == null && !TutorialManager.CurrentTutorial.GetTutorialStep(TutorialStepID.GuildIntro).AsBool()) {
                if (!TutorialManager.CurrentTutorial.GetTutorialStep(TutorialStepID.UnlockGuild).AsBool()) {
                    StartCoroutine(SystemUnlockedPopup.ShowUnlockPopup(GameSystem.GUILD,
                        delegate() {
                            TutorialManager.CurrentTutorial.UpdateTutorialStep(TutorialStepID.UnlockGuild);
                            if (currentPage != MenuPageEnum.Guild) {
                                GameObject prefab = CloneForClone(_GuildBtn.gameObject, NavBar.shardedNavBar.navBottomBar.iconGuild.gameObject);
                                pagesManager.TutorialControl.ShowFingerOnTarget(prefab.GetComponent<UIWidget>(), TutorialManager.TutorialMode.Forcibly,
                                    (EventDelegate.Callback)(() => {
                                        prefab.SetActive(false);
                                        Destroy(prefab);  // Clone 都要砍掉， 不然物件可以卡很深的廢物
                                    }), false);
                            }
                            MainGameController.RunningGame.RestorePageActionEnd();
                        }
                    ));
                } else {
                    if (currentPage != MenuPageEnum.Guild) {
                        GameObject prefab = CloneForClone(_GuildBtn.gameObject, NavBar.shardedNavBar.navBottomBar.iconGuild.gameObject);
                        pagesManager.TutorialControl.ShowFingerOnTarget(prefab.GetComponent<UIWidget>(), TutorialManager.TutorialMode.Forcibly,
                            (EventDelegate.Callback)(() => {
                                prefab.SetActive(false);
                                Destroy(prefab);  // Clone 都要砍掉， 不然物件可以卡很深的廢物
                            }), false);
                    }
                    MainGameController.RunningGame.RestorePageActionEnd();
                }
            }
        }
        #endregion

        // The free-draw badge is refreshed last, after the summon lock has been updated above.
        CountDownFreeDraw();
    }

    #region System Layer Unlock Animation
    /// <summary>
    /// JustCompleted makes the level-up animation play only on the first call for a given guide.
    /// </summary>
    private void playUnlockNewSystemAnimation(BlockSysGuide blockGuide, Transform target) {
        if (!blockGuide.JustCompleted) {
            blockGuide.JustCompleted = true;

            StartCoroutine(AnimationManager.PlayLevelUpAnimation(target, 1f, Vector3.one, 2000));
        }
    }
    #endregion

    /// <summary>
    /// A blocked system tints the button and stores its guide in the ref field. A system that was
    /// blocked originally but is not blocked now clears the field, restores white only if a lock
    /// was held, and plays the unlock animation once. A system in neither dictionary leaves the
    /// button and the field untouched.
    /// </summary>
    private void checkSystemLock(UIButton btn, GameSystemBlocker.BlockedSystemType blockType, ref BlockSysGuide blockGuide) {
        if (MainGameController.RunningGame != null && MainGameController.RunningGame.dict_blockSysGuide != null) {
            if (MainGameController.RunningGame.dict_blockSysGuide.ContainsKey(blockType)) {
                btn.defaultColor = ConstValue.defaultBlockSysColor;
                blockGuide = MainGameController.RunningGame.dict_blockSysGuide[blockType];
            } else if (MainGameController.RunningGame.dict_oriBlockSysGuide.ContainsKey(blockType)) {
                if (blockGuide != null) {
                    btn.defaultColor = Color.white;
                    blockGuide = null;
                }
                playUnlockNewSystemAnimation(MainGameController.RunningGame.dict_oriBlockSysGuide[blockType], btn.gameObject.transform);
            }
        }
    }


    public IEnumerator openDailySignin(string signInID, string count, PopupPageContainer.OnCloseDelegate onCloseDelegate = null) {
        // Waits 0.3 seconds, then opens the sign-in popup only for a known sign-in id. The close
        // callback and the count reach the popup only if it has a DailySignInPopup component.
        yield return new WaitForSeconds(0.3f);
        var signInDict = ServerSettingManager.SharedManager.dict_AllSignInEventInfo;
        if (signInDict.ContainsKey(signInID)) {
            GameObject dailySignin = CommonMethod.ShowPopUpPage(_DailySigninPrefab, false);
            if (dailySignin.GetComponent<DailySignInPopup>() != null) {
                DailySignInPopup primarySignIn = dailySignin.GetComponent<DailySignInPopup>();
                primarySignIn.onCloseDelegate = onCloseDelegate;
                primarySignIn.importSigninData(signInDict[signInID], count);
            }
        }
    }

    /// <summary>
    /// Setting the counter to the full period makes the next Update fetch mail.
    /// </summary>
    public void ForeceSetRefreshMailCounter() {
        REFRESH_MAIL_COUNTER = REFRESH_MAIL_LIST_PERIOD;
    }

    /// <summary>
    /// Makes the fetch happen after the given number of seconds: 30 sets the counter to 150, and
    /// Update reaches 180 thirty seconds later. A time above 180 gives a negative counter and a
    /// longer wait.
    /// </summary>
    public void SEtRefreshMailBeforeTime(float time) {
		REFRESH_MAIL_COUNTER = REFRESH_MAIL_LIST_PERIOD - time;
    }

    /// <summary>
    /// Restarts the full 180 second wait.
    /// </summary>
    public void ResetMailRefreshTime() {
        REFRESH_MAIL_COUNTER = 0;
    }

    // Update is called once per frame
    void Update () {

        // Adds each frame's time to the shared counter, requests new mail once it reaches the
        // period, and then restarts from zero.
        REFRESH_MAIL_COUNTER += Time.deltaTime;
        if (REFRESH_MAIL_COUNTER >= (float) REFRESH_MAIL_LIST_PERIOD) {
            REFRESH_MAIL_COUNTER = 0;
            APIRequest.APICall(APIPath.GetNewMails, NetworkHandler.HTTP_METHOD_GET, null, GetNewMailsCallback, null, 10f, true, false, false, null);
        }

        // Day checks wait while a relogin, a battle or another API call is in progress. A pending
        // nextDayLogin flag shows the relogin alert at once. Otherwise the server day is checked
        // at most once a second, and only when no alert is open.
        if (!goRelogin && !goBattle && !APIRequester.Instance.isCalling) {
            GameTime gt = GameTime.Instance;
            
            if (gt.nextDayLogin) {
                ShowRelogin();
            } else {
                double intervalTime = Time.time - timer;
                if (intervalTime.CompareTo(1f) > 0) {
                    if (Utility.lastAlert == null) {
                        if (gt.checkIsNextDay(true)) {
                            ShowRelogin();
                        }
                    }
                    timer = Time.time;
                }
            }
        }

        PagesManager pm = MainGameController.RunningGame.pageManager;
        // Escape is handled only when nothing else holds input: no touch blocker, API call,
        // loading screen, battle entry, tutorial or restore page.
        if (!blockBackButton && Input.GetKeyDown(KeyCode.Escape) && !pm._touchBlocker.activeInHierarchy && !APIRequester.Instance.isCalling && !Utility.IsLoading && !MainGameController.enterBattle  && !TutorialManager.DoingTutorial && MainGameController.RunningGame.RestorePageAction.PageId == RestorePageId.None) {
            
            
            // Each press closes one thing, in this order: skip a story, close the last alert,
            // close the profile, pop a sub-page, run the root page's back handler or switch to the
            // main tab, close the top popup, and on the main root ask to quit.
            if (StoryPlayer.isShow) {
                if (storyPlayer != null) {
                    storyPlayer.OnClick_Skip();
                }
            } else if (Utility.lastAlert != null) {

                Utility.CloseLastAlert();
            } else if (isProfileShowed) {
                pageProfile.GetComponent<PlayerProfile>().info.OnClick_Close();
                isProfileShowed = false;
            } else if (!pm._currentDisplayConetentLayer.IsRootPage) {
                pm.OnBackButtonTapped();
            } else if (!(pm._currentDisplayConetentLayer is MainPageController)) {
                if (pm._currentDisplayConetentLayer.backButtonHandler != null) {
                    pm._currentDisplayConetentLayer.backButtonHandler();
                } else {
                    OnBottomBarItemClicked(_mainBtn.gameObject);
                }
            } else if (pm.popUpPageList.Count > 0) {
                pm.popUpPageList.Last().OnClose();
            } else if (!isQuitGameShowed) {
                // Confirming the quit alert closes the application.
                Utility.ShowAlertWithCancel(Localization.Get("quitgame"), Localization.Get("quitgame_alert"), delegate() {
                    isQuitGameShowed = false;
                    Application.Quit();
                }, delegate() {
                    isQuitGameShowed = false;
                });
            }
        }   
    }

    /// <summary>
    /// Adds only mails whose ids are not already in the player's list, and sets the new-mail flag
    /// when at least one was added.
    /// </summary>
    public void GetNewMailsCallback(JSONNode response) {

        List<int> mailIds = new List<int>();

        if (response["new_mail_list"] != null) {
            bool hasNewMail = false;
            PlayerData player = MainGameController.RunningGame.playerInfo;

            foreach (JSONNode mailJSON in response["new_mail_list"].AsArray) {

                MailData data = new MailData(mailJSON);
                if (!player.MailList.ContainsKey(data.MailID)) {
                    player.MailList.Add(data.MailID, data);
                    hasNewMail = true;
                    
                    mailIds.Add(data.MailID);

                }

                // Attachments are stored only for mails added in this call, so a repeated mail's
                // attachments are not added again. Example: known mail 7 gets none, while new mail
                // 8 with two attachments gets a list of two.
                if (mailJSON["attachment_list"] != null) {
                    foreach (JSONNode attachment in mailJSON["attachment_list"].AsArray) {
                        RewardData reward = new RewardData(attachment);
                        int id = data.MailID;

                        if (mailIds.IndexOf(id) != -1) {
                            if (!player.MailAttachments.ContainsKey(id)) {
                                player.MailAttachments.Add(id, new List<RewardData>());
                            }
                            player.MailAttachments[id].Add(reward);
                        }                        
                    }
                }

            }

            if (hasNewMail) {
                MainGameController.RunningGame.m_HasNewMail = true;
			}
        }
    }

    /// <summary>
    /// Pushes the shared counter past the period, so the next Update fetches mail.
    /// </summary>
    public static void GetMails() {     
        REFRESH_MAIL_COUNTER += REFRESH_MAIL_LIST_PERIOD;
    }

    /// <summary>
    /// With clone true, the prefab is instantiated. With clone false, the given object itself,
    /// usually a cached page from pageStore, is moved into the container. A PageControllerBase on
    /// it is pushed onto the page manager. A null go returns null and changes nothing.
    /// </summary>
    private GameObject addControllerToContainer(GameObject go, bool clone = true) {
        if (go != null) {
            if (clone) {
                go = Instantiate(go) as GameObject;
            }
            go.transform.parent = _controllerContainer.transform;
            go.transform.localPosition = Vector3.zero;
            go.transform.localScale = Vector3.one;
            go.SetActive(true);

            // Navigation Control
            PageControllerBase pb = go.GetComponent<PageControllerBase>();
            if (pb != null) {
                MainGameController.RunningGame.pageManager.PushNewNavPageLayer(pb, _controllerContainer.transform, true);
            }
        }
        return go;
    }
    
    public void ShowSettingPage() {
        // Skipped while loading, on the listed character and item pages, or when the top bar
        // disables clicks. isShowingSetting stops a second setting page from opening.
        if (Utility.IsLoading) {
            return;
        }
        PagesManager pm = MainGameController.RunningGame.pageManager;
        if (pm._currentDisplayConetentLayer is PetDetailPage_v2 || pm._currentDisplayConetentLayer is TeamArrangementPage || pm._currentDisplayConetentLayer is CharacterBackpackPage 
            || pm._currentDisplayConetentLayer is GodsPackPage || pm._currentDisplayConetentLayer is GodDetailPage_v2 || pm._currentDisplayConetentLayer is GodLevelUpPage 
            || pm._currentDisplayConetentLayer is ChatTemplatePage || pm._currentDisplayConetentLayer is ItemBackpackPage) {
            return;
        }

        NavTopBar navTb = NavBar.shardedNavBar.navTopBar;
        if (navTb != null && navTb.disableClick)
            return;
        if (!isShowingSetting) {
            SoundManger.PlaySound(SoundManger.SoundEffectType.btn_nonFooter);
            GameObject settingPage = Instantiate(_settingPagePrefab) as GameObject;
            PagesManager.RecycleFinger();
            MainGameController.RunningGame.pageManager.PushNewNavPageLayer(settingPage.GetComponent<SettingPage>(), _controllerContainer.transform, true);
            isShowingSetting = true;
        }
    }

    public GameObject ReplaceController(GameObject controllerPrefab) {
        return addControllerToContainer(controllerPrefab);
    }

    protected IEnumerator startMenuBtnAnimate() {
        // The bounce scales to 0.9 over 0.08 s, up to 1.05 over 0.05 s, and back to 1 over 0.03 s,
        // 0.16 s in all, and then turns the glow on.
        float animationDuration = 0.08f;
        CommonMethod.scaleTo(_selectedBtnObj, new Vector3(0.9f, 0.9f, 0.9f), animationDuration, 0, UITweener.Style.Once, UITweener.Method.Linear);
        yield return new WaitForSeconds(animationDuration);

        animationDuration = 0.05f;
        CommonMethod.scaleTo(_selectedBtnObj, new Vector3(1.05f, 1.05f, 1.05f), animationDuration, 0, UITweener.Style.Once, UITweener.Method.Linear);
        yield return new WaitForSeconds(animationDuration);

        animationDuration = 0.03f;
        CommonMethod.scaleTo(_selectedBtnObj, Vector3.one, animationDuration, 0, UITweener.Style.Once, UITweener.Method.Linear);
        yield return new WaitForSeconds(animationDuration);

        BottomIconParticle(_selectedBtnObj, true);
    }

    private void BottomIconParticle(GameObject go, bool turnOn) {
        // Buttons without a MenuButton component are ignored.
        MenuButton menuBtn = go.GetComponent<MenuButton>();
        if (menuBtn != null) {
            menuBtn.SetGlowEffect(turnOn);
        }

    }

    /// <summary>
    /// The main tab would count as locked at TutorialStepID.NONE, which CurrentTutorialStep never answers: this leaves it open.
    /// </summary>
    private bool isFunctionLocked(GameObject sender) {
        bool result = false;
        if (sender == _mainBtn.gameObject) {
            if (TutorialManager.CurrentTutorial.CurrentTutorialStep() == TutorialStepID.NONE) {
                return true;
            }
        }

        // The other tabs count as locked while their lock field is non-null. A sender that is none
        // of the tab buttons is never locked.
        if (sender == _characterBtn.gameObject) {
            result = (lockTeamEdit != null);
        } else if (sender == _summonBtn.gameObject) {
            result = (lockSummon != null);
        } else if (sender == _GuildBtn.gameObject) {
            result = (lockGuild != null);
        } else if (sender == _FriendBtn.gameObject) {
            result = (lockFriend != null);
        } else if (sender == _storeBtn.gameObject) {
            result = (lockShop != null);
        }

        return result;
    }

    private bool isFunctionLocked(MenuPageEnum page) {
        // Page-based version of the lock test. The main page is also locked during
        // Stage3EliteBattle, and pages without a case are never locked.
        switch (page) {
            case MenuPageEnum.Main:
                if (TutorialManager.CurrentTutorial.CurrentTutorialStep() == TutorialStepID.NONE) {
                    return true;
                } else if (TutorialManager.CurrentTutorial.CurrentTutorialStep() == TutorialStepID.Stage3EliteBattle) {
                    return true;
                } else {
                    return false;
                }
            case MenuPageEnum.Team:
                return (lockTeamEdit != null);
            case MenuPageEnum.Summon:
                return (lockSummon != null);
            case MenuPageEnum.Shop:
                return (lockShop != null);
            case MenuPageEnum.Guild:
                return (lockGuild != null);
            case MenuPageEnum.Friend:
                return (lockFriend != null);
            default:
                return false;
        }
    }

    /// <summary>
    /// Returns false to stop a tab switch when the tapped tab is the current one and either
    /// settings are open, which closes them, or the main page is at its top level, where the mail,
    /// PVP and reward views are backed out of. Both cases replay the bounce instead of switching.
    /// </summary>
    private bool checkStartMenuBtnAnimation(MenuButton menuBtn) {
        bool shouldSwitch = true;
        if (menuBtn != null && menuBtn.pageFlag == currentPage) {
            if (isShowingSetting) {
                PagesManager.TapBackButton();
                StartCoroutine(startMenuBtnAnimate());
                shouldSwitch = false;
            } else if (currentPage == MenuPageEnum.Main) {
                MainPageController mainPage = _controllerContainer.GetComponentInChildren<MainPageController>();
                if (mainPage != null && mainPage.atTopPage) {
                    if (mainPage.atWhichPage == MainPageController.whichPage.Mail ||
                        mainPage.atWhichPage == MainPageController.whichPage.PVP ||
                        mainPage.atWhichPage == MainPageController.whichPage.Reward) {
                        PagesManager.TapBackButton();
                    }
                    StartCoroutine(startMenuBtnAnimate());
                    shouldSwitch = false;
                }
            }
        }
        return shouldSwitch;
    }

    public void OnBottomBarItemClicked(GameObject sender) {
        // Also called by the Escape handler. Before Start finishes, no lock blocks a tap. A locked
        // tap plays the blocked sound and shows the lock's tips, and the shop branch sets no tips,
        // so its alert text is empty.
        if (_inited && isFunctionLocked(sender)) {
            SoundManger.PlaySound(SoundManger.SoundEffectType.btn_blocked);
            string tips = string.Empty;
            if (sender == _summonBtn.gameObject) {
                tips = lockSummon.Tips;
            } else if (sender == _GuildBtn.gameObject) {
                tips = lockGuild.Tips;
            } else if (sender == _FriendBtn.gameObject) {
                tips = lockFriend.Tips;
            } else if (sender == CharacterBtn.gameObject) {
                tips = lockTeamEdit.Tips;
            }
            PopupAlert.ShowAlertMessage(tips, 2f, "eb3b1e", 10002, false);
            return;
        }

        PagesManager.RecycleFinger();
        NavBar.shardedNavBar._titleNextMode = NavBar.TtileBarUIMode._0HiddenAllFunButton;
        MenuButton menuBtn = sender.GetComponent<MenuButton>();
        if (checkStartMenuBtnAnimation(menuBtn)) {
            isShowingSetting = false;
            // The guild tab picks the create-guild prefab when the player has no guild id. Other
            // buttons load their own connected prefab, and the prefab is cloned on each tap.
            if (sender == _GuildBtn.gameObject) {
                if (MainGameController.RunningGame.playerInfo.GuildId == null || MainGameController.RunningGame.playerInfo.GuildId == string.Empty) {
                    addControllerToContainer(prefabCreateGuild, true);
                } else {
                    Utility.Log("Guild_id: " + MainGameController.RunningGame.playerInfo.GuildId);
                    addControllerToContainer(prefabGuild, true);
                }
            } else if (menuBtn != null) {
                addControllerToContainer(menuBtn.connectPagePrefab, true);
            }

            BottomIconParticle(sender);

            if (menuBtn != null) {
                currentPage = menuBtn.pageFlag;
            }
        }
    }

    [ContextMenu("CheckNewDay")]
    public bool CheckNewDayRelogin(bool force = false) {
        // Returns true after showing the relogin alert, so callers stop. nextDayLogin is cleared
        // first, so Update does not raise the alert again. The check is skipped during a battle.
        GameTime gameTime = GameTime.Instance;
        if (!goBattle) {
            if (gameTime.nextDayLogin || gameTime.checkIsNextDay(force)) {
                gameTime.nextDayLogin = false;
                ShowRelogin();
                return true;
            }
        }
        return false;
    }

    [ContextMenu("ShowRelogin")]
    void ShowRelogin() {
        // Does nothing while another alert is open. The alert handler clears goRelogin before
        // relogging in.
        if (Utility.lastAlert == null) {
            goRelogin = true;
            string title = Localization.Get("notice");
            string message = Localization.Get("11025_REQUIRE_RELOGIN");
            string tips = string.Empty;
            Action handler = delegate() {
                goRelogin = false;
                MainGameController.ReloginUser(true);
            };
            Utility.ShowAlertMessageBox(title, message, tips, handler, NGUIText.Alignment.Center, 5);
        }
    }

    public bool CloseSetting() {
        // Returns false when it has closed the setting page, so callers stop: a tab tap with
        // settings open only closes them.
        if (isShowingSetting) {
            PagesManager.TapBackButton();
            StartCoroutine(startMenuBtnAnimate());
            isShowingSetting = false;
            return false;
        }
        return true;
    }

    void BottomIconParticle(GameObject select) {
        // Turns the glow off on all six tabs. The first selection then glows at once, while later
        // ones play the click sound and the bounce, which ends by turning the glow on.
        _selectedBtnObj = select;
        BottomIconParticle(_mainBtn.gameObject, false);
        BottomIconParticle(_characterBtn.gameObject, false);
        BottomIconParticle(_summonBtn.gameObject, false);
        BottomIconParticle(_storeBtn.gameObject, false);
        BottomIconParticle(_GuildBtn.gameObject, false);
        BottomIconParticle(_FriendBtn.gameObject, false);
        if (firstTab) {
            firstTab = false;
            BottomIconParticle(_selectedBtnObj, true);
        } else {
            SoundManger.PlaySound(SoundManger.SoundEffectType.btn_footer);
            StartCoroutine(startMenuBtnAnimate());
        }
    }

    void ShowBlockMessage(BlockSysGuide guide) {
        // Shows nothing for a null guide or empty tips.
        if (guide != null && !string.IsNullOrEmpty(guide.Tips)) {
            PopupAlert.ShowAlertMessage(guide.Tips, 2f, "eb3b1e", 10002, false);
        }

    }

    public void OnClick_PageMain() {
        // Unlike the other tabs, the main tab does no new-day check. The lock is ignored while the
        // page manager has no root layer, so the very first tab can always open. When main is not
        // current, pageMain is moved in; when it is current, the stack is popped to the root.
        if (StoryPlayer.isShow) {
            return;
        }
        if (!CloseSetting()) {
            return;
        }
        PagesManager pm = MainGameController.RunningGame.pageManager;
        bool isFirstTab = pm.RootContentLayer == null;
        if (!isFirstTab && isFunctionLocked(MenuPageEnum.Main)) {
            SoundManger.PlaySound(SoundManger.SoundEffectType.btn_blocked);
            
        } else {
            bool inMain = true;
            // fix for not refresh when multi-tap.
            bool isChildPage = false;
            if (currentPage == MenuPageEnum.Main) {
                MainPageController mainPage = pageMain.GetComponent<MainPageController>();
                inMain = false;

                isChildPage = (mainPage.atWhichPage != MainPageController.whichPage.Main);
            }

            if (inMain) {
                PagesManager.RecycleFinger();
                NavBar.shardedNavBar._titleNextMode = NavBar.TtileBarUIMode._0HiddenAllFunButton;
                currentPage = MenuPageEnum.Main;
                BottomIconParticle(_mainBtn.gameObject);

                // pageMain itself is moved in, not a copy, and its signature is set after it
                // becomes the current layer.
                addControllerToContainer(pageMain, false);
                pm._currentDisplayConetentLayer.SetSignature(PageSignature.MainPage);
            } else {
                pm.PopAllToRoot();
                pm._currentDisplayConetentLayer.SetSignature(PageSignature.MainPage);
            }
        }
    }

    public void OnClick_PageTeam() {
        // Stops on a story, a new day or open settings. A locked tab shows its tips, and a repeat
        // tap pops to the root.
        if (StoryPlayer.isShow) {
            return;
        }
        if (CheckNewDayRelogin()) {
            return;
        }
        if (!CloseSetting()) {
            return;
        }
        if (isFunctionLocked(MenuPageEnum.Team)) {
            SoundManger.PlaySound(SoundManger.SoundEffectType.btn_blocked);
            ShowBlockMessage(lockTeamEdit);
        } else if (currentPage != MenuPageEnum.Team) {
            PagesManager.RecycleFinger();

            NavBar.shardedNavBar._titleNextMode = NavBar.TtileBarUIMode._0HiddenAllFunButton;
            currentPage = MenuPageEnum.Team;
            BottomIconParticle(_characterBtn.gameObject);
            
            addControllerToContainer(pageTeam, false);
        } else {
            MainGameController.RunningGame.pageManager.PopAllToRoot();
        }     
    }

    public void OnClick_PageSummon() {
        // Same guards as the team tab, but a repeat tap on summon does nothing.
        if (StoryPlayer.isShow) {
            return;
        }
        if (CheckNewDayRelogin()) {
            return;
        }
        if (!CloseSetting()) {
            return;
        }
        if (isFunctionLocked(MenuPageEnum.Summon)) {
            SoundManger.PlaySound(SoundManger.SoundEffectType.btn_blocked);
            ShowBlockMessage(lockSummon);
        } else if (currentPage != MenuPageEnum.Summon) {
            bool toSummonPage = true;

            if (toSummonPage) {
                PagesManager.RecycleFinger();

                NavBar.shardedNavBar._titleNextMode = NavBar.TtileBarUIMode._0HiddenAllFunButton;
                currentPage = MenuPageEnum.Summon;
                BottomIconParticle(_summonBtn.gameObject);

                addControllerToContainer(pageSummon, false);
            }

        }       
    }

    public void OnClick_PageShop() {
        // Same guards as summon, and a repeat tap on the shop also does nothing.
        if (StoryPlayer.isShow) {
            return;
        }
        if (CheckNewDayRelogin()) {
            return;
        }
        PagesManager pm = MainGameController.RunningGame.pageManager;
        if (!CloseSetting()) {
            return;
        }
        if (isFunctionLocked(MenuPageEnum.Shop)) {
            SoundManger.PlaySound(SoundManger.SoundEffectType.btn_blocked);
            ShowBlockMessage(lockShop);
        } else if (currentPage != MenuPageEnum.Shop) {
            bool allowToShop = true;
            if (allowToShop) {
                PagesManager.RecycleFinger();

                NavBar.shardedNavBar._titleNextMode = NavBar.TtileBarUIMode._0HiddenAllFunButton;
                currentPage = MenuPageEnum.Shop;
                BottomIconParticle(_storeBtn.gameObject);

                addControllerToContainer(pageShop, false);
            }
        }
    }

    public void SwitchRootView(Action didAppearCallBcak) {
        // Loads the switch page from Resources on every call and sets currentPage to Unknown, so
        // the next tap on any tab loads that tab's page again.
        SwitchRootPage switchRootPage = ((GameObject)Instantiate(Resources.Load("Prefabs/PageControllers/MainPage/SwitchPageController"))).GetComponent< SwitchRootPage>();
        switchRootPage.didAppearCallBack = didAppearCallBcak;
        PagesManager.RecycleFinger();
        NavBar.shardedNavBar._titleNextMode = NavBar.TtileBarUIMode._0HiddenAllFunButton;
        currentPage = MenuPageEnum.Unknown;
        
        addControllerToContainer(switchRootPage.gameObject, false);
    }

    public void OnClick_PageGuild(bool forceReload = false) {

        // forceReload reopens the guild tab even when it is current. The guild and create-guild
        // pages are each created once and reused, and the guild view event fires only when the
        // guild page is first built.
        if (StoryPlayer.isShow) {
            return;
        }
        if (CheckNewDayRelogin()) {
            return;
        }
        if (!CloseSetting()) {
            return;
        }
        if (isFunctionLocked(MenuPageEnum.Guild)) {
            SoundManger.PlaySound(SoundManger.SoundEffectType.btn_blocked);
            ShowBlockMessage(lockGuild);
        } else if (forceReload || currentPage != MenuPageEnum.Guild) {

			// Hides the badge and marks the unlock as seen, so CheckTutorialFinger does not show
			// it again.
			this.NewUnlockGuildIcon.gameObject.SetActive(false);

			if (MainGameController.RunningGame.dict_oriBlockSysGuide.ContainsKey(GameSystemBlocker.BlockedSystemType.Guild)) {
				MainGameController.RunningGame.dict_oriBlockSysGuide[GameSystemBlocker.BlockedSystemType.Guild].UserCheckedOut = true;
			}

            bool allowToShop = true;
            if (allowToShop) {
                PagesManager.RecycleFinger();

                NavBar.shardedNavBar._titleNextMode = NavBar.TtileBarUIMode._0HiddenAllFunButton;
                currentPage = MenuPageEnum.Guild;
                BottomIconParticle(_GuildBtn.gameObject);

                if (MainGameController.RunningGame.playerInfo.GuildId == null || MainGameController.RunningGame.playerInfo.GuildId == string.Empty) {
                    if (pageCreateGuild == null) {
                        pageCreateGuild = (GameObject)Instantiate(prefabCreateGuild);
                        pageCreateGuild.transform.parent = this.pageStore;
                        pageCreateGuild.transform.Reset();
                    }
                    addControllerToContainer(pageCreateGuild, false);
                } else {
                    if (pageGuild == null) {
                        pageGuild = (GameObject)Instantiate(prefabGuild);
                        pageGuild.transform.parent = this.pageStore;
                        pageGuild.transform.Reset();

                        GA.View("Guild_View");
                    }
                    addControllerToContainer(pageGuild, false);
                }
            }
        } else {
            MainGameController.RunningGame.pageManager.PopAllToRoot();
        }
    }
    
    public void setGuildAlert(bool isON) {
    }

    public void OnClick_PageFriend() {

        // The friend badge and its UserCheckedOut flag are updated like the guild's, and a repeat
        // tap does nothing.
        if (StoryPlayer.isShow) {
            return;
        }
        if (CheckNewDayRelogin()) {
            return;
        }
        if (!CloseSetting())
            return;
        if (isFunctionLocked(MenuPageEnum.Friend)) {
            SoundManger.PlaySound(SoundManger.SoundEffectType.btn_blocked);
            ShowBlockMessage(lockFriend);
        } else if (currentPage != MenuPageEnum.Friend) {
			this.NewUnlockFriendIcon.gameObject.SetActive(false);

			if (MainGameController.RunningGame.dict_oriBlockSysGuide.ContainsKey(GameSystemBlocker.BlockedSystemType.Friend)) {
				MainGameController.RunningGame.dict_oriBlockSysGuide[GameSystemBlocker.BlockedSystemType.Friend].UserCheckedOut = true;
			}

            bool allowToShop = true;
			if (allowToShop) {
                PagesManager.RecycleFinger();

                NavBar.shardedNavBar._titleNextMode = NavBar.TtileBarUIMode._0HiddenAllFunButton;
                currentPage = MenuPageEnum.Friend;
                BottomIconParticle(_FriendBtn.gameObject);

                addControllerToContainer(pageFriend, false);
            }
        }
    }

    void setTapFingerHidden(bool flag) {
        // Changes only the skeleton's alpha, 0 to hide and 1 to show. Nothing happens when the
        // finger is missing or inactive.
        if (_tapFinger != null && _tapFinger.activeSelf) {
            Color skeletonColor = _tapFinger.GetComponentInChildren<SkeletonAnimation>().skeleton.GetColor();
            if (flag) {
                skeletonColor.a = 0f; 
            } else {
                skeletonColor.a = 1f;
            }
            _tapFinger.GetComponentInChildren<SkeletonAnimation>().skeleton.SetColor(skeletonColor);
        }
    }
    
    public static void LoadChapterMap(string id, PagesManagerLayerMaskColor maskColor = PagesManagerLayerMaskColor.Black) {
        // Nothing happens when no scene instance exists.
        if (Instance != null) {
            Instance.StartCoroutine(Instance.loadChapterMapByChapterId(id, maskColor));
        }
    }

    IEnumerator loadChapterMapByChapterId(string id, PagesManagerLayerMaskColor maskColor = PagesManagerLayerMaskColor.Black) {
        WaitForEndOfFrame eof = new WaitForEndOfFrame();

        int idx = 0;
        // Ids that are not numbers or are out of range fall back to the first chapter prefab: "5"
        // with three prefabs loads prefab 0. The id string itself is still used for the chapter
        // data lookup below.
        if (!int.TryParse(id, out idx) || idx < 0 || idx >= prefabChapter.Length) {
            idx = 0;
        }
        GameObject go = Instantiate(prefabChapter[idx]) as GameObject;
        go.SetActive(false);
        ChapterMap map = go.GetComponent< ChapterMap>();
        map.TransitionMaskColor = maskColor;

        // The icon list is rebuilt from the selection panel, inactive icons included.
        map._stageIcons.Clear();
        map._stageIcons.AddRange(map._stageSelectionPanel.GetComponentsInChildren<StageSelectionIcon>(true));

        // Saves the map's own ChapterId, not the requested id.
        PlayerPrefs.SetString("last_visited_map", map.ChapterId);
        PlayerPrefs.Save();

        yield return eof;

        // Known chapter data updates the map directly. Otherwise the data is fetched first and the
        // coroutine waits for it.
        if (MainGameController.RunningGame.dict_Chapters.ContainsKey(id)) {
            map.updateMapContent();
            yield return eof;
        } else {
            yield return StartCoroutine(map.AskChapterData());
        }

        yield return eof;

        // The map is pushed with its mask fully opaque, and the mask starts fading a frame later,
        // so the map appears out of black.
        MainGameController.RunningGame.pageManager.PushNewNavPageLayer(map, null, false);
        map.GetComponent<UIPanel>().alpha = 1f;

        map.blackMask.alpha = 1f;
        map.blackMask.sortingOrder = 20;
        map.blackMask.Refresh();

        if (map._eventPoint != null) {
            map._eventPoint.SetActive(false);
        }


        yield return eof;

        bool fadeOut = false;
        if (fadeOut) {
            map.blackMask.alpha = 0f;
        } else {
            map.FadeOutMask();
        }

        // The event point stays hidden unless the clock tower is unblocked.
        if (!MainGameController.RunningGame.dict_blockSysGuide.ContainsKey(GameSystemBlocker.BlockedSystemType.ClockTower)) {
            map.shouldShowClockTower = true; 
            if (map._eventPoint != null) {
                map._eventPoint.SetActive(true);
            }
        }
    }

    public static void CheckTutorialFingerBottomBar() {
        // Static entry for other pages. It does nothing when no instance exists.
        if (Instance != null) {
            Instance.CheckTutorialFinger();
        }
    }

    public static void ActivateMainScene(bool Activate = true) {
        // Hides or shows the page container and the nav bar together.
        if (Instance != null) {
            Instance._controllerContainer.SetActive(Activate);
            Instance._navBarObject.SetActive(Activate);
        }
    }

    bool isProfileShowed;
    bool isQuitGameShowed;

    public void ShowProfile() {
        // The profile is created once, next to the nav bar. The flag lets Escape close it.
        if (pageProfile == null) {
            pageProfile = (GameObject)Instantiate(prefabProfile);
            pageProfile.transform.parent = _navBarObject.transform.parent;
            pageProfile.transform.Reset();
        }

        PlayerProfile pp = pageProfile.GetComponent< PlayerProfile>();
        pp.Show();
        isProfileShowed = true;
    }

    public bool CheckPageInStore(GameObject page) {
        // True for null or parked pages. False means the page is in use outside pageStore.
        return (page == null || page.transform.parent == pageStore);
    }

    public void CheckCharactorPrompts(bool godneedcheck = false, bool petneedcheck = true, string petID = null) {
        // A pet id makes both inspectors check that one id and ignores both flags. Otherwise each
        // inspector runs a full check when its flag is set. The prompt root refreshes in every
        // case.
        if (petID != null) {
                    MainGameController.RunningGame.godInspector.checkSpecifyPrompt(petID.ToString());
        } else if (godneedcheck) {
            MainGameController.RunningGame.godInspector.checkPrompts();
        }
        if (petID != null) {
            MainGameController.RunningGame.petInspector.checkSpecifyPrompt(petID.ToString());
        } else if (petneedcheck) {
            MainGameController.RunningGame.petInspector.checkPrompts();
        }
        this.charPromptRoot.checkPrompt(true);
    }

    public void QuestRediect(GameSystem system, int param = 0, int param2 = 0, int param3 = 0) {
        // Routes a quest target to its page. Only GameItem uses the parameters: param is cast to
        // RewardType and param2 is passed as a string. Systems with empty cases do nothing.
        switch (system) {
            case GameSystem.SYSTEM:

                break;
            case GameSystem.BATTLE:
            case GameSystem.Stage:
            case GameSystem.Story:
                MainPageController.instance.OnChapterClicked(null);
                break;
            case GameSystem.GM:
                break;
            case GameSystem.GUILD:
                OnClick_PageGuild();
                break;
            case GameSystem.MAIL:
                MainPageController.instance.onMailClick(null);
                break;
            case GameSystem.PvP:
                MainPageController.instance.OnPVPClicked(null);
                break;
            case GameSystem.Friend:
                OnClick_PageFriend();
                break;
            case GameSystem.SignInReward:
                MainPageController.instance.onDailySigninClicked();
                break;
            case GameSystem.Summon:
                OnClick_PageSummon();
                break;
            case GameSystem.CMS:
                break;
            case GameSystem.Auth:
                break;
            case GameSystem.Mall:
                OnClick_PageShop();
                break;
            case GameSystem.Pet:
				// Pet opens the summon view on the team page only when pet level-up is not
				// blocked; otherwise an alert is shown.
				if (!MainGameController.RunningGame.dict_blockSysGuide.ContainsKey(GameSystemBlocker.BlockedSystemType.PetLevelUp)) {
                    pageTeam.GetComponent<CharacterMenuControllerPage>().OnClick_Summon();
				} else {
					PopupAlert.ShowAlertMessage(Localization.Get("unlock_require_3"), 2f, "ff0000", 10002, false);
				}
                break;
            case GameSystem.God:
                pageTeam.GetComponent<CharacterMenuControllerPage>().OnClick_God();
                break;
            case GameSystem.PushNotification:
                break;
            case GameSystem.Achievement:
                MainPageController.instance.OnRewardClick(null);
                break;
            case GameSystem.Coop:
                MainPageController.instance.coopBattleClicked(null);
                break;
            case GameSystem.User:
                break;
            case GameSystem.VIP:
                OnClick_PageShop();
                break;
            case GameSystem.ClockTower:
                // A blocked clock tower shows its tips. Otherwise the page is loaded from
                // Resources and pushed into the container.
                Dictionary<GameSystemBlocker.BlockedSystemType, BlockSysGuide> chapters = MainGameController.RunningGame.dict_blockSysGuide;
                if (chapters.ContainsKey(GameSystemBlocker.BlockedSystemType.ClockTower)) {
                    PopupAlert.ShowAlertMessage(chapters[GameSystemBlocker.BlockedSystemType.ClockTower].Tips, 2f, "eb3b1e", 10002, false);
                } else {
                    var contentLayer = this._controllerContainer.transform;

                    GA.View("ClockTower_View");
                    GameObject go = Instantiate(Resources.Load("Prefabs/Pages UI/StageSelection/ClockTowerPagePanel")) as GameObject;
                    ClockTowerChapter page = go.GetComponent<ClockTowerChapter>();
                    MainGameController.RunningGame.pageManager.PushNewNavPageLayer(page, contentLayer, true);
                }
                break;
            case GameSystem.Explore:
                MainPageController.instance.onMaterialStageClicked(null);
                break;
            case GameSystem.Store:

                // The secret shop opens only when a store setting with a positive expire time
                // exists and the server countdown time is still before it.
                var secretShop = ServerSettingManager.SharedManager.dict_StoreSetting.FindValue((x) => {
                    return x.Value.expireTime > 0;
                });

                if (secretShop != null && GameTime.ServerUnixForCountDown < secretShop.expireTime) {
                    MainPageController.instance.OnClick_SecretShopBtn();
                } else {
                    PopupAlert.ShowAlertMessage(Localization.Get("SecretShopNotOpen"), 2f, "ff0000", 10002, false);
                }

                break;
            case GameSystem.GameItem:
                Utility.ShowAssetRedirect((RewardType)param, param2.ToString());
                break;
            default:
                break;
        }
    }

    public void ConnectNodeServer() {
        // Registers both sockets. Start calls this after the first page has been chosen.
        GlobalSocket.Instance.Register();
        ChatSocket.Instance.Register();
    }

    public IEnumerator BackPageMain() {
        PagesManager pagesManager = MainGameController.RunningGame.pageManager;

        // The coop lobby goes back to the main tab, the waiting room is kept, and every other page
        // is left as it is.
        if (pagesManager._currentDisplayConetentLayer is CoopRoomWaitingNavPage) {
            
        } else if (pagesManager._currentDisplayConetentLayer is CoopLobbyNavPage) {
            OnClick_PageMain();
        }
        yield break;
    }

    public IEnumerator ReconnectNodeJs() {
        // Destroys the global socket, then waits one second and runs WaitSocket on each pass until
        // it reports registered.
        GlobalSocket.Instance.SelfDestroy();
        while (!GlobalSocket.Instance.isRegistered) {
            yield return new WaitForSeconds(1f);
            yield return StartCoroutine(GlobalSocket.WaitSocket());
        }
    }
}
