/*
 * Runs the PvP lobby screen. It fetches the player's own PvP status, defence battle records and up
 * to three opponents from the server, and shows rank, points, remaining challenges and the season
 * countdown. It also lets the player refresh opponents, buy back challenges, skip the challenge
 * cooldown and start an attack. Init chains the requests in order and waits for each batch to
 * finish, so opponents load after the player's info and records. Server callbacks set the shared
 * fields canChallenge, lastChallengeTime and refreshOpponentCount, which Update, the label methods
 * and the opponent elements then read. Each gem purchase goes through SendAPIRequestWithResponse,
 * and its success, error and modified-data callbacks all clear the busy flag that blocks repeated
 * taps.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

public class PVPBattlePage : MonoBehaviour
{

    public PagesManager NavigationPageController;

    private const int OPPONENT_STRONG = 0;		// 取得敵人 中 的 強者
    private const int OPPONENT_NORMAL = 1;		// 取得敵人 中 的 一般人
    private const int OPPONENT_WEAK = 2;			// 取得敵人 中 的 弱者
    /// <summary>
    /// Caps how many entries of the server's opponent array SetOpponentList reads, even when more
    /// elements are wired in m_OpponentList.
    /// </summary>
    private const int OPPONENT_MAX = 3;

    private const int MAX_CHALLENGE_COUNT_PER_DAY = 5;
    /// <summary>
    /// False while the challenge cooldown runs. Update counts it down and copies the value to each
    /// opponent element when it turns true again.
    /// </summary>
    private bool canChallenge = true;
    private const int UPDATE_SEASON_END_TIME = 60;

    /// <summary>
    /// Gem price for skipping the cooldown. It is used for the balance check, the confirm dialog
    /// and the gem_cost sent to the server.
    /// </summary>
    private int coolDownReduceCost = 20;
    /// <summary>
    /// Set from the tapped element just before pushToPVPATKPage, which copies it into the battle
    /// parameters.
    /// </summary>
    private string _opponentUserId;

    [SerializeField]
    protected UIButtonModule m_BtnReward;
    [SerializeField]
    protected UIButtonModule m_BtnBattleRecord;
    [SerializeField]
    protected UIButtonModule m_BtnDefTeam;
    [SerializeField]
    protected UIButton m_BtnRefresh;
    [SerializeField]
    protected UILabel m_LabelChallenge;
    [SerializeField]
    protected UILabel m_LabelChallengeRemain;
    [SerializeField]
    protected UIButton m_BtnRefillChallengeLimit;
    [SerializeField]
    protected UIProgressBar m_PointBar;
    [SerializeField]
    protected UILabel m_PointLabel;
    [SerializeField]
    protected RankIconModule m_ModRankIcon;
    [SerializeField]
    protected List<PvPPlayerElement> m_OpponentList;
    [SerializeField]
    protected GameObject m_RecordPopUpPref;
    [SerializeField]
    protected GameObject m_RewardPopUpPref;
    [SerializeField]
    protected UILabel m_SeasonCDTitle;
    [SerializeField]
    protected UILabel m_SeasonCD;

    public UILabel refreshOpponentCostLabel;
    public UILabel challengeStatusLabel;
    public UILabel freeRefreshOpponentCountLabel;
    public UIButton m_BtnCdReduce;

    /// <summary>
    /// Server unix time of the last challenge. The cooldown ends at this value plus
    /// pvp_challenge_cooldown plus 5, so setting it to 0 ends the cooldown on the next Update.
    /// </summary>
    long lastChallengeTime = 0;
    /// <summary>
    /// Refreshes already used, as reported by the server or incremented locally. UpdateRefreshLabel
    /// derives refreshOpponentCost from it.
    /// </summary>
    int refreshOpponentCount = 0;
    int refreshOpponentCost = 0;

    /// <summary>
    /// Only moves forward, because SetupSeasonEndTime ignores any end time earlier than the stored
    /// one.
    /// </summary>
    DateTime _seasonEndDate;
    int _curUpdateFrame = 0;
    GameObject m_RecordPopUpPage;
    /// <summary>
    /// Price of the next challenge refill, looked up with the next refill number as a string key.
    /// For example, with 2 refills done it reads key "3". Returns 0 once m_PvPRefillCount reaches
    /// _maxPvPRefillCount, which is the number of entries in the cost table.
    /// </summary>
    private int refillCost
    {
        get
        {
            if (_maxPvPRefillCount > MainGameController.RunningGame.playerInfo.m_PvPRefillCount)
            {
                return ServerSettingManager.SharedManager.pvp_refill_cost_dict[
                    (MainGameController.RunningGame.playerInfo.m_PvPRefillCount + 1).ToString()];
            }
            else
                return 0;
        }
    }

    /// <summary>
    /// Stays 0 until RefreshPvPInfoCallback runs. Until then refillCost returns 0 and
    /// OnBtnRefillClick shows the no-remaining alert.
    /// </summary>
    int _maxPvPRefillCount = 0;
    int useRefill;
    /// <summary>
    /// Set while a refill or cooldown purchase is in flight, so repeat taps return early. Every
    /// response path of the request clears it.
    /// </summary>
    bool pvpLimitRefilling = false;
    bool pvpCDRefilling = false;

    /// <summary>
    /// Makes TutorialCheck alternate: the first call shows the first guide and sets this flag, and
    /// later calls show the second guide.
    /// </summary>
    private bool isStep2;
    protected PlayerData currentTargetOpponent;

    /// <summary>
    /// Requests opponents only once. It returns early when the first element already holds player
    /// data, so running Init again keeps the current list. The success callback passes the
    /// user_info array to SetOpponentList, which also hides the loading indicator.
    /// </summary>
    public void GetOpponentList()
    {
        if (m_OpponentList != null && m_OpponentList[0].playerData != null)
            return;
        Utility.showLoadingIndicator();

        Hashtable fields = new Hashtable();
        // Sends tutorial=1 while the PVPBattle1 tutorial step is incomplete and 0 after it.
        if (!TutorialManager.CurrentTutorial.GetTutorialStep(TutorialStepID.PVPBattle1).AsBool())
        {
            fields.Add("tutorial", 1);
        }
        else
        {
            fields.Add("tutorial", 0);
        }        
        APIRequest.APICall(APIPath.PVP_OpponentList,
                NetworkHandler.HTTP_METHOD_GET,
                fields,
                responseJSONNode =>
                {
                    SetOpponentList(responseJSONNode["pvp_meta_value"]["user_info"]);
                }, Utility.hideHalfLoadingIndicator);       
    }

    /// <summary>
    /// A paid refresh first asks for confirmation and checks the gem balance, while a free refresh
    /// sends at once. Both paths send the current refreshOpponentCost as gem_cost. Success goes to
    /// RefreshCallback, and the modified-data callback resyncs refreshOpponentCount from the
    /// server's me.refresh_opponent before relabelling.
    /// </summary>
    void RefreshOpponentList()
    {
        if (refreshOpponentCost > 0)
        {
            Utility.ShowConfirmDialog(Localization.Get("notice"), Localization.Get("refreshPVPOpponentMessage"), () =>
            {
                if (MainGameController.RunningGame.playerInfo.GemsAmount < refreshOpponentCost)
                {
                    Utility.ShowGemNotEnoughDialog();
                }
                else
                {
                    Utility.showLoadingIndicator(false, 0.5f);

                    Hashtable fields = new Hashtable();
                    fields.Add("gem_cost", refreshOpponentCost);

                    APIRequest requestAPI = new APIRequest(APIPath.PVP_RefreshOpponent, NetworkHandler.HTTP_METHOD_POST, fields);
                    APIRequester.Instance.SendAPIRequestWithResponse(
                        requestAPI,
                        responseJSONNode =>
                    {
                        RefreshCallback(responseJSONNode);
                    },
                        (www, apiError) =>
                    {
                        Utility.hideHalfLoadingIndicator();
                    },
                        modifedNode =>
                    {
                        Utility.hideHalfLoadingIndicator();
                        refreshOpponentCount = modifedNode["me"]["refresh_opponent"].AsInt;
                        UpdateRefreshLabel();
                    });
                }
            }, null);
        }
        else
        {
            Utility.showLoadingIndicator(false, 0.5f);

            Hashtable fields = new Hashtable();
            fields.Add("gem_cost", refreshOpponentCost);

            APIRequest requestAPI = new APIRequest(APIPath.PVP_RefreshOpponent, NetworkHandler.HTTP_METHOD_POST, fields);
            APIRequester.Instance.SendAPIRequestWithResponse(
                requestAPI,
                responseJSONNode =>
            {
                RefreshCallback(responseJSONNode);
            },
                (www, apiError) =>
            {
                Utility.hideHalfLoadingIndicator();
            },
                modifedNode =>
            {
                Utility.hideHalfLoadingIndicator();
                refreshOpponentCount = modifedNode["me"]["refresh_opponent"].AsInt;
                UpdateRefreshLabel();
            });
        }
    }

    /// <summary>
    /// Increments the count locally before re-deriving the price, so the label already shows the
    /// cost of the next refresh. Opponents are replaced only when the response carries user_info.
    /// </summary>
    void RefreshCallback(JSONNode responseJSONNode)
    {
        Utility.hideHalfLoadingIndicator();
        refreshOpponentCount++;
        UpdateRefreshLabel();

        if (responseJSONNode["pvp_meta_value"]["user_info"] != null)
        {
            SetOpponentList(responseJSONNode["pvp_meta_value"]["user_info"]);
        }

        Utility.ShowAlertMessageBox(string.Empty, Localization.Get("refreshPVPOpponentContent"),string.Empty,null);
    }

    /// <summary>
    /// Refreshes are free while the count is below pvp_refresh_opponent_limit. After that each paid
    /// refresh doubles the price, starting at pvp_refresh_gem_cost and capped at gem_cost ×
    /// 2^(cap−1). Example with limit 3, cap 4 and gem cost 10: counts 0–2 are free, count 3 costs
    /// 10, 4 costs 20, 5 costs 40, and from count 6 the cap branch fixes the price at 80.
    /// </summary>
    public void UpdateRefreshLabel()
    {        
        if (refreshOpponentCount < ServerSettingManager.SharedManager.pvp_refresh_opponent_limit)
        {
            refreshOpponentCost = 0;
        }
        else if (refreshOpponentCount + 1 >= ServerSettingManager.SharedManager.pvp_refresh_cap + ServerSettingManager.SharedManager.pvp_refresh_opponent_limit)
        {
            refreshOpponentCost = (int)(ServerSettingManager.SharedManager.pvp_refresh_gem_cost *
                                        System.Math.Pow(2, ServerSettingManager.SharedManager.pvp_refresh_cap - 1));
        }
        else
        {
            refreshOpponentCost = (int)(ServerSettingManager.SharedManager.pvp_refresh_gem_cost *
                                        System.Math.Pow(2, refreshOpponentCount - ServerSettingManager.SharedManager.pvp_refresh_opponent_limit));
        }       

        // Shows exactly one group, the cost or the free count, by toggling each label's parent
        // object.
        refreshOpponentCostLabel.transform.parent.gameObject.SetActive(refreshOpponentCost > 0);
        freeRefreshOpponentCountLabel.transform.parent.gameObject.SetActive(refreshOpponentCost == 0);
        if (refreshOpponentCost > 0)
        {
            refreshOpponentCostLabel.text = refreshOpponentCost.ToString();
        }
        else
        {
            // Shows free refreshes left over the limit; for example, count 1 with limit 3 reads
            // "2/3".
            freeRefreshOpponentCountLabel.text = (ServerSettingManager.SharedManager.pvp_refresh_opponent_limit - refreshOpponentCount)
                + "/" + ServerSettingManager.SharedManager.pvp_refresh_opponent_limit;
        }
        m_BtnRefresh.gameObject.SetActive(true);
    }

    /// <summary>
    /// Caches the records and the fetch time, so OnBtnBattleRecordClick can reuse them for 30 units
    /// of the same clock. The last viewed defence time is read from PlayerPrefs in the given format
    /// and treated as local time. When no stored time exists it falls back to 1970, so any record
    /// counts as new.
    /// </summary>
    public void RecordUpdateCallBack(JSONNode node)
    {
        battleRecord = node;
        viewTime = Utility.CurrentUnixTime(false, true);
        string timeFormat = "yyyy-MM-dd HH:mm:ss";
        string lastBattleTimeStr = PlayerPrefs.GetString("lastDefBattleTime");
        if (lastBattleTimeStr != null && lastBattleTimeStr != string.Empty)
        {
            MainGameController.RunningGame.playerInfo.PvPInfo.lastDefBattleTime = DateTime.SpecifyKind(DateTime.ParseExact(lastBattleTimeStr, timeFormat, null), DateTimeKind.Local);
        }
        else
        {
            MainGameController.RunningGame.playerInfo.PvPInfo.lastDefBattleTime = new DateTime(1970, 1, 1, 0, 0, 0);
        }
        // Only the first defend record that has pvp_data decides the alert: it shows when that
        // battle is later than the stored time.
        foreach (JSONNode recorderDataNode in node["defend_records"].AsArray)
        {
            if (recorderDataNode["pvp_data"] != null)
            {
                PvPRecord data = new PvPRecord(recorderDataNode);
                recordAlert.SetActive(data.BattleTime > MainGameController.RunningGame.playerInfo.PvPInfo.lastDefBattleTime);
                break;
            }
        }
    }

    /// <summary>
    /// Applies the PvP init response, storing the player's PvP info, season end, refresh count,
    /// refill count and cooldown state.
    /// </summary>
    private void RefreshPvPInfoCallback(JSONNode responseJSONNode)
    {
        var player = MainGameController.RunningGame.playerInfo;
        player.SetPvPInfo(responseJSONNode);
        SetPvPInfoSelf(player);

        // Falls back to server now when no quarter_end_time is sent. SetupSeasonEndTime keeps a
        // later end time if one is already stored.
        DateTime seasonEndTime = Utility.GetServerNow();

        if (responseJSONNode["quarter_end_time"] != null)
        {
            long unixEndTime = responseJSONNode["quarter_end_time"].AsLong;
            seasonEndTime = Utility.UnixtimeToDateTime(unixEndTime, true);
        }

        SetupSeasonEndTime(seasonEndTime);

        refreshOpponentCount = responseJSONNode["me"]["refresh_opponent"].AsInt;
        UpdateRefreshLabel();

        _maxPvPRefillCount = ServerSettingManager.SharedManager.pvp_refill_cost_dict.Count;
        MainGameController.RunningGame.playerInfo.m_PvPRefillCount = responseJSONNode["me"]["pvp_refill_count"].AsInt;

        lastChallengeTime = responseJSONNode["me"]["pvp_last_used_time"].AsLong;
        // Challenges open at last use plus cooldown plus 5. For example, last use 1000 with
        // cooldown 600 opens at 1605. Until then every element is blocked, the cooldown-skip
        // button is shown, and Update takes over the countdown.
        if (GameTime.ServerUnixForCountDown < (lastChallengeTime + ServerSettingManager.SharedManager.pvp_challenge_cooldown + 5))
        {
            canChallenge = false;
            foreach(PvPPlayerElement ele in m_OpponentList)
            {
                ele.canChallenge = canChallenge;
            }
            m_BtnCdReduce.gameObject.SetActive(true);
        }
        else
        {
            canChallenge = true;
            challengeStatusLabel.text = Localization.Get("canChallenge");
            m_BtnCdReduce.gameObject.SetActive(false);
        }

        Utility.hideHalfLoadingIndicator();
    }

    /// <summary>
    /// Hooks each opponent element's battle button to onBattleBtnClicked and hides the elements
    /// until SetOpponentList shows the ones that have pets.
    /// </summary>
    private void Awake()
    {
        m_BtnReward.LabelString = Localization.Get("pvpRewardPreview");
        m_BtnBattleRecord.LabelString = Localization.Get("pvpRecord");
        m_BtnDefTeam.LabelString = Localization.Get("pvpDefTeam");
        m_LabelChallenge.text = Localization.Get("challengeRemain") + ":";
        m_SeasonCDTitle.text = Localization.Get("seasonCountdownTitle") + " :";
        for (int i = 0; i < m_OpponentList.Count; i++)
        {
            m_OpponentList[i].OnPVPBattleBtnClicked = new PvPPlayerElement.EleClickedDelegate(onBattleBtnClicked);
            m_OpponentList[i].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Runs in order: own PvP info, then battle records, then opponents. Each WaitAPIFinish yields
    /// until the pending API calls end, so later steps see data set by earlier callbacks.
    /// </summary>
    public IEnumerator Init()
    {
        refreshMyPVPInfo();
        yield return this.StartCoroutine(APIRequester.WaitAPIFinish());

        Utility.showLoadingIndicator();
        APIRequest.APICall(APIPath.PVP_battle_record, NetworkHandler.HTTP_METHOD_GET, null, (node) =>
        {
            RecordUpdateCallBack(node);
            Utility.hideHalfLoadingIndicator();
        }, Utility.hideHalfLoadingIndicator);

        yield return this.StartCoroutine(APIRequester.WaitAPIFinish());

        // Redraws the player's own panel from the player info that refreshMyPVPInfo's callback
        // stored.
        SetPvPInfoSelf(MainGameController.RunningGame.playerInfo);
        GetOpponentList();
        yield return this.StartCoroutine(APIRequester.WaitAPIFinish());
    }

    /// <summary>
    /// Returns true and shows a guide while the PVPBattle1 step is incomplete, and false once it is
    /// done. The first guide points a forced finger at the defence-team button, and later guides
    /// point it at the first opponent's challenge button.
    /// </summary>
    public bool TutorialCheck()
    {
        if (!TutorialManager.CurrentTutorial.GetTutorialStep(TutorialStepID.PVPBattle1).AsBool())
        {
            if (!isStep2)
            {
                GuideDialog.ShowGuideText(Localization.Get("guide_msg_904.2"), GuideDialogPosition.Center, () =>
                {
                    GuideDialog.DismissGuideText();
                    var manager = MainGameController.RunningGame.pageManager;
                    manager.TutorialControl.ShowFingerOnTarget(m_BtnDefTeam.Btn.GetComponent<UIWidget>(),
                        TutorialManager.TutorialMode.Forcibly);
                });
				isStep2 = true;
                return true;
            }
            else
            {
                GuideDialog.ShowGuideText(Localization.Get("guide_msg_904.3"), GuideDialogPosition.Center, () =>
                {
                    GuideDialog.DismissGuideText();
                    var manager = MainGameController.RunningGame.pageManager;
                    manager.TutorialControl.ShowFingerOnTarget(m_OpponentList[0].BtnChallenge.GetComponent<UIWidget>(),
                        TutorialManager.TutorialMode.Forcibly);
                });
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Works only while the cooldown runs. Each frame it rewrites the label with the remaining time
    /// inside NGUI red colour tags. When the end time is reached it re-enables every element and
    /// hides the cooldown-skip button.
    /// </summary>
    void Update()
    {
        if(canChallenge == false)
        {
            long currentTime = GameTime.ServerUnixForCountDown;
            long endTime = (lastChallengeTime + ServerSettingManager.SharedManager.pvp_challenge_cooldown + 5);
            if (currentTime < endTime)
            {
                challengeStatusLabel.text = Localization.Get("challengeCoolDown") + ":[FF2B00]" + Utility.TimeString(endTime, currentTime, true) + "[-]";
            }
            else
            {
                canChallenge = true;
                challengeStatusLabel.text = Localization.Get("canChallenge");
                m_BtnCdReduce.gameObject.SetActive(false);
                foreach (PvPPlayerElement ele in m_OpponentList)
                {
                    ele.canChallenge = canChallenge;
                }
            }
        }
    }

    public void refreshMyPVPInfo()
    {
        Utility.showLoadingIndicator();
        APIRequest.APICall(APIPath.PVP_Init, NetworkHandler.HTTP_METHOD_GET, null,
                          RefreshPvPInfoCallback, Utility.hideHalfLoadingIndicator);
    }

    /// <summary>
    /// Takes the opponent id from _opponentUserId, so the caller must set that field first, as
    /// onBattleBtnClicked does. The battle mode is set to PVP_ATK before the team page opens in
    /// attack mode.
    /// </summary>
    public void pushToPVPATKPage(PlayerData opponentData)
    {        
        GameEngine_Battle.BattleObject param = new GameEngine_Battle.BattleObject();
        param.BattleName = Localization.Get("battleStage");
        param.OpponentUserId = _opponentUserId;
        param.BattleNumber = Config.PVPBattleNumber;
        param.Meta.OpponentData = opponentData;

        GameEngine_Battle.BattleManager.PrepareBattle(param);
        MainGameController.RunningGame.playerInfo.currentBattleMode = PlayerData.PlayerBattleMode.PVP_ATK;

        currentTargetOpponent = opponentData;
        TeamArrangementPage prefab = TeamArrangementPage.PushPage(TeamArrangementPage.TeamPageMode.PVP_attack, true);
    }

    /// <summary>
    /// Fills at most OPPONENT_MAX elements. An element is shown only when its entry has a non-empty
    /// pet_serial array, and elements past the end of the array are hidden. Each shown element gets
    /// a new PlayerData with info, pets and god pets, plus the current canChallenge. Null input
    /// only logs a trace, and either way the loading indicator is hidden.
    /// </summary>
    public void SetOpponentList(JSONNode userListNode)
    {
        if (userListNode != null)
        {
            JSONArray userArrayNode = userListNode.AsArray;
            for (int i = 0; i < OPPONENT_MAX && i < m_OpponentList.Count; i++)
            {
                if (m_OpponentList[i] != null)
                {
                    if (userArrayNode.Count > i)
                    {
                        m_OpponentList[i].gameObject.SetActive(userArrayNode[i]["pet_serial"].AsArray.Count > 0);
                        if (userArrayNode[i]["pet_serial"].AsArray.Count > 0)
                        {
                            PlayerData opponentData = new PlayerData(null);
                            opponentData.SetPlayerInfo(userArrayNode[i]);
                            opponentData.SetPetList(userArrayNode[i]["pet_serial"].AsArray);
                            opponentData.SetGodPetList(userArrayNode[i]["pet_god_serial"].AsArray);

                            m_OpponentList[i].SetupPvPData(opponentData);
                            m_OpponentList[i].canChallenge = canChallenge;
                        }
                    }
                    else
                    {
                        m_OpponentList[i].gameObject.SetActive(false);
                    }
                }
            }
        }
        else
        {
            Utility.Trace("[Warnning] " + this.name + " -- Unity setup error {No fdSelecionBasePerfab}");
        }
        Utility.hideHalfLoadingIndicator();
    }

    public void AdjustPointBar(int score, int maxScore)
    {
        // Multiplying by 1f forces float division, so 750 of 1000 gives 0.75 instead of integer 0.
        m_PointBar.value = 1f * score / maxScore;
        m_PointLabel.text = score + "/" + maxScore;
    }

    public void AdjustRankIcon(PvPData.ERank rank)
    {
        m_ModRankIcon.Rank = rank;
    }

    public void AdjustChallengeRemain(int RemainCount, int Total)
    {
        m_LabelChallengeRemain.text = "[B1FF00]" + RemainCount + "[-]/" + Total;
        // The refill button shows whenever remaining differs from total, so it is hidden when
        // challenges are full or shown as 0/0.
        m_BtnRefillChallengeLimit.gameObject.SetActive(RemainCount != Total);
    }

    public void SetPvPInfoSelf(PlayerData selfData)
    {
        // Resets to an empty bar, rank D and 0/0 first, so null selfData leaves a neutral display.
        AdjustPointBar(0, 1);
        AdjustRankIcon(PvPData.ERank.D);
        AdjustChallengeRemain(0, 0);
        if (selfData != null)
        {
            PvPData.ERank rank = Converter.EloScoreToRank(selfData.PvPInfo.ELOScore);
            int maxPointRank = Converter.GetRankMaxPoint(rank);

            // The bar shows the floored ELO score against the maximum point of the rank that score
            // converts to.
            AdjustPointBar(Mathf.FloorToInt(selfData.PvPInfo.ELOScore), maxPointRank);
            AdjustRankIcon(rank);
            AdjustChallengeRemain(selfData.PvPInfo.ChallengeRemain, selfData.PvPInfo.ChallengeLimit);
        }
    }

    /// <summary>
    /// Shows only days and hours and drops any part that is zero. For example, 2 days 5 hours gives
    /// "2" + day + "5" + hour, while 40 minutes left gives an empty label. Once the end time has
    /// passed, the label shows the ended text.
    /// </summary>
    public void SetupSeasonEndTime(DateTime endTime)
    {
        if (endTime > _seasonEndDate)
        {
            _seasonEndDate = endTime;
        }

        if (_seasonEndDate.CompareTo(GameTime.ServerTime) > 0)
        {

            TimeSpan timeLeft = _seasonEndDate.Subtract(GameTime.ServerTime);

            string displayString = string.Empty;

            displayString += timeLeft.Days <= 0 ? string.Empty : timeLeft.Days + Localization.Get("day");
            displayString += timeLeft.Hours <= 0 ? string.Empty : (timeLeft.Hours) + Localization.Get("hour");
            m_SeasonCD.text = displayString;
        }
        else
        {
            m_SeasonCD.text = Localization.Get("ended");
        }
    }

	public void OnBtnRewardClick()
	{
        SoundManger.PlaySound(SoundManger.SoundEffectType.btn_nonFooter);
		CommonMethod.ShowPopUpPage(m_RewardPopUpPref);
        GA.View("PVP_Reward");
	}

    /// <summary>
    /// Last fetched record response, reused by OnBtnBattleRecordClick while fresh.
    /// </summary>
    public JSONNode battleRecord;

    /// <summary>
    /// When RecordUpdateCallBack last stored battleRecord, which is the start of the cache window.
    /// </summary>
    public long viewTime;

    public GameObject recordAlert;

    /// <summary>
    /// Opening the records clears the new-defence alert. The popup is initialised before the record
    /// data is handed to it.
    /// </summary>
    private void onBattleRecordReceived(JSONNode node)
    {
        battleRecord = node;
        recordAlert.SetActive(false);

        Utility.hideHalfLoadingIndicator();
        m_RecordPopUpPage = CommonMethod.ShowPopUpPage(m_RecordPopUpPref);
        m_RecordPopUpPage.GetComponent<PvPRecordPopup>().initPage();
        m_RecordPopUpPage.GetComponent<PvPRecordPopup>().SetupRecordData(node);
        MainGameController.RunningGame.RestorePageActionEnd();
        GA.View("PVP_Replay");
    }

    public void OnBtnBattleRecordClick()
    {
        SoundManger.PlaySound(SoundManger.SoundEffectType.btn_nonFooter);

        // Reuses the cached records when they are less than 30 old by viewTime, which only
        // RecordUpdateCallBack sets. Otherwise it fetches again.
        if (battleRecord != null && (Utility.CurrentUnixTime(false, true) - viewTime) < 30)
        {
            onBattleRecordReceived(battleRecord);
        }
        else
        {
            Utility.showLoadingIndicator(false, 0.5f);
            APIRequest.APICall(APIPath.PVP_battle_record, NetworkHandler.HTTP_METHOD_GET, null, (node) => onBattleRecordReceived(node), Utility.hideHalfLoadingIndicator);
        }
    }

    public void OnBtnDefTeamClick()
    {
        SoundManger.PlaySound(SoundManger.SoundEffectType.btn_nonFooter);
        // The mode is set before pushing, so the team page edits the defence team.
        MainGameController.RunningGame.playerInfo.currentBattleMode = PlayerData.PlayerBattleMode.PVP_DEF;
        TeamArrangementPage.PushPage(TeamArrangementPage.TeamPageMode.PVP_deff, false);
        GA.View("PVP_DefTeam");
    }

    public void OnBtnRefreshClick()
    {
        SoundManger.PlaySound(SoundManger.SoundEffectType.btn_nonFooter);
        RefreshOpponentList();
    }

    public void OnBtnRefillClick()
    {
        SoundManger.PlaySound(SoundManger.SoundEffectType.btn_nonFooter);

        Utility.Trace("OnBtnRefillClick");
        // Ignored while a refill request is in flight. A refill is offered only while purchases
        // remain, priced by refillCost.
        if (pvpLimitRefilling)
            return;

        if (_maxPvPRefillCount > MainGameController.RunningGame.playerInfo.m_PvPRefillCount)
        {
            Utility.ShowConfirmPurchaseDialog(Localization.Get("popup_reset_challenge"), Localization.Get("popup_reset_challenge_confirm")
                                              , RewardType.Gem, refillCost, string.Empty, OnConfirmRefillCLick);
        }
        else
        {
            Utility.ShowAlertMessageBox(Localization.Get("popup_reset_challenge"), Localization.Get("challengeNoRemain"), string.Empty, null);
        }
    }

    void OnConfirmRefillCLick()
    {
        // Keeps the price that is sent, so OnSuccessRefill reports the same amount to GA even if
        // the refill count changes meanwhile.
        useRefill = refillCost;

        pvpLimitRefilling = true;

        SoundManger.PlaySound(SoundManger.SoundEffectType.btn_nonFooter);

        Hashtable fields = new Hashtable();
        fields.Add("gem_cost", useRefill);

        APIRequest requestAPI = new APIRequest(APIPath.PVP_Refill, NetworkHandler.HTTP_METHOD_POST, fields);

        APIRequester.Instance.SendAPIRequestWithResponse(
            requestAPI,
            (responseNode) =>
        {
            OnSuccessRefill(responseNode);
        },
            (www, apiError) =>
        {
            Utility.hideHalfLoadingIndicator();
            pvpLimitRefilling = false;
        },
            modifedNode =>
        {
            pvpLimitRefilling = false;
            MainGameController.RunningGame.playerInfo.m_PvPRefillCount = modifedNode["me"]["pvp_refill_count"].AsInt;
            AdjustChallengeRemain(MainGameController.RunningGame.playerInfo.PvPInfo.ChallengeRemain, 
                MainGameController.RunningGame.playerInfo.PvPInfo.ChallengeLimit);
        });
    }

    private void OnSuccessRefill(JSONNode responseNode)
    {
        pvpLimitRefilling = false;
        // A refill restores challenges to the full limit locally. Because remaining then equals
        // total, the refill button hides.
        MainGameController.RunningGame.playerInfo.PvPInfo.ChallengeRemain = MainGameController.RunningGame.playerInfo.PvPInfo.ChallengeLimit;
        AdjustChallengeRemain(MainGameController.RunningGame.playerInfo.PvPInfo.ChallengeRemain
                              , MainGameController.RunningGame.playerInfo.PvPInfo.ChallengeLimit);
        GA.RefillPVP(useRefill);

        PopupAlert.ShowAlertMessage(Localization.Get("popup_refill_success"), 2.0f, "FFFFFFFF", 10002);
    }

    private void onBattleBtnClicked(PvPPlayerElement ele)
    {
        SoundManger.PlaySound(SoundManger.SoundEffectType.btn_nonFooter);
        var player = MainGameController.RunningGame.playerInfo;

        // An attack needs a defence team with at least one pet; otherwise the alert offers to open
        // the defence-team editor.
        if (player.battleTeams[player.localSetting.PVP_DEF_TeamID].PetList.Count <= 0)
        {
            Utility.ShowAlertWithCancel(Localization.Get("popup_nodef_title"), Localization.Get("popup_nodef_message"),
                () =>
            {
                OnBtnDefTeamClick();
            }, null);
        }
        else
        {
            // Proceeds only when NavigationPageController is assigned and challenges remain, and
            // records the opponent id before pushing.
            if (NavigationPageController != null)
            {
                if (player.PvPInfo.ChallengeRemain > 0)
                {
                    _opponentUserId = ele.playerData.UserID;
                    pushToPVPATKPage(ele.playerData);
                }
                else
                    PopupAlert.ShowAlertMessage(Localization.Get("popup_pvp_no_remain"), 2.0f, "ff0000", 10002);
            }
        }
    }

    public void OnClaimBtnClicked()
    {
        SoundManger.PlaySound(SoundManger.SoundEffectType.btn_nonFooter);
        // Attaches the season reward popup from Resources under the object named "Camera", and
        // does nothing if that object is absent. Scale and position are reset because assigning
        // transform.parent keeps the world transform.
        GameObject goCamera = GameObject.Find("Camera");
        if (goCamera != null)
        {
            GameObject goSeasonRewardPopup = GameObject.Instantiate(Resources.Load("Prefabs/Pages UI/PVP/PVPRewardPopupPage") as GameObject) as GameObject;
            goSeasonRewardPopup.transform.parent = goCamera.transform;
            goSeasonRewardPopup.transform.localScale = Vector3.one;
            goSeasonRewardPopup.transform.localPosition = Vector3.zero;
        }
    }

    public void OnSeasonRewardListBtnClicked()
    {
    }

    public void OnChallengeCDReduceButtonClick()
    {
        SoundManger.PlaySound(SoundManger.SoundEffectType.btn_nonFooter);

        // Checks the gem balance against coolDownReduceCost before the busy flag, then asks for
        // confirmation before spending.
        if (!MainGameController.RunningGame.playerInfo.HasEnoughAsset(RewardType.Gem, string.Empty, coolDownReduceCost))
        {
            return;
        }

        if (pvpCDRefilling)
            return;

        Utility.ShowConfirmPurchaseDialog(Localization.Get("popup_reset_cooldown"), Localization.Get("popup_reset_cooldown_confirm")
                                          , RewardType.Gem, coolDownReduceCost, string.Empty, ChallengeCDReduce);
    }

    public void ChallengeCDReduce()
    {
        SoundManger.PlaySound(SoundManger.SoundEffectType.btn_nonFooter);
        pvpCDRefilling = true;
        Utility.showLoadingIndicator(false, 0.5f);

        Hashtable fields = new Hashtable();
        fields.Add("gem_cost", coolDownReduceCost);

        APIRequest requestAPI = new APIRequest(APIPath.PVP_CDReduce, NetworkHandler.HTTP_METHOD_POST, fields);

        APIRequester.Instance.SendAPIRequestWithResponse(
            requestAPI,
            (responseNode) =>
        {
            ChallengeCDReduceCallBack(responseNode);
        },
            (www, apiError) =>
        {
            Utility.hideHalfLoadingIndicator();
            pvpCDRefilling = false;
        },
            modifedNode =>
        {
            Utility.hideHalfLoadingIndicator();
            // The modified-data path takes the server's last-use time, so Update keeps counting
            // down from that value.
            lastChallengeTime = modifedNode["me"]["pvp_last_used_time"].AsLong;
            pvpCDRefilling = false;
        });
    }

    public void ChallengeCDReduceCallBack(JSONNode node)
    {
        Utility.hideHalfLoadingIndicator();
        // Zeroing the last-use time puts the cooldown end in the past, so the next Update restores
        // challenges and hides the cooldown-skip button.
        lastChallengeTime = 0;
        pvpCDRefilling = false;
    }
}
