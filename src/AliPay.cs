/*
 * Runs a purchase through an Android payment bridge, then hands the item to the shared
 * server-purchase flow. LetsGo builds a trade id and starts the native call through Pay. It then
 * polls the waitAli flag each frame until the native side answers through purchaseCallback or
 * PurchaseError. Only on success does it run the base coroutine, whose SetParams override sends
 * the out_trade_no that purchaseCallback captured.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using SimpleJSON;
using UnityEngine;
using WebSocketSharp.Net;

public class AliPay : PayKit {
	private static AliPay _instance;
	[Header("- RunTime -")]
	public bool isCalling;
	public bool hasError;
	public bool waitAli;
	[Header("- Ali Callback data -")]
	public string trade_no = string.Empty;
	public string out_trade_no = string.Empty;
	public string error = string.Empty;
	public static AliPay Instance {
		get {
			if (_instance == null) {
				// Reuses an existing object named AliPay or creates one, and keeps it alive across
				// scene loads.
				var go = GameObject.Find ("AliPay") ?? new GameObject ("AliPay");
				DontDestroyOnLoad (go);
				_instance = NGUITools.AddMissingComponent<AliPay> (go);
			}
			return _instance;
		}
	}
	protected override IEnumerator LetsGo<T> (T item, Action<JSONNode> success, Action fail = null) {
		var uid = MainGameController.RunningGame.playerInfo.UserID;
		var isPack = (item is PayPack);
		var time = GameTime.ServerTime.ToString("MMddhhmmss");
		// For example, uid "42", a PayPack with id 7 and server time 15 March 09:30:12 give
		// "42-1-7-0315093012"; the hh pattern is a 12-hour clock.
		var tradeId = string.Format("{0}-{1}-{2}-{3}", uid, isPack?"1":"0", item.id, time);
		
		isCalling = true;
		waitAli = true;
		GA.PayRequest(tradeId, item.name, item.price, "CNY", item.price, "AliPay");
		Pay (uid, isPack, item.id, item.name, item.name, item.price, time);
		// Only purchaseCallback or PurchaseError clears waitAli; until one of them runs, this loop
		// keeps yielding.
		while(waitAli) { yield return null; }
		if (hasError) {
			if(fail != null) fail();
		} else {
			GA.PaySuccess(tradeId);
			yield return StartCoroutine (base.LetsGo (item, success, fail));
		}
		isCalling = false;
		// Clearing co lets PayKit.PayForIt start another purchase; this runs after failure as well
		// as success.
		co = null;
		Utility.hideHalfLoadingIndicator ();
	}
	public void Pay (string uid, bool isPack, int packId, string name, string desc, float price, string time) {
		isCalling = true;
		hasError = false;
		error = string.Empty;
		
		AndroidJavaClass javaClass = new AndroidJavaClass ("megami.symenia.com.alipaybridge.AliPayActivity");
		javaClass.CallStatic ("PayCall", uid, isPack ? "1" : "0", packId.ToString(), name, desc, price.ToString("0.0"), time);
	}
	public void purchaseCallback(string resultInfo){
		// Only out_trade_no is taken from the query-string result; trade_no and error are not
		// filled here.
		NameValueCollection query = HttpUtility.ParseQueryString(resultInfo);
		out_trade_no = query["out_trade_no"];
		waitAli = false;
	}
	public void PurchaseError(string Param){
		waitAli = false;
		hasError = true;
	}
	protected override void SetParams<T> (Hashtable paras, T item) {
		base.SetParams (paras, item);
		// Double quotes are stripped from the trade number before it is sent.
		paras ["transaction_id_out"] = out_trade_no.Replace("\"", string.Empty);
	}
}
