// The PvP tests' start: the seed's player (level 12, 2000 gems, three pets) logged in to the main scene as the
// host builds it; a job opens from the main page's PvP button and the mode selection's buttons, through the device.
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

public abstract class PvpTestBase : MainTestBase
{
	protected PvpTestBase(LoginHost host) : base(host)
	{
		// the managers are the game's singletons: a new login starts them anew
		foreach (System.Type t in new[] { typeof(PVPTowerManager), typeof(DeathMatchManager) })
			t.GetField("_instance", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).SetValue(null, null);
	}

	protected JObject User { get { return (JObject)Server.State["users"][0]; } }

	protected static PlayerData Me { get { return MainGameController.RunningGame.playerInfo; } }

	protected static PageControllerBase Top { get { return Pm._currentDisplayConetentLayer; } }

	/// <summary>Logs the seed's player in (at the level and with the gems given) and stands on the main page.</summary>
	protected void LoggedIn(int level = 12, int gems = 2000)
	{
		lock (Server.Lock)
		{
			User["level"] = level;
			User["gems"] = gems;
		}
		EnterMain();
	}

	/// <summary>The main page's PvP button, then a mode's button on the mode selection.</summary>
	protected static void Mode(string button)
	{
		Tap("PVPButton");
		Tap(button);
		Settle();
	}

	/// <summary>Runs frames until the page manager is done changing pages and no call is on its way.</summary>
	protected static void Settle()
	{
		Engine.Step();
		Until(() => (Pm == null || !Pm.isChanging) && !APIRequester.Instance.isCalling);
		Engine.Step();
	}

	protected static T TopAs<T>() where T : PageControllerBase
	{
		Settle();
		T page = Top as T;
		Assert.True(page != null, "on top: " + (Top == null ? "nothing" : Top.GetType().Name));
		return page;
	}

	/// <summary>The alert on screen (its message), then taps its OK (or cancel).</summary>
	protected static string ConfirmAlert(bool ok = true)
	{
		Until(() => Utility.lastAlert != null);
		string message = Utility.lastAlert.messageLabel.text;
		Tap(ok ? "okButton" : "cancelButton");
		Settle();
		return message;
	}

	/// <summary>Taps the purchase dialog's plus that many times, then its confirm.</summary>
	protected static void Buy(int more = 0)
	{
		Until(() => Shown<MultiPurchasePopup>().Length > 0);
		for (int i = 0; i < more; i++) Tap("MultiPurchasePopup/plusButton");
		Tap("MultiPurchasePopup/confirmButton");
		Settle();
	}

	/// <summary>A tap on that part (found by its path).</summary>
	protected static void TapOn(Component part)
	{
		string path = part.name;
		for (Transform t = part.transform.parent; t != null; t = t.parent) path = t.name + "/" + path;
		Tap(path);
	}

	protected int ServerGems { get { lock (Server.Lock) return (int)User["gems"]; } }

	/// <summary>The text of the newest short message on screen.</summary>
	protected static string LastPopupAlert()
	{
		PopupAlert alert = Engine.Roots().SelectMany(r => r.GetComponentsInChildren<PopupAlert>()).LastOrDefault();
		return alert == null ? null : alert.label.text;
	}

	protected static T[] Shown<T>() where T : Component
	{
		return Engine.Roots().SelectMany(r => r.GetComponentsInChildren<T>()).Where(c => c.gameObject.activeInHierarchy).ToArray();
	}

	protected static T Popup<T>() where T : Component
	{
		Settle();
		T popup = Shown<T>().LastOrDefault();
		Assert.True(popup != null, "no " + typeof(T).Name);
		return popup;
	}
}
