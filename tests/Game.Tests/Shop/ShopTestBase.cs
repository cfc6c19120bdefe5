// The shop's tests: each logs in to the main scene as the example builds it and reaches the shop's pages as a
// player does, through the device (the shop tab, the hub's buttons and banners, the main page's openers); the
// billing stand-in answers unpaid unless a test has it answer paid.
using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;

public abstract class ShopTestBase : MainTestBase, IDisposable
{
	// the seed's player starts these jobs with no gems (their counts are read from 0)
	protected ShopTestBase(LoginHost host) : base(host) { lock (Server.Lock) Server.State["users"][0]["gems"] = 0; }

	/// <summary>Billing answers unpaid again after each test.</summary>
	public new void Dispose()
	{
		QuasaRiaDK.TestAnswerPaid = false;
		base.Dispose();
	}

	protected JObject User { get { return (JObject)Server.State["users"].First(u => (string)u["user_id"] == "1001"); } }

	protected int ServerGems { get { lock (Server.Lock) return (int?)User["gems"] ?? 0; } }

	protected static PlayerData Me { get { return MainGameController.RunningGame.playerInfo; } }

	/// <summary>Changes the seed user on the server before the login reads it.</summary>
	protected void OnServer(Action<JObject> change)
	{
		lock (Server.Lock) change(User);
	}

	protected JArray Orders { get { lock (Server.Lock) return (JArray)(Server.State["orders"] ?? new JArray()).DeepClone(); } }

	/// <summary>Logs in and taps the shop tab: the hub with its package banners.</summary>
	protected ShopController OpenShop()
	{
		EnterMain();
		Tap("ShopTab");
		ShopController shop = Msc.pageShop.GetComponent<ShopController>();
		Until(() => Pm._currentDisplayConetentLayer == shop && !Pm.isChanging && shop.carouselSlide.cells.Count > 0);
		return shop;
	}

	/// <summary>The popup of that type open on top (the newest).</summary>
	protected static T Popup<T>() where T : Component
	{
		return Engine.Roots().SelectMany(r => r.GetComponentsInChildren<T>()).LastOrDefault();
	}

	/// <summary>The alert's text, then a tap on its OK button.</summary>
	protected static string Ok()
	{
		Until(() => Utility.lastAlert != null);
		string text = Utility.lastAlert.messageLabel.text;
		Tap("okButton");
		return text;
	}

	/// <summary>The text of the newest notice (PopupAlert) on screen.</summary>
	protected static string Notice { get { PopupAlert a = Popup<PopupAlert>(); return a != null ? a.label.text : null; } }
}
