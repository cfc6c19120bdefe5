/*
 * Wraps the OneStore in-app billing plugin as a singleton. Public methods forward requests to
 * Onestore_IapCallManager, and results come back as static events on Onestore_IapCallbackManager;
 * Awake subscribes to these and OnDestroy releases them. Each purchase, consume or
 * subscription-change result is saved to PlayerPrefs as JSON under its product id. consume and
 * cancelAutoItem read that saved record back, so the product must have been bought or restored
 * first. Caller callbacks live in single fields, so a newer request replaces an older one's
 * callback, and isBillingSupported queries the store only after serviceConnectionResult reports a
 * connection.
 */
using UnityEngine;
using System;
using OneStore;

public class OnestoreIapManager : MonoBehaviour {
	
	private static OnestoreIapManager _instance;

	public static OnestoreIapManager instance
	{
		get
		{
			if ( _instance == null )
			{
				// Creates the callback-manager object first and then this manager; both persist
				// across scenes, and the new manager's Awake subscribes to the callback manager's
				// events.
				GameObject obj = new GameObject();
				obj.name = "Onestore_IapCallbackManager";				
				obj.AddComponent<Onestore_IapCallbackManager>();
				DontDestroyOnLoad(obj);
				
				obj = new GameObject();
				obj.name = "OnestoreIapManager";
				_instance = obj.AddComponent<OnestoreIapManager>();				
				DontDestroyOnLoad(obj);
			}
			return _instance;
		}
	}
	
	/// <summary>
	/// Set by getPurchases and cleared by both buy methods.
	/// </summary>
	public Action<PurchaseData> restoreCollect;
	
	private Action<bool, string> _getPurchaseIntentResultCallBack;
	private Action<bool, string> _consumeResultCallBack;
	private Action<bool, string> _isBillingSupportedResultCallBack;

	//연결여부
	private bool isServiceConnect = false;

	/// <summary>
	/// Type strings sent with each product request to separate one-time items from recurring ones.
	/// </summary>
	private string inapp_type = "inapp";
	private string auto_type = "auto";

	/// <summary>
	/// The events are static, so every handler added here must be removed in OnDestroy; otherwise a
	/// destroyed instance would still be called.
	/// </summary>
	void Awake(){
		//콜백 등록
		Onestore_IapCallbackManager.serviceConnectionEvent		+= serviceConnectionResult;
		Onestore_IapCallbackManager.isBillingSupportedEvent 	+= isBillingSupportedResult;
		
		Onestore_IapCallbackManager.getPurchaseSuccessEvent 	+= getPurchaseSuccessResult;
		Onestore_IapCallbackManager.getPurchaseErrorEvent 		+= getPurchaseErrorResult;		
		
		Onestore_IapCallbackManager.queryProductsSuccessEvent	+= queryProductsSuccessResult;
		Onestore_IapCallbackManager.queryProductsErrorEvent		+= queryProductsErrorResult;
		
		Onestore_IapCallbackManager.getPurchaseIntentSuccessEvent += getPurchaseIntentSuccessResult;
		Onestore_IapCallbackManager.getPurchaseIntentErrorEvent	+= getPurchaseIntentErrorResult;
		
		Onestore_IapCallbackManager.consumeSuccessEvent			+= consumeSuccessResult;
		Onestore_IapCallbackManager.consumeErrorEvent				+= consumeErrorResult;

		Onestore_IapCallbackManager.manageRecurringSuccessEvent += manageRecurringSuccessResult;
		Onestore_IapCallbackManager.manageRecurringErrorEvent 	+= manageRecurringErrorResult;
		Onestore_IapCallbackManager.getLoginIntentEvent			+= getLoginIntentEvent;
	}

	void OnDestroy(){
		//콜백 해제
		Onestore_IapCallbackManager.serviceConnectionEvent	 -= serviceConnectionResult;
		Onestore_IapCallbackManager.isBillingSupportedEvent  -= isBillingSupportedResult;
		
		Onestore_IapCallbackManager.getPurchaseSuccessEvent  -= getPurchaseSuccessResult;
		Onestore_IapCallbackManager.getPurchaseErrorEvent 	 -= getPurchaseErrorResult;		
		
		Onestore_IapCallbackManager.queryProductsSuccessEvent -= queryProductsSuccessResult;
		Onestore_IapCallbackManager.queryProductsErrorEvent	 -= queryProductsErrorResult;
		
		Onestore_IapCallbackManager.getPurchaseIntentSuccessEvent -= getPurchaseIntentSuccessResult;
		Onestore_IapCallbackManager.getPurchaseIntentErrorEvent	 -= getPurchaseIntentErrorResult;
		
		Onestore_IapCallbackManager.consumeSuccessEvent			-= consumeSuccessResult;
		Onestore_IapCallbackManager.consumeErrorEvent			-= consumeErrorResult;

		Onestore_IapCallbackManager.manageRecurringSuccessEvent -= manageRecurringSuccessResult;
		Onestore_IapCallbackManager.manageRecurringErrorEvent 	-= manageRecurringErrorResult;
		Onestore_IapCallbackManager.getLoginIntentEvent 		-= getLoginIntentEvent;
	}

	public void connectService(string base64EncodedPublicKey){
		Debug.Log("IapUi connectService");
		Onestore_IapCallManager.connectService(base64EncodedPublicKey);		
	}

	public void isBillingSupported(Action<bool, string> isBillingSupportedResultCallBack){
		_isBillingSupportedResultCallBack = isBillingSupportedResultCallBack;
		// Without a connection, the callback fires at once with false, before any store call.
		if(isServiceConnect)
			Onestore_IapCallManager.isBillingSupported();
		else
			_isBillingSupportedResultCallBack(false, "IapUi Had not Connect Service");
	}
	
	public void getPurchases(Action<PurchaseData> restoreCollect){
		this.restoreCollect = restoreCollect;
		Onestore_IapCallManager.getPurchases();
	}

	//상품정보를 가져옵니다. 인앱, 정기결제 리스트가 존재할경우 각각 호출합니다.
	public void getProductDetails(string[] inapp_products,  string[] auto_products = null){
		// Each non-empty list triggers its own query; null or empty lists are skipped.
		if(inapp_products != null && inapp_products.Length > 0){
			Onestore_IapCallManager.getProductDetails(inapp_products, inapp_type);
		}
		   			    
		if(auto_products != null && auto_products.Length > 0){
			Onestore_IapCallManager.getProductDetails(auto_products, auto_type);
		}
	}

		
	//소모성,영구성 구매물품(인앱)에 대해서 구매처리합니다.
	public void buyProductInapp(string productId, string devPayload, Action<bool, string> getPurchaseIntentResultCallBack){
		// Dropping the restore handler means purchase records that arrive after this buy are only
		// saved, not forwarded, until getPurchases runs again.
		restoreCollect = null;
		this._getPurchaseIntentResultCallBack = getPurchaseIntentResultCallBack;
		Onestore_IapCallManager.buyProduct(productId, inapp_type, devPayload);
	}
	
	//구매한 상품을 소모처리 합니다.  소모성 구매물품 재구매를 위한 처리
	public void consume(string productId){
		// PlayerPrefs.GetString returns an empty string for an unknown key, so a product with no
		// saved record is not consumed; consumeSuccessResult later blanks the record.
		string json = PlayerPrefs.GetString(productId);	
		
		if(json.Length > 0){
			Onestore_IapCallManager.consume(json);
		}
	}
	
	public void buyProductAuto(string productId, string devPayload, Action<bool, string> getPurchaseIntentResultCallBack){
		restoreCollect = null;
		this._getPurchaseIntentResultCallBack = getPurchaseIntentResultCallBack;
		Onestore_IapCallManager.buyProduct(productId, auto_type, devPayload);
	}
	
	//정기결제를 해지하거나 재활성화한다.
	public void cancelAutoItem(string productId){
		string json = PlayerPrefs.GetString(productId);	
		PurchaseData data = JsonUtility.FromJson<PurchaseData>(json);
		if(json.Length > 0) {
			string type = string.Empty;
			
			// recurringState 0 sends "cancel" and 1 sends "reactivate"; any other value sends an
			// empty type.
			if(data.recurringState == 0) {
				type = "cancel";
			}else if(data.recurringState == 1) {
				type = "reactivate";
			}
			Onestore_IapCallManager.manageRecurringAuto(json, type);
		}
	}
	
	public void login(){	
		Onestore_IapCallManager.login();
	}

	public void destroy(){
		Onestore_IapCallManager.destroy();
	}

	private void serviceConnectionResult(string result) {
		// Any result other than "onConnected" marks the service as disconnected.
		isServiceConnect = result == "onConnected";
	}
	
	private void isBillingSupportedResult(string result) {
		bool isResult = (result == "onSuccess");

		if(_isBillingSupportedResultCallBack != null)
			_isBillingSupportedResultCallBack(isResult, result);
	} 
	
	private void getPurchaseSuccessResult(PurchaseData result) {
		// Saves the record under its productId, replacing any earlier one, so consume and
		// cancelAutoItem can find it later.
		PlayerPrefs.SetString(result.productId, JsonUtility.ToJson(result));
		PlayerPrefs.Save();
		if(restoreCollect != null)
			restoreCollect(result);
	}
	
	private void getPurchaseErrorResult(string result) {
		
	}
	
	private void queryProductsSuccessResult(ProductDetail result) {
		
	}
	
	private void queryProductsErrorResult(string result) {
		
	}
	
	private void getPurchaseIntentSuccessResult(PurchaseData result) {
		PlayerPrefs.SetString(result.productId, JsonUtility.ToJson(result));
		PlayerPrefs.Save();
		// On success, the caller receives the record's ToString text rather than its JSON.
		if(_getPurchaseIntentResultCallBack != null)
			_getPurchaseIntentResultCallBack(true, result.ToString());
		
	}
	
	private void getPurchaseIntentErrorResult(string result) {
		if(_getPurchaseIntentResultCallBack != null)
			_getPurchaseIntentResultCallBack(false, result);
	}
	
	private void consumeSuccessResult(PurchaseData result) {
		// Writes an empty string instead of deleting the key; consume treats this the same as
		// having no record.
		PlayerPrefs.SetString(result.productId, string.Empty);
		PlayerPrefs.Save();
		if(_consumeResultCallBack != null)
			_consumeResultCallBack(true, result.ToString());
	}
	
	private void consumeErrorResult(string result) {
		if(_consumeResultCallBack != null)
			_consumeResultCallBack(false, result);
	}

	
	private void manageRecurringSuccessResult(PurchaseData result) {
		// Refreshes the saved record so the next cancelAutoItem sees the updated recurringState.
		PlayerPrefs.SetString(result.productId, JsonUtility.ToJson(result));
		PlayerPrefs.Save();
	}
	
	private void manageRecurringErrorResult(string result) {
	}
	
	private void getLoginIntentEvent(string result) {
	}

}
