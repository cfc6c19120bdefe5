// Stand-in for ONE store IAP's callback manager: the object the store answers by message
// (as the native plugin's UnitySendMessage does); each answer is raised as a static event.
using System;
using Newtonsoft.Json;
using UnityEngine;

namespace OneStore
{
	public class Onestore_IapCallbackManager : MonoBehaviour
	{
		public static event Action<string> serviceConnectionEvent;
		public static event Action<string> isBillingSupportedEvent;
		public static event Action<PurchaseData> getPurchaseSuccessEvent;
		public static event Action<string> getPurchaseErrorEvent;
		public static event Action<ProductDetail> queryProductsSuccessEvent;
		public static event Action<string> queryProductsErrorEvent;
		public static event Action<PurchaseData> getPurchaseIntentSuccessEvent;
		public static event Action<string> getPurchaseIntentErrorEvent;
		public static event Action<PurchaseData> consumeSuccessEvent;
		public static event Action<string> consumeErrorEvent;
		public static event Action<PurchaseData> manageRecurringSuccessEvent;
		public static event Action<string> manageRecurringErrorEvent;
		public static event Action<string> getLoginIntentEvent;

		private static PurchaseData Purchase(string json) { return JsonConvert.DeserializeObject<PurchaseData>(json); }

		public void ServiceConnectionListener(string result) { if (serviceConnectionEvent != null) serviceConnectionEvent(result); }
		public void BillingSupportedListener(string result) { if (isBillingSupportedEvent != null) isBillingSupportedEvent(result); }
		public void PurchaseSuccessListener(string json) { if (getPurchaseSuccessEvent != null) getPurchaseSuccessEvent(Purchase(json)); }
		public void PurchaseErrorListener(string result) { if (getPurchaseErrorEvent != null) getPurchaseErrorEvent(result); }
		public void QueryProductsSuccessListener(string json) { if (queryProductsSuccessEvent != null) queryProductsSuccessEvent(JsonConvert.DeserializeObject<ProductDetail>(json)); }
		public void QueryProductsErrorListener(string result) { if (queryProductsErrorEvent != null) queryProductsErrorEvent(result); }
		public void PurchaseIntentSuccessListener(string json) { if (getPurchaseIntentSuccessEvent != null) getPurchaseIntentSuccessEvent(Purchase(json)); }
		public void PurchaseIntentErrorListener(string result) { if (getPurchaseIntentErrorEvent != null) getPurchaseIntentErrorEvent(result); }
		public void ConsumeSuccessListener(string json) { if (consumeSuccessEvent != null) consumeSuccessEvent(Purchase(json)); }
		public void ConsumeErrorListener(string result) { if (consumeErrorEvent != null) consumeErrorEvent(result); }
		public void ManageRecurringSuccessListener(string json) { if (manageRecurringSuccessEvent != null) manageRecurringSuccessEvent(Purchase(json)); }
		public void ManageRecurringErrorListener(string result) { if (manageRecurringErrorEvent != null) manageRecurringErrorEvent(result); }
		public void LoginIntentListener(string result) { if (getLoginIntentEvent != null) getLoginIntentEvent(result); }
	}
}
