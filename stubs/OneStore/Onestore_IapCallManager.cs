// Stand-in for ONE store IAP's call manager (the calls into the store app). There is no store:
// purchases are refused as cancelled unless a test sets QuasaRiaDK.TestAnswerPaid; the store
// knows no product details. Answers go to the "Onestore_IapCallbackManager" object by message.
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace OneStore
{
	public static class Onestore_IapCallManager
	{
		/// <summary>True between connectService and destroy.</summary>
		public static bool Connected { get; private set; }

		/// <summary>Purchases the store holds for this device that are not consumed yet.</summary>
		public static readonly List<PurchaseData> Owned = new List<PurchaseData>();

		private static void Answer(string listener, string message)
		{
			Debug.Log("OneStore: " + listener + " " + message);
			GameObject receiver = GameObject.Find("Onestore_IapCallbackManager");
			if (receiver != null) receiver.SendMessage(listener, message, SendMessageOptions.DontRequireReceiver);
		}

		private static PurchaseData FindOwned(string json)
		{
			var data = JsonConvert.DeserializeObject<PurchaseData>(json);
			return data == null ? null : Owned.Find(p => p.purchaseId == data.purchaseId);
		}

		public static void connectService(string base64EncodedPublicKey)
		{
			Connected = true;
			Answer("ServiceConnectionListener", "onConnected");
		}

		public static void isBillingSupported()
		{
			Answer("BillingSupportedListener", Connected ? "onSuccess" : "onError: service not connected");
		}

		public static void getPurchases()
		{
			foreach (PurchaseData p in Owned.ToArray()) Answer("PurchaseSuccessListener", p.ToString());
		}

		public static void getProductDetails(string[] products, string productType)
		{
			Answer("QueryProductsErrorListener", "onError: no product " + string.Join(",", products));
		}

		public static void buyProduct(string productId, string productType, string devPayload)
		{
			if (!Connected || !QuasaRiaDK.TestAnswerPaid)
			{
				Answer("PurchaseIntentErrorListener", "onError: RESULT_USER_CANCELED");
				return;
			}
			var data = new PurchaseData
			{
				orderId = Guid.NewGuid().ToString("N"),
				packageName = Application.identifier,
				productId = productId,
				purchaseTime = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(),
				purchaseId = Guid.NewGuid().ToString("N"),
				developerPayload = devPayload,
				recurringState = productType == "auto" ? 0 : -1
			};
			Owned.Add(data);
			Answer("PurchaseIntentSuccessListener", data.ToString());
		}

		public static void consume(string purchaseJson)
		{
			PurchaseData owned = FindOwned(purchaseJson);
			if (owned == null)
			{
				Answer("ConsumeErrorListener", "onError: RESULT_ITEM_NOT_OWNED");
				return;
			}
			Owned.Remove(owned);
			Answer("ConsumeSuccessListener", owned.ToString());
		}

		/// <summary>Cancels ("cancel") or restarts ("reactivate") an owned auto item.</summary>
		public static void manageRecurringAuto(string purchaseJson, string command)
		{
			PurchaseData owned = FindOwned(purchaseJson);
			if (owned == null || owned.recurringState < 0 || (command != "cancel" && command != "reactivate"))
			{
				Answer("ManageRecurringErrorListener", "onError: RESULT_ITEM_NOT_OWNED");
				return;
			}
			owned.recurringState = command == "cancel" ? 1 : 0;
			Answer("ManageRecurringSuccessListener", owned.ToString());
		}

		public static void login()
		{
			Answer("LoginIntentListener", "onSuccess");
		}

		public static void destroy()
		{
			Connected = false;
		}
	}
}
