// Stand-in for ONE store IAP's PurchaseData and ProductDetail: a purchase receipt and a
// product's details, as plain serializable fields.
using System;
using Newtonsoft.Json;

namespace OneStore
{
	[Serializable]
	public class PurchaseData
	{
		public string orderId;
		public string packageName;
		public string productId;
		public long purchaseTime;
		public string purchaseId;
		public string developerPayload;
		/// <summary>Auto (subscription) items: 0 recurring, 1 cancelled. -1 for one-off items.</summary>
		public int recurringState;

		public override string ToString() { return JsonConvert.SerializeObject(this); }
	}

	[Serializable]
	public class ProductDetail
	{
		public string productId;
		public string type;
		public string price;
		public string title;
	}
}
