/*
 * Exchange-item welfare page that lists the items of the current exchange setting. CheckAvail
 * selects the first exchange setting whose time slot is current and stores its event id, its
 * availability and the from, to and duration values. PageIn then shows the countdown when a window
 * was found, and fills the pooled scroll list through SetupExchangeSettingsData. Cells built by
 * the pool are kept in exchangeItemEleList so a claim callback can update all of them. The static
 * HadNew and NewEvent checks need no instance.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Welfare_ExchangeItem : WelfareSub
{
	public UIScrollModule   scrollModule;

    private ExchangeItemSetting currnetExchangeItemSettings = null;

	private static bool queryRecord = false;
    /// <summary>
    /// With to at MaxValue the countdown stays hidden in PageIn until CheckAvail sets a real end.
    /// </summary>
    public System.DateTime from = System.DateTime.MinValue;
    public System.DateTime to = System.DateTime.MaxValue;
    public System.TimeSpan duration = System.TimeSpan.MaxValue;
	private List<PlayerData.Timeslot> timeslot = new List<PlayerData.Timeslot>();
	// 20150521 modify begin
	private List<ExchangeItemElement> exchangeItemEleList = new List<ExchangeItemElement>();
	// 20150521 modify end
    public override string Title { get { return Localization.Get("collectAndExchangeItem"); } } 

	/// <summary>
	/// Empty when no setting is selected or when its banner URL is null.
	/// </summary>
	public override string FileBanner { get { return currnetExchangeItemSettings == null? string.Empty: (currnetExchangeItemSettings.ExchangeSettings.GetBannerUrl ?? string.Empty); } }
    public override string FileCatalog { get { return "Welfare_9.png"; } }

    public System.TimeSpan GetRemainTime()
    {
        // Time left until to, clamped at zero; e.g. with to at 22:00 and server time at 20:30, the
        // result is 1h30m.
        System.DateTime now = GameTime.ServerTime;
        if (now.CompareTo(to) < 0)
        {
            return to.Subtract(now);
        }
        else
        {
            return System.TimeSpan.Zero;
        }
    }

	protected override IEnumerator Init()
	{
	    // The banner name is the setting's URL, so the base class loads it as downloaded; the cell
	    // list is emptied before the pool is built, because the pool's cell callback adds to it.
	    isDLBanner = true;

		// 20150521 modify begin
		exchangeItemEleList.Clear();
		// 20150521 modify end

		yield return StartCoroutine(base.Init());

	    scrollModule.scrollViewPanel.updateAnchors = UIRect.AnchorUpdate.OnUpdate;
		yield return StartCoroutine(scrollModule.initPool(4, this.UpdateQuestCellFunction, 1, 2));
	}

    void QueryUserRecord()
    {
		if (null == currnetExchangeItemSettings)
			return;
		
        Hashtable postData = new Hashtable();
		postData.Add("setting_id", 0);

		// Each returned record is matched to items by setting_id and overwrites their bought count
		// and status, and the list is then re-sorted and shown; nothing changes when the response
		// has no user_record.
		APIRequest.APICall("exchange/getUserRecord", NetworkHandler.HTTP_METHOD_POST, postData, delegate(SimpleJSON.JSONNode response) {
            SimpleJSON.JSONNode userRecordJSONNode = response["user_record"];
            if (userRecordJSONNode != null)
            {
                SimpleJSON.JSONArray userRecordJSONArray = userRecordJSONNode.AsArray;
                foreach (SimpleJSON.JSONNode jsonNode in userRecordJSONArray)
                {
                    foreach (ExchangeItemData itemData in currnetExchangeItemSettings.ExchangeItemDataList)
                    {
                        if (itemData.SettingId == jsonNode["setting_id"].AsInt)
                        {
                            itemData.BoughtCount = jsonNode["count"].AsInt;
                            itemData.Status = (ExchangeItemElement.StatusType)jsonNode["status"].AsInt;
                        }
                    }
                }

                queryRecord = true;
                SetupExchangeSettingsData();
            }
		}, null, 10f, false, false, false, null);
	}

	public override IEnumerator PageIn()
	{
		if(!PlayerPrefs.HasKey("Welfare9")){
			// Storing this key makes NewEvent return false after the first visit.
			PlayerPrefs.SetString("Welfare9", "9");
			PlayerPrefs.Save();
		}
		yield return StartCoroutine(base.PageIn());

        // The countdown shows only when CheckAvail found a window, and enabling the component
        // restarts Update.
        if (to != System.DateTime.MaxValue)
		{
			page.timeLeftLabel.transform.parent.gameObject.SetActive(true);

            page.TimeSlotLabelUpdate(from, to);
            this.enabled = true;
		}

		scrollModule.gameObject.SetActive(true);
        page.contentGrid.gameObject.SetActive(true);

		// Data is handed over one frame after the scroll view and grid are activated.
		yield return null;

        SetupExchangeSettingsData();
	}

	public override IEnumerator PageOut()
	{
        scrollModule.ClearGrid();
        scrollModule.gameObject.SetActive(false);
		
		return base.PageOut();
	}

	protected internal override IEnumerator CheckAvail()
	{
		yield return StartCoroutine(base.CheckAvail());

		isAvail = false;
		EventId = string.Empty;

        // Only the first setting whose slot contains the current time is taken, and the loop stops
        // there.
        foreach (KeyValuePair<int, ExchangeItemSetting> item in ServerSettingManager.SharedManager.dict_AllExchangeItemSettings)
        {
            ExchangeItemSetting itemSetting = item.Value as ExchangeItemSetting;

            if (itemSetting.ExchangeSettings.ExchangeSettingTimeSlot.inTime(0))
            {
                currnetExchangeItemSettings = itemSetting;
                break;
            }
        }

        if (currnetExchangeItemSettings != null)
        {
            EventId = currnetExchangeItemSettings.ExchangeSettings.EventId;
            // A setting with an empty event id counts as unavailable.
            isAvail = !string.IsNullOrEmpty(EventId);

            PlayerData.Timeslot eachSubEventTimeslot = currnetExchangeItemSettings.ExchangeSettings.ExchangeSettingTimeSlot;
            {
                if (isAvail)
                {
                    // from and to start at opposite extremes, so the comparisons below simply take
                    // the slot's own from and to.
                    from = System.DateTime.MaxValue;
                    to = System.DateTime.MinValue;

                    if (eachSubEventTimeslot.from.CompareTo(from) < 0)
                    {
                        from = eachSubEventTimeslot.from;
                    }

                    if (eachSubEventTimeslot.to.CompareTo(to) > 0)
                    {
                        to = eachSubEventTimeslot.to;
                    }

                    // duration is zero for an empty or reversed window; e.g. 10:00 to 22:00 gives
                    // 12 hours.
                    if (to.CompareTo(from) <= 0)
                    {
                        duration = System.TimeSpan.Zero;
                    }
                    else
                    {
                        duration = to.Subtract(from);
                    }
                }
            }
        }
    }

    void Update()
    {
        System.TimeSpan remainTime = GetRemainTime();
        page.TimeLeftLabelUpdate(remainTime);
        // Stops ticking at zero, or after a single update when more than a day is left.
        if (remainTime == System.TimeSpan.Zero || remainTime.TotalDays > 1)
        {
            this.enabled = false;
        }
    } 
    
    void UpdateQuestCellFunction(UnityEngine.GameObject go, object data)
    {
        // Called by the scroll pool for each cell it fills; the cell is remembered so
        // ClaimLevelRewardCallback can refresh it later.
        ExchangeItemElement obj = go.GetComponent<ExchangeItemElement>();
        if (null != obj)
        {
            // 20150521 modify bigin
			exchangeItemEleList.Add(obj);
			// 20150521 modify end
            obj.SetupQuestCell((ExchangeItemData)data);
            obj.ClaimLevelRewardCallback = ClaimLevelRewardCallback;
        }
    }

    void OnItemConfirm(UIAlert alert)
    {
        if (null != alert.rewardIcon)
        {
            Destroy(alert.rewardIcon.gameObject);
            alert.rewardIcon = null;
        }
    }

    void ClaimLevelRewardCallback(SimpleJSON.JSONNode responseNode, RewardData[] rewardDataArray, bool isClaimed)
    {
		// A successful claim re-sorts the list; either way, every remembered cell gets a minor
		// update, followed by the notice icon and the reward popup.
		Utility.hideHalfLoadingIndicator ();
		if(isClaimed)
		{//领取成功
			SetupExchangeSettingsData();
		}
		for(int i = 0; i < exchangeItemEleList.Count; i++)
		{
			exchangeItemEleList[i].MinorUpdateCell();
		}
		UpdateNotification();// 20150627 add to act on the notification of lobby 
		Utility.ShowRewardListPopup(rewardDataArray, false, RewardType.NONE, 0, string.Empty);
	}

    /// <summary>
    /// Claimed items sink below unclaimed ones, and among items with the same claimed state those
    /// with enough exchange items come first; all other pairs tie at 0, and List.Sort is not
    /// stable, so tied items may appear in any order.
    /// </summary>
    int SortExchangeData(object a, object b)
    {
        ExchangeItemData A = (ExchangeItemData)a;
        ExchangeItemData B = (ExchangeItemData)b;

		// claimed is bottom
		if (A.IsClaimed() && !B.IsClaimed())
			return 1;
		if (!A.IsClaimed() && B.IsClaimed())
			return -1;

		// enough is higher
		if (!A.IsEnoughExchangeItems() && B.IsEnoughExchangeItems())
            return 1;
		if (A.IsEnoughExchangeItems() && !B.IsEnoughExchangeItems())
			return -1;

        return 0;
    }

    void SetupExchangeSettingsData()
    {
        List<object> dataList = new List<object>();
        foreach (ExchangeItemData exchangeItemData in currnetExchangeItemSettings.ExchangeItemDataList)
        {
            dataList.Add(exchangeItemData);
        }

        dataList.Sort(SortExchangeData);

        scrollModule.SetDataList(dataList);
    }

    public static bool HadNew()
    {
        // Only the first setting whose slot contains the current time is examined: true when one
        // of its items can be bought, has enough exchange items and is unclaimed.
        foreach (KeyValuePair<int, ExchangeItemSetting> item in ServerSettingManager.SharedManager.dict_AllExchangeItemSettings)
        {
            ExchangeItemSetting itemSetting = item.Value as ExchangeItemSetting;

            if (itemSetting.ExchangeSettings.ExchangeSettingTimeSlot.inTime(0))
            {
                foreach (ExchangeItemData itemData in itemSetting.ExchangeItemDataList)
                {
                    if (itemData.CanBuy()
                        && itemData.IsEnoughExchangeItems()
                        && !itemData.IsClaimed())
                    {
                        return true;
                    }
                }

                break;
            }
        }

        return false;
    }

    public override bool HadNewNotification()
    {
        return HadNew();
    }

    public static bool NewEvent()
    {
        return !PlayerPrefs.HasKey("Welfare9");
    }

    public override bool IsNewEvent()
    {
        return NewEvent();
    }
}
