/*
 * Runs the login scene from launch until the player enters the main game. Awake applies the saved
 * volumes, places the login buttons and, on the first load only, sets up push notifications. Start
 * then begins a chain of coroutines: CheckServer finds the system API address, CheckSystem reads
 * server properties and languages, CheckDownload fetches and unpacks assets, and AfterDownload
 * hands over to prepareForLogin. Login continues through loginWithUsernamePW, loginUser or
 * RegisterUser, and onLoginSucceed with initGameProfile. The flags clickedLogin, inloginProgress,
 * foundAccount and startTapped are shared by these steps and decide which panels show and whether
 * a new request may start.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;

using SimpleJSON;

using System.IO;
using System.Security.Cryptography;

using System.Text;

public class LoginManager : MonoBehaviour
{

    /// <summary>
    /// Static, so it outlives the scene. When set, CheckDownload calls LoginAccount straight after
    /// AfterDownload, and ShowButtons goes directly to OnQuickLoginTapped instead of showing the
    /// quick-login panel.
    /// </summary>
    public static bool AUTO_LOGIN;
    /// <summary>
    /// Assigned in Awake, so it points at the component from the most recent load of this scene.
    /// </summary>
    public static LoginManager instance;


    // UI
    public GameObject uiGroup;
    public GameObject ResetObj;
    public GameObject TaptoStartObj;
    public GameObject QuickLoginObj;
    public GameObject LoginButtons;
    public GameObject DevLoginButtons;
    public GameObject downloadBar;
    public GameObject AccLoginObj;

    public GameObject serverListPrefab;

    // Prefabs
    public GameObject guestLoginButton;
    public GameObject facebookLoginButton;
    public GameObject twitterLoginButton;
    public GameObject googleLoginButton;
    public GameObject gameCenterLoginButton;
    public GameObject oldAcLoginButton;
    public GameObject newAcLoginButton;

    public GameObject guestRegisterNoticePopupPrefab;

    public TextAsset defaultCSV;


    /// <summary>
    /// Replaced by the acc_id field of the account login response in loginWithUsernamePW. It is
    /// then sent as acc_id by loginUser and by the leader pet request.
    /// </summary>
    public string accid = "1";
    /// <summary>
    /// Keyed by server prefix. Each value holds six ints in the order pet_id, level, star_id,
    /// quality, property, rarity. It is filled after the account login, read by ShowButtons to pick
    /// a server when no ServerId is saved, and cleared by ResetAccount.
    /// </summary>
    public Dictionary<string, int[]> accountAllLeaderPets = new Dictionary<string, int[]>();
    string newUserName = string.Empty;
    string newLoginID = string.Empty;

    // These ui components declare at scene
    // we have to connect in scene and assign into prefab at runtime
    public UILabel checkingMessage;

    public UIProgressBar dlProgress;
    public UIProgressBar dlProgressFile;

    // Edit box for login account here...
    public UIInput AccInput;
    public UIInput PwInput;

    public UILabel _downloadLabel;

    public UILabel serverNameLabel;

    public GameObject announcementBtn;
    public GameObject announcementNews;

    public GameObject customerServiceBtn;
    public GameObject userCenterBtn;

    public DownloadDisplay displayOnLogin;
    public DownloadDisplay displayOnCover;

    [SerializeField] GameObject _dev;
    public GameObject announcementPagePrefab;
    public UIPanel LoginPanel;

    public NavBar NavBar;
    public LoginAccount loginAccount;
    public CreateAccount createAccount;
    public LanguageSelect languageSelect;
    public UISprite symeniaLogo;
    public UITexture anotherLogo;

    GameObject _loadingObj;

    /// <summary>
    /// The pet and display name from the last RegisterUser(petId, displayname) call. The
    /// parameterless RegisterUser reuses them, so a repeated registration sends the same choice.
    /// Both stay null until that first call.
    /// </summary>
    string _selectedPetId;
    string _inputtedDisplayname;

    AssetBundle _bundle;

	public AssetsDownloader downloader;
    public AssetsCopy iosAssets;
    public int lastAssetVersion;

    /// <summary>
    /// Set at the start of loginWithUsernamePW and cleared in both of its callbacks. A second call
    /// made while a request is pending returns without doing anything.
    /// </summary>
    public bool inloginProgress;
    /// <summary>
    /// Set when the player starts a login, and cleared on success, on failure or on cancel. While
    /// it is set, ShowButtons hides every login panel and the reset, announcement and quick-login
    /// handlers ignore taps.
    /// </summary>
    public bool clickedLogin;
    /// <summary>
    /// Records that the tap-to-start screen was passed, so later ShowButtons calls show the account
    /// buttons directly.
    /// </summary>
    public bool startTapped;

    /// <summary>
    /// True while CheckDownload runs. ShowButtons returns early during that time, so no login panel
    /// appears over the download display.
    /// </summary>
    public bool isDownloadFlow;

    public GameObject r2dSDKPrefab;

    public ServerData serverData;
    /// <summary>
    /// Static count of Awake calls across scene loads. The value 1 marks the first load:
    /// notification setup in Awake and the Google Games check in AfterDownload run only then.
    /// </summary>
    private static int initTimes;

    private bool oldACLogin;
    private bool isfinishedGameCenterFirstCall = false;

    public AudioSource bgm;
    public GameObject dlCover;

    /// <summary>
    /// Set by the purchase-restore callback in initGameProfile, which polls it before it leaves for
    /// the menu scene.
    /// </summary>
    public bool restorePurchaseEnd;

    public float lastEscape;

    /// <summary>
    /// True once stored or freshly entered credentials are known to belong to an existing account.
    /// It selects between the quick-login panel and the account buttons in ShowButtons. It also
    /// decides whether loginWithUsernamePW fetches leader pets.
    /// </summary>
    public bool foundAccount;
    public GameObject doubleConfirmPopup;

	void Awake()
	{
        SimpleJSON.JSONNode GameLocalSetting=null;
        SimpleJSON.JSONNode LocalUserSetting=null;
        // Reading both properties here exposes a failure to load either stored file. On any
        // exception both persisted files are deleted, not only the one that failed.
        try
        {
            GameLocalSetting = Config.CurrentSetting;
            LocalUserSetting = Config.CurrentUserData;
        }
        catch(Exception e)
        {
            Debug.Log(e.Message);
            File.Delete(Config.PersistentConfigPath);
            File.Delete(Config.PersistentUserDataPath);

        }
        
        {
            {
                // The saved music volume goes to both the shared music source and this scene's own
                // bgm source before bgm starts, so the login music plays at the saved level from
                // its first frame.
                float v = Config.CurrentSetting[ConfigKey.kLocalSettingBGM].AsFloat;

                SoundManger.SharedInstance._bgmAudioSource.volume = v;

                bgm.volume = v;
            }


            float v2 = Config.CurrentSetting[ConfigKey.kLocalSettingSFX].AsFloat;
            
            // 設定桌機音效
            SoundManger.SharedInstance._sfxAudioSource.volume = v2;
            
            // 設定生靈音效
            SoundManger.SharedInstance.voiceSource.volume = Config.CurrentSetting[ConfigKey.kLocalSettingVoice].AsFloat;

            bgm.Play();
        }

        // Hides the sprite logo and shows a texture loaded from Resources at a fixed 352 by 96
        // size, raised 5 units above its parent's origin.
        this.symeniaLogo.enabled = false;
        this.anotherLogo.mainTexture = Resources.Load("Textures/logo_r2") as Texture;
        this.anotherLogo.width = 352;
        this.anotherLogo.height = 96;
        this.anotherLogo.transform.localPosition = new Vector3(0, 5, 0);

        // These three positions match SetupLoginIcon, spacing the guest, Facebook and Google
        // buttons 150 units apart on one row at y = -40.
        this.guestLoginButton.transform.localPosition = new Vector3(150, -40, 0);
        this.facebookLoginButton.transform.localPosition = new Vector3(0, -40, 0);
        this.googleLoginButton.transform.localPosition = new Vector3(-150, -40, 0);
        this.googleLoginButton.SetActive(true);

        initTimes++;



        // Push notification setup runs only on the first Awake of the process, so returning to
        // this scene does not register the builder again.
        if (initTimes == 1)
        {
            var oneSignalID = "ONESIGNAL_APP_ID_PLACEHOLDER";
            OneSignal.UnityBuilder builder = OneSignal.StartInit(oneSignalID, null);
            // The delegate is kept in a static field and created once. The handler body is empty,
            // so this class takes no action of its own when a notification is opened.
            if (handleNotificationOpenedDelegate_LoginManager == null)
            {
                handleNotificationOpenedDelegate_LoginManager = new OneSignal.NotificationOpened(HandleNotificationOpened);
            }
            builder.HandleNotificationOpened(
                handleNotificationOpenedDelegate_LoginManager
                ).EndInit();
            // Asks the notification plugin to show notifications that arrive while the app is in
            // focus as ordinary system notifications.
            OneSignal.inFocusDisplayType = OneSignal.OSInFocusDisplayOption.Notification;
        }

            


		instance=this;
		// Hide Login Buttons
        this.LoginButtons.transform.localScale = Vector3.zero;
        // The SDK prefab is created only when no instance exists yet, so a later load of this
        // scene reuses the existing object.
        if (QuasaRiaDK.instance == null)
        {
            Instantiate(r2dSDKPrefab);
        }

        // hide unused button
        this.oldAcLoginButton.gameObject.SetActive(false);
        this.newAcLoginButton.gameObject.SetActive(false);

		// Avoid Unity's bug
		// Serialize all value types
		Environment.SetEnvironmentVariable ("MONO_REFLECTION_SERIALIZER", "yes");

        DisplayVersion();

        UTNotifications.Manager.Instance.Initialize(false, 0, false);

        // 載入自行下載的csv來覆蓋內建的
        this.ReloadCSV();

        Input.multiTouchEnabled=false;
        // Holds the asset version saved before this session's download. CheckDownload later stores
        // downloader.finalAssetVersion in the settings, but this field keeps the earlier value.
        this.lastAssetVersion = Config.CurrentSetting[ConfigKey.kAssetVersion].AsInt;

        Utility.Log(Application.persistentDataPath);

        
	}

    private static OneSignal.NotificationOpened handleNotificationOpenedDelegate_LoginManager = null;
    private static void HandleNotificationOpened(OSNotificationOpenedResult result)
    {
    }

    /// <summary>
    /// Writes "Ver. " plus Config.AppVersion and the platform newline into the _dev label. For
    /// example, AppVersion 1.2.3 gives "Ver. 1.2.3" followed by a line break. AfterDownload calls
    /// it again.
    /// </summary>
    void DisplayVersion()
    {
        StringBuilder sb = new StringBuilder();

        string newLine = System.Environment.NewLine;

        sb.AppendFormat("Ver. {0}{1}", Config.AppVersion, newLine);

        this._dev.GetComponent<UILabel>().text = sb.ToString();
    }
	
    void Start()
    {
        // Drops the shared server settings before the checks. CheckSystem fills them again through
        // SharedManager from the system response.
        ServerSettingManager.sharedSettingManager = null;

        UTNotifications.Manager.Instance.Initialize(true, 0, false);
        SoundManger.StopBackgroundMusic();

        // Prevent sleeping while playing
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        // On tablets the NGUI root scales to screen height rather than width.
        if (Utility.isIpadOrTablet())
        {
            GameObject uiRoot = UnityEngine.GameObject.Find("UI Root");
            UIRoot uiRootTemp = uiRoot.GetComponent<UIRoot>();
            uiRootTemp.fitWidth = false;
            uiRootTemp.fitHeight = true;
        }

        // Update appends animated dots to this message for as long as it stays visible.
        this.checkingMessage.text = Localization.Get("checkWaiting");
        this.checkingMessage.gameObject.SetActive(true);

        StartCoroutine(CheckServer());


    }


	/// <summary>
	/// Builds the version-check URL from API_PROTO, VERSION_DOMAIN, the build version and a fixed
	/// Android platform. On success the response body becomes the system API base and CheckSystem
	/// starts. On a network error it waits one second and starts a fresh CheckServer, retrying with
	/// no limit.
	/// </summary>
	public IEnumerator CheckServer()
	{
        string plaform = "Android";
        ServerSettingManager.sharedSettingManager = null;
        
		string url = string.Format("{0}{1}/api/?version={2}&platform={3}",
            APIPath.API_PROTO, APIPath.VERSION_DOMAIN, Config.BuildVersion, plaform);

        
        Debug.LogFormat("Server:{0}", url);

        
		WWW www = new WWW(url);
		yield return www;


		if (string.IsNullOrEmpty (www.error)) {



			// An empty body keeps the previous API_SYS_PROPERTY value, so only a non-empty answer
			// replaces the base address.
			if (!string.IsNullOrEmpty (www.text)) {	
				APIPath.API_SYS_PROPERTY = www.text;
			}

			// Ensures a trailing slash so that request paths can be appended directly. For
			// example, a base ending in "/sys" becomes "/sys/".
			if (!APIPath.API_SYS_PROPERTY.EndsWith ("/")) {
				APIPath.API_SYS_PROPERTY += "/";
			}

            Debug.LogFormat("System:{0}", APIPath.API_SYS_PROPERTY);

            StartCoroutine(CheckSystem());
            
		} else {
			// The retry coroutine is started before the error is logged. StartCoroutine runs the
			// new attempt up to its first yield before the log call executes.
			yield return new WaitForSeconds(1.0f);
			StartCoroutine(CheckServer());

			GameLog.Instance.LogMessage(url, www.error, LogType.Exception);
		}
	}

    /// <summary>
    /// Repeats the SystemProperty request until it succeeds, then fixes the UI language. It then
    /// either shows the language picker or goes on to CheckDownload. When the server demands an
    /// update, wait is never cleared, so this coroutine stays suspended until the alert's action
    /// opens the update URL and quits.
    /// </summary>
    public IEnumerator CheckSystem()
	{
		bool wait = true;
		bool anyErr = false;
        if (checkingMessage != null)
        {
            checkingMessage.gameObject.SetActive(true);
        }

        // Each pass resets both flags and sends one request. The error callback sets anyErr, so
        // the loop sends a fresh request. A success clears wait only in the branch where no update
        // is needed.
        do
        {
            wait = true;
            anyErr = false;

            Hashtable param = new Hashtable ();
            param.Add ("ide", "5.2");
            param.Add ("app", Config.AppVersion);
            param.Add ("build", Config.BuildVersion);
            param.Add ("lang", Config.Language);
            APIRequest.APICall(APIPath.SystemProperty, NetworkHandler.HTTP_METHOD_GET,
                param, (json) =>
                {
                    //由response 取得 ANNOUNCEMENT  url
                    ServerSettingManager.SharedManager.announcementLink = json["announcement_url"];

                    if (json["announcement_event_latest_id"] != null)
                    {
                        ServerSettingManager.SharedManager.announcementEventLatestId = json["announcement_event_latest_id"].Value;
                    }
                    if (json["announcement_important_latest_id"] != null)
                    {
                        ServerSettingManager.SharedManager.announcementImportantLatestId = json["announcement_important_latest_id"].Value;
                    }
                    if (json["announcement_status_latest_id"] != null)
                    {
                        ServerSettingManager.SharedManager.announcementStatusLatestId = json["announcement_status_latest_id"].Value;
                    }

                    // Accepts is_need_update as a JSON boolean or as a string equal to "true" in
                    // any letter case. For example, "True" becomes "TRUE" after ToUpper and
                    // matches.
                    bool isNeedUpdate = json["is_need_update"] != null && (json["is_need_update"].AsBool || json["is_need_update"].Value.ToUpper().Equals("TRUE"));
                    if (isNeedUpdate)
                    {
                        Utility.ShowAlertMessageBox(Localization.Get("notice"),
                            Localization.Get("requireUpdate"),
                            string.Empty,
                            () =>
                            {
                                Application.OpenURL((string)json["version"]["url"]);
                                Application.Quit();
                            });
                    }
                    else
                    {
                        // Hands the response to APIRequester for its server list, then rebuilds
                        // Config.Languages from the keys of the languages object. If the response
                        // lists none, Chinese and English are added so the picker always has
                        // entries.
                        APIRequester.Instance.SetServers(json);
                        Config.Languages.Clear();
                        if (json["languages"] != null)
                        {
                            foreach (string k in json["languages"].Keys)
                            {
                                Config.Languages[k] = json["languages"][k].Value;
                            }
                        }
                        if (Config.Languages.Count <= 0)
                        {
							Config.Languages["zh"] = "繁體中文";
                            Config.Languages["en"] = "English";
                        }
                        wait = false;
                    }
                },
                () =>
                {
                    anyErr = true;
                    wait = false;
                },10.0f, false);
            // Waiting also requires Utility.lastAlert to be null, so an alert raised during the
            // request blocks the flow until it is closed.
            WaitUntil waitServerRespand = new WaitUntil(() => {
                return wait == false && Utility.lastAlert == null;
            });
            yield return waitServerRespand;
        } while (anyErr);

        if (!anyErr)
        {
            GameLog log = GameLog.Instance;
            // The language is resolved in this order: an existing Config.Language, then
            // LangDefault when changing the language is disabled, then the Language key saved in
            // PlayerPrefs. If all of these are empty, the language stays empty and the picker is
            // shown below.
            if (string.IsNullOrEmpty(Config.Language))
            {
                if (!Config.LangAbleChange)
                {
                    Config.Language = Config.LangDefault;
                }
                else if (PlayerPrefs.HasKey("Language"))
                {
                    Config.Language = PlayerPrefs.GetString("Language");
                }
            }
            Localization.language = Config.Language;

            // The picker appears when no language could be resolved, or on every start when
            // LangEveryStart is set. Otherwise the download check runs directly.
            if (string.IsNullOrEmpty(Config.Language) || Config.LangEveryStart)
            {
                this.languageSelect.Show((lang) =>
                {
                    // Only a language that appears in Config.Languages is applied. An empty or
                    // unknown pick changes nothing, and the code after this block then restarts
                    // CheckSystem if Config.Language is still empty.
                    if (!string.IsNullOrEmpty(lang) && Config.Languages.ContainsKey(lang))
                    {
                        // Picking a language that is neither the current one nor the last one used
                        // at login discards the downloaded assets, asset.json and dl.json. It also
                        // resets every setting version to 0, so the next CheckDownload fetches
                        // everything again for the new language.
                        if (!lang.Equals(Config.Language) && !lang.Equals(Config.LanguageLast))
                        {
                            if (Directory.Exists(Application.persistentDataPath + "/Assets"))
                            {
                                Directory.Delete(Application.persistentDataPath + "/Assets", true);
                            }
                            if (File.Exists(Application.persistentDataPath + "/asset.json"))
                            {
                                File.Delete(Application.persistentDataPath + "/asset.json");
                            }
                            if (File.Exists(Application.persistentDataPath + "/dl.json"))
                            {
                                File.Delete(Application.persistentDataPath + "/dl.json");
                            }

                            Config.CurrentSetting[ConfigKey.kAssetVersion] = new JSONData(0);
                            Config.CurrentSetting[ConfigKey.kPetSettingVersion] = new JSONData(0);
                            Config.CurrentSetting[ConfigKey.kItemSettingVersion] = new JSONData(0);
                            Config.CurrentSetting[ConfigKey.kPetGodSettingVersion] = new JSONData(0);
                            Config.CurrentSetting[ConfigKey.kRewardSettingVersion] = new JSONData(0);
                            Config.CurrentSetting[ConfigKey.kSkillSettingVersion] = new JSONData(0);
                            Config.CurrentSetting[ConfigKey.kGachaSettingVersion] = new JSONData(0);

                            // Clears the redirect data, the pet clan mapping and the loaded
                            // atlases, so nothing held in memory from the old language stays in
                            // use.
                            RedirectSetting.clearRedirectData();
                            ServerSetingDefaultValue.PetClanMapping = new Dictionary<int, GameEngine_Pet.PetClan>();
                            KeepAtlas.GetInstance().UnloadAll();
                        }

                        Config.CurrentSetting[ConfigKey.kLanguage] = new JSONData(lang);
                        Config.saveCurrentSetting();
                        Config.Language = lang;
                        Localization.language = lang;
                    }
                    if (!string.IsNullOrEmpty(Config.Language))
                    {
                        StartCoroutine(CheckDownload());
                    }
                    else
                    {
                        StartCoroutine(CheckSystem());
                    }
                });
            }
            else
            {
                // On this path CheckSystem finishes only after CheckDownload does. On the picker
                // path, CheckDownload is started from the callback and not awaited.
                yield return StartCoroutine(CheckDownload());
            }
        }
        else
        {
            StartCoroutine(CheckSystem());
        }
	}

    /// <summary>
    /// Asks the downloader which files are missing. It first fetches three small zips out of sight
    /// and reloads the localization. It then runs the visible download and unzip loop, stores the
    /// final asset version and continues with AfterDownload.
    /// </summary>
    public IEnumerator CheckDownload()
    {
        this.isDownloadFlow = true;
		WaitForEndOfFrame eof = new WaitForEndOfFrame();
        // Config.dlAllInLanding is passed to downloader.CheckDownload inverted: true becomes false
        // and false becomes true.
        if (Config.dlAllInLanding)
        {
            yield return StartCoroutine(downloader.CheckDownload(false));
        }
        else
        {
            yield return StartCoroutine(downloader.CheckDownload(true));
        }

        // In the editor with dlDisable set, every download step is skipped. The asset version is
        // still saved and AfterDownload still runs.
        if (!(Application.isEditor && Config.dlDisable))
        {
            List<string> preDLs = new List<string>();
            preDLs.Add("Localization.zip");
            preDLs.Add("loadingDL.zip");
            preDLs.Add("loadingPets.zip");
            bool hasDownload = downloader.dlPaths.Count > 0;

            int zipCount = 0;
            if (hasDownload)
            {
                // The three preloaded zips are retried until downloader.hasError stays false. They
                // are unzipped only when at least one file actually arrived.
                do
                {
                    downloader.hasError = false;
                    yield return StartCoroutine(
                        HiddenDownload(preDLs.ToArray())
                    );

                    if (downloader.downloaded > 0)
                    {
                        yield return StartCoroutine(downloader.UnZip());
                    }

                } while (downloader.hasError);

                // 看看是否有替換的CSV
                this.ReloadCSV();


            }

            this.checkingMessage.gameObject.SetActive(false);

            SceneLoading.Close();
            // Recomputed because HiddenDownload removed its files from dlPaths, so only the
            // remaining files count as a visible download.
            hasDownload = downloader.dlPaths.Count > 0;

            {
                // Counts the zips already in the persistent assets folder, top level only. This
                // folder must exist at this point, because GetFiles throws
                // DirectoryNotFoundException otherwise.
                DirectoryInfo directory = new DirectoryInfo(Config.PersistentAssetsDirectory);
                FileInfo[] files = directory.GetFiles("*.zip", SearchOption.TopDirectoryOnly);
                zipCount=files.Length;
            }

            if (hasDownload)
            {
                

                // Download may take long time
                yield return StartCoroutine(downloader.ShowDownloadWarning());
                
                // calculate total count
                foreach (AssetsDownloader.DL DL in downloader.dlPaths)
                {
                    // Adds each pending download that is a zip to the zips already on disk, giving
                    // the total the display shows.
                    if (DL.filename.EndsWith(".zip"))
                    {
                        zipCount++;
                    }
                }


            }

            // Groups zips into display units. For example, 7 zips with dlZipGroup 3 give
            // CeilToInt(7 / 3.0) = 3. A group size of 0 or less leaves the raw count.
            if (Config.dlZipGroup>0)
            {
                zipCount = Mathf.CeilToInt((float)zipCount / Config.dlZipGroup);
            }
            
            if (hasDownload|| zipCount>0) {
                dlCover.SetActive(Config.dlWithCover);
            }
            downloader.downloading = true;
            // The cover display is used when dlWithCover is set, otherwise the display on the
            // login panel.
            DownloadDisplay display = Config.dlWithCover ? displayOnCover : displayOnLogin;
            
            // Each pass downloads the remaining files, then unzips when dlAllUnzip is set and zips
            // exist. The pass repeats while downloader.hasError is true.
            do
            {
                if (hasDownload)
                {
                    downloader.hasError = false;
                    // The start-of-download client log with percent 0 is sent only while the
                    // display component is disabled.
                    if (!display.enabled)
                    {
                        Hashtable param = new Hashtable();
                        param["e"] = "dl_assets";
                        param["percent"] = "0";
#pragma warning disable CS0612
                        APIRequest.APICall(APIPath.ClientLog, NetworkHandler.HTTP_METHOD_GET, param, null, null);
#pragma warning restore CS0612
                    }

                    display.zip = zipCount;
                    display.Show();
                    yield return eof;

                    // The login UI group is hidden during the download itself and restored after
                    // the loop.
                    uiGroup.SetActive(false);

                    yield return StartCoroutine(downloader.StartDowload());
                    display.ClientLog(100f);
                }

                if (Config.dlAllUnzip && zipCount>0)
                {
                    display.zip = zipCount;
                    display.Show();
                    // The unzip always reports to displayOnCover, even when displayOnLogin was
                    // chosen above.
                    yield return StartCoroutine(downloader.UnZip(displayOnCover));
                    downloader.downloaded++;
                }
            } while (downloader.hasError);
            downloader.downloading = false;

            

            // With the cover in use, the flow waits until dlCover is no longer active in the
            // hierarchy before the UI group is restored.
            if (Config.dlWithCover)
            {
                while (dlCover.activeInHierarchy)
                {
                    yield return null;
                }
            }

            uiGroup.SetActive(true);
            yield return eof;

            display.Show(false);
            dlCover.SetActive(false);

        }

        this.isDownloadFlow = false;
        // Saves the downloader's final asset version even when nothing was downloaded, so the next
        // launch compares against it.
        Config.CurrentSetting[ConfigKey.kAssetVersion] = new JSONData(downloader.finalAssetVersion);
        Config.saveCurrentSetting();

        yield return StartCoroutine(this.AfterDownload());

        if (LoginManager.AUTO_LOGIN)
        {
            this.LoginAccount();
        }

        // Shows the announcement badge when the shared server settings report an announcement
        // update.
        if (announcementNews != null)
            announcementNews.SetActive(ServerSettingManager.sharedSettingManager.hasAnnouncementUpdate);
    }

    /// <summary>
    /// Downloads the named files ahead of the visible download. It takes the dlPaths entries whose
    /// filename ends with one of the names and removes them from dlPaths so the main download does
    /// not fetch them again. Entries already present in runtimeDict are dropped without
    /// downloading.
    /// </summary>
    public IEnumerator HiddenDownload(params string[] files)
    {
        if (files == null || files.Length <= 0)
            yield break;

        List<AssetsDownloader.DL> list = new List<AssetsDownloader.DL>();
        List<string> targets = new List<string>();
        foreach (AssetsDownloader.DL DL in downloader.dlPaths)
        {
            for (int i = 0; i < files.Length; ++i)
            {
                if (DL.filename.EndsWith(files[i]))
                {
                    list.AddUnqiue(DL);
                }
            }
            // Stops scanning once there are as many matches as names. For example, if all three
            // zip names are found early, the rest of dlPaths is not searched.
            if (list.Count == files.Length)
                break;
        }

        // i advances only when nothing was removed, because RemoveAt shifts the following entries
        // down into position i.
        for (int i = 0; i < list.Count; )
        {
            downloader.dlPaths.Remove(list[i]);
            if (downloader.runtimeDict.ContainsKey(list[i].filename))
            {
                list.RemoveAt(i);
            }
            else
            {
                ++i;
            }
        }

        if (list.Count > 0)
        {
            // Resets the downloader's counters for this small batch. It downloads in parallel only
            // when dlMulti is above 1.
            downloader.needDownload = list.Count;
            downloader.downloaded = 0;
            if (Config.dlMulti > 1)
            {
                yield return StartCoroutine(downloader.MultiDownload(list, true));
            }
            else
            {
                yield return StartCoroutine(downloader.SingleDownload(list, true));
            }
        }
    }

    /// <summary>
    /// Clears the shared localization, then loads the first file found: the downloaded
    /// Assets/Localization.csv, then the copy under the config path. If neither produced a current
    /// language table, it falls back to the CSV asset assigned in the inspector.
    /// </summary>
    public void ReloadCSV()
    {
        var l = Localization.Share;
        l.Clear();

        string csvP0 = Application.persistentDataPath + "/Assets/Localization.csv";
        string csvS = Config.PersistentConfigPath + "/localiztion/localization.csv";

        if (File.Exists(csvP0))
        {
            l.LoadCSV(csvP0,true);
        }
        else if (File.Exists(csvS))
        {
            l.LoadCSV(csvS, false);
        }

        if (l.Current == null)
        {
            l.LoadCSV(this.defaultCSV);
        }
    }

    /// <summary>
    /// Ends at once. The actual work continues in callbacks and in prepareForLogin. After a logout,
    /// prepareForLogin starts directly. Otherwise, on the first load, the SDK is asked whether the
    /// player is signed in to Google Games: "0" triggers a sign-in first, and prepareForLogin
    /// follows in every branch.
    /// </summary>
    public IEnumerator AfterDownload(bool islogout=false)
    {
        this.checkingMessage.gameObject.SetActive(false);
        this.DisplayVersion();

        if (islogout)
        {
            this.StartCoroutine(this.prepareForLogin(islogout));
        }
        else
        {
            if (initTimes == 1)
            {
                QuasaRiaDK.instance.IsPlayerLoggedInWithGoogleGames(new Action<string>(msg =>
                {
                    if (msg == "0")
                    {
                        QuasaRiaDK.instance.GoogleGamesLoginNoPlus(new Action<string>(msg1 =>
                        {
                            StartCoroutine(this.prepareForLogin(islogout));
                        }));
                    }
                    else
                    {
                        StartCoroutine(this.prepareForLogin(islogout));
                    }
                }));
            }
            else
            {
                StartCoroutine(this.prepareForLogin(islogout));
            }
        }

        yield break;
    }

    /// <summary>
    /// Shows the download bar and refreshes it every frame while downloader.downloading is true.
    /// The label reports the file in progress, capped at the total: 4 of 5 downloaded shows 5/5,
    /// and 5 of 5 also shows 5/5.
    /// </summary>
    IEnumerator DisplayDownload()
    {
        downloadBar.SetActive(true);
        _downloadLabel.gameObject.SetActive(true);
        dlProgress.gameObject.SetActive(true);
        // The second bar is shown only in two-bar mode, and never when the single bar tracks the
        // current file.
        dlProgressFile.gameObject.SetActive(Config.dlTwoBar && !Config.dlOneBarOneFile);
        while (downloader.downloading)
        {
            if(Config.dlOneBarOneFile)
            {
                dlProgress.value = downloader.percentFile;
            }
            else
            {
                dlProgress.value = downloader.percent;
                dlProgressFile.value = downloader.percentFile;
            }
            
            int total = downloader.needDownload;
            int current = Mathf.Min(downloader.downloaded + 1, total);
            this._downloadLabel.text = String.Format("Downloading... {0}/{1}",current,total);
            yield return new WaitForEndOfFrame();
        }
        downloadBar.SetActive(false);
    }


    private void Update()
    {
        // Two Escape presses within one second quit the app. The first press only records its
        // time.
        if(Input.GetKeyDown(KeyCode.Escape))
            {
                float gap = Time.time - lastEscape;
                lastEscape = Time.time;

                if (gap.CompareTo(1f) <= 0)
                {
                    Application.Quit();
                }
            }
        if (this.checkingMessage.gameObject.activeInHierarchy)
        {
            // Cycles one to three dots, changing every third of a second. For example, 1.5 seconds
            // gives FloorToInt(4.5) = 4, 4 % 3 = 1, and 1 + 1 = 2 dots.
            int dots = Mathf.FloorToInt(Time.realtimeSinceStartup * 3) % 3 + 1;
            this.checkingMessage.text = Localization.Get("checkWaiting") + new string('.', dots);
        }



    }

    public void SetupLoginIcon()
    {
        this.guestLoginButton.transform.localPosition = new Vector3(150, -40, 0);
        this.facebookLoginButton.transform.localPosition = new Vector3(0, -40, 0);
        this.googleLoginButton.transform.localPosition = new Vector3(-150, -40, 0);
        this.googleLoginButton.SetActive(true);
    }

    /// <summary>
    /// Shows the announcement and customer-service buttons, then checks the stored credentials. If
    /// the server says the account exists, it goes to PrepareLoginFlow. If the account does not
    /// exist or the check fails, the account buttons appear.
    /// </summary>
    IEnumerator prepareForLogin(bool islogout)
    {
        SetupLoginIcon();

        this._downloadLabel.gameObject.SetActive(false);

        this.downloadBar.SetActive(false);

        this.announcementBtn.SetActive(true);
        this.customerServiceBtn.SetActive(true);

        var username = Config.CurrentUserData[ConfigKey.kUsername];
        var password = Config.CurrentUserData[ConfigKey.kPassword];

        this.foundAccount = true;
        this.foundAccount &= username != null || !string.IsNullOrEmpty(username.Value);
        this.foundAccount &= password != null || !string.IsNullOrEmpty(password.Value);

        if (!foundAccount)
        {
            ShowButtons();
        }
        else
        {
            this.CheckAccountExists((string)username, (string)password, (exisits) =>
            {
                this.foundAccount = exisits;

                if (!this.foundAccount)
                {
                    ShowButtons();
                }
                else
                {
                    // Clearing foundAccount here also makes the later loginWithUsernamePW take its
                    // first-login branch. That branch fetches the leader pets and ends in
                    // ShowButtons.
                    this.foundAccount = false;//不允許自動登入！
                    PrepareLoginFlow();
                }

            }, () =>
            {
                this.foundAccount = false;
                ShowButtons();
            });

        }

        yield break;
    }

    /// <summary>
    /// The account type 999 is stored by loginWithUsernamePW when the SDK gave no r2uid. Such an
    /// account logs in directly with the stored credentials. Any other type needs an SDK token:
    /// with one, LoginWithToken runs and then LoginAccount; without one, the account buttons
    /// appear.
    /// </summary>
    public void PrepareLoginFlow()
    {
        var accountType = Config.CurrentUserData[ConfigKey.kAccountType] != null ? Config.CurrentUserData[ConfigKey.kAccountType].AsInt : 0;
        var username = Config.CurrentUserData[ConfigKey.kUsername];
        var password = Config.CurrentUserData[ConfigKey.kPassword];

        if (accountType != 999)
        {
            QuasaRiaDK.instance.CheckTokenExists((hadToken) =>
            {
                if (hadToken == true)
                {
                    QuasaRiaDK.instance.LoginWithToken((msg) =>
                    {
                        this.LoginAccount();
                    });
                }
                else
                {
                    this.ShowButtons();

                }
            });
        }
        else
        {
            this.LoginAccount();
        }
    }



    /// <summary>
    /// Chooses the visible panel. While a login is clicked, every panel is hidden. A known account
    /// gets a server and either logs in at once with AUTO_LOGIN or shows the quick-login and reset
    /// controls. An unknown account gets tap-to-start or the account buttons, depending on
    /// startTapped.
    /// </summary>
    public void ShowButtons()
    {
        if (this.isDownloadFlow)
            return;

        if (this.clickedLogin)
        {
            QuickLoginObj.SetActive(false);
            ResetObj.SetActive(false);
            LoginButtons.SetActive(false);
            TaptoStartObj.SetActive(false);
        }
        else
        {
            LoginButtons.transform.localScale = Vector3.one;
            if (this.foundAccount)
            {
                // The server id comes from the saved ServerId first, then from the server whose
                // prefix equals the first leader pet key. If neither applies it stays -1, and
                // UpdateAPIDomain replaces that id with a fallback. Passing false keeps this
                // choice out of PlayerPrefs.
                int tempServerId = -1;
                if (PlayerPrefs.HasKey("ServerId"))
                {
                    tempServerId = PlayerPrefs.GetInt("ServerId");
                }
                else if (accountAllLeaderPets != null && accountAllLeaderPets.Count > 0)
                {
                    foreach (var serverItem in ServerSettingManager.SharedManager.dict_AllAPIServer)
                    {
                        if (serverItem.Value.prefix == accountAllLeaderPets.FirstKey())
                        {
                            tempServerId = serverItem.Key;
                            break;
                        }
                    }
                }

                this.UpdateAPIDomain(tempServerId, false);

                if (AUTO_LOGIN)
                {
                    this.OnQuickLoginTapped();
                }
                else
                {
                    QuickLoginObj.SetActive(true);
                    ResetObj.SetActive(true);
                    LoginButtons.SetActive(false);
                    TaptoStartObj.SetActive(false);

                    Hashtable param = new Hashtable();
                    param["e"] = "startgame_show";
                    // serverData is always set here, because UpdateAPIDomain assigned it just
                    // above.
                    param["server"] = serverData.prefix;
#pragma warning disable CS0612
                    APIRequest.APICall(APIPath.ClientLog, NetworkHandler.HTTP_METHOD_GET, param, null, null);
#pragma warning restore CS0612
                }
            }
            else
            {
                TaptoStartObj.SetActive(!startTapped);
                LoginButtons.SetActive(startTapped);
                QuickLoginObj.SetActive(false);
                ResetObj.SetActive(false);

                Hashtable param = new Hashtable();
                param["e"] = "tapstart_show";
#pragma warning disable CS0612
                APIRequest.APICall(APIPath.ClientLog, NetworkHandler.HTTP_METHOD_GET, param, null, null);
#pragma warning restore CS0612
            }





        }
    }
    #region Reset Account
    /// <summary>
    /// Ignored while a download runs or a login was clicked. The confirmation text depends on the
    /// account type: type 0 gets the plain logout message, and any other type gets the message for
    /// bound accounts.
    /// </summary>
    public void resetDidTap(GameObject sender)
    {
        if (!this.downloader.downloading &&
            !this.clickedLogin)
        {
            // On confirmation the SDK and Facebook sessions are logged out before the account data
            // is reset.
            Action onConfirmed = () => { 
                QuasaRiaDK.instance.Logout((string msg) => { });
                QuasaRiaDK.instance.FacebookLogout((string msg) => { });
                foundAccount = false;
                ResetAccount();
            };

            var accountType = Config.CurrentUserData[ConfigKey.kAccountType] != null ? Config.CurrentUserData[ConfigKey.kAccountType].AsInt : 0;
            string title = Localization.Get("logoutConfirm");
            string message = Localization.Get(accountType == 0 ? "logoutMessage" : "logoutMessageForBinding");
            Utility.ShowDoubleConfirmPopup(doubleConfirmPopup, title, message, onConfirmed);
        }
    }

    /// <summary>
    /// Clears the cached server settings, leader pets, scheduled notifications and stored account.
    /// It then restarts the whole startup flow from CheckServer.
    /// </summary>
    public void ResetAccount()
    {
        ServerSettingManager.sharedSettingManager = null;
        this.accountAllLeaderPets.Clear();
        UTNotifications.Manager.Instance.CancelAllNotifications();
        Config.ResetAccount(true);
        StartCoroutine(CheckServer());
    }
    #endregion


    public void AccLoginDidTap(GameObject sender)
    {
        SoundManger.PlaySound(SoundManger.SoundEffectType.btn_confirm);

        LoginButtons.SetActive(false);
        QuickLoginObj.SetActive(false);
        ResetObj.SetActive(false);
        loginAccount.Show();
    }

    public void ShowLoginButtons()
    {
        TaptoStartObj.SetActive(false);

        LoginButtons.SetActive(true);

        if (!this.startTapped)
        {
            startTapped = true;
        }

        Hashtable param = new Hashtable();
        param["e"] = "tapstart_click";
#pragma warning disable CS0612
        APIRequest.APICall(APIPath.ClientLog, NetworkHandler.HTTP_METHOD_GET, param, null, null);
#pragma warning restore CS0612
    }


    /// <summary>
    /// Resolves the credentials. Empty arguments fall back to the stored username and password. A
    /// non-empty SDK r2Name or r2uid overrides the user or password, even when it was passed
    /// explicitly.
    /// </summary>
    public void LoginAccount(string user = "", string pass = "")
    {
        if (Config.CurrentUserData[ConfigKey.kUsername] != null && user == string.Empty)
        {
            user = Config.CurrentUserData[ConfigKey.kUsername].Value;
        }

        if (Config.CurrentUserData[ConfigKey.kPassword] != null && pass == string.Empty)
        {
            pass = Config.CurrentUserData[ConfigKey.kPassword].Value;
        }

        if (!string.IsNullOrEmpty(QuasaRiaDK.instance.r2Name))
        {
            user = QuasaRiaDK.instance.r2Name;
        }
        if (!string.IsNullOrEmpty(QuasaRiaDK.instance.r2uid))
        {
            pass = QuasaRiaDK.instance.r2uid;
        }

        loginWithUsernamePW(user, pass);
    }


    /// <summary>
    /// Needs a known account. clickedLogin makes sure repeated taps start loginUser and its client
    /// log only once.
    /// </summary>
    public void OnQuickLoginTapped()
    {
        if (!this.foundAccount)
        {
            return;
        }

        SoundManger.PlaySound(SoundManger.SoundEffectType.btn_confirm);

        if (!clickedLogin)
        {
            clickedLogin = true;
            SoundManger.PlaySound(SoundManger.SoundEffectType.btn_nonFooter);
            loginUser();

            Hashtable param = new Hashtable();
            param["e"] = "startgame_click";
            param["server"] = serverData.prefix;
#pragma warning disable CS0612
            APIRequest.APICall(APIPath.ClientLog, NetworkHandler.HTTP_METHOD_GET, param, null, null);
#pragma warning restore CS0612
        }
    }

    public void OnTryToLoginAcc()
    {
        SoundManger.PlaySound(SoundManger.SoundEffectType.btn_confirm);

        if (!clickedLogin)
        {
            // clickedLogin is set only when both fields have text. An incomplete form leaves the
            // flag clear, so the player can try again.
            clickedLogin = AccInput.value.Length > 0 && PwInput.value.Length > 0;

            if (clickedLogin)
            {
                Utility.Log("Register as new. Account id = " + AccInput.value);
                loginWithUsernamePW(AccInput.value, PwInput.value);
            }
        }
    }

    /// <summary>
    /// Closes the account form and clears clickedLogin, so ShowButtons shows the normal panels
    /// again.
    /// </summary>
    public void OnAccLoginCancelled()
    {
        SoundManger.PlaySound(SoundManger.SoundEffectType.btn_back);
        AccLoginObj.SetActive(false);
        clickedLogin = false;

        ShowButtons();
    }

    public void GuestRegisterDidTap(GameObject sender)
    {
        SoundManger.PlaySound(SoundManger.SoundEffectType.btn_confirm);
    }

    /// <summary>
    /// The SDK creates or logs in the guest account first. The callback then checks the account
    /// using the SDK's r2Name and r2uid: an existing account goes through LoginAccount, which uses
    /// those same SDK values, and a new one is created through createAccount. Only this path marks
    /// the creation as a guest.
    /// </summary>
    public void GuestLoginDidTap(GameObject sender)
    {
        SoundManger.PlaySound(SoundManger.SoundEffectType.btn_confirm);
        LoginButtons.SetActive(false);

        Action callBack = delegate ()
        {
            Hashtable param = new Hashtable();
            param["e"] = "login_guest";
#pragma warning disable CS0612
            APIRequest.APICall(APIPath.ClientLog, NetworkHandler.HTTP_METHOD_GET, param, null, null);
#pragma warning restore CS0612

            CheckAccountExists(QuasaRiaDK.instance.r2Name, QuasaRiaDK.instance.r2uid, (exisits) =>
            {
                createAccount.isGuest = true;
                if (exisits)
                {
                    this.LoginAccount();
                }
                else
                {
                    createAccount.CreateGameAccount(QuasaRiaDK.instance.r2Name, QuasaRiaDK.instance.r2uid, 0, null);
                }
               
            });
        };

        QuasaRiaDK.instance.loginWithNewR2Account(delegate(string msg)
        {
            callBack.Invoke();
        });
    }

    /// <summary>
    /// Same sequence as the guest path, after binding the SDK uid to a Facebook login. It does not
    /// set createAccount.isGuest.
    /// </summary>
    public void FacebookLoginDidTap(GameObject sender)
    {
        SoundManger.PlaySound(SoundManger.SoundEffectType.btn_confirm);

        LoginButtons.SetActive(false);

        Action callBack = delegate () {
            Hashtable param = new Hashtable();
            param["e"] = "login_fb";
#pragma warning disable CS0612
            APIRequest.APICall(APIPath.ClientLog, NetworkHandler.HTTP_METHOD_GET, param, null, null);
#pragma warning restore CS0612

            CheckAccountExists(QuasaRiaDK.instance.r2Name, QuasaRiaDK.instance.r2uid, (exisits) =>
            {
                if (exisits)
                {
                    this.LoginAccount();
                }
                else
                {
                    createAccount.CreateGameAccount(QuasaRiaDK.instance.r2Name, QuasaRiaDK.instance.r2uid, 0, null);
                }

            });
        };

        QuasaRiaDK.instance.BindUidFaceBookLogin(delegate (string msg) {
            callBack.Invoke();
        });
    }

    public IEnumerator GoogleAcLogin()
    {
        yield return null;
    }

    public void GoogleLoginDidTap(GameObject sender)
    {


        SoundManger.PlaySound(SoundManger.SoundEffectType.btn_confirm);

        LoginButtons.SetActive(false);

		Action callBack = delegate () {
			Hashtable param = new Hashtable();
			param["e"] = "login_google";
            #pragma warning disable CS0612
			APIRequest.APICall(APIPath.ClientLog, NetworkHandler.HTTP_METHOD_GET, param, null, null);
            #pragma warning restore CS0612
			
			CheckAccountExists(QuasaRiaDK.instance.r2Name, QuasaRiaDK.instance.r2uid, (exisits) =>
				{
					if (exisits)
					{
						this.LoginAccount();
					}
					else
					{
						createAccount.CreateGameAccount(QuasaRiaDK.instance.r2Name, QuasaRiaDK.instance.r2uid, 0, null);
					}
					
				});
		};

        // The Google Games sign-out finishes before the uid-based login starts. The account check
        // runs only from the inner callback.
        QuasaRiaDK.instance.GoogleGamesSignOut(delegate (string msg) {
            QuasaRiaDK.instance.loginWithGoogleGamesUid((msg1) =>
                                                       {
                callBack.Invoke();
                                                       });
        });
    }

    public void TwitterLoginDidTap(GameObject sender)
    {
        SoundManger.PlaySound(SoundManger.SoundEffectType.btn_confirm);
    }

    public void GameCenterLoginDidTap(GameObject sender)
    {
        SoundManger.PlaySound(SoundManger.SoundEffectType.btn_confirm);
    }

    public void OldLoginDidTap(GameObject sender)
    {
        this.oldACLogin = true;

        AccLoginDidTap(sender);
    }
    /// <summary>
    /// Shows the loading indicator and asks the server whether the pair exists. Empty values become
    /// "1" and "2", so both parameters are always present. When the account does not exist, all
    /// PlayerPrefs are wiped except a true NotLoginGoogleGame flag. A request error shows an alert
    /// whose action repeats the same call.
    /// </summary>
    public void CheckAccountExists(string user, string pw, Action<bool> onSuccess, Action onError = null)
    {
        Utility.showLoadingIndicator();
        Hashtable param = new Hashtable();

        if (string.IsNullOrEmpty(user))
            user = "1";
        if (string.IsNullOrEmpty(pw))
            pw = "2";

        param.Add("username", user);
        param.Add("login_id", pw);
        APIRequest req = new APIRequest(APIPath.CheckAccountCreate, NetworkHandler.HTTP_METHOD_GET, param);
        req.dontShowError = true;

        APIRequester.Instance.SendAPIRequestWithResponse(req,
            (responseJSONNode) =>
            {
                bool responseTemp = responseJSONNode["exists"].AsBool;
                if (responseTemp == false)
                {
                    bool hasGoogleAcc = false;
                    if (PlayerPrefs.HasKey("NotLoginGoogleGame"))
                    {
                        // bool.Parse requires the stored value to be "true" or "false" in any
                        // letter case. Any other text throws.
                        hasGoogleAcc = bool.Parse(PlayerPrefs.GetString("NotLoginGoogleGame", "false"));
                    }

                    PlayerPrefs.DeleteAll();

                    if(hasGoogleAcc)
                        PlayerPrefs.SetString("NotLoginGoogleGame", "true");

                    PlayerPrefs.Save();
                }
                onSuccess.Invoke(responseTemp);
                Utility.hideHalfLoadingIndicator();
                
            },
            (www, apiError) =>
            {
                Utility.hideHalfLoadingIndicator();
                Action tryAgain = () =>
                {
                    CheckAccountExists(user, pw, onSuccess, onError);
                };
                Utility.ShowAlertMessageBox(Localization.Get("notice"), apiError.message,
                    string.Empty,
                    tryAgain);
            },
            null,
            10f
            );
    }

    /// <summary>
    /// Asks the server to register a game account. On success it goes straight to the parameterless
    /// RegisterUser. On failure it clears clickedLogin and brings the login panels back.
    /// </summary>
    public void GuestLogin()
    {
        SceneLoading.Show();

        SimpleJSON.JSONNode savedJSONData = Config.loadLoginData();
        Utility.Log("No logined data.");
        APIRequest req = new APIRequest(APIPath.RegisterGameAccount, NetworkHandler.HTTP_METHOD_GET);
        APIRequester.Instance.SendAPIRequestWithResponse(req,
            (responseJSONNode) =>
            {
                RegisterUser();


            },
            (www, apiError) =>
            {
                clickedLogin = false;

                ShowButtons();

                Utility.hideHalfLoadingIndicator();
                SoundManger.PlaySound(SoundManger.SoundEffectType.btn_cancel);
            }
        );
    }

    /// <summary>
    /// Returns the MD5 digest of the UTF-8 bytes as lowercase hex. Each of the 16 digest bytes
    /// becomes two digits, so the result is always 32 characters. For example, byte 0x0A is written
    /// as "0a".
    /// </summary>
    string hash(string value)
    {
        // 取得byte陣列
        byte[] hashvalue = System.Text.Encoding.UTF8.GetBytes(value);
        // 將陣列結果取雜湊,回傳的也是byte[]
        MD5 md5 = MD5.Create();
        byte[] result = md5.ComputeHash(hashvalue);
        // 將MD5的byte[] 組成字串回傳
        StringBuilder sb = new StringBuilder(64);
        foreach(byte b in result)
        {
            sb.Append(b.ToString("x2"));
        }
        return sb.ToString();
    }

	/// <summary>
	/// Sends the account login once at a time. On success it stores the credentials and language,
	/// marks every tutorial flag as seen, and on a first login fetches the leader pets per server
	/// before ShowButtons. On failure it shows the server message and clears both progress flags.
	/// </summary>
	public void loginWithUsernamePW(string username, string encryptedPw)
	{
		if (this.inloginProgress)
			return;
		
		this.inloginProgress = true;
        Utility.showLoadingIndicator();
        Hashtable param = new Hashtable();
		param.Add("username", username);
		param.Add("login_id", encryptedPw);
        // Without an SDK signature, the signature is built locally: the current Unix time is sent
        // as login_time, and sign is hash(hash(password + time + salt) + salt). With an SDK
        // signature, the SDK's own timestamp and sign are sent instead.
        if(string.IsNullOrEmpty(QuasaRiaDK.instance.sign))
        {
            string timstamp = Utility.CurrentUnixTime(false, true).ToString();

            
            param.Add("login_time", timstamp);

            string salt = "LOGIN_SIGN_SALT_PLACEHOLDER";
            string encStrLogin = encryptedPw + timstamp + salt;
            string sign = hash(hash(encStrLogin)+salt);

            param.Add("sign", sign);
        }
        else
        {
            param.Add("login_time", QuasaRiaDK.instance.timestamp);
            param.Add("sign", QuasaRiaDK.instance.sign);
        }


        param["lang"] = Config.Language;
		
		APIRequest.FillInfo (param);
        APIRequest req = new APIRequest(APIPath.LoginGameAccount, NetworkHandler.HTTP_METHOD_POST, param);
        APIRequester.Instance.SendAPIRequestWithResponse(req,
            (responseJSONNode) =>
			    {
                    this.clickedLogin = false;
				    StartCoroutine(this.loginAccount.Hide());
                    this.inloginProgress = false;
                    this.accid = responseJSONNode["acc_id"];
				    /*
				     * Start
				     * 換帳號登入 清除前個帳號相關資料
				    */
                    if (Config.CurrentUserData[ConfigKey.kUsername].Value != username)
                    {
                        bool hasGoogleAcc = false;
                        if (PlayerPrefs.HasKey("NotLoginGoogleGame"))
                        {
                            hasGoogleAcc = bool.Parse(PlayerPrefs.GetString("NotLoginGoogleGame", "false"));
                        }

                        PlayerPrefs.DeleteAll();

                        if(hasGoogleAcc)
                            PlayerPrefs.SetString("NotLoginGoogleGame", "true");

                        PlayerPrefs.Save();
                    }

                    /*
                     * End
                     */
                    Config.CurrentUserData[ConfigKey.kUsername] = username;
                    Config.CurrentUserData[ConfigKey.kPassword] = encryptedPw;
                    if (string.IsNullOrEmpty(QuasaRiaDK.instance.r2uid))
                    {
                        Config.CurrentUserData[ConfigKey.kAccountType] = "999";
                    }
				    Config.UpdateCurrentUserData();

                    Config.CurrentSetting[ConfigKey.kLanguage] = new JSONData(Config.Language);
                    Config.saveCurrentSetting();
                    Config.LanguageLast = Config.Language;
                    // A single chained assignment sets every listed tutorial flag to true.
                    Config.PetTeamEdited            // 主力上陣引導
                    = Config.PetLevelUped           // 養成引導
                    = Config.PVPIntroduced          // PVP引導
                    = Config.ResonanceSkillPlayed   // 反應技引導
                    = Config.PetGodSkillUpped       // 生靈力重生引導
                    = Config.MainGodPetTeamUped     // 暗黑城隍引導
                    = Config.GodPetSkillPlayed      // 生靈力施放引導
                    = Config.SecondaryGodPetTeamUped// 副生靈力引導
                    = Config.MaterialStageIntroduced// 材料關引導
                    = Config.ResonanceSkillPlayed   // 反應技引導
                    = Config.GuildIntroduced        // 公會引導
                    = Config.NormalCoopIntroduced   // 普通聯盟引導
                    = Config.CoopRewardIntroduced   // 聯盟獎勵箱引導
                    = true;
                    // A first login in this flow sets foundAccount and fetches the leader pets.
                    // ShowButtons then shows the quick-login panel, because foundAccount is now
                    // true. When the flag was already set, only the loading indicator is hidden.
                    if (!foundAccount)
                    {
                        foundAccount = true;

                        Hashtable accountLeaderPetsParam = new Hashtable();
                        accountLeaderPetsParam.Add("acc_id", this.accid);

                        APIRequest accountLeaderPetsReq = new APIRequest(
                            APIPath.GetAccountLeaderPets,
                            NetworkHandler.HTTP_METHOD_GET, accountLeaderPetsParam);
                        APIRequester.Instance.SendAPIRequestWithResponse(accountLeaderPetsReq,
                                                                   (responseJSONNode2) =>
                                                                   {
                                                                       ///<remarks>
                                                                       /// accountAllLeaderPets 是帳號的綁定區所有主力生靈，key值是server_prefix
                                                                       /// 跟localsetting裡的server_prefix 是有在使用的
                                                                       ///</remarks>
                                                                       this.accountAllLeaderPets.Clear();

                                                                       JSONNode leader_pet_list = responseJSONNode2["leader_pet_list"];
                                                                       if (leader_pet_list != null)
                                                                       {
                                                                           string groupKey = string.Empty;
                                                                           // Reads group_1, group_2 and so on, and stops at the
                                                                           // first missing group by jumping i to 999. Groups
                                                                           // equal to the text "null" are skipped. When a
                                                                           // server prefix appears in several groups, the first
                                                                           // one wins. For example, with group_1 and group_2
                                                                           // present and group_3 missing, two groups are read.
                                                                           for (int i = 1; i < 999; ++i)
                                                                           {
                                                                               groupKey = "group_" + i;
                                                                               if (leader_pet_list[groupKey] != null)
                                                                               {

                                                                                   if (leader_pet_list[groupKey] != "null")
                                                                                   {
                                                                                       foreach (var x in leader_pet_list[groupKey].JSONDict)
                                                                                       {
                                                                                           if (!this.accountAllLeaderPets.ContainsKey(x.Key))
                                                                                           {
                                                                                               this.accountAllLeaderPets.Add(x.Key, new int[] {
                                                                                                x.Value["pet_id"].AsInt,
                                                                                                x.Value["level"].AsInt,
                                                                                                x.Value["star_id"].AsInt,
                                                                                                x.Value["quality"].AsInt,
                                                                                                x.Value["property"].AsInt,
                                                                                                x.Value["rarity"].AsInt});
                                                                                           }
                                                                                       }
                                                                                   }
                                                                               }
                                                                               else
                                                                               {
                                                                                   i = 999;
                                                                               }
                                                                           }
                                                                       }
                                                                       Utility.hideHalfLoadingIndicator();
                                                                       this.ShowButtons();
                                                                   },
                                                                   (www, apiError) =>
                                                                   {
                                                                       Utility.hideHalfLoadingIndicator();
                                                                       this.ShowButtons();
                                                                   },
                                                                   null
                                                                   );

                        Utility.hideHalfLoadingIndicator();
                    }
                    else
                    {
                        Utility.hideHalfLoadingIndicator();
                    }
			    },
			(www, apiError) =>
			    {
				Utility.hideHalfLoadingIndicator();
				SoundManger.PlaySound(SoundManger.SoundEffectType.btn_cancel);
                PopupAlert.ShowAlertMessage(apiError.message, 2f, "ff0000", 10002, false);
                this.inloginProgress = false;
                this.clickedLogin = false;
			    },
			null
		    );
	}

    /// <summary>
    /// Checks whether the account has a character on the chosen server, using "SVA" when no server
    /// is selected. If it does, the same parameters go to LoginUser and the response goes to
    /// onLoginSucceed. If not, RegisterUser creates one.
    /// </summary>
    void loginUser() {
        Utility.showLoadingIndicator();
        Hashtable param = new Hashtable();
        param.Add ("acc_id", accid);
        string serverPrefix = string.Empty;
		if(serverData!=null) {
            serverPrefix = serverData.prefix;
        } else {
            serverPrefix = "SVA";
        }
        param.Add ("server_prefix", serverPrefix);
        param["lang"] = Config.Language;
        
        APIRequest.FillInfo(param);
        
        APIRequest req = new APIRequest(APIPath.CheckUesrCreate, NetworkHandler.HTTP_METHOD_GET, param);
        APIRequester.Instance.SendAPIRequestWithResponse(req, 
			(responseJSONNode) => 
			{
				Utility.hideHalfLoadingIndicator();
				if (responseJSONNode["exists"].AsBool) 
                {
                    APIRequest req1 = new APIRequest(APIPath.LoginUser, NetworkHandler.HTTP_METHOD_POST, param);
                    APIRequester.Instance.SendAPIRequestWithResponse(req1,
						(responseJSONNode2) => {
						onLoginSucceed(responseJSONNode2);
					},
						(www, apiError) => {
						clickedLogin = false;
					},
						null);
				} 
                else 
                {
					RegisterUser ();
				}
			}, 
			(www, apiError) => {
				Utility.hideHalfLoadingIndicator();
				clickedLogin = false;
			},
			null);
	}

	/// <summary>
	/// Reuses the last registration choice when both values exist. Otherwise it registers pet
	/// "1048" with the digits of the current Unix time as the display name.
	/// </summary>
	void RegisterUser()
	{
		if (this._selectedPetId != null && this._inputtedDisplayname != null) {
			this.RegisterUser (this._selectedPetId, this._inputtedDisplayname);
		} else {
			// 先送一隻隨機的 然後進Server選擇時也是先送隨機的
            long randomnum = Utility.CurrentUnixTime(false, true);
			this.RegisterUser ("1048", randomnum.ToString());

		}
	}
	
	/// <summary>
	/// The generator is seeded from this component's hash code, so repeated calls on the same
	/// instance return the same string for the same size.
	/// </summary>
	private string randomString(int Size)
	{
		string input = "abcdefghijklmnopqrstuvwxyz0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ";
		var builder = new System.Text.StringBuilder ();
		char ch;
        System.Random rand = new System.Random(this.GetHashCode());
        for (int i = 0; i < Size; i++)
		{
			int rand1 = rand.Next(0, input.Length);
			ch = input[rand1];
			builder.Append(ch);
		}
		return builder.ToString ();
	}

    /// <summary>
    /// Remembers the pet and name before the request, so a retry through the parameterless overload
    /// sends the same values. On success it finishes the login and reports a character-registration
    /// event through QuasaRiaDK.
    /// </summary>
    public void RegisterUser(string petId, string displayname, PagesManager from = null) {
        Utility.showLoadingIndicator();

		this._inputtedDisplayname = displayname;
		this._selectedPetId = petId;

        Hashtable param = new Hashtable();
        param.Add("target_pet_id", petId);
        param.Add("display_name", displayname);


        if (serverData != null)
        {
            param.Add("server_prefix", serverData.prefix);
        }
        else
        {
            param.Add("server_prefix", "SVA");
        }

        APIRequest.FillInfo(param);

        APIRequest req = new APIRequest(APIPath.RegisterUser, NetworkHandler.HTTP_METHOD_POST, param);
        APIRequester.Instance.SendAPIRequestWithResponse(req,
			(responseJSONNode) => {
				Utility.hideHalfLoadingIndicator();
				onLoginSucceed(responseJSONNode);

				QuasaRiaDK.instance.AddAdjustEvent(QuasaRiaDK.eventToken_RegisterCharacter);
			}, 
			(www, apiError) => {
				SoundManger.PlaySound(SoundManger.SoundEffectType.btn_cancel);
				clickedLogin = false;
				Utility.hideHalfLoadingIndicator();
			},
			null);
	}


	/// <summary>
	/// Copies the server prefix, user id and token into the running player's info. When the user
	/// differs from the stored one, it resets PlayerPrefs and the per-user guide settings. It then
	/// stores the id, clears the tutorial state and starts initGameProfile.
	/// </summary>
	public void onLoginSucceed(SimpleJSON.JSONNode userDataNode)
	{
        MainGameController.RunningGame.playerInfo.ServerPrefix = userDataNode["server_prefix"].Value;
        MainGameController.RunningGame.playerInfo.UserID = userDataNode["user_id"].Value;
        MainGameController.RunningGame.playerInfo.UserToken = userDataNode["token"].Value;
		
		//換角色要重置資料
		if (Config.CurrentUserData["user_id"] != null && Config.CurrentUserData["user_id"].Value!=userDataNode["user_id"].Value) {
            // Language and ServerId are read before the wipe and written back after it. GetString
            // returns an empty string when the key is missing, so Language is then saved as empty.
            string language = PlayerPrefs.GetString("Language");
            // -999 means no server was saved, and then ServerId is not written back.
            int serverID = -999;
            if(PlayerPrefs.HasKey("ServerId"))
            {
                serverID = PlayerPrefs.GetInt ("ServerId");
            }

            bool hasGoogleAcc = false;
            if (PlayerPrefs.HasKey("NotLoginGoogleGame"))
            {
                hasGoogleAcc = bool.Parse(PlayerPrefs.GetString("NotLoginGoogleGame", "false"));
            }


            PlayerPrefs.DeleteAll();

            if(hasGoogleAcc)
                PlayerPrefs.SetString("NotLoginGoogleGame", "true");

            PlayerPrefs.Save();

            PlayerPrefs.SetString ("Language",language);

            if (serverID != -999) {
                PlayerPrefs.SetInt("ServerId", serverID);
            }
            PlayerPrefs.Save();
		}


		// Unlike the PlayerPrefs reset above, this block also runs when no user id was stored yet,
		// so a first login on a device also starts with cleared guide settings and default
		// notification options.
		if (Config.CurrentUserData["user_id"] == null || Config.CurrentUserData["user_id"].Value != userDataNode["user_id"].Value) {
			// remove config start from here
            Action<string>sharedAction = new Action<string>((key) => {
                
                if (Config.CurrentSetting!=null && Config.CurrentSetting[key]!=null)
                {
                    Config.CurrentSetting.Remove(key);
                }
                if (Config.CurrentUserData != null && Config.CurrentUserData[key] != null)
                {
                    Config.CurrentUserData.Remove(key);
                }
            });

            sharedAction.Invoke(ConfigKey.kEditedGuide);          // 主力上陣引導
            sharedAction.Invoke(ConfigKey.kLevelUpedGuide);       // 養成引導
            sharedAction.Invoke(ConfigKey.kMainGodPetTeamUpGuide);// 暗黑城隍引導
            sharedAction.Invoke(ConfigKey.kGodPetSkillPlayGuide); // 生靈力施放引導
            sharedAction.Invoke(ConfigKey.kSecondaryGodPetTeamUpGuide);// 副生靈力引導
            sharedAction.Invoke(ConfigKey.kResonanceSkillPlayGuide);// 反應技引導
            sharedAction.Invoke(ConfigKey.kPetGodSkillUpGuide);      // 生靈力重生引導
            sharedAction.Invoke(ConfigKey.kChangeChapterGuide);      // 關卡地圖左右切換圖示引導
            sharedAction.Invoke(ConfigKey.kGuildIntroduceGuide);     // 公會引導
            sharedAction.Invoke(ConfigKey.kNormalCoopGuide);         // 普通聯盟引導
            sharedAction.Invoke(ConfigKey.kCoopRewardGuide);         // 聯盟獎勵箱引導
            sharedAction.Invoke(ConfigKey.kPVPGuide);                // PVP引導
            sharedAction.Invoke(ConfigKey.kMaterialStagesGuide);     // 材料關引導
            sharedAction.Invoke(ConfigKey.kBossRaidGuide);
            sharedAction.Invoke(ConfigKey.kShowTipsLog);             // 遊戲中的小訊息記錄引導
            sharedAction.Invoke(ConfigKey.kTutorialStoryStage);      // 引導中聊天選項

            Config.ResetVolumn();
            Config.Notification_PLAY_STORY = true;
            Config.Notification_SKILL_CONFIRM = true;
            Config.Notification_SHOW_PET_SKILL_ANI = true;
            Config.Notification_SHOW_GOD_SKILL_ANI = true;
            Config.Notification_AUTO_NORMAL_SPEED = true;

            Config.saveCurrentSetting();
		}


        Config.CurrentUserData["user_id"] = userDataNode["user_id"].Value;
        Config.UpdateCurrentUserData();
        // the tutorial's progress is read again from this user's data
        UserGuideManager.Clear();

		StartCoroutine (this.initGameProfile ());
	}

	/// <summary>
	/// Builds the main game scene and waits for it. It stops on an API failure, then runs the
	/// loading screen's download check for players who finished the guide. It then loads the
	/// remaining player data one request at a time, restores purchases and moves to the menu scene.
	/// </summary>
	IEnumerator initGameProfile()
	{


        // Initial Main Profile Controller
        // 設定登入成功
        MainGameController.shouldAPI_LoginComplete = true;

        // Init basic UI
        MainGameController.initMainGameScene();

        // 浮動等待為件初始化完並且 頭像跟大廳畫面第一個場景準備完才把載入畫面關掉
        yield return DLM.EOF;

        this.uiGroup.SetActive(false);


        // Polls every frame until MainGameController reports that its scene setup has finished.
        while(MainGameController._isInitingMainGameScene)
        {
            yield return DLM.EOF;
        }

        ///<remarks>基本登入檢查錯誤</remarks>
        if (MainGameController.apiIsFail)
        {
            // The alert is moved under the SceneLoading object while keeping its world position.
            // The coroutine then ends, so the menu scene is not opened.
            UIAlert alert = Utility.ShowAlertMessageBox(MainGameController.apiErrorCode.ToString(), MainGameController.apiErrorMessage);
            alert.panel.transform.SetParent(SceneLoading.Instance.transform, true);
            yield break;
        }

        APIRequester.Instance.SetupCrashReport();

        // 判斷是否為新用戶
        // 若是首次進入遊戲，避免觸發Show SceneLoading 時的 download logic
        bool finishedGuide = MainGameController.RunningGame.playerInfo.IsUserGuideFinished();

        // The loading screen is shown for everyone, but its download check runs only for players
        // who have finished the user guide.
        SceneLoading loading = SceneLoading.Show();
        if (finishedGuide)
        {
            yield return loading.StartCoroutine(loading.CheckDownload());
        }
        ChatSocket.hadNewGlobalMessage = false;
        QuasaRiaDK.instance.AddAdjustEvent(QuasaRiaDK.eventToken_GameLoading);
        PlayerData player;
        player = MainGameController.RunningGame.playerInfo;
        QuasaRiaDK.instance.ReportInvitation(player.ServerPrefix, player.UserID, player.PlayerName);

        // Each call is followed by WaitAPIFinish, so these requests go out one after another in
        // exactly this order.
        SoundManger.BGM_FadeOut(1.0f);
        MainGameController.GetBattleBannerSetting();
        yield return StartCoroutine(APIRequester.WaitAPIFinish());

        MainGameController.GetGuildData();
        yield return StartCoroutine(APIRequester.WaitAPIFinish());

        MainGameController.GetPlayerLastPvpData();
        yield return StartCoroutine(APIRequester.WaitAPIFinish());

        MainGameController.initQuestSettings();
		yield return StartCoroutine(APIRequester.WaitAPIFinish());

        MainGameController.GetGuilldRaidSkillSetting();
        yield return StartCoroutine(APIRequester.WaitAPIFinish());

        MainGameController.GetPlayerExploreData();
        yield return StartCoroutine(APIRequester.WaitAPIFinish());

        MainGameController.GetEventShopSettings();
        yield return StartCoroutine(APIRequester.WaitAPIFinish());

        MainGameController.GetUserEventShopData();
        yield return StartCoroutine(APIRequester.WaitAPIFinish());

        MainGameController.GetUserPackageRecord();
        yield return StartCoroutine(APIRequester.WaitAPIFinish());

        MainGameController.GetUserSubscriptionRecord();
        yield return StartCoroutine(APIRequester.WaitAPIFinish());

        MainGameController.GetUserPackageGrowthRecord();
        yield return StartCoroutine(APIRequester.WaitAPIFinish());

        MainGameController.GetUserTopupEventRecord();
        yield return StartCoroutine(APIRequester.WaitAPIFinish());

        MainGameController.GetUserSpendingEventRecord();
        yield return StartCoroutine(APIRequester.WaitAPIFinish());

        MainGameController.GetUserSingleConsumerEventRecord();
        yield return StartCoroutine(APIRequester.WaitAPIFinish());

        MainGameController.GetEventQuestSettings();
        yield return StartCoroutine(APIRequester.WaitAPIFinish());

        MainGameController.GetUseCollectAndExchangeItemEventRecord();
        yield return StartCoroutine(APIRequester.WaitAPIFinish());

        DeathMatchManager.instance.GetSeasonInfo();
        yield return StartCoroutine(APIRequester.WaitAPIFinish());

        MainGameController.GetUserGlyphData();
        yield return StartCoroutine(APIRequester.WaitAPIFinish());

        yield return ConsecutiveEventManager.QueryUserProgress();

        // Expedition data and carnival purchase records are loaded only when the player or event
        // state needs them.
        if (MainGameController.RunningGame.playerInfo.IsExpedition)
        {
			MainGameController.GetExpeditionData();
			yield return StartCoroutine(APIRequester.WaitAPIFinish());
		}

        if(CarnivalManager.instance.IsOpen())
        {
            CarnivalManager.instance.GetPurchaseRecord();
            yield return StartCoroutine(APIRequester.WaitAPIFinish());
        }

        // A saved BattleLogId leads to one battle-end log. The key is then deleted and saved, so
        // the log is sent once.
        if(PlayerPrefs.HasKey("BattleLogId"))
        {
            System.Collections.Hashtable logData = new System.Collections.Hashtable();
            logData["action"] = "userorbit";
            SimpleJSON.JSONNode data = SimpleJSON.JSONNode.Parse("{}");
            data.Add("module", "battle");
            data.Add("action", "end");
            SimpleJSON.JSONNode param1 = SimpleJSON.JSONNode.Parse("{}");
            param1.Add("battle_log_id", PlayerPrefs.GetString("BattleLogId"));
            data.Add("param", param1);
            logData["data"] = data;
            APIRequest.APICall(APIPath.GuideLog, NetworkHandler.HTTP_METHOD_POST, logData, null, null, 10f, true);
            PlayerPrefs.DeleteKey("BattleLogId");
            PlayerPrefs.Save();
        }

        // Starts the purchase restore and polls restorePurchaseEnd until its callback sets it.
        PayKit.Instance.Restore(()=>restorePurchaseEnd=true);
        while (!restorePurchaseEnd)
            yield return DLM.W01;

		MainGameController.NextMenuScene ();

        Dictionary<string, string> purchaseEvent = new Dictionary<string, string>();
        if (PlayerPrefs.HasKey("globaltalkCoolDownCount"))
        {
            // long.Parse requires the saved cooldown to be a plain integer string. Any other value
            // throws.
            MessagerControllerPanel.globaltalkCoolDownCount = long.Parse(PlayerPrefs.GetString("globaltalkCoolDownCount"));
        }
		GA.Start ();
	}

	/// <summary>
	/// True only when the persistent assets folder exists and contains all six listed subfolders. A
	/// missing folder returns false.
	/// </summary>
	public bool HadTutorialAssets() 
	{
		DirectoryInfo directory = new DirectoryInfo(Config.PersistentAssetsDirectory);
		if (directory.Exists) 
		{
			bool hadAll = true;
			hadAll &= Directory.Exists(System.IO.Path.Combine(directory.FullName, "AssetBundles"));
			hadAll &= Directory.Exists(System.IO.Path.Combine(directory.FullName, "loading"));
			hadAll &= Directory.Exists(System.IO.Path.Combine(directory.FullName, "pet_gods"));
			hadAll &= Directory.Exists(System.IO.Path.Combine(directory.FullName, "pets"));
			hadAll &= Directory.Exists(System.IO.Path.Combine(directory.FullName, "skill"));
			hadAll &= Directory.Exists(System.IO.Path.Combine(directory.FullName, "character"));
			return hadAll;
		}
		return false;
	}

    #region OnClick

    /// <summary>
    /// The announcement page opens only when no login is in progress, but the news badge is hidden
    /// on every tap.
    /// </summary>
    public void OnAnnouncementClick(GameObject sender)
	{
		SoundManger.PlaySound(SoundManger.SoundEffectType.btn_nonFooter);

        if (!this.clickedLogin && !this.inloginProgress)
        {
            GameObject announcementPageObj = CommonMethod.ShowPopUpPage(announcementPagePrefab);
        }

        if (announcementNews != null)
            announcementNews.SetActive(false);
	}

	/// <summary>
	/// Opens the server list popup. A selection calls UpdateAPIDomain with saving enabled.
	/// </summary>
	public void ShowServerList()
	{
        GameObject selectedPopPage = CommonMethod.ShowPopUpPage(serverListPrefab);

        selectedPopPage.GetComponent<ServerListPopup>().SetupPopup((id) => UpdateAPIDomain(id));

        Hashtable param = new Hashtable();
        param["e"] = "serverlist_show";
        // serverData must already be set here, because its prefix is read without a null check.
        param["server"] = serverData.prefix;
#pragma warning disable CS0612
        APIRequest.APICall(APIPath.ClientLog, NetworkHandler.HTTP_METHOD_GET, param, null, null);
#pragma warning restore CS0612
    }

    /// <summary>
    /// Switches the API target to a server from the shared server list. An unknown id is replaced
    /// by the first recommended server, or by the last key when none is recommended. For example,
    /// id -1 with servers 1, 2 and 3, where 2 is recommended, gives 2. When save is true, the id is
    /// stored and a selection log is sent only if it differs from the saved id.
    /// </summary>
    public void UpdateAPIDomain(int id, bool save = true)
    {
        if (!ServerSettingManager.SharedManager.dict_AllAPIServer.ContainsKey(id))
        {
            id = ServerSettingManager.SharedManager.dict_AllAPIServer.LastKey();

            foreach (var item in ServerSettingManager.SharedManager.dict_AllAPIServer)
            {
                if (item.Value.isRecommend)
                {
                    id = item.Key;
                    break;
                }
            }

        }

        serverData = ServerSettingManager.SharedManager.dict_AllAPIServer[id];
        serverNameLabel.text = Localization.Get(serverData.name);

        // ChangeTargetApiServer is called twice, first with the server's API domain and then with
        // its server group.
        APIRequester.Instance.ChangeTargetApiServer(serverData.apiDomain);
        APIRequester.Instance.ChangeTargetApiServer(serverData.serverGroup);

        if (save)
        {
            ///<remarks>Log</remarks>
            int preId = PlayerPrefs.GetInt("ServerId", -1);
            if (preId != id)
            {
                Hashtable param = new Hashtable();
                param["e"] = "serverlist_select";
                param["server"] = serverData.prefix;
                #pragma warning disable CS0612
                APIRequest.APICall(APIPath.ClientLog, NetworkHandler.HTTP_METHOD_GET, param, null, null);
                #pragma warning restore CS0612
            }
            
            PlayerPrefs.SetInt("ServerId", id);
            PlayerPrefs.Save();
        }
    }

    public void onCSClicked()
	{
		SoundManger.PlaySound(SoundManger.SoundEffectType.btn_nonFooter);
        // Opens the SDK's FAQ page with fixed "None", "0", "None" arguments.
        QuasaRiaDK.instance.ShowFAQs("None", "0", "None");

	}

	public void onUserCenterClicked()
	{
		SoundManger.PlaySound(SoundManger.SoundEffectType.btn_nonFooter);
	}
	#endregion
}
