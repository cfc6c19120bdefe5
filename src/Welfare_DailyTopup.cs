/*
 * Daily top-up welfare page built on the consecutive-event data. PageIn sets up the title-bar
 * rules button and waits for the user's progress query. RefreshPage then fills the daily reward
 * boxes, the progress bar and the extra top-up missions from the current event, and
 * OnRewardBoxClick shows the rewards and the claim or go-to button for the box at the current
 * progress. Claims go through ConsecutiveEventManager and end by calling RefreshPage again.
 * currentEvent, dailyQuests and currentQuest are shared by these methods, so RefreshPage must run
 * before any box is selected.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using NGUIHelper;

using System;

public class Welfare_DailyTopup : WelfareSub {
	public UILabel timeSlot;
	public UILabel remainTime;
	public GameObject timeSlotGroup;

	public UIGrid rewardGrid;
	public GameObject cursor;
	public UIProgressBar progressBar;
	public UIProgressBar topPointBar;
	public UILabel topPointBarLabel;

	public GameObject content;
	// reward data control
	public SpendingRewardElement.SpendingRewardData currentRewardData;
	public RewardBoxModule[] rewardBoxes;
	public UIPanel rewardPanel;
	public SpendingRewardElement[] topupMissions;

	public UIProgressBar missionProgress;

	public UISprite claimedIcon;

	public UIButtonModule redirectBtn;
	public UILabel redirectLabel;
	public GameObject claimBtn;
	public UILabel selectedQuestTitle;

	private ConsecutiveEventQuestSetting currentQuest;
	private ConsecutiveEventSetting currentEvent;

	/// <summary>
	/// Quests are split by type and ordered by questId: daily ones map one to one onto rewardBoxes,
	/// and the rest map onto topupMissions.
	/// </summary>
	ConsecutiveEventQuestSetting[] dailyQuests;
	ConsecutiveEventQuestSetting[] otherQuests;

	string eventId = string.Empty;
	string questId = string.Empty;
	string count = string.Empty;

	public override string Title {
		get {
			return Localization.Get ("welfare_dailyTopup");
		}
	}

	public override string FileBanner {
		get {
			if (isDLBanner && !string.IsNullOrEmpty(currentEvent.bannerUrl))
				return currentEvent.bannerUrl;
			else
				return "Welfare_TopBG_8.png";
		}
	}
	
	public override string FileCatalog { get { return "Welfare_8.png"; } }
	
	void Start()
	{
		content.gameObject.SetActive (false);
		if (claimedIcon)
			claimedIcon.gameObject.SetActive (false);
		if (redirectBtn) 
			redirectBtn.gameObject.SetActive (false);
		if (claimBtn)
			claimBtn.gameObject.SetActive (false);
	}

	public void ClaimBtnClick() {
		// Whatever the result, the page is rebuilt and the buttons then reflect the quest's new
		// status.
		StartCoroutine (ConsecutiveEventManager.ClaimQuestReward (currentQuest.eventId, currentQuest.questId, (bool success) => {
			RefreshPage ();
			SetBoxBtnState (ConsecutiveEventManager.getQuestStatus (currentQuest));
		}));
	}

	public void RedirectBtnClick(){
		Utility.Redirect (currentQuest.gameSystem);
	}

	void SetBoxBtnState(EventQuestStatus status, bool isLocked = false) {
		int recentCompletedId = ConsecutiveEventManager.getDailyTopupQuestProgress (currentEvent);

		// One button shows per status: go-to while Normal, claim when Completed, the claimed mark
		// when Collected; any other status hides all three.
		redirectBtn.gameObject.SetActive (status == EventQuestStatus.Normal);
		claimBtn.gameObject.SetActive (status == EventQuestStatus.Completed);
		claimedIcon.gameObject.SetActive (status == EventQuestStatus.Collected);

		// A locked quest keeps the go-to button visible but disabled, with the locked label.
		if (isLocked) {
			redirectBtn.Btn.isEnabled = false;
			redirectLabel.text = Localization.Get("locked");
		} else {
			redirectBtn.Btn.isEnabled = true;
			redirectLabel.text = Localization.Get("goto");
		}
	}

	void OnRewardBoxClick(int boxId) {
		int recentCompletedId = ConsecutiveEventManager.getDailyTopupQuestProgress (currentEvent);
		// Boxes past the most recent progress index cannot be opened; e.g. with progress 2, boxes
		// 0 to 2 respond and box 3 is ignored.
		if (boxId > recentCompletedId)
			return;

		// Clamped so a progress index past the last box selects the last box.
		if (boxId >= rewardBoxes.Length) boxId = rewardBoxes.Length - 1;
		rewardGrid.RemoveAllChild ();
		ConsecutiveEventQuestSetting cqts = dailyQuests [boxId];
		currentQuest = cqts;
		
		RewardBoxModule currentRBM = rewardBoxes [boxId];
		cursor.transform.position = new Vector3 (currentRBM.transform.position.x, cursor.transform.position.y);
		topPointBarLabel.text = ConsecutiveEventManager.getProgressCount (cqts) + "/" + cqts.targetScore;
		// Multiplying by 1f forces float division: 30 of 60 gives 0.5 rather than the integer 0.
		topPointBar.value = ConsecutiveEventManager.getProgressCount (cqts) / (cqts.targetScore * 1f);

		// 0521 modify begin
		for (int idx = 0; idx < cqts.rewardList.Count; idx++) {
			RewardIconController icon = ((GameObject)GameObject.Instantiate (Resources.Load ("Prefabs/Common/RewardIconPrefab"))).GetComponent<RewardIconController> ();
			icon.SetupRewardData (cqts.rewardList [idx]);
			icon.transform.parent = rewardGrid.transform;
			icon.transform.localScale = new Vector3 (0.7f, 0.7f, 0.7f);
			icon.name = "RewardIcon_" + idx;
		}

		EventQuestStatus questStatus = ConsecutiveEventManager.getQuestStatus (cqts);
		// The go-to button is locked when the quest is still Normal but today's purchase is
		// already done.
		SetBoxBtnState (questStatus, (questStatus == EventQuestStatus.Normal) && ConsecutiveEventManager.isFinishPurchaseToday (currentEvent));

	    // 0521 modify end
		rewardGrid.Reposition ();

		// The box at the current progress is labelled as today's target, and earlier boxes as past
		// days.
		if(boxId == recentCompletedId){
			selectedQuestTitle.text = Localization.Format("dailyTopup_today", cqts.targetScore);
		}else{
			selectedQuestTitle.text = Localization.Format("dailyTopup_theDay", cqts.targetScore);
		}
	}

	public override bool IsAvailable() {
		// Not available when the current event has no time slot; otherwise the slot's inTime check
		// decides.
		ConsecutiveEventSetting singleEvent = ConsecutiveEventManager.getCurrentEvent();
		if (singleEvent.timeSlot == null)
			return false;
		
		return singleEvent.timeSlot.inTime (0);
	}

	void ShowRules() {
		Utility.ShowScrollAlertMessageBox (Localization.Get ("welfare_dailyTopup"), Localization.Get ("consecutiveTopupRules"), string.Empty, null, NGUIText.Alignment.Left, false);
	}

	public override IEnumerator PageIn() {
		// Recording this key makes IsNewEvent return false from the first visit on.
		if(!PlayerPrefs.HasKey("Welfare_DailyTopup")){
			PlayerPrefs.SetString("Welfare_DailyTopup", "1");
			PlayerPrefs.Save();
		}
		NavTitleBar titlebar = NavBar.shardedNavBar.navTitleBar;

		NavBar.shardedNavBar.setupTitleBarMode (NavBar.TtileBarUIMode.RightBtn, null, Localization.Get("consecutiveHelpBtn"),true);
		// Old listeners are removed first so repeated visits do not stack ShowRules handlers.
		titlebar.rightBtn.onClick.RemoveAllListeners ();
		titlebar.rightBtn.onClick.AddListener (ShowRules);
		titlebar.leftBtn.button.gameObject.SetActive (false);
		titlebar.sortBtn.button.gameObject.SetActive (false);

		Utility.ResetRenderOrder (rewardPanel.gameObject, page.ContentPanel.sortingOrder + 1, true);

		yield return ConsecutiveEventManager.QueryUserProgress ();

		content.gameObject.SetActive (true);
		RefreshPage ();
		// Selects the box at the current progress, which is also the highest index
		// OnRewardBoxClick accepts.
		OnRewardBoxClick (ConsecutiveEventManager.getDailyTopupQuestProgress (currentEvent));

		// Runs last because the base banner step reads FileBanner, which depends on currentEvent
		// and isDLBanner as set by RefreshPage.
		yield return base.PageIn ();
	}

	public void RefreshPage() {
		currentEvent = ConsecutiveEventManager.getCurrentEvent ();
		if (string.IsNullOrEmpty (currentEvent.id) && !string.IsNullOrEmpty (currentEvent.bannerUrl))
			isDLBanner = true;
		else
			isDLBanner = false;

		List<ConsecutiveEventQuestSetting> list = ConsecutiveEventManager.getQuestList (currentEvent);
		dailyQuests = list.Where (x => x.questType == ConsecutiveEventQuestType.DailyTopup).OrderBy (x => x.questId).ToArray(); // 0521
		otherQuests = list.Where (x => x.questType != ConsecutiveEventQuestType.DailyTopup).OrderBy (x => x.questId).ToArray(); // 0521

		if (timeSlotGroup != null){
			timeSlotGroup.gameObject.SetActive(true);

			remainTime.text = Localization.Format("remainTime", Utility.TimeLeftString((long)currentEvent.timeSlot.GetRemainTime().TotalSeconds).Replace(" ", string.Empty));
			string format = Localization.Get("MddHHFormat");
			timeSlot.text = currentEvent.timeSlot.from.ToString(format) + " - " + currentEvent.timeSlot.to.ToString(format);
		}

		int completedMission = 0;
		// Each reward box takes the daily quest with the same index, and surplus boxes are shown
		// closed; Completed and Collected quests are counted as finished.
		for (int i = 0; i < rewardBoxes.Length; ++i) {
			if (i < dailyQuests.Length) {
				rewardBoxes [i].ID = i;
				rewardBoxes [i].LabelString = dailyQuests [i].description;
				rewardBoxes [i].isLast = false;
				rewardBoxes [i].onRewardBoxDelegateClicked = OnRewardBoxClick;

				EventQuestStatus state = ConsecutiveEventManager.getQuestStatus (dailyQuests [i]);
				rewardBoxes [i].BoxState = ToBoxState (state);
				if (state == EventQuestStatus.Collected || state == EventQuestStatus.Completed)
					completedMission ++;
			} else {
				rewardBoxes [i].BoxState = RewardBoxModule.RewardBoxState.Closed;
			}

			rewardBoxes[i].setStringColor(new Color(247f / 255, 247f / 255, 215f / 255));
		}
		// The box at the index equal to the finished count gets the highlight colour, e.g. 3
		// finished highlights box 3; when every box is finished, the last box is highlighted.
		if(completedMission >= rewardBoxes.Length)
			rewardBoxes[rewardBoxes.Length - 1].setStringColor(new Color(215f/255, 1f, 0));
		else
			rewardBoxes[completedMission].setStringColor(new Color(215f/255, 1f, 0));

		if(progressBar != null)
			progressBar.value = Mathf.Max (0, (completedMission - 1) / (dailyQuests.Length - 1f));

		for (int i = 0; i < topupMissions.Length; ++i) {
			if (i < otherQuests.Length) {
				var quest = otherQuests[i];
				topupMissions[i].data = new SpendingRewardElement.SpendingRewardData(int.Parse(quest.questId), quest.targetScore, quest.description, quest.rewardList, ConsecutiveEventManager.getQuestStatus (quest) == EventQuestStatus.Collected, ConsecutiveEventManager.getProgressCount(quest));
				topupMissions[i].UpdateCell();
				
				var cqts = quest;
				// AddMissingComponent reuses an existing trigger and EventDelegate.Set replaces
				// its handlers, so each refresh leaves one claim handler per mission.
				UIEventTrigger trigger = topupMissions[i].m_BtnModule.Btn.gameObject.AddMissingComponent<UIEventTrigger>();
				EventDelegate.Set(trigger.onClick, () => {
					StartCoroutine(ConsecutiveEventManager.ClaimQuestReward(cqts.eventId, cqts.questId, (bool success) => {
						RefreshPage();
					}));
				});
			} else {
				topupMissions[i].gameObject.SetActive(false);
			}
		}
	}

	public override IEnumerator PageOut() {
		content.gameObject.SetActive (false);
		if(timeSlotGroup != null)
			timeSlotGroup.gameObject.SetActive(false);
		NavBar.shardedNavBar.setupTitleBarMode(NavBar.TtileBarUIMode._0HiddenAllFunButton, null, string.Empty, true);
		return base.PageOut();
	}

	RewardBoxModule.RewardBoxState ToBoxState(EventQuestStatus questState) {
		switch (questState) {
		case EventQuestStatus.Collected:
			return RewardBoxModule.RewardBoxState.Opened;
		case EventQuestStatus.Completed:
			return RewardBoxModule.RewardBoxState.Reached;
		default:
			return RewardBoxModule.RewardBoxState.Closed;
		}
	}

	void OnGUI(){
	}
	
	public override bool IsNewEvent()
	{
		return PlayerPrefs.HasKey("Welfare_DailyTopup") == false;
	}
	
	public override bool HadNewNotification()
	{
		// A notice is due when any quest of the current event is Completed, meaning reached but
		// not yet claimed; an event with an empty id never shows one. currentEvent is also
		// refreshed here.
		currentEvent = ConsecutiveEventManager.getCurrentEvent();
		if(!string.IsNullOrEmpty(currentEvent.id))
			return ConsecutiveEventManager.getQuestList(currentEvent).Any(x => ConsecutiveEventManager.getQuestStatus(x) == EventQuestStatus.Completed);
		else
			return false;
	}
}
