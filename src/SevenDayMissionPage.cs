/*
 * Drives a seven-day event quest page. SetUp collects this event's quests and groups them by
 * eventCat: key 0 holds the header quest for the whole event, and keys 1 and up hold each day's
 * quests. It then fills the claim-all area, progress bar, header reward and day buttons. The day
 * buttons show a window of seven days starting at showDayFrom, and choosing one sets selectedDay
 * while a coroutine rebuilds the mission grid. didAppear refreshes quest data before rebuilding,
 * and cell claims call back to redraw the bar and buttons. SetUp must run first, since the other
 * methods read questEventSetting and dailyQuestDic.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class SevenDayMissionPage : PageControllerBase
{
    public UIButton claimAllMissionDoneButton;
    public UILabel  claimAllProgressLabel;
    public UISprite claimAllCollectedIcon;
    public UISprite[] sevenDayProgressBar;
    public UIButton[] DaySelectButtons;
    public UILabel[] DaySelectLabels;
    public UISprite[] DaySelectMask;
    public UISprite[] DayNotice;
    public UIButton NextDayButton;
    public UIButton PreviousDayButton;
    public RewardIconController RewardICon;
    public UIScrollView scrollView;
    public UIGrid MissionGrid;
    public SevenDayQuestCell_v2 SevenDayQuestCellPrefab;
    public UIWidget placeHolder;
    public UILabel DurationTimeSlot;
    public UILabel DurationRemain;
    
    public UITexture banner;
    public GameObject headerQuestObj;

    /// <summary>
    /// Both are zero-based day indexes: the first visible button's day and the day whose quests
    /// fill the grid.
    /// </summary>
    private int showDayFrom = 0;
    private int selectedDay = 0;
    List<EventQuestSetting> eventQuests = new List<EventQuestSetting>();
    Dictionary<int, List<EventQuestSetting>> dailyQuestDic;
    EventQuestSetting headerSetting;

    QuestEventSetting questEventSetting;
    public void SetUp(QuestEventSetting questEventSetting)
    {
        this.questEventSetting = questEventSetting;
        Texture2D bannerTex = AssetsManager.CreateTextureFromDocumentPath(questEventSetting.bannerUrl, TextureWrapMode.Clamp, FilterMode.Bilinear);
        if (bannerTex != null)
        {
            banner.mainTexture = bannerTex;
        }
        eventQuests = ServerSettingManager.SharedManager.dict_EventQuestSettings.SelectMany(x => x.Value.Where(v => v.Value.eventId == questEventSetting.id).Select(q => q.Value)).ToList();
        // Days are keyed by eventCat as written in the data, so day one is key 1, while button and
        // bar indexes are zero-based; the lookups below add 1 to convert.
        dailyQuestDic = eventQuests.GroupBy(e => e.eventCat).ToDictionary(k => k.Key, v => v.Select(x => x).ToList());

        // The eventCat 0 quest, if there is one, tracks the whole event; without it the claim-all
        // area stays locked and no day counts as finished.
        headerSetting = eventQuests.FirstOrDefault(x => x.eventCat == 0);
        if (headerQuestObj != null)
        {
            if (headerSetting == null)
            {
                headerQuestObj.gameObject.SetActive(false);
            }
            else
            {
                headerQuestObj.gameObject.SetActive(true);
            }
        }
        if (claimAllProgressLabel != null)
        {

            // Until IsAllQuestDone holds, the label shows finished days over total days, for
            // example 3/7, and the claim-all button is disabled.
            if (!IsAllQuestDone())
            {
                claimAllProgressLabel.text = finishedDayCount() + "/" + allQuestDay();
                claimAllMissionDoneButton.isEnabled = false;
            }
            else
            {
                if (headerSetting.Status == QuestStatus.Collected)
                {
                    claimAllMissionDoneButton.isEnabled = false;
                    claimAllCollectedIcon.gameObject.SetActive(true);
                    claimAllProgressLabel.text = Localization.Get("claim_reward");
                }
                else
                {
                    claimAllProgressLabel.text = Localization.Get("claim_reward");
                    claimAllMissionDoneButton.isEnabled = true;
                    claimAllCollectedIcon.gameObject.SetActive(false);
                }
            }
           
        }
        if (sevenDayProgressBar.Length > 0)
        {

            // Bar i stands for day i+1: a day with quests is drawn solid once finished and dimmed
            // to 0.3 otherwise, and a day with no quests hides its bar.
            for (int i = 0; i < 7; i++)
            {
                if (dailyQuestDic.ContainsKey(i + 1) && dailyQuestDic[i + 1].Count > 0)
                {
                    if (IsFinishQuestIn(i))
                    {
                        sevenDayProgressBar[i].alpha = 1;
                    }
                    else
                    {
                        sevenDayProgressBar[i].alpha = 0.3f;
                    }
                }
                else
                {
                    sevenDayProgressBar[i].gameObject.SetActive(false);
                }
            }
        }
        if (RewardICon != null && headerSetting != null)
        {
            if (headerSetting.rewardList.Count > 0)
                RewardICon.SetupRewardData(headerSetting.rewardList[0]);
            else
            {
                RewardICon.gameObject.SetActive(false);
            }
        }
        AddjustDayBar();
        ShowTimeSlot();

    }

    public void ShowTimeSlot(bool countDown = false)
    {
        TimeSpan spentTime =   questEventSetting.timeSlot.to -  GameTime.ServerDateTimeForCountDown ;
        DurationRemain.text = Localization.Get("endTime") + ":" + Utility.TimeLeftString((long)spentTime.TotalSeconds).Replace(" ",string.Empty);
        string formatStr = Localization.Get("MddHHFormat");
        DurationTimeSlot.text = questEventSetting.timeSlot.from.ToString(formatStr) + " - " + questEventSetting.timeSlot.to.ToString(formatStr);
    }

    public void UpdateprogressBar()
    {
        if (sevenDayProgressBar.Length < 7)
            return;
        for (int i = 0; i < 7; i++)
        {
            if (dailyQuestDic.ContainsKey(i + 1) && dailyQuestDic[i + 1].Count > 0)
            {
                if (IsFinishQuestIn(i))
                {
                    sevenDayProgressBar[i].alpha = 1;
                }
                else
                {
                    sevenDayProgressBar[i].alpha = 0.3f;
                }
            }
            else
            {
                sevenDayProgressBar[i].gameObject.SetActive(false);
            }
        }
    }
    private IEnumerator showDay(int index)
    {
        // Old cells are destroyed first, but Destroy only takes effect after the current update,
        // so the coroutine waits for the end of the frame before adding new cells; this way
        // Reposition and childCount see only the new ones.
        MissionGrid.GetChildList().ForEach(c =>
        {
            Destroy(c.gameObject);
        });
        yield return new WaitForEndOfFrame();
        int day = index + 1;
        // Orders the day's quests so that claimable ones come first, then active, then collected.
        // Any other status sorts with the claimable ones, and OrderBy keeps the data order within
        // each group.
        var dayQuest = eventQuests.Where(x => x.eventCat == day).OrderBy(x =>
        {
            switch (x.Status)
            {
                case QuestStatus.Completed:
                    return 0;
                case QuestStatus.Active:
                    return 1;
                case QuestStatus.Collected:
                    return 2;
            }
            return 0;
        });
        foreach (var item in dayQuest)
        {
            SevenDayQuestCell_v2 cell = Instantiate(SevenDayQuestCellPrefab, MissionGrid.transform);
            cell.SetupQuestCell(item);
            // When a cell reports a claim, the progress bar and day buttons are redrawn from the
            // new statuses.
            cell.claimFinsh = () =>
            {
                UpdateprogressBar();
                AddjustDayBar();
            };
        }
        MissionGrid.Reposition();
        // The placeholder sits below the last grid row. For example, with cellHeight 100,
        // maxPerLine 2 and 5 cells, integer division gives 2 rows, plus one, so y is 350 - 300 =
        // 50.
        placeHolder.transform.localPosition = new Vector3(0f, (350f - MissionGrid.cellHeight * (1 + (MissionGrid.transform.childCount / MissionGrid.maxPerLine))), 0f);
        if (scrollView != null)
        {
            scrollView.ResetPosition();
        }
    }

    /// <summary>
    /// Reads dailyQuestDic[index + 1] directly, so callers must first confirm that the key exists,
    /// as AddjustDayBar does through HasQuest. Returns true when any quest that day is completed
    /// but not yet collected.
    /// </summary>
    bool HasRewardIn(int index)
    {
        int day = index + 1;
        List<EventQuestSetting> dayQuest = dailyQuestDic[day];
            return dayQuest.Any(q => q.Status == QuestStatus.Completed);
    }

    void AddjustDayBar()
    {
        if (DaySelectButtons.Length < 7)
            return;
        // Each of the seven buttons shows day i + showDayFrom. The selected day's button is
        // disabled, and a day that is not open yet or has no quests gets its mask.
        for (int i = 0; i < 7; i++)
        {
            UIButton button = DaySelectButtons[i];
            int indexDay = i + showDayFrom;
            if (indexDay == selectedDay)
            {
                button.isEnabled = false;
            }
            else
            {
                button.isEnabled = true;
            }

            DaySelectLabels[i].text = Localization.Format("WhichDay", indexDay + 1);
            if (!IsOpen(indexDay) || !HasQuest(indexDay))
            {
                DaySelectMask[i].gameObject.SetActive(true);
            }
            else
            {
                DaySelectMask[i].gameObject.SetActive(false);
            }
            // HasQuest is checked before HasRewardIn, so the dictionary key exists by the time it
            // is read.
            if (DayNotice.Length > i)
            {
                if (IsOpen(indexDay) && HasQuest(indexDay) && HasRewardIn(indexDay))
                {
                    DayNotice[i].gameObject.SetActive(true);
                }
                else
                {
                    DayNotice[i].gameObject.SetActive(false);
                }
            }
          
        }
        NextDayButton.gameObject.SetActive(true);
        PreviousDayButton.gameObject.SetActive(true);
        // Next is hidden once the window reaches the last day, and Previous is hidden at the
        // first; with 10 days, showDayFrom can range from 0 to 3.
        if(showDayFrom + 7 >= allQuestDay())
        {
            NextDayButton.gameObject.SetActive(false);
        }
        if(showDayFrom == 0)
        {
            PreviousDayButton.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Day index 0 opens once server time passes midnight of the start date, index 1 opens a day
    /// later, and so on; the comparison is strict, so the exact midnight does not count.
    /// </summary>
    bool IsOpen(int day)
    {
        return GameTime.ServerDateTimeForCountDown > questEventSetting.timeSlot.from.Date.AddDays(day);
    }

    bool HasQuest(int dayIndex)
    {
        return dailyQuestDic.ContainsKey(dayIndex + 1);
    }
    public void PreviousDay()
    {
        if (showDayFrom > 0)
        {
            showDayFrom--;
        }
        AddjustDayBar();
    }

    public void NextDay()
    {
        if (showDayFrom < allQuestDay() - 7)
        {
            showDayFrom++;
        }
        AddjustDayBar();
    }
    /// <summary>
    /// The clicked button's name must parse as its zero-based position among the seven; adding
    /// showDayFrom turns that into the real day index before the grid is rebuilt.
    /// </summary>
    public void SelectDay(GameObject btn)
    {
        int index = int.Parse(btn.name);
        for (int i = 0; i < DaySelectButtons.Length; i++)
        {
            if (i != index)
            {
                DaySelectButtons[i].isEnabled = true;
            }
        }
        DaySelectButtons[index].isEnabled = false;
        selectedDay = index + showDayFrom;
        StartCoroutine(showDay(selectedDay));
    }

    /// <summary>
    /// True once the day has started and every quest in it is completed or collected; like
    /// HasRewardIn, it needs the day key to exist.
    /// </summary>
    bool IsFinishQuestIn(int index)
    {
        if (headerSetting == null)
        {
            return false;

        }
        int day = index + 1;

        List<EventQuestSetting> dayQuest = dailyQuestDic[day];
        DateTime now = Utility.GetServerNow();
        return now.CompareTo(questEventSetting.timeSlot.from.Date.AddDays(index)) > 0 && dayQuest.All(x => x.Status == QuestStatus.Completed|| x.Status == QuestStatus.Collected);
    }

    /// <summary>
    /// Counts day groups, leaving out the eventCat 0 header group when it exists; for example, keys
    /// 0 to 7 give 7.
    /// </summary>
    int allQuestDay()
    {
        if (headerSetting != null)
        {
            return dailyQuestDic.Count - 1;

        }
        return dailyQuestDic.Count;
    }

    /// <summary>
    /// Finished days are the header quest's count capped by the current event day. If the start
    /// date was three days ago, it is day 4, so a count of 6 shows as 4.
    /// </summary>
    int finishedDayCount()
    {
        if (headerSetting != null && headerSetting.Data != null)
        {
            DateTime now = Utility.GetServerNow();
            int currentServerDay = (now - questEventSetting.timeSlot.from.Date).Days + 1;
            return Mathf.Min(headerSetting.Data.count, currentServerDay);
        }
        return 0;
    }

    /// <summary>
    /// Requires the event to be in at least its seventh day, counted from the exact start time, and
    /// the header quest to be completed or collected.
    /// </summary>
    bool IsAllQuestDone()
    {
        if (headerSetting == null)
        {
            return false;
        }

        DateTime now = Utility.GetServerNow();
        int currentServerDay = (now - questEventSetting.timeSlot.from).Days + 1;

        bool isAllQuestDone = currentServerDay >= 7 && (headerSetting.Status == QuestStatus.Completed || headerSetting.Status == QuestStatus.Collected);

        return isAllQuestDone;
    }
   
    public void OnFinalFinshClaim()
    {
        if (headerSetting == null)
        {
            return;
        }
        ManagerQuest.Instance.ClaimEventQuest(headerSetting, () =>
        {
            claimAllProgressLabel.text = Localization.Get("claim_reward");
            claimAllMissionDoneButton.isEnabled = false;
            claimAllCollectedIcon.gameObject.SetActive(true);
        });
    }
    public void SetSignature(PageSignature signature)
    {
        this.signature = signature;
    }
       #region overrideActions
    public override void pageSignature()
    {
        signature = PageSignature.SevenDayQuestPage;
    }

    public override void TitleBarBeforeIn()
    {
        this.Title = Localization.Get(title);
        base.TitleBarBeforeIn();

        var titleBar = NavBar.shardedNavBar.navTitleBar;
        titleBar.leftBtn.button.gameObject.SetActive(false);
        titleBar.sortBtn.button.gameObject.SetActive(false);
    }
    /// <summary>
    /// Clears the grid and shows a loading indicator. The selected day and the progress bar are
    /// rebuilt only after ManagerQuest has refreshed event quest data, so the cells read updated
    /// statuses.
    /// </summary>
    public override void didAppear()
    {
        if (gameObject)
        {
            Utility.showLoadingIndicator();
            MissionGrid.GetChildList().ForEach(c =>
            {
                Destroy(c.gameObject);
            });
            ManagerQuest.Instance.UpdateEventQuestData(() => 
            {
                base.didAppear();
                StartCoroutine(showDay(selectedDay));
                UpdateprogressBar();
                Utility.hideHalfLoadingIndicator();
                NavBar.shardedNavBar.navBackButton.Visible(true, true);
                NavBar.shardedNavBar.navChatButton.Visible(true, true);
            });
        }
    }
    public override void didDisappear()
    {
        base.didDisappear();
        MissionGrid.GetChildList().ForEach(c =>
        {
            Destroy(c.gameObject);
        });
    }
    void OnDestory()
    {
        Resources.UnloadUnusedAssets();
        MissionGrid.GetChildList().ForEach(c =>
        {
            Destroy(c.gameObject);
        });
    }
    public override void Start()
    {
        base.Start();
        this.startupTitleUIMode = NavBar.TtileBarUIMode._0HiddenAllFunButton;
    }
    public override  void WillBeBack()
    {
        base.WillBeBack();
        NavBar.shardedNavBar.ShowChatButton(true, true);
        var titleBar = NavBar.shardedNavBar.navTitleBar;
        titleBar.sortBtn.button.gameObject.SetActive(false);
    }
    #endregion overrideActions

}
