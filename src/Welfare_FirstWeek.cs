/*
 * Shows the sign-in reward page for the event keyed "99", which is available only when both the
 * player's sign-in records and the server's event settings contain that key. Init caches the
 * player's record and the event data for that key, then builds a pooled scroll list. PageIn stores
 * a seen flag in PlayerPrefs and then fills the rows. Each row's claimed and next-to-claim state
 * comes from the record's count string, one character per day. A claim posts the event's sign-in
 * group, updates the record from the response and rebuilds the rows, while static helpers answer
 * notification checks without an instance.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;

public class Welfare_FirstWeek : WelfareSub
{
    public string title = "七天活動";
    public UIScrollModule scrollModule;
    /// <summary>
    /// Holds SignRewardData boxed as object for the scroll module; while AddRow runs, its Count is
    /// the zero-based index of the day being added.
    /// </summary>
    private List<object> rows = new List<object>();
    public override string Title
    {
        get
        {
            return title;
        }
    }

    public override string FileBanner
    {
        get
        {
            return "Welfare_TopBG_3.png";
        }
    }

    public override string FileCatalog
    {
        get
        {
            return "Welfare_3.png";
        }
    }
    protected internal override IEnumerator CheckAvail()
    {
        yield return StartCoroutine(base.CheckAvail());
		this.isAvail = MainGameController.RunningGame.playerInfo.signInRecord.ContainsKey("99");
		this.isAvail &= ServerSettingManager.SharedManager.dict_AllSignInEventInfo.ContainsKey("99");
    }
    SignInRecord record;
    SignInEventData event_info;

	protected override IEnumerator Init()
    {
		title = Localization.Get("welfare_firstweek");
        yield return StartCoroutine(base.Init());


        // Direct indexing throws KeyNotFoundException when key "99" is missing, the same case
        // CheckAvail reports as unavailable.
        record = MainGameController.RunningGame.playerInfo.signInRecord["99"];
        event_info = ServerSettingManager.SharedManager.dict_AllSignInEventInfo["99"];

        title = Localization.Get("welfare_firstweek");
        scrollModule.scrollViewPanel.updateAnchors = UIRect.AnchorUpdate.OnUpdate;
		// UpdateCellFunction binds each pooled cell to its row data.
		yield return StartCoroutine(scrollModule.initPool(4,UpdateCellFunction));
    }



	public override IEnumerator PageIn() {
		// NewEvent tests this same key, so once this runs the page no longer counts as a new
		// event.
		if (!PlayerPrefs.HasKey("Welfare3")) {
			PlayerPrefs.SetString("Welfare3", "1");
			PlayerPrefs.Save();
		}

		yield return StartCoroutine(base.PageIn());

		scrollModule.gameObject.SetActive(true);
		page.contentGrid.gameObject.SetActive(true);
		yield return null;

		SetupRewardData();
	}

	public override IEnumerator PageOut(){
        scrollModule.ClearGrid();
		scrollModule.gameObject.SetActive(false);
		yield return StartCoroutine(base.PageOut());  
	}

    void UpdateCellFunction(GameObject go, object data)
    {
        SignRewardElement _ele = go.GetComponent<SignRewardElement>();
        if (_ele != null)
        {
            _ele.data = data as SignRewardElement.SignRewardData;
            _ele.UpdateCell();
            // Set replaces earlier listeners, so a recycled cell keeps one handler; every row's
            // button calls OnClick_Claim, which claims for the whole group rather than a chosen
            // row.
            EventDelegate.Set(NGUITools.AddMissingComponent<UIEventTrigger>(_ele.m_BtnModule.Btn.gameObject).onClick, OnClick_Claim);
        }
    }

    void ClaimRewardCallback(JSONNode responseNode)
    {
        PlayerData _playerData = MainGameController.RunningGame.playerInfo;

        SetupRewardData();

        PopupAlert.ShowAlertMessage(Localization.Get("popup_collect_success"), 2f);
    }

    void SetupRewardData()
    {
        SignInEventData _event = ServerSettingManager.SharedManager.dict_AllSignInEventInfo["99"];
        rows.Clear();
        foreach (List<RewardData> _reward in _event.normalRewards)
        {
            AddRow(_reward);
        }
        // The final rewards become the last row; AddRow skips null or empty lists, so day numbers
        // stay consecutive.
        AddRow(_event.finalRewards);

        rows.Sort(SortData);
        scrollModule.SetDataList(rows);
    }

    void AddRow(List<RewardData> reward)
    {
        if (reward != null && reward.Count > 0)
        {
			int count = record.count.Length;
            SignRewardElement.SignRewardData _data = new SignRewardElement.SignRewardData();
            _data.day.Value = rows.Count + 1;
			_data.daySign.Value = count;
            _data.title = Localization.Format("welfare_day", _data.day);
			// With count "110" (length 3), row 0 is claimed and row 2 is not, since its character
			// is '0'; row 3 has count == rows.Count, so it is marked next if canSign holds.
			_data.isClaimed = (count > rows.Count && record.count[rows.Count].Equals('1'));
			_data.isNext = (count == rows.Count && record.canSign(GameTime.ServerTime));
            _data.rewardList.AddRange(reward);

            rows.Add(_data);
        }
    }

    /// <summary>
    /// bool.CompareTo puts false before true, so unclaimed rows come first and each group is
    /// ordered by day.
    /// </summary>
    int SortData(object a, object b)
    {
        SignRewardElement.SignRewardData _a = (SignRewardElement.SignRewardData)a;
        SignRewardElement.SignRewardData _b = (SignRewardElement.SignRewardData)b;

        if (_a.isClaimed != _b.isClaimed)
        {
            return _a.isClaimed.CompareTo(_b.isClaimed);
        }
        return _a.day.Value.CompareTo(_b.day.Value);
    }

    #region OnClick
    public void OnClick_Claim()
    {
        Utility.showLoadingIndicator(false, 0.5f);
		System.Collections.Hashtable data = new System.Collections.Hashtable();
		data.Add("group_id", event_info.signInGroup);
		APIRequest signInAPIRequest = new APIRequest(APIPath.SiginGetReward, NetworkHandler.HTTP_METHOD_POST, data);
		APIRequester.Instance.SendAPIRequestWithResponse(signInAPIRequest, 
            delegate(JSONNode response) {
                Utility.hideHalfLoadingIndicator();

				if( response["sign_in_reward"] != null && response["sign_in_reward"][event_info.ID] != null ){
					JSONNode signInRewardResponse = response["sign_in_reward"][event_info.ID];

					// When update_time is missing or fails to parse, the current server time is
					// stored instead.
					if( signInRewardResponse["update_time"] == null 
					|| !System.DateTime.TryParse(signInRewardResponse["update_time"].Value , out record.updateTime) ){
						record.updateTime = GameTime.ServerTime;
					}

					// Without a server count, one '1' is appended so the next day reads as
					// claimed.
					if( signInRewardResponse["count"] != null ){
						record.count = signInRewardResponse["count"].Value;
					} else {
						record.count += "1";
					}

					SetupRewardData();

					PopupAlert.ShowAlertMessage(Localization.Get("popup_collect_success"), 2f);
					MainSceneController.GetMails();
				}

				// Runs on every successful response, even when it has no reward entry for this
				// event.
				UpdateNotification();

            }, 
            delegate(WWW www, APIError apiError){
                // The failure path only hides the indicator and leaves the record unchanged.
                Utility.hideHalfLoadingIndicator();
            }
        );
    }

    #endregion /OnClick



	public override bool HadNewNotification()
	{
		return HadNew();
	}

	#region static
	public static bool HadNew(){
		PlayerData _playerData = MainGameController.RunningGame.playerInfo;
		Dictionary<string, SignInEventData> _DictEvent = ServerSettingManager.SharedManager.dict_AllSignInEventInfo;

		if( _playerData.signInRecord.ContainsKey("99") && _DictEvent.ContainsKey("99") ){
			SignInRecord _signInRecord = _playerData.signInRecord["99"];
			SignInEventData _event = _DictEvent["99"];
			int index = 0;
			foreach( List<RewardData> _reward in _event.normalRewards ){
				// Returns true at the first non-empty normal reward list while canSign holds and
				// index is at most the count length.
				if( _reward != null && _reward.Count > 0 && _signInRecord.canSign(GameTime.ServerTime) && index <= _signInRecord.count.Length ){
					return true;
				}
				index ++;
			}
			// index stays 0 only when normalRewards is empty; in that case the result falls back
			// to NewEvent.
			if( index == 0 ){
				return NewEvent();
			}
		}
		return false;
	}

	public static bool NewEvent(){
		return !PlayerPrefs.HasKey("Welfare3");
	}
	#endregion /static
	


	public override bool IsNewEvent(){
		return NewEvent();
	}


}
