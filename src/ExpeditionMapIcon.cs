/*
 * Shows the time left on the player's current expedition and, when tapped, either opens the
 * expedition status popup or claims the finished expedition and shows its result page. Start
 * copies the record's end time, snapshots the player's level, AP maximum, current AP and friend
 * limit for later comparison, requests the battle object and starts a one-second countdown
 * coroutine. The battle object arrives through a network callback, so later steps check it for
 * null. Confirming the result page clears the player's expedition record and destroys both that
 * page and this icon.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;

public class ExpeditionMapIcon : MonoBehaviour {
	
	public delegate void ExpeditionIconDelegate();
	/// <summary>
	/// Invoked directly when the status popup opened by PopUpExpedition closes, so it must be
	/// assigned before that popup can close.
	/// </summary>
	public ExpeditionIconDelegate ExpeditonIconControl;
	
	public UILabel TimeLabel;
	
	public GameObject ExpeditionResultPrefab;
	
	GameEngine_Battle.BattleObject battleObj = null;
	/// <summary>
	/// Unix seconds, compared against GameTime.ServerUnixForCountDown and copied from the
	/// expedition record in Start and UpdateFinishTime.
	/// </summary>
	long FinishTime;
	
	/// <summary>
	/// Captured by OldLvData when the icon starts, before any claim, so the result page can compare
	/// them with the player's values after the claim.
	/// </summary>
	public int oldLevel;
	public int oldAP;
	public int oldCurrentAP;
	public int oldFD;
	
	/// <summary>
	/// Holds the running countdown enumerator so StopCountDown can stop that same coroutine.
	/// </summary>
	IEnumerator ICountdown = null;
	WaitForSeconds CountDownDelay = null;
	
	// Use this for initialization
	void Start () {
		
		// Read before StartCountDown, whose first tick formats the remaining time from it.
		FinishTime = MainGameController.RunningGame.playerInfo.ExpeditionRecord.endTime;
		OldLvData();
		FindBattle();
		StartCountDown();
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	public void OldLvData()
	{
		oldLevel = MainGameController.RunningGame.playerInfo.Level;
		oldAP = MainGameController.RunningGame.playerInfo.APMaxLimit;
		oldCurrentAP = MainGameController.RunningGame.playerInfo.APAmount;
		oldFD = MainGameController.RunningGame.playerInfo.FriendLimit;
	}
	
	public void FindBattle()
	{
		// Skips the request once the battle has loaded; the failure callback leaves battleObj
		// null, so the next call here retries.
		if(battleObj == null)
		{
			Hashtable hashTable = new Hashtable();
			hashTable.Add("battle_id",MainGameController.RunningGame.playerInfo.ExpeditionRecord.battleID);
				
			
			APIRequest request = new APIRequest(APIPath.GetBattleObj, NetworkHandler.HTTP_METHOD_GET,hashTable);
			
			APIRequester.Instance.SendAPIRequestWithResponse(request,
				delegate(JSONNode responseJSONNode) {
					if (responseJSONNode["battle"] != null) 
						battleObj = new GameEngine_Battle.BattleObject(responseJSONNode["battle"]);
				},
				delegate(WWW www, APIError apiError) {
				});
		}
	}
	
	public void PopUpExpedition()
	{
		SoundManger.PlaySound(SoundManger.SoundEffectType.btn_nonFooter);
		FindBattle();
		// Example: FinishTime 1000 and server time 940 open the status popup; at 1000 or later the
		// expedition is claimed instead.
		if(FinishTime > GameTime.ServerUnixForCountDown)
		{
			APIRequest request = new APIRequest(APIPath.GetExpeditionRecord, NetworkHandler.HTTP_METHOD_GET);
			Utility.showLoadingIndicator(false,0.5f);
			APIRequester.Instance.SendAPIRequestWithResponse(request,
				delegate(JSONNode responseJSONNode) {
					Utility.hideHalfLoadingIndicator();
					if (responseJSONNode["expedition_record"] != null) 
					{
						JSONNode expeditionJSONNode = responseJSONNode["expedition_record"];
						ExpeditionData data = new ExpeditionData(expeditionJSONNode);
						// A record the server already reports as finished opens nothing.
						if(data.status == ExpeditionStatus.FINISHED)
							return;
						GameObject pagePrefab = CommonMethod.ShowPopUpPage(Resources.Load ("Prefabs/Pages UI/Expedition/ExpeditionStatusPopupPage") as GameObject, false);
						if (pagePrefab.GetComponent<ExpeditionStatusPopupPage>() != null)
						{
							ExpeditionStatusPopupPage orderPage = pagePrefab.GetComponent<ExpeditionStatusPopupPage>();
							orderPage.SetBattle(battleObj);
							orderPage.SetupExpedition(data);
							orderPage.onCloseDelegate =
							() => {
								ExpeditonIconControl();
							};
						}
					}
				},
				delegate(WWW www, APIError apiError) {
					Utility.hideHalfLoadingIndicator();
				});
		}
		else
		{
			NavBar.shardedNavBar.navTopBar.expeditonLevelUp = true;
			
			APIRequest request = new APIRequest(APIPath.ClaimExpedition, NetworkHandler.HTTP_METHOD_GET);
			Utility.showLoadingIndicator(false,0.5f);
			APIRequester.Instance.SendAPIRequestWithResponse(request,
				delegate(JSONNode responseJSONNode) {
					NM.ScheduleExpeditonCancel();
					Utility.hideHalfLoadingIndicator();
					// The claim reply is read for reward_list and user_add_exp on the result page.
					ShowExpeditonResult(responseJSONNode);
				},
				delegate(WWW www, APIError apiError) {
					Utility.hideHalfLoadingIndicator();
				});
		}
	}
	
	void StartCountDown()
	{
		if(ICountdown == null)
		{
			ICountdown = StartCountDownCR();
		}
		StartCoroutine(ICountdown);
	}
	
	IEnumerator StartCountDownCR()
	{
		
		// FinishTime is not changed inside the loop, so the countdown ends through StopCountDown
		// from UpdateCountDownText, and in that case ICountdown keeps its value.
		while(FinishTime > 0)
		{
			UpdateCountDownText();
			
			// One WaitForSeconds instance is created and reused for every tick.
			if(CountDownDelay == null)
			{
				CountDownDelay = new WaitForSeconds(1.0f);
			}
			
			yield return CountDownDelay;
		}
			
		ICountdown = null;
	}
	
	void StopCountDown()
	{
		if(ICountdown != null)
			StopCoroutine(ICountdown);
	}
	
	public void UpdateCountDownText()
	{
		// Example: FinishTime 5000 and server time 1339 leave 3661 seconds, shown as 01:01:01.
		System.TimeSpan timeSpan =  System.TimeSpan.FromSeconds(FinishTime  - GameTime.ServerUnixForCountDown);
		TimeLabel.text = string.Format("{0:D2}:{1:D2}:{2:D2}",
				timeSpan.Hours,
				timeSpan.Minutes,
				timeSpan.Seconds);
		
		// Once the end time is reached or passed, the digits are replaced by the localized finish
		// text and the countdown stops.
		if(timeSpan.TotalSeconds <= 0)
		{
			TimeLabel.text = Localization.Get("finish")+"!";
			StopCountDown();
		}
		
		
	}
	
	/// <summary>
	/// Call after the record's endTime changes; the label refreshes at once and the coroutine is
	/// not restarted.
	/// </summary>
	public void UpdateFinishTime()
	{
		FinishTime = MainGameController.RunningGame.playerInfo.ExpeditionRecord.endTime;
		UpdateCountDownText();
	}
	
	/// <summary>
	/// Flattens the nested dictionary from Utility.ConvertJsonToRewardData into one list in
	/// enumeration order; a missing key gives an empty list.
	/// </summary>
	public List<RewardData> SetAllReward(JSONNode responseNode, string key="reward_list")
	{
		List<RewardData> rewardList = new List<RewardData>();
		if (responseNode[key] != null) 
		{
			Dictionary<int,Dictionary<string, RewardData>> rewardDict = Utility.ConvertJsonToRewardData(responseNode[key]);
			foreach(KeyValuePair<int,Dictionary<string, RewardData>> pair in rewardDict)
			{
				foreach(KeyValuePair<string,RewardData> rewardPair in pair.Value)
				{
					rewardList.Add(rewardPair.Value);
				}
			}
		}
		
		return rewardList;
	}
	
	
	public void ShowExpeditonResult(JSONNode responseObject)
	{
		// Stays blocked until OnConfirmed runs.
		MainSceneController.Instance.blockBackButton = true;
		
		GameObject pagePrefab  = (GameObject)GameObject.Instantiate(ExpeditionResultPrefab);
				
		pagePrefab.transform.parent = MainSceneController.Instance._controllerContainer.transform.parent;
		pagePrefab.transform.localScale = Vector3.one;
		pagePrefab.transform.localPosition = new Vector3(0,0,-60);		
		
		List<RewardData> rewardlist = new List<RewardData>();
		rewardlist = SetAllReward(responseObject);
		
		int expValue = 0;
		int coinValue = 0;
		
		List<RewardData> otherRewardList = new List<RewardData>();
		
		// Example: AccExp 50, AccExp 20, Coin 100 and one item give expValue 70, coinValue 100 and
		// a one-item otherRewardList.
		foreach(RewardData data in rewardlist)
		{
			if(data.RewardType == RewardType.AccExp)
				expValue += data.Value;
			else if(data.RewardType == RewardType.Coin)
				coinValue += data.Value;
			else
				otherRewardList.Add(data);
		}
		
		ExpeditonResultPage resultPage = pagePrefab.GetComponent<ExpeditonResultPage>();
		
		// Needs the battle from FindBattle; if that reply has not arrived, the stage labels are left as they are.
		if(battleObj != null)
		{
			resultPage.StageNumberLabel.text = battleObj.BattleNumber;
			resultPage.StageNameLabel.text = battleObj.BattleName;
		}
		resultPage.rewards = otherRewardList;
		resultPage.oldAP = oldAP;
		resultPage.oldCurrentAP = oldCurrentAP;
		resultPage.oldFD = oldFD;
		resultPage.oldLevel = oldLevel;	
		resultPage.AddExpValue = expValue;
		resultPage.AddCoinValue = coinValue;
		resultPage.UserRankUpNode = responseObject["user_add_exp"];
		// Clearing the record here and destroying this icon means the icon lives for a single
		// expedition.
		resultPage.OnConfirmed = 
		() => {
			MainSceneController.Instance.blockBackButton = false;
			MainGameController.RunningGame.playerInfo.ExpeditionRecord = null;
			GameObject.Destroy(pagePrefab);
			GameObject.Destroy(this.gameObject);
		};

	}
}
