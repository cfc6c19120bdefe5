/*
 * Runs a load test against one server API and shows live counts of how many requests were sent,
 * how many succeeded and how many failed. Start first sets up the domain and API pickers.
 * StartCallApi (after a confirmation when a "Pro" domain is picked) calls RepeatApiCall, which
 * builds one request and sets the spamming flag. Update then sends about callTime requests per
 * second while the flag is on. Holding the add or reduce button drives callTime through the
 * onPress fields, stepping faster the longer it is held.
 */
using System;
using UnityEngine;
using LitJson;
using SimpleJSON;
using Newtonsoft.Json;

public class Bob_ServerTestWork : MonoBehaviour {

	public UILabel currentStatus;
	public UILabel willcallLabel;

	public UILabel totalcallLabel;
	public UILabel sucessLabel;
	public UILabel failLabel;
	public UILabel spamTimeLabel;
	
	public UIButton startButton;
	public UIButton stopButton;
	public UIButton resetButtonButton;
	public UIButton addButton;
	public UIButton reduceButton;

	/// <summary>
	/// These static fields are written by ChangeServer, ChangeUser, UserIDAutoFormat, ChangeDomain
	/// and ChagenApi; api is read only when RepeatApiCall builds the request.
	/// </summary>
	public static string userID = "0000000005";
	public static string serverPrefix = "SVA";
	public static string serverDomain = APIPath.VERSION_DOMAIN + "/";
	public static string api = string.Empty;

	public UIInput serverInput;
	public UIInput userIDInput;

	public UIPopupList domainComboBox;
	public UIScrollablePopupList apiComboBox;

	/// <summary>
	/// Target number of requests per second. AddCall, ReduceCall and the long-press path all keep
	/// it at 1 or more; callSec appears only in the label text.
	/// </summary>
	public int callTime = 1;
	public float callSec = 1;

	public int totalCall = 0;
	public int sucessCall = 0;
	public int failCall = 0;
	bool spamming = false;
	public float spammingTime;

	APIRequest_BobTest apiRequest;

	/// <summary>
	/// current grows by callTime per second of play time; last marks how far current had reached
	/// when requests were last sent.
	/// </summary>
	float last = 0;
	float current = 0;

	void Start () {
		serverInput.value = serverPrefix;
		userIDInput.value = userID;

		currentStatus.text = "Stopped";
		currentStatus.color = Color.gray;

		DomainOptionSetUp ();
		ApiOptionSetUp ();
	}

	void Update () {
		if (spamming) {
			current += callTime * Time.deltaTime;
			spammingTime += Time.deltaTime;
			spamTimeLabel.text = spammingTime.ToString();

			// With callTime 3 at 60 fps, current gains 0.05 each frame, so on the frame where it
			// passes last + 1, floor gives one request; after a long frame that gains 2.4, floor
			// gives two requests.
			if (current > last) { // call api each second
				if (current - last > 1) { // if fps<1 key in will miss callapi once
					int times = Mathf.FloorToInt (current - last);
					for (int i = 0; i < times; i++) {
						totalCall++;
						totalcallLabel.text = totalCall.ToString();
						
						APIRequester_BobTest.Instance.SendAPIRequestWithResponse(apiRequest,
							(JSONNode responseJSONNode)=> {
								ApiSucessCallBack();
							},
							(WWW www, APIError_BobTest apiError) => {
								ApiFailCallBack();
							});
					}

					// Setting last to current rather than adding times to it drops the leftover
					// fraction, so the real rate can fall a little below callTime.
					last = current;
				}

			}
		}


		if (onPressFlag != 0) {
			onPressTimer += Time.deltaTime;
			if (onPressTimer >= onPressTimerLimit) { //long press count timer
				onPressTimer = 0;
				// The step interval shrinks as a press goes on: 0.3333 s at first, then 0.2 s once
				// more than 2 steps are done, 0.1 s after 8, 0.05 s after 20 and 0.025 s after 40.
				if (Math.Abs (onPressCount) > 2) { //加速
					onPressTimerLimit = 0.2f;
				}
				if (Math.Abs (onPressCount) > 8) { //加速
					onPressTimerLimit = 0.1f;
				}
				if (Math.Abs (onPressCount) > 20) { //加速
					onPressTimerLimit = 0.05f;
				}
				if (Math.Abs (onPressCount) > 40) { //加速
					onPressTimerLimit = 0.025f;
				}
				onPressCount += onPressFlag;
				callTime += onPressFlag;
				// Holding reduce at 1 clamps callTime back to 1 and ends the press, so it never
				// drops to zero or below.
				if(callTime < 1){
					callTime = 1;
					resetOnPress ();
				}
				willcallLabel.text = string.Format("{0} call in {1} sec", callTime, callSec);
			}
		}
	} 

	public void ChangeDomain(){
		// Every domain item carries the same data value, so whichever item is picked, the result
		// is the same string; the item's label only matters for the "Pro" check in StartCallApi.
		serverDomain = domainComboBox.data.ToString()+"/";
		Debug.Log(serverDomain);
	}

	public void ChagenApi(){
		api = apiComboBox.data.ToString();
	}

	public void ChangeServer(){
		serverPrefix = serverInput.value;
	}

	public void ChangeUser(){
		userID = userIDInput.value;
	}

	public void UserIDAutoFormat () {
		int userIdInt;
		bool isValueTypeInt = Int32.TryParse( userIDInput.value ,out userIdInt);
		if( isValueTypeInt ){
			// For example, "42" becomes "0000000042". Input that does not parse as an int is left
			// in the field as typed.
			userIDInput.value = userIdInt.ToString("0000000000");
			userID = userIDInput.value;
		}
	}

	public void StartCallApi(){
		stopButton.gameObject.SetActive (true);
		startButton.gameObject.SetActive (false);

		// The cancel callback restores the buttons that were swapped just above, because
		// RepeatApiCall never runs in that case.
		if (domainComboBox.value.Contains ("Pro")) {
			Utility.ShowConfirmDialog ("Warning", "選擇目為正式服，是否確定?", () => {
				RepeatApiCall();
			}, () => {
				stopButton.gameObject.SetActive (false);
				startButton.gameObject.SetActive (true);
			});
		} else {
			RepeatApiCall();
		}
	}

	public void RepeatApiCall(){
		spamming = true;

		currentStatus.text = "Spamming";
		currentStatus.color = Color.red;

		// One request object is built here and sent again on every call in Update, so picking
		// another API while spamming has no effect until the next start.
		apiRequest = new APIRequest_BobTest(api, NetworkHandler.HTTP_METHOD_GET, null);
	}

	public void StopApiCall(){
		StopAllCoroutines ();
		spamming = false;

		currentStatus.text = "Stopped";
		currentStatus.color = Color.gray;

		startButton.gameObject.SetActive (true);
		stopButton.gameObject.SetActive (false);
	}

	public void ApiSucessCallBack(){
		sucessCall++;
		sucessLabel.text = sucessCall.ToString();
	}

	public void ApiFailCallBack(){
		failCall++;
		failLabel.text = failCall.ToString();
	}

	public void AddCall(){
		callTime++;
		willcallLabel.text = string.Format("{0} call in {1} sec", callTime, callSec);
	}

	public void ReduceCall(){
		if (callTime > 1) {
			callTime--;
		}
		willcallLabel.text = string.Format("{0} call in {1} sec", callTime, callSec);
	}

	private void DomainOptionSetUp () {
		domainComboBox.AddItem("DEV", APIPath.VERSION_DOMAIN);
		domainComboBox.AddItem("SZ_TEST", APIPath.VERSION_DOMAIN);
		domainComboBox.AddItem("R2_TEST", APIPath.VERSION_DOMAIN);

		domainComboBox.AddItem("SZ_Pro", APIPath.VERSION_DOMAIN);
		domainComboBox.AddItem("R2_Pro", APIPath.VERSION_DOMAIN);

		domainComboBox.value = "DEV";
	}

	private void ApiOptionSetUp () {
		apiComboBox.AddItem("SystemProperty", APIPath.SystemProperty);
		apiComboBox.AddItem("InitGame", APIPath.InitGame);
		apiComboBox.AddItem("InitGame_Test", "system/bobbob");

		apiComboBox.AddItem("PVP_Init", APIPath.PVP_Init);
		apiComboBox.AddItem("GetGuildDetail", APIPath.GetGuildDetail);
		apiComboBox.AddItem("GetNewMails", APIPath.GetNewMails);

		apiComboBox.AddItem("GetTopupEventSettings", APIPath.GetTopupEventSettings);

		apiComboBox.value = "SystemProperty";
	}

	/// <summary>
	/// This does not clear the spamming flag, so a running test keeps sending with all counters
	/// starting again from zero.
	/// </summary>
	public void ResetAllData(){
		last = 0;
		current = 0;

		currentStatus.text = "Stopped";

		callTime = 1;
		callSec = 1;

		totalCall = 0;
		sucessCall = 0;
		failCall = 0;
		spammingTime = 0;
		spamTimeLabel.text = spammingTime.ToString();
		sucessLabel.text = sucessCall.ToString();
		failLabel.text = failCall.ToString();
		willcallLabel.text = string.Format("{0} call in {1} sec", callTime, callSec);
		totalcallLabel.text = totalCall.ToString();
	}



	/// <summary>
	/// onPressFlag is +1 while add is held, -1 while reduce is held and 0 otherwise; Update reads
	/// it to repeat steps.
	/// </summary>
	protected int onPressFlag = 0;
	protected float onPressTimer = 0;
	protected float onPressTimerLimit = 0.3333f;
	protected int onPressCount = 0;
	public void onPressedButton(UIButton sender) {
		if (sender == addButton) {
			// Pressing the other button while one is still held restarts the timer and step count,
			// so speed-up does not carry over.
			if(onPressFlag == -1){
				resetOnPress ();
			}
			onPressFlag = 1;
			willcallLabel.text = string.Format("{0} call in {1} sec", callTime, callSec);
		} else if (sender == reduceButton && (callTime - 1 >= 1)) {
			if(onPressFlag == 1){
				resetOnPress ();
			}
			onPressFlag = -1;
			willcallLabel.text = string.Format("{0} call in {1} sec", callTime, callSec);
		}
	}
	
	public void onReleaseButton(UIButton sender) {
		resetOnPress();
	}
	
	protected void resetOnPress() {
		onPressFlag = 0;
		onPressTimer = 0;
		onPressCount = 0;
		onPressTimerLimit = 0.3333f;
	}

}
