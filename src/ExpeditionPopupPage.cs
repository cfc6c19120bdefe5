/*
 * Lets the player choose how many times to run one battle, from 1 up to a computed limit, then
 * either starts a timed expedition that costs AP or runs an immediate sweep that costs AP and held
 * items. SetBattle must run before Start, which reads the battle to compute ExpeditionLimit and
 * builds a display cell for it. The step buttons only move slider.value; SliderChange turns that
 * value into ExpeditionFreq, expectAP and expectTime, and SetUpExpeditionData repaints labels,
 * colors and button states from those fields. On success both actions assign onCloseDelegate and
 * call OnClose, so the follow-up popup opens after this one closes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;

public class ExpeditionPopupPage : PopupPageContainer {
	
	public delegate void NormalBattleDelegate(GameEngine_Battle.BattleObject battleObj);
	public NormalBattleDelegate normalBattleClicked;
	
	public delegate void UpdateCellDelegate(int sweepCount);
	public UpdateCellDelegate updateBattleCell;
	
	public UILabel CurrentNumlabel;
	public UILabel LimitNumlabel;
	public UILabel Countdownlabel;
	public UILabel ExpectAplabel;
	
	public UILabel confirmLabel;
	public UILabel typeLabel;
	public UILabel costTypeLabel;
	
	public UISlider slider;
	public UISprite BarSprite;
	public UISprite ThumbSprite;
	
	public UIButton AddBtn;
	public UISprite AddBtn_add;
	
	public UIButton PrevBtn;
	public UISprite PrevBtn_prev;
	
	public GameObject	battleCellPrefab;
	
	/// <summary>
	/// Chosen run count, set from the slider position in SliderChange.
	/// </summary>
	protected int ExpeditionFreq;
	/// <summary>
	/// Seconds, computed as expectAP times the server's expeditionTimePerAP.
	/// </summary>
	protected float expectTime;
	protected int expectAP;
	protected int ExpeditionLimit;
	protected ExpeditionData data = null;
	protected GameEngine_Battle.BattleObject battleObj = null;
	
	#region SWEEP
		[Header("Sweep")]
		public UILabel costValueLabel;
		public UILabel itemValueLabel;
		public UIButton maxBtn;
		public UIButton minBtn;
	#endregion
	
	/// <summary>
	/// Held count of the item a sweep consumes, compared with ExpeditionFreq before sweeping; 0
	/// when the item key is absent.
	/// </summary>
	private int itemHold;
	private int sweepItemPurchaseLimit = 0;
	
	// Use this for initialization
	void Start () {
		base.Start();
		
		ExpeditionFreq = 1;

		DataEventBattle dataEventBattle = null;
		// The stored event record is version-checked before its counts feed the limit below.
		if ( MainGameController.RunningGame.playerInfo.DataEventBattleList.ContainsKey(battleObj.BattleId) )
		{
			dataEventBattle = MainGameController.RunningGame.playerInfo.DataEventBattleList[battleObj.BattleId];
			dataEventBattle.CheckVersion(battleObj.Meta.version);
		}
		
		// The first matching rule wins; example: CompleteLimit 5 with CompleteCount 2 leaves a
		// limit of 3, and a battle needing unlock gets 1.
		if(battleObj.Meta.NeedUnlock)
			ExpeditionLimit = 1;
		else if (battleObj.Meta.CompleteLimit > 0)
			ExpeditionLimit = battleObj.Meta.CompleteLimit - (dataEventBattle==null?0:dataEventBattle.CompleteCount);
		else if (battleObj.Meta.DailyEntering > 0)
			ExpeditionLimit = battleObj.Meta.DailyEntering - (dataEventBattle==null?0:dataEventBattle.DailyCompleteCount);
		else
			ExpeditionLimit = ServerSettingManager.SharedManager.dict_ProgressionSetting[MainGameController.RunningGame.playerInfo.progressionLevel].totalExpeditions;
		
		
		confirmLabel.text = Localization.Get("expedition");
		typeLabel.text = Localization.Get("expeditionFrequency");
		costTypeLabel.text = Localization.Get("expectTime");
		
		Countdownlabel.gameObject.SetActive(true);
		// A limit of 1 puts the slider at its end and disables it; otherwise it starts at 0. At
		// least two steps keep the step width 1/(steps-1) in SliderChange finite; a limit of 5
		// gives stops at 0, 0.25, 0.5, 0.75 and 1.
		slider.value = ExpeditionLimit != 1 ? 0 : 1;
		slider.numberOfSteps = ExpeditionLimit <= 2 ? 2 : ExpeditionLimit;
		if(ExpeditionLimit == 1)
			slider.enabled = false;
		
		GameObject battleCell = null;
			
		battleCell = Instantiate(battleCellPrefab) as GameObject;

		battleCell.transform.SetParent(ContentContainer.transform);
		battleCell.transform.Reset();
		
		battleCell.transform.localPosition = new Vector3(0,300,0);
		
		Utility.AddRenderOrder(battleCell,this.GetComponent<UIPanel>().sortingOrder+5);
		
		BattleSelectionCell cell = battleCell.GetComponent<BattleSelectionCell>();
		cell.BattleObj = battleObj;
		
		// The cell's button, three crowns and stage sprite are hidden only after a yield rather
		// than in this frame; Crowns needs at least three entries.
		StartCoroutine(SetCellData(cell));
		
		UpdateSweepItemHold();
		SetUpExpeditionData();
	}
	
	/// <summary>
	/// Unity runs OnEnable before Start, so on first enable this paints the fields' default values,
	/// which Start repaints.
	/// </summary>
	void OnEnable()
	{
		SetUpExpeditionData();	
	}
	
	public override void OnClose ()
	{
		
		base.OnClose ();
	}
	
	public void SetUpExpeditionData()
	{	
		// Format "00" pads to two digits: 3 shows as 03, 12 as 12.
		CurrentNumlabel.text = ExpeditionFreq.ToString("00");;
		LimitNumlabel.text = " / " + ExpeditionLimit.ToString("00");
		
		costValueLabel.text = ExpeditionFreq.ToString("00");
		
		// Enough AP keeps the cream color and the ProgressBar sprite; a shortfall turns the count
		// and AP labels red and swaps the bar sprite.
		if(MainGameController.RunningGame.playerInfo.APAmount >= expectAP)
		{
			CurrentNumlabel.color = new Color(255/255.0f,254/255.0f,223/255.0f,255/255.0f);
			BarSprite.spriteName = "ProgressBar";
			ExpectAplabel.color = new Color(255/255.0f,254/255.0f,223/255.0f,255/255.0f);
		}
		else
		{
			CurrentNumlabel.color = Color.red;
			BarSprite.spriteName = "ProgressBar4";
			ExpectAplabel.color = Color.red;
		}
		
		// Red when more runs are chosen than items are held, the same test StartSweep uses.
		costValueLabel.color = ExpeditionFreq <= itemHold ? new Color(255/255.0f,254/255.0f,223/255.0f,255/255.0f) : Color.red;
		
		// Increase and max buttons disable at the limit, decrease and min at one.
		AddBtn.isEnabled = maxBtn.isEnabled = ExpeditionFreq != ExpeditionLimit;
		PrevBtn.isEnabled = minBtn.isEnabled = ExpeditionFreq != 1;
		
		AddBtn_add.color = ExpeditionFreq == ExpeditionLimit ? Color.gray : Color.white;
		PrevBtn_prev.color = ExpeditionFreq == 1 ? Color.gray : Color.white;
		
		System.TimeSpan timeSpan =  System.TimeSpan.FromSeconds(expectTime);
		
		
		// TimeSpan.ToString gives hh:mm:ss, with a days prefix from one day up; 3700 seconds shows
		// as 01:01:40.
		Countdownlabel.text = timeSpan.ToString();
		ExpectAplabel.text = expectAP.ToString();
		
	}
	
	private void UpdateSweepItemHold()
	{
		itemHold = MainGameController.RunningGame.playerInfo.itemDict.ContainsKey("9004004") ? MainGameController.RunningGame.playerInfo.itemDict["9004004"].ItemQTY : 0 ;
		
		itemValueLabel.text = " / " + itemHold.ToString("00");	
	}
	
	IEnumerator SetCellData(BattleSelectionCell cell)
	{
		yield return new WaitForSeconds(0.0f);
		
		cell.battleButton.gameObject.SetActive(false);
		
		for(int i = 0;i < 3;i++)
		{
			cell.Crowns[i].gameObject.SetActive(false);	
		}
		
		cell.stageSprite.gameObject.SetActive(false);	
	}
	
	public void SetBattle(GameEngine_Battle.BattleObject battleObj)
	{
		this.battleObj = battleObj;	
	}
	
	public void StartExpedition()
	{
		SoundManger.PlaySound(SoundManger.SoundEffectType.btn_nonFooter);
		if(MainGameController.RunningGame.playerInfo.APAmount >= expectAP)
		{
			Hashtable hashTable = new Hashtable();
		
			hashTable.Add("battle_id",battleObj.BattleId);
			hashTable.Add("amount",ExpeditionFreq);
			
			
			APIRequest request = new APIRequest(APIPath.StartExpedition,NetworkHandler.HTTP_METHOD_POST,hashTable);
			Utility.showLoadingIndicator(false,0.5f);
			APIRequester.Instance.SendAPIRequestWithResponse(request,
				delegate(JSONNode responseJSONNode) {
					Utility.hideHalfLoadingIndicator();
					if (responseJSONNode["expedition_record"] != null) 
					{
						JSONNode expeditionJSONNode = responseJSONNode["expedition_record"];
						// The new record becomes the player's current expedition, whose end time
						// the map icon reads.
						data = new ExpeditionData(expeditionJSONNode);
						MainGameController.RunningGame.playerInfo.ExpeditionRecord = data;
						
						NM.ScheduleExpeditonEnd();
					}
					
					// Closing runs onCloseDelegate, which is assigned just after the request is
					// sent and opens the status popup.
					OnClose();
				},
				delegate(WWW www, APIError apiError) {
					Utility.hideHalfLoadingIndicator();
					// Clearing the delegate keeps a later close from opening the status popup
					// after a failed start.
					onCloseDelegate = null;
				});
			
			onCloseDelegate = 
			() => {
				GameObject pagePrefab = CommonMethod.ShowPopUpPage(Resources.Load ("Prefabs/Pages UI/Expedition/ExpeditionStatusPopupPage") as GameObject, false);
				if (pagePrefab.GetComponent<ExpeditionStatusPopupPage>() != null)
				{
					ExpeditionStatusPopupPage orderPage = pagePrefab.GetComponent<ExpeditionStatusPopupPage>();
					orderPage.SetBattle(battleObj);
					orderPage.SetupExpedition();
				}
			};
		}
		else
		{
			// The shortfall is passed: expectAP 30 with 12 AP asks for 18; after a purchase the
			// labels are repainted.
			Utility.showAPPurchaseDialog((expectAP - MainGameController.RunningGame.playerInfo.APAmount), () => { SetUpExpeditionData(); }, null);
		}
	}
	
	public void StartSweep()
	{
		SoundManger.PlaySound(SoundManger.SoundEffectType.btn_nonFooter);
		// Items are checked before AP; too few items leads to the ticket purchase offer instead.
		if(itemHold >= ExpeditionFreq)
		{
			if(MainGameController.RunningGame.playerInfo.APAmount >= expectAP)
			{
				Hashtable hashTable = new Hashtable();
			
				hashTable.Add("battle_id",battleObj.BattleId);
				hashTable.Add("count",ExpeditionFreq);
				
				
				APIRequest request = new APIRequest(APIPath.BattleRaid,NetworkHandler.HTTP_METHOD_POST,hashTable);
				Utility.showLoadingIndicator(false,0.5f);
				// Snapshotted before the request so the sweep result popup can compare them with
				// the post-sweep values.
				int oldLevel = MainGameController.RunningGame.playerInfo.Level;
				int oldAP = MainGameController.RunningGame.playerInfo.APMaxLimit;
				int oldCurrentAP = MainGameController.RunningGame.playerInfo.APAmount;
				int oldFD = MainGameController.RunningGame.playerInfo.FriendLimit;
				
				APIRequester.Instance.SendAPIRequestWithResponse(request,
					delegate(JSONNode responseJSONNode) {
						Utility.hideHalfLoadingIndicator();
						
						// The item count is reduced locally by the runs done, the amount checked
						// against itemHold above.
						MainGameController.RunningGame.playerInfo.itemDict["9004004"].ItemQTY -= ExpeditionFreq;
						
						if(responseJSONNode["event_currency_reward"] != null)
						{
							// Each event currency amount is added to eventPoints, creating the key
							// when it is new.
							foreach(KeyValuePair<string,JSONNode> pair in responseJSONNode["event_currency_reward"].JSONDict)
							{
								string careerPointKey = pair.Key;
								
								if(MainGameController.RunningGame.userEventShopData.eventPoints.ContainsKey(careerPointKey))
									MainGameController.RunningGame.userEventShopData.eventPoints[careerPointKey] += pair.Value.AsInt;
								else
									MainGameController.RunningGame.userEventShopData.eventPoints[careerPointKey] = pair.Value.AsInt;
							}
						}
						
						onCloseDelegate = 
						() => {
							
							GameObject pagePrefab = CommonMethod.ShowPopUpPage(Resources.Load ("Prefabs/Pages UI/Expedition/SweepResultPopup") as GameObject, false);
							if (pagePrefab.GetComponent<SweepResultPopup>() != null)
							{
								SweepResultPopup resultpage = pagePrefab.GetComponent<SweepResultPopup>();
								resultpage.SetPlayerOldData(oldLevel, oldAP, oldCurrentAP, oldFD);
								resultpage.Setup(responseJSONNode);
							}
	
							// Subscribers get the swept run count after the result popup opens.
							if(updateBattleCell != null)
								updateBattleCell(ExpeditionFreq);
						};
	
						OnClose();
						
					},
					delegate(WWW www, APIError apiError) {
						Utility.hideHalfLoadingIndicator();
					});
			}
			else
			{
				Utility.showAPPurchaseDialog((expectAP - MainGameController.RunningGame.playerInfo.APAmount), () => { SetUpExpeditionData(); }, null);
			}
		}
		else
		{
			int currentCount = MainGameController.RunningGame.playerInfo.SweepPurchaseCount;
			// Purchases are offered while SweepPurchaseCount is below sweepItemPurchaseLimit; the
			// price is sweepPurchaseCost indexed by that count, so count 2 uses
			// sweepPurchaseCost[2].
			if(currentCount < sweepItemPurchaseLimit)
			{
				Utility.ShowConfirmPurchaseDialog(Localization.Get("notice"),Localization.Format("SweepPurchase",ServerSettingManager.SharedManager.sweepPurchaseValue)+"\n"+Localization.Format("SweepPurchaseLimit",(sweepItemPurchaseLimit-currentCount)),RewardType.Gem,ServerSettingManager.SharedManager.sweepPurchaseCost[currentCount],string.Empty, PurchaseSweepTicket);
			}
			else
				Utility.ShowAlertMessageBox(Localization.Get("notice"),Localization.Get("SweepPurchaseMax"),string.Empty);
		}
	}
	
	private void PurchaseSweepTicket()
	{
		Hashtable hashTable = new Hashtable();
	
		// Uses the same index as the price shown in the confirmation dialog.
		hashTable.Add("gem_cost",ServerSettingManager.SharedManager.sweepPurchaseCost[MainGameController.RunningGame.playerInfo.SweepPurchaseCount]);
		
		
		APIRequest request = new APIRequest(APIPath.PurchaseSweepTicket,NetworkHandler.HTTP_METHOD_POST,hashTable);
		Utility.showLoadingIndicator(false,0.5f);
		APIRequester.Instance.SendAPIRequestWithResponse(request,
			delegate(JSONNode responseJSONNode) {
				Utility.hideHalfLoadingIndicator();
				
				// Re-reads the held item count and repaints so the cost label color reflects the
				// purchase.
				UpdateSweepItemHold();
				SetUpExpeditionData();
			},
			delegate(WWW www, APIError apiError) {
				Utility.hideHalfLoadingIndicator();
			});
	}
	
	
	public void EnterNormalBattle()
	{
		if(normalBattleClicked != null)
		{
			SoundManger.PlaySound(SoundManger.SoundEffectType.btn_nonFooter);
			normalBattleClicked(battleObj);
		}
	}
	
	public void SliderChange()
	{
		if(ExpeditionLimit > 1)
		{
			// Example with limit 5: stepValue 0.25; a slider value of 0.7499 gives 2.9996 plus
			// 0.025, floored to 3, so ExpeditionFreq is 4; the added tenth of a step absorbs float
			// error just under a stop.
			float stepValue = 1.0f/(slider.numberOfSteps - 1);
			int step = Mathf.FloorToInt( (slider.value/stepValue) + (stepValue/10) );
			ExpeditionFreq = step+1;	
		}
		else
			ExpeditionFreq = 1;
		
		// Example: 4 runs at ApCost 10 give expectAP 40 and expectTime 40 times
		// expeditionTimePerAP.
		expectAP = ExpeditionFreq*battleObj.Meta.ApCost;
		expectTime = expectAP*ServerSettingManager.SharedManager.expeditionTimePerAP;
		SetUpExpeditionData();
	}
	
	public void AddExpeditionFreq()
	{
		SoundManger.PlaySound(SoundManger.SoundEffectType.btn_nonFooter);
		if(ExpeditionFreq < ExpeditionLimit)
		{
			// Moves one slider stop; ExpeditionFreq itself changes only when SliderChange runs.
			slider.value += (1.0f/(slider.numberOfSteps - 1));
		}
	}
	
	public void PrevExpeditionFreq()
	{
		SoundManger.PlaySound(SoundManger.SoundEffectType.btn_nonFooter);
		if(ExpeditionFreq > 1)
		{
			slider.value -= (1.0f/(slider.numberOfSteps - 1));
		}
	}
	
	public void MaxFreq()
	{
		SoundManger.PlaySound(SoundManger.SoundEffectType.btn_nonFooter);
		// Value 1 is the last stop, which maps to ExpeditionLimit runs when the limit is above 1.
		slider.value = 1.0f;
	}
	
	public void MinFreq()
	{
		SoundManger.PlaySound(SoundManger.SoundEffectType.btn_nonFooter);
		slider.value = 0.0f;
	}
}
