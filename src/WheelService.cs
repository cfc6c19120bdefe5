/*
 * Wraps wheel event server calls as UniRx observables. Each method creates a Subject and fires an
 * APIRequest call, and the success or failure callback feeds and completes the subject, which is
 * returned as a read-only observable. Results also go into shared state: purchase records into
 * WheelEventManager, and QueryUserRecord's data into WheelEventHelper's record for that wheel
 * type. A Subject does not replay, so a subscriber only sees values sent after it attaches; cached
 * purchase records are delivered after a 0.1 second timer rather than at once.
 */
using System;
using UniRx;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using SimpleJSON;

public class WheelService {

	private static WheelService _instance = null;
	public WheelService(){}

	public static WheelService instance{
		get{
			if(_instance == null)
				_instance = new WheelService();
			return _instance;
		}
	}

	public IObservable<Dictionary<string, int>> QueryUserPurchaseRecord(string wheelId) {
		var promise = new Subject<Dictionary<string, int>> ();

		var hashData = new Hashtable ();
		hashData.Add ("wheel_id", wheelId);

		// A wheel already in the cache is served without a request.
		if (WheelEventManager.Instance.UserPurchaseRecord.ContainsKey (wheelId)) {
			Observable.Timer (TimeSpan.FromSeconds (0.1f)).Subscribe (r => {
				promise.OnNext(WheelEventManager.Instance.UserPurchaseRecord[wheelId]);
				promise.OnCompleted();
			});
		} else {
			WheelEventManager.Instance.UpdatePurchaseRecord (wheelId, string.Empty, 0);
			APIRequest.APICall(	APIPath.WheelPurchaseRecrod, NetworkHandler.HTTP_METHOD_GET, hashData,
				(response)	=> { 
					if (response ["user_shop_record"] != null) {
						JSONNode recordsNode = response ["user_shop_record"];
						// Each entry of user_shop_record stores its setting_id and purchase_count
						// under this wheel.
						foreach (KeyValuePair<string, JSONNode> record in recordsNode.JSONDict) {
							WheelEventManager.Instance.UpdatePurchaseRecord (wheelId, (string)record.Value ["setting_id"], record.Value ["purchase_count"].AsInt);
						}
					}
					promise.OnNext (WheelEventManager.Instance.UserPurchaseRecord [wheelId]);
					promise.OnCompleted ();
				},
				() => {
					// In Rx, OnError ends the subject, so the OnCompleted after it has no effect.
					promise.OnError (new Exception ("Query wheel record fail"));
					promise.OnCompleted ();
				}
			);	
		}
		return promise.AsObservable ();
	}

	public IObservable<UserWheelData> QueryUserRecord(WheelType wheelType){
		var promise = new Subject<UserWheelData> ();

		var hashData = new Hashtable ();
		hashData.Add ("type", (int)wheelType); 

		APIRequest.APICall( APIPath.QueryUserWheelRecord, NetworkHandler.HTTP_METHOD_GET, hashData,
			(response)	=> { 
				var data = new UserWheelData(response["user_record"]);
				// Updates the cached record for this wheel type before subscribers receive the
				// data.
				WheelEventHelper.GetUserRecord(wheelType).Update(data);
				promise.OnNext( data );
				promise.OnCompleted();
				   },
			()	=> {
					promise.OnError( new Exception( "Query wheel record fail" ) );
					promise.OnCompleted();
				} 
		);

		return promise.AsObservable();
	}

	public IObservable<UserWheelData> PurchaseToken(WheelType wheelType, int amount, int cost){
		var promise = new Subject<UserWheelData> ();

		var hashData = new Hashtable ();
		hashData.Add ("type", (int)wheelType); 
		hashData.Add ("amount", amount);
		hashData.Add ("cost", cost);

		APIRequest.APICall (	
			APIPath.PurchaseWheelToken, 
			NetworkHandler.HTTP_METHOD_POST, 
			hashData, 
			(response) => {					
				// Unlike QueryUserRecord, this does not write the returned record to the cached
				// user record.
				promise.OnNext( new UserWheelData(response["user_record"]));
				promise.OnCompleted();
			}, 				 
			() => {
				promise.OnError( new Exception( "Purchase Wheel Token Fail!" ) );
				promise.OnCompleted();
			});

		return promise.AsObservable();
	}

	/// <summary>
	/// The multi flag is sent as 1 or 0. The last callback turns a modified-data notice into a
	/// "Data Update" error, which subscribers receive just like a failed spin.
	/// </summary>
	public IObservable<SpinResult> Spin(bool isMulti, int eventId, int cost){
		var hashData = new Hashtable ();
		hashData.Add ("id", eventId); 
		hashData.Add ("cost", cost); 
		hashData.Add ("multi", isMulti ? 1 : 0); 
		var promise = new Subject<SpinResult>();    
		APIRequest.APICall( APIPath.SpinWheel, NetworkHandler.HTTP_METHOD_POST, hashData,
			(response) => { 
				promise.OnNext( new SpinResult(response));
				promise.OnCompleted();
			},
			() => { 
				promise.OnError( new Exception( "Spin Error" ) );
				promise.OnCompleted();
			},
			10f,
			false,
			false,
			false,
			(modified) => {
				promise.OnError( new Exception( "Data Update" ) );
				promise.OnCompleted();
			}
			);

		return promise.AsObservable();
	}

	public IObservable<SpinResult> MockSpin(string eventId, int amount){
		var promise = new Subject<SpinResult>();    
		// Returns an empty SpinResult after two seconds without contacting the server.
		Observable.Timer(TimeSpan.FromSeconds(2)).Subscribe(x => {
			promise.OnNext(new SpinResult());
			promise.OnCompleted();});

		return promise.AsObservable();
	}
}

public struct SpinResult{
	public string[]	rewards;
	public UserWheelData record;

	public SpinResult(JSONNode node){
		// Keeps only each reward's id, in reward_list order.
		rewards = node["reward_list"].AsArray.Childs.Select(x => x["id"].Value).ToArray();
		record = new UserWheelData(node["user_record"]);
	}

	public override string ToString(){
		// Prints the number of rewards, not their ids.
		return string.Format ("[SpinResult: rewards={0}, record={1}]", rewards.Length, record);
	}
}
