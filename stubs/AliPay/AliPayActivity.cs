// Stand-in for the Android AliPay bridge activity that src/AliPay.cs calls through
// AndroidJavaClass(...).CallStatic("PayCall", ...). There is no wallet: it answers the "AliPay"
// object the way the bridge does (by message): PurchaseError with AliPay's "user cancelled"
// code, or, only while a test has set QuasaRiaDK.TestAnswerPaid, purchaseCallback with the
// wallet's result as a query string holding out_trade_no.
using System;
using UnityEngine;

namespace AliPayBridge
{
	public static class AliPayActivity
	{
		public static void PayCall(string uid, string isPack, string packId, string name, string desc, string price, string time)
		{
			GameObject receiver = GameObject.Find("AliPay");
			string outTradeNo = uid + "-" + isPack + "-" + packId + "-" + time;
			if (QuasaRiaDK.TestAnswerPaid)
			{
				Debug.Log("AliPay: " + name + " paid " + price + " CNY (order " + outTradeNo + ")");
				string result = "out_trade_no=" + Uri.EscapeDataString(outTradeNo)
					+ "&trade_no=" + Guid.NewGuid().ToString("N") + "&total_amount=" + price;
				if (receiver != null) receiver.SendMessage("purchaseCallback", result, SendMessageOptions.DontRequireReceiver);
			}
			else
			{
				Debug.Log("AliPay: " + name + " cancelled (order " + outTradeNo + ")");
				if (receiver != null) receiver.SendMessage("PurchaseError", "6001", SendMessageOptions.DontRequireReceiver);
			}
		}
	}
}
