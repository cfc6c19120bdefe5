/*
 * Drives a welfare page for mall package 35, which shows level-based rewards that a buyer of the
 * package can claim, plus a second tab of server-wide rewards tied to how many players bought it.
 * ApiSetting loads the reward definitions from the reward config into static dictionaries. Each
 * entry's status is then rebuilt from three bit words in the user's growth record, by ApiRecord
 * for the page and by the static HadNew for notification badges. PageIn reads the package field,
 * which only CheckAvail assigns, so CheckAvail has to run first. Claims and purchases go through
 * server calls that, on success, reload the record and rebuild the list shown in the scroll
 * module.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using LitJson;
using SimpleJSON;

public class Welfare_GrowingPack : WelfareSub
{
    /// <summary>
    /// Keyed by the config's string ids, which ApiRecord and HadNew parse as bit positions. It is
    /// static so HadNew can use it without an instance. It is filled from config only while empty;
    /// after that, ApiSetting only changes statuses.
    /// </summary>
    static Dictionary<string, LevelMissionData> dictLevels = new Dictionary<string, LevelMissionData>();
    /// <summary>
    /// Reward settings under the same keys; each one is also attached to the level entry with the
    /// same key as its SettingData.
    /// </summary>
    static Dictionary<string, LevelRewardSetting> dictRewards = new Dictionary<string, LevelRewardSetting>();
    public UIScrollModule scrollModule;
    public UIWidget buyButton;
    public UILabel packPrice;
    public UILabel timeLabel;
    public UILabel eventCount;
    /// <summary>
    /// Mall package 35, assigned only in CheckAvail; PageIn and OnClick_BuyPack dereference it.
    /// </summary>
    MallPackageSetting package;
    public DateTime from = DateTime.MinValue;
    public DateTime to = DateTime.MaxValue;
    public TimeSpan duration = TimeSpan.MaxValue;
    /// <summary>
    /// First global reward aimed at mall 35, chosen in PageIn; its eventId is used for the
    /// purchase-count query and for tier claims.
    /// </summary>
    GlobalRewardSetting globalRewardSetting;
    public bool hasAllGot = false;
    /// <summary>
    /// Set from the package's purchase record in CheckAvail and PageIn, and set to true after a
    /// successful buy; level claims are sent only while it is true.
    /// </summary>
    public bool hasPurchase = false;
    /// <summary>
    /// Stops OnClick_BuyPack from starting a second payment while one is pending; only the payment
    /// failure callback clears it.
    /// </summary>
    public bool isPurchase = false;
    /// <summary>
    /// True after ApiRecord when the package is bought and at least one level entry is not yet
    /// Collected; CheckAvail uses it to keep the page listed for buyers.
    /// </summary>
    public bool notGotAll = false;
    /// <summary>
    /// Moved below the current rows by both list builders and put back at zero in PageOut.
    /// </summary>
    public GameObject margin;
    public UIPanel ServerBounesBtnGroup;
    public UIScrollModule ServerBounesScrollModule;
    public UISprite ShowGrowingPackBtn;
    public UISprite ShowServerBounesBtn;
    /// <summary>
    /// Purchase count returned by QueryEventProgress; shown in eventCount and passed as paid to
    /// each server-bonus row.
    /// </summary>
    int serverEventCount = 0;
    /// <summary>
    /// Held so PageOut can stop a count query that is still running when the page closes.
    /// </summary>
    Coroutine QueryCoroutine;

    public override string Title { get { return Localization.Get("welfare_growing"); } }
    public override string FileBanner { get { return "Welfare_TopBG_2.png"; } }
    public override string FileCatalog { get { return "Welfare_2.png"; } }

    /// <summary>
    /// Switches to the level-reward tab by swapping the tab sprites, loading its banner, emptying
    /// and hiding the server-bonus grid, and rebuilding the level list. The purchase counter is
    /// hidden because only the other tab shows it.
    /// </summary>
    public void ToGrowingPack()
    {
        ShowGrowingPackBtn.spriteName = "Tap_2_Right_On";
        ShowServerBounesBtn.spriteName = "Tap_2_Left_Off";
        page.topLoader.LoadTex(@"/menu/Welfare/Banner/Welfare_TopBG_2.png");
        ServerBounesScrollModule.ClearGrid();
        ServerBounesScrollModule.gameObject.SetActive(false);
        scrollModule.gameObject.SetActive(true);
        SetupRewardData();
        if (eventCount != null)
            eventCount.gameObject.SetActive(false);
    }

    /// <summary>
    /// Counterpart of ToGrowingPack for the server-bonus tab. The counter label shows
    /// serverEventCount, which stays 0 until QueryEventProgress has answered.
    /// </summary>
    public void ToServerBounes()
    {
        ShowGrowingPackBtn.spriteName = "Tap_2_Right_Off";
        ShowServerBounesBtn.spriteName = "Tap_2_Left_On";
        page.topLoader.LoadTex(@"/menu/Welfare/Banner/Welfare_TopBG_7.png");
        scrollModule.ClearGrid();
        scrollModule.gameObject.SetActive(false);
        ServerBounesScrollModule.gameObject.SetActive(true);
        SetupServerBounesRewardData();
        if (eventCount != null)
        {
            eventCount.gameObject.SetActive(true);
            eventCount.text = Localization.Format("purchased_user_count", ":" + serverEventCount);
        }
    }

    /// <summary>
    /// Returns the time left until to, or zero once the current game time is at or past it. While
    /// to keeps its DateTime.MaxValue start value, the result is far more than one day.
    /// </summary>
    public TimeSpan GetRemainTime()
    {
        var now = Utility.UnixtimeToDateTime(GameTime.UnixTime(), true);
        if (now.CompareTo(to) < 0)
            return to.Subtract(now);
        return TimeSpan.Zero;
    }

    /// <summary>
    /// Decides whether the page is offered. For example, with player level 10 and a
    /// levelRequirement of 12, isAvail is false and nothing else runs. Otherwise it sets the price
    /// text and the purchase state, then loads the record. A buyer keeps the page only while
    /// notGotAll is true, and a non-buyer keeps it as an offer.
    /// </summary>
    protected internal override IEnumerator CheckAvail()
    {
        yield return StartCoroutine(base.CheckAvail());
        EventId = "35"; // API asking will get this event data doesn't matter the package internal id.
        ApiSetting();
        var dict = ServerSettingManager.SharedManager.dict_MallPackageSetting;
        if (dict.ContainsKey(35))   package = dict[35];
        isAvail = package != null && !(MainGameController.RunningGame.playerInfo.Level < package.levelRequirement);
        if (isAvail)
        {
            // Uses the store SDK's price string when it knows the product; otherwise it builds one
            // from Converter.GetCurrency() and the configured price, so 4.5 shows as 4.50.
            if (QuasaRiaDK.instance != null && QuasaRiaDK.instance.ProductDict.ContainsKey(package.productId))
                packPrice.text = QuasaRiaDK.instance.ProductDict[package.productId].price;
            else
                packPrice.text = Converter.GetCurrency() + package.price.ToString("0.00");
            PurchasedPackage record = package.FindPurchaseRecord();
            hasPurchase = record != null && record.purchaseCount > 0;
            // Passes the cached record; when that is null, ApiRecord fetches a copy from the
            // server instead and caches it.
            yield return StartCoroutine(ApiRecord(MainGameController.RunningGame.userPackageGrowthRecord));

            if (hasPurchase)    isAvail = notGotAll;
            isAvail &= !hasAllGot;
        }
    }

    /// <summary>
    /// The first call, made while dictLevels is empty, builds both dictionaries from the config and
    /// marks entries whose TotalCount is at or below the player's level as Completed. Later calls
    /// skip the config and only move Active entries whose level has been reached to Completed, so
    /// the config is not read again once the dictionary has entries.
    /// </summary>
    static void ApiSetting()
    {
        if (dictLevels != null && dictLevels.Count > 0)
        {
            int level = MainGameController.RunningGame.playerInfo.Level;
            foreach (var pair in dictLevels)
            {
                // Setting Status on the stored object does not change the dictionary itself, so
                // doing it inside the foreach is allowed.
                if (dictLevels[pair.Key].TotalCount <= level && dictLevels[pair.Key].Status == LevelMissionData.MissionStatus.Active)
                    dictLevels[pair.Key].Status = LevelMissionData.MissionStatus.Completed;
            }
        }
        else
        {
            var setting = Config.CurrentSetting[ConfigKey.kRewardSetting];

            if (setting["package_growth_setting"] != null)
            {
                dictLevels.Clear();
                int level = MainGameController.RunningGame.playerInfo.Level;
                var missionStatus = setting["package_growth_setting"];
                foreach (var pair in missionStatus.JSONDict)
                {
                    var data = new LevelMissionData(pair.Value);
                    if (data.TotalCount <= level)
                        data.Status = LevelMissionData.MissionStatus.Completed;
                    dictLevels[pair.Key] = data;
                }
            }

            if (setting["package_growth_reward_setting"] != null)
            {
                dictRewards.Clear();
                var rewardSettingList = setting["package_growth_reward_setting"];
                foreach (var pair in rewardSettingList.JSONDict)
                {
                    dictRewards[pair.Key] = new LevelRewardSetting(pair.Value);
                    // Rewards attach only to level entries that are already loaded, which is why
                    // the level settings are read first.
                    if (dictLevels.ContainsKey(pair.Key))   dictLevels[pair.Key].SettingData = dictRewards[pair.Key];
                }
            }
        }
    }

    /// <summary>
    /// Fetches how many players took part in the global reward event and stores the answer in
    /// serverEventCount. A failed request only ends the wait and keeps the previous count.
    /// finishAction runs after the indicator is hidden and one more frame has passed, whether or
    /// not the call succeeded.
    /// </summary>
    IEnumerator QueryEventProgress(int eventId, Action finishAction)
    {
        var wait = true;
        var claimSuccess = false;
        Utility.showLoadingIndicator(false, .5f);
        var param = new Hashtable()
        {
            {"event_id", eventId}
        };
        APIRequest.APICall(APIPath.GetGlobalRewardCount,
                            NetworkHandler.HTTP_METHOD_GET,
                            param,
            response =>
            {
                serverEventCount = response["count"].AsInt;
                wait = false;
                claimSuccess = true;
            },
            () => wait = false,
            10);

        while (wait == true)        yield return null;

        Utility.hideHalfLoadingIndicator();
        yield return null;
        if (finishAction != null)    finishAction();
    }


    /// <summary>
    /// Rebuilds the status of every level entry from three 32-bit words of collected flags. It
    /// reads them from the given record or, when none is given, from a fresh server copy that is
    /// also cached on the running game. A missing field leaves its word at 0, so every entry in
    /// that word reads as not collected.
    /// </summary>
    IEnumerator ApiRecord(JSONNode recoredNode = null)
    {
        var wait = true;
        int bit1 = 0;
        int bit2 = 0;
        int bit3 = 0;

        if (recoredNode != null)
        {
            var record = recoredNode;
            if (record != null)
            {
                if (record["reward_data_1"] != null)    bit1 = record["reward_data_1"].AsInt;
                if (record["reward_data_2"] != null)    bit2 = record["reward_data_2"].AsInt;
                if (record["reward_data_3"] != null)    bit3 = record["reward_data_3"].AsInt;
            }
        }
        else
        {
            var param = new Hashtable()
            {
                {"event_id", EventId}
            };
            APIRequest.APICall("reward/get_user_package_growth_record",
                                NetworkHandler.HTTP_METHOD_GET,
                                param,
                response =>
                {
                    var record = MainGameController.RunningGame.userPackageGrowthRecord = response["user_package_growth_record"];
                    if (record != null)
                    {
                        if (record["reward_data_1"] != null)    bit1 = record["reward_data_1"].AsInt;
                        if (record["reward_data_2"] != null)    bit2 = record["reward_data_2"].AsInt;
                        if (record["reward_data_3"] != null)    bit3 = record["reward_data_3"].AsInt;
                    }

                    wait = false;
                },
                () => wait = false,
                10);

            while (wait == true)        yield return null;
        }

        notGotAll = false;
        hasAllGot = false;
        int idx = 0;
        int shift = 0;
        bool buy = false;
        int rank = MainGameController.RunningGame.playerInfo.Level;
        foreach (var pair in dictLevels)
        {
            if (Int32.TryParse(pair.Key, out idx))
            {
                buy = false;
                // Key n maps to word n / 32 and bit n % 32 - 1. For example, key "5" uses bit1
                // with mask 1 << 4 = 16, and key "33" uses bit2 with mask 1. C# masks int shift
                // counts to five bits, so key "32" gives 1 << -1, which is bit 31 of bit2. Keys of
                // 96 and above match no case and read as not collected.
                shift = idx % 32 - 1;
                switch (idx / 32)
                {
                    case 0: buy = (bit1 & (1 << shift)) != 0; break;
                    case 1: buy = (bit2 & (1 << shift)) != 0; break;
                    case 2: buy = (bit3 & (1 << shift)) != 0; break;
                }
                if (buy)
                    pair.Value.Status = LevelMissionData.MissionStatus.Collected;
                else
                    pair.Value.Status = pair.Value.TotalCount <= rank ? LevelMissionData.MissionStatus.Active : LevelMissionData.MissionStatus.Completed;
            }

            // Keys that do not parse as numbers keep their previous status but still count toward
            // these flags.
            notGotAll |= pair.Value.Status != LevelMissionData.MissionStatus.Collected && hasPurchase;
            hasAllGot &= pair.Value.Status == LevelMissionData.MissionStatus.Collected;
        }
    }


    /// <summary>
    /// Claims one server-bonus tier. On success it stores the returned progress for the event,
    /// shows the rewards in a popup and rebuilds the server-bonus list; on failure the list stays
    /// as it was.
    /// </summary>
    IEnumerator APIClaimGlobalReward(int eventId, int settingId)
    {
        var wait = true;
        var claimSuccess = false;
        Utility.showLoadingIndicator(false, .5f);
        var param = new Hashtable()
        {
            {"event_id", eventId},
            {"setting_id", settingId}
        };
        APIRequest.APICall(APIPath.ClaimGlobalReward,
                            NetworkHandler.HTTP_METHOD_POST,
                            param,
            resultData =>
            {
                //for alert
                MainGameController.RunningGame.playerInfo.globalRewardProgress[eventId] = new GlobalRewardProgress(resultData["global_reward_progress"]);
                Utility.ShowRewardListPopup(resultData["reward_list"].AsArray.Childs.Select(x => new RewardData(x)).ToArray());
                wait = false;
                claimSuccess = true;
            },
            () => wait = false,
            10);

        while (wait == true)        yield return null;

        Utility.showLoadingIndicator(false, 0.5f);
        if (claimSuccess)   SetupServerBounesRewardData();
        Utility.hideHalfLoadingIndicator();
    }


    /// <summary>
    /// Claims the level reward with the given id. On success it waits for a fresh record from the
    /// server before it refreshes the badge and the list, so the claimed entry already shows its
    /// new status. Mails are fetched last.
    /// </summary>
    IEnumerator ApiClaim(string id)
    {
        var wait = true;
        var claimSuccess = false;

        Utility.showLoadingIndicator(false, .5f);
        var param = new Hashtable()
        {
            {"id", id}
        };
        APIRequest.APICall("reward/claim_package_growth_reward",
            NetworkHandler.HTTP_METHOD_POST,
            param,
            response =>
            {
                wait = false;
                claimSuccess = true;
            },
            () => wait = false,
            10);

        while (wait == true)        yield return null;

        Utility.showLoadingIndicator(false, 0.5f);
        if (claimSuccess == true)
        {
            yield return StartCoroutine(ApiRecord());
            UpdateNotification();
            SetupRewardData();
            PopupAlert.ShowAlertMessage(Localization.Get("popup_collect_success"), 2.0f);
            MainSceneController.GetMails();
        }

        Utility.hideHalfLoadingIndicator();
    }

    /// <summary>
    /// Prepares both pooled scroll lists and binds each one to its cell callback; the server-bonus
    /// list is skipped when it is not assigned.
    /// </summary>
    protected override IEnumerator Init()
    {
        yield return StartCoroutine(base.Init());
        scrollModule.scrollViewPanel.updateAnchors = UIRect.AnchorUpdate.OnUpdate;
        yield return StartCoroutine(scrollModule.initPool(4, UpdateQuestCellFunction, 1, 2));

        if (ServerBounesScrollModule != null)
        {
            ServerBounesScrollModule.scrollViewPanel.updateAnchors = UIRect.AnchorUpdate.OnUpdate;
            yield return StartCoroutine(ServerBounesScrollModule.initPool(4, UpdateServerBounesCell, 1, 2));
        }
    }

    /// <summary>
    /// Storing the Welfare2 key on the first visit makes NewEvent return false from then on. The
    /// level list is built after one frame, and non-buyers then see the buy button slide from x 500
    /// to x 176 over 0.25 s. The count query starts without being awaited, so ToGrowingPack at the
    /// end runs before the query answers.
    /// </summary>
    public override IEnumerator PageIn()
    {
        if (!PlayerPrefs.HasKey("Welfare2"))
        {
            PlayerPrefs.SetString("Welfare2", "1");
            PlayerPrefs.Save();
        }

        yield return StartCoroutine(base.PageIn());
        scrollModule.gameObject.SetActive(true);
        page.contentGrid.gameObject.SetActive(true);
        // Turning the component on lets Update run, and Update may turn it off again on the next
        // frame.
        this.enabled = true;

        yield return null;

        SetupRewardData();

        if (margin != null)     margin.gameObject.SetActive(true);
        PurchasedPackage record = package.FindPurchaseRecord();
        hasPurchase = record != null && record.purchaseCount > 0;
        if (!hasPurchase)
        {
            var setPos = new Vector3(500, 240);
            var getPos = new Vector3(176, 240);

            buyButton.gameObject.SetActive(true);
            buyButton.transform.localPosition = setPos;

            yield return StartCoroutine(Utility.Timer(.25f, (t) =>
            {
                buyButton.transform.localPosition = Vector3.Lerp(setPos, getPos, t);
            }));
        }

        // Selects global reward settings aimed at mall 35 whose time slot has no next window or
        // whose next window passes inTime(0); only the first match is used.
        var rewards = from s in InfoManagerOf<GlobalRewardSetting>.instance.InfoMap.Values
                      where s.targetMallId.Contains(35) &&                                                      // target mall
                            (s.timeSlot.GetNext() == null || s.timeSlot.GetNext().inTime(0))                    // no current nexttime
                      select s;
        globalRewardSetting = rewards.FirstOrDefault();
        if (globalRewardSetting.eventId != 0)
        {
            // The callback fades the tab buttons in over 0.2 s only if this page is still the one
            // shown, because the query may answer after the user has moved on.
            QueryCoroutine = StartCoroutine(QueryEventProgress(globalRewardSetting.eventId, () =>
            {
                if (page.which == this && ServerBounesBtnGroup != null)
                {
                    ServerBounesBtnGroup.gameObject.SetActive(true);
                    ServerBounesBtnGroup.sortingOrder = 6;
                    StartCoroutine(Utility.Timer(.2f, (t) => { ServerBounesBtnGroup.alpha = Mathf.Lerp(0, 1, t); }));
                }
                QueryCoroutine = null;
            }));
        }
        else
        {
            ServerBounesBtnGroup.gameObject.SetActive(false);
        }

        ToGrowingPack();
    }

    /// <summary>
    /// Stops a pending count query, empties and hides both lists, and resets the margin. A visible
    /// buy button slides back from x 176 to x 500 before it is hidden. Only then does control pass
    /// to the base class.
    /// </summary>
    public override IEnumerator PageOut()
    {
        if (QueryCoroutine != null)
            StopCoroutine(QueryCoroutine);

        scrollModule.ClearGrid();
        scrollModule.gameObject.SetActive(false);

        if (ServerBounesScrollModule != null)
        {
            ServerBounesScrollModule.ClearGrid();
            ServerBounesScrollModule.gameObject.SetActive(false);
        }

        if (margin != null)
        {
            margin.gameObject.SetActive(false);
            margin.transform.localPosition = Vector3.zero;
        }

        if (ServerBounesBtnGroup != null)
            ServerBounesBtnGroup.gameObject.SetActive(false);

        if (buyButton.gameObject.activeInHierarchy)
        {
            var setPos = new Vector3(500, 240);
            var getPos = new Vector3(176, 240);

            yield return StartCoroutine(Utility.Timer(.25f, (t) =>
            {
                buyButton.transform.localPosition = Vector3.Lerp(getPos, setPos, t);
            }));

            buyButton.gameObject.SetActive(false);
        }

        this.enabled = false;
        if (eventCount != null)
            eventCount.gameObject.SetActive(false);
        yield return StartCoroutine(base.PageOut());
    }

    /// <summary>
    /// Turns the component off when the remaining time is zero or more than one day, so it keeps
    /// running only during the last day.
    /// </summary>
    void Update()
    {
        var remainTime = GetRemainTime();

        if (remainTime == TimeSpan.Zero || remainTime.TotalDays > 1)
            this.enabled = false;
    }

    /// <summary>
    /// Fills a pooled server-bonus row. EventDelegate.Set replaces any earlier click handler, so a
    /// reused row claims only the tier of its current data.
    /// </summary>
    void UpdateServerBounesCell(GameObject go, object data)
    {
        var reward = (SpendingRewardElement.SpendingRewardData)data;
        var component = go.GetComponent<SpendingRewardElement>();

        component.data = reward;

        component.UpdateCell();

        //claim callback
        var button = NGUITools.AddMissingComponent<UIEventTrigger>(component.m_BtnModule.Btn.gameObject);

        EventDelegate.Set(button.onClick, () =>
        {
            StartCoroutine(APIClaimGlobalReward(globalRewardSetting.eventId, reward.id));
        });
    }

    // 線上的型態需要配合 Server API Interface
    void UpdateQuestCellFunction(GameObject go, object data)
    {
        // Fills a pooled level row. A click by a buyer claims this entry's ID, and a click by
        // anyone else opens a message box asking them to buy the pack.
        var reward = (LevelMissionData)data;
        var component = go.GetComponent<LevelRewardElement>();

        component.SetupQuestCell(reward);

        //claim callback
        var button = NGUITools.AddMissingComponent<UIEventTrigger>(component.m_BtnModule.Btn.gameObject);

        EventDelegate.Set(button.onClick, () =>
        {
            if (hasPurchase)
                StartCoroutine(ApiClaim(reward.ID.ToString()));
            else
                Utility.ShowAlertMessageBox(Localization.Get("notice"), Localization.Get("packageGrowBuy"));
        });
    }

    /// <summary>
    /// Copies the two returned status words into the player data and rebuilds the list. uint.Parse
    /// throws on a value that is not an unsigned number, and in that case the list is not
    /// refreshed.
    /// </summary>
    void ClaimLevelRewardCallback(JSONNode responseNode)
    {
        Utility.hideHalfLoadingIndicator();
        PlayerData playerInfo = MainGameController.RunningGame.playerInfo;
        if (responseNode["reward_data_1"] != null)
            playerInfo.allLevelMissionStatus1 = uint.Parse(responseNode["reward_data_1"].Value);

        if (responseNode["reward_data_2"] != null)
            playerInfo.allLevelMissionStatus2 = uint.Parse(responseNode["reward_data_2"].Value);

        SetupRewardData();
        PopupAlert.ShowAlertMessage(Localization.Get("popup_collect_success"), 2.0f);
    }

    /// <summary>
    /// 建立伺服器所有人買組合包的獎勵
    /// </summary>
    void SetupServerBounesRewardData()
    {
        // Rows are built only while the event's time slot is open; outside it an empty list is
        // set.
        List<object> REWARDlIST = new List<object>();
        GlobalRewardSetting group = globalRewardSetting;
        if (group.timeSlot.inTime())
        {
            foreach (var condition in group.conditions)
            {
                var list = new SpendingRewardElement.SpendingRewardData
                {
                    id = condition.settingId,
                    howMuch = condition.targetCount,
                    title = Localization.Format("globalReward1Title", condition.targetCount),
                    rewardList = condition.rewardList.ToList(),
                    paid = serverEventCount,
                    isClaimed = GlobalRewardHelper.isClaimed(condition),
                };
                REWARDlIST.Add(list);
            }
        }

        // Unclaimed tiers come first because false sorts before true, and tiers then go up by
        // target count. For example, claimed 10, unclaimed 50 and unclaimed 20 end up as 20, 50,
        // 10.
        REWARDlIST.Sort((a, b) =>
        {
            var spda = (SpendingRewardElement.SpendingRewardData)a;
            var spdb = (SpendingRewardElement.SpendingRewardData)b;
            if (spda.isClaimed != spdb.isClaimed)
                return spda.isClaimed.CompareTo(spdb.isClaimed);
            return spda.howMuch.Value.CompareTo((int)spdb.howMuch);
        });

        // Places the margin below the rows, at 343 minus 177 per row; three rows give y = -188.
        if (margin != null)     margin.transform.localPosition = new Vector3(0, REWARDlIST.Count * -177 + 343, 0);
        ServerBounesScrollModule.SetDataList(REWARDlIST);
    }

    /// <summary>
    /// Shows every level entry, sorted by SortQuestData, with the statuses last set by ApiSetting
    /// or ApiRecord; it makes no server call.
    /// </summary>
    void SetupRewardData()
    {
        List<object> questData = new List<object>();
        foreach (string key in dictLevels.Keys)
        {
            questData.Add(dictLevels[key]);
        }

        if (margin != null) margin.transform.localPosition = new Vector3(0, questData.Count * -177 + 343, 0);
        questData.Sort(SortQuestData);
        scrollModule.SetDataList(questData);
    }

    /// <summary>
    /// Orders entries by MissionStatus enum value, then by TotalCount ascending within the same
    /// status.
    /// </summary>
    int SortQuestData(object a, object b)
    {
        LevelMissionData dataA = (LevelMissionData)a;
        LevelMissionData dataB = (LevelMissionData)b;
        if (dataA.Status != dataB.Status)
        {
            return dataA.Status.CompareTo(dataB.Status);
        }
        return dataA.TotalCount.CompareTo(dataB.TotalCount);
    }

    /// <summary>
    /// Shows the time-up text at zero; otherwise it shows a prefix plus the whole seconds left,
    /// since the cast to long drops any fraction.
    /// </summary>
    void UpdateTImeLabel(TimeSpan remainTime)
    {
        if (remainTime == TimeSpan.Zero)
            timeLabel.text = Localization.Get("Timeup");
        else
            timeLabel.text = Localization.Get("battleBeforeEndTime") + Utility.TimeLeftString((long)remainTime.TotalSeconds);
    }

    /// <summary>
    /// For a buyer the button only switches to the level tab. Anyone else starts a payment for
    /// package 35, with the button disabled while the payment is pending.
    /// </summary>
    public void OnClick_BuyPack()
    {
        if (hasPurchase)    ToGrowingPack();
        else
        {
            SoundManger.PlaySound(SoundManger.SoundEffectType.btn_nonFooter);
            var product = new PayPack
            {
                id = package.id,
                name = package.name,
                price = package.price,
                productId = package.productId,
                adjustTrackToken = package.adjustToken,
                adjustPrice = package.adjustPrice,
                isPayCash = package.costType == RewardType.RealMoney,
                currencyType = package.currencyType,
            };
            if (isPurchase == false)
            {
                isPurchase = true;
                buyButton.GetComponent<UIButton>().isEnabled = false;
                PayKit.PayForIt(product,
                    response =>
                    {
                        Utility.showLoadingIndicator(false, 0.5f);
                        // hasPurchase is set only after the user's package records are reloaded;
                        // if that reload fails, only the loading indicator is hidden.
                        MainGameController.GetUserPackageRecord(() =>
                        {
                            hasPurchase = true;
                            page.ShowCatalog(page.which);
                            UpdateNotification();
                            buyButton.GetComponent<UIButton>().isEnabled = true;
                            buyButton.gameObject.SetActive(false);
                            Utility.hideHalfLoadingIndicator();
                        },
                        () => Utility.hideHalfLoadingIndicator());
                    },
                    () =>
                    {
                        // When the payment fails, the guard is cleared and the button is enabled
                        // again so the user can retry.
                        isPurchase = false;
                        page.ShowCatalog(page.which);
                        buyButton.GetComponent<UIButton>().isEnabled = true;
                    },
                    false); //不用再送一次判斷vip reward
            }
        }
    }

    /// <summary>
    /// Static badge check that works without an instance. It returns false unless package 35 exists
    /// and has been bought. It returns true as soon as an entry's level has been reached while its
    /// collected bit is clear, and otherwise falls back to NewEvent. It reads only the cached
    /// record, so a record that was never cached counts as nothing collected.
    /// </summary>
    static public bool HadNew()
    {
        int idx, numShift;

        ApiSetting();

        var mps = ServerSettingManager.SharedManager.dict_MallPackageSetting;
        MallPackageSetting package = null;

        if (mps.ContainsKey(35))    package = mps[35];
        if (package == null) return false;

        var record = package.FindPurchaseRecord();
        if (record == null || record.purchaseCount <= 0) return false;

        int bit1 = 0;
        int bit2 = 0;
        int bit3 = 0;
        bool buy = false;
        var resultData = MainGameController.RunningGame.userPackageGrowthRecord;
        if (resultData != null)
        {
            var record2 = resultData;
            if (record2 != null)
            {
                if (record2["reward_data_1"] != null)    bit1 = record2["reward_data_1"].AsInt;
                if (record2["reward_data_2"] != null)    bit2 = record2["reward_data_2"].AsInt;
                if (record2["reward_data_3"] != null)    bit3 = record2["reward_data_3"].AsInt;
            }
        }
        int rank = MainGameController.RunningGame.playerInfo.Level;
        foreach (var pair in dictLevels)
        {
            if (Int32.TryParse(pair.Key, out idx))
            {
                buy = false;
                // This uses idx - 1 where ApiRecord uses idx % 32 - 1, but C# masks shift counts
                // to five bits, so both pick the same bit. Key 40 gives 39, which masks to 7, in
                // word bit2.
                numShift = idx - 1;
                switch (idx / 32)
                {
                    case 0: buy = (bit1 & (1 << numShift)) != 0; break;
                    case 1: buy = (bit2 & (1 << numShift)) != 0; break;
                    case 2: buy = (bit3 & (1 << numShift)) != 0; break;
                }
                if (buy)
                    pair.Value.Status = LevelMissionData.MissionStatus.Collected;
                else
                    pair.Value.Status = pair.Value.TotalCount <= rank ? LevelMissionData.MissionStatus.Active : LevelMissionData.MissionStatus.Completed;

                // Returning here leaves the remaining entries with the statuses from their last
                // update.
                if (pair.Value.Status == LevelMissionData.MissionStatus.Active)
                    return true;
            }
        }

        return NewEvent();
    }

    public override bool HadNewNotification() { return HadNew(); }

    /// <summary>
    /// True until PageIn has stored the Welfare2 key.
    /// </summary>
    static public bool NewEvent()
    {
        return !PlayerPrefs.HasKey("Welfare2");
    }

    public override bool IsNewEvent() { return NewEvent(); }
}
