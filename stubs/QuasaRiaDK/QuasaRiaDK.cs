// Stand-in for the QuasaRiaDK publisher SDK: sign-in (guest, Google Games, Facebook), store
// billing, Adjust events, achievements, FAQ and Facebook game requests.
// Sign-in uses local ids kept in a file in Application.persistentDataPath. Billing has no store:
// every purchase is refused (sent back to the "QuasaRiaPay" object as PurchaseError, the way the
// store reports a cancelled purchase) unless a test sets TestAnswerPaid; then the store's paid notice goes to the
// game's server (PaidNotice) before the purchase is answered. Analytics go to the log.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;

public class QuasaRiaDK : MonoBehaviour
{
	/// <summary>Billing answers paid only while this is true. Only a test's own code sets it.</summary>
	public static bool TestAnswerPaid = false;

	/// <summary>
	/// The store's notice to the game's server that it was paid for an order (the order's id), as the store tells
	/// the game's server of each paid purchase. Sent only when billing answers paid.
	/// </summary>
	public static event Action<string> PaidNotice;

	public const string eventToken_RegisterCharacter = "register_character";
	public const string eventToken_GameLoading = "game_loading";
	public const string achievement_PayFirst = "pay_first";

	public class Product
	{
		public string productId;
		public string price;
	}

	/// <summary>Store products by id, as the store reported them (the stand-in store has none).</summary>
	public Dictionary<string, Product> ProductDict = new Dictionary<string, Product>();

	// Account of the current sign-in: username and uid used for the game login.
	public string r2Name = string.Empty;
	public string r2uid = string.Empty;
	// Server-side login signature; this SDK has no signing server, so the game signs itself.
	public string sign = string.Empty;
	public string timestamp = string.Empty;

	/// <summary>Facebook game requests sent, one line each ("message|to").</summary>
	public readonly List<string> SentGameRequests = new List<string>();

	private class SavedState
	{
		public string uid;				// account signed in; empty when signed out
		public string googleAccount;	// account bound to this device's Google Games identity
		public string facebookAccount;	// account bound to this device's Facebook identity
		public bool googleGamesSignedIn;
		public bool facebookSignedIn;
	}

	private SavedState saved;

	private SavedState state
	{
		get
		{
			if (saved == null) Load();
			return saved;
		}
	}

	private static QuasaRiaDK _instance;

	/// <summary>The SDK object, created (and kept across scene loads) on first use.</summary>
	public static QuasaRiaDK instance
	{
		get
		{
			if (_instance == null)
			{
				var go = new GameObject("QuasaRiaDK");
				DontDestroyOnLoad(go);
				_instance = go.AddComponent<QuasaRiaDK>();
			}
			return _instance;
		}
	}

	void Awake()
	{
		if (_instance == null) _instance = this;
		Load();
	}

	void OnDestroy()
	{
		if (_instance == this) _instance = null;
	}

	public bool isGuest { get { return !string.IsNullOrEmpty(state.uid) && !isBindGoogle && !isBindFacebook; } }
	public bool isBindGoogle { get { return !string.IsNullOrEmpty(state.uid) && state.uid == state.googleAccount; } }
	public bool isBindFacebook { get { return !string.IsNullOrEmpty(state.uid) && state.uid == state.facebookAccount; } }
	public bool isBindGameCenter { get { return false; } }

	// ----- saved state -----

	private static string StatePath { get { return Path.Combine(Application.persistentDataPath, "QuasaRiaDK.json"); } }

	private void Load()
	{
		saved = File.Exists(StatePath) ? JsonConvert.DeserializeObject<SavedState>(File.ReadAllText(StatePath)) : null;
		if (saved == null) saved = new SavedState();
		r2uid = saved.uid ?? string.Empty;
		r2Name = AccountName(r2uid);
	}

	private void Save()
	{
		Directory.CreateDirectory(Path.GetDirectoryName(StatePath));
		File.WriteAllText(StatePath, JsonConvert.SerializeObject(saved));
	}

	private void SetAccount(string uid)
	{
		state.uid = uid;
		r2uid = uid;
		r2Name = AccountName(uid);
		Save();
	}

	private static string AccountName(string uid)
	{
		return string.IsNullOrEmpty(uid) ? string.Empty : "r2_" + uid.Substring(0, Math.Min(12, uid.Length));
	}

	private static string NewId() { return Guid.NewGuid().ToString("N"); }

	// ----- sign-in -----

	/// <summary>Answers whether a signed-in account is remembered on this device.</summary>
	public void CheckTokenExists(Action<bool> callback)
	{
		callback(!string.IsNullOrEmpty(state.uid));
	}

	/// <summary>Signs in again with the remembered account; "1" on success, "0" when there is none.</summary>
	public void LoginWithToken(Action<string> callback)
	{
		Load();
		callback(string.IsNullOrEmpty(state.uid) ? "0" : "1");
	}

	/// <summary>Creates a new guest account and signs in with it.</summary>
	public void loginWithNewR2Account(Action<string> callback)
	{
		SetAccount(NewId());
		Debug.Log("QuasaRiaDK: guest sign-in " + r2Name);
		callback("1");
	}

	/// <summary>Signs in with the account bound to Facebook (a new one the first time).</summary>
	public void BindUidFaceBookLogin(Action<string> callback)
	{
		if (string.IsNullOrEmpty(state.facebookAccount)) state.facebookAccount = NewId();
		state.facebookSignedIn = true;
		SetAccount(state.facebookAccount);
		Debug.Log("QuasaRiaDK: Facebook sign-in " + r2Name);
		callback("1");
	}

	/// <summary>Signs in with the account bound to Google Games (a new one the first time).</summary>
	public void loginWithGoogleGamesUid(Action<string> callback)
	{
		if (string.IsNullOrEmpty(state.googleAccount)) state.googleAccount = NewId();
		state.googleGamesSignedIn = true;
		SetAccount(state.googleAccount);
		Debug.Log("QuasaRiaDK: Google Games sign-in " + r2Name);
		callback("1");
	}

	/// <summary>"1" when signed in to Google Games on this device, "0" when not.</summary>
	public void IsPlayerLoggedInWithGoogleGames(Action<string> callback)
	{
		callback(state.googleGamesSignedIn ? "1" : "0");
	}

	/// <summary>Signs in to Google Games (the play services, not the game account).</summary>
	public void GoogleGamesLoginNoPlus(Action<string> callback)
	{
		state.googleGamesSignedIn = true;
		Save();
		callback("1");
	}

	public void GoogleGamesSignOut(Action<string> callback)
	{
		state.googleGamesSignedIn = false;
		Save();
		callback("1");
	}

	/// <summary>Signs the account out; the next start shows the sign-in buttons.</summary>
	public void Logout(Action<string> callback)
	{
		SetAccount(string.Empty);
		Debug.Log("QuasaRiaDK: signed out");
		callback("1");
	}

	public void FacebookLogout(Action<string> callback)
	{
		state.facebookSignedIn = false;
		Save();
		callback("1");
	}

	/// <summary>Binds the signed-in guest account to Google Games.</summary>
	public void BindGoogleGames(bool silent, Action<string> callback)
	{
		if (isGuest)
		{
			state.googleAccount = state.uid;
			state.googleGamesSignedIn = true;
			Save();
		}
		callback(isBindGoogle ? "1" : "0");
	}

	/// <summary>Binds the signed-in guest account to Facebook.</summary>
	public void BindFacebook(Action<string> callback)
	{
		if (isGuest)
		{
			state.facebookAccount = state.uid;
			state.facebookSignedIn = true;
			Save();
		}
		callback(isBindFacebook ? "1" : "0");
	}

	/// <summary>Sends a Facebook game request; only a Facebook session can send it, and only then is the callback called.</summary>
	public void FacebookDoGameRequest(string message, string to, Action<string> callback)
	{
		if (!state.facebookSignedIn)
		{
			Debug.Log("QuasaRiaDK: Facebook game request not sent (no Facebook session)");
			return;
		}
		SentGameRequests.Add(message + "|" + to);
		Debug.Log("QuasaRiaDK: Facebook game request sent: " + message);
		callback("1");
	}

	public void ShowFAQs(string playerName, string level, string server)
	{
		Debug.Log("QuasaRiaDK: FAQ opened for " + playerName + " (level " + level + ", server " + server + ")");
	}

	// ----- billing -----

	/// <summary>Asks the store for product details; the stand-in store knows no products.</summary>
	public void GetProducts(List<string> productIds, Action<string> callback)
	{
		Debug.Log("QuasaRiaDK: products asked " + string.Join(",", productIds) + "; store has none");
		callback("[]");
	}

	/// <summary>
	/// Buys a product and tracks it with Adjust. The store answers the "QuasaRiaPay" object:
	/// PurchaseError (cancelled) unless TestAnswerPaid, then purchaseCallback with "productId,order".
	/// </summary>
	public void IabPayExternalTrack(string productId, string serverId, string uid, string mobileTrans, string adjustTrackToken, double price)
	{
		GameObject receiver = GameObject.Find("QuasaRiaPay");
		if (TestAnswerPaid)
		{
			Debug.Log("QuasaRiaDK: purchase " + productId + " paid (order " + mobileTrans + ")");
			Debug.Log("Adjust revenue event " + adjustTrackToken + ": " + price + " USD, order " + mobileTrans);
			if (PaidNotice != null) PaidNotice(mobileTrans);
			if (receiver != null) receiver.SendMessage("purchaseCallback", productId + "," + mobileTrans, SendMessageOptions.DontRequireReceiver);
		}
		else
		{
			Debug.Log("QuasaRiaDK: purchase " + productId + " cancelled (order " + mobileTrans + ")");
			if (receiver != null) receiver.SendMessage("PurchaseError", "cancelled", SendMessageOptions.DontRequireReceiver);
		}
	}

	// ----- analytics -----

	public void AddAdjustEvent(string eventToken)
	{
		Debug.Log("Adjust event " + eventToken);
	}

	public void ReportInvitation(string serverPrefix, string userId, string playerName)
	{
		Debug.Log("QuasaRiaDK: invitation report " + serverPrefix + " " + userId + " " + playerName);
	}

	public void UnlockAchievement(string achievementId)
	{
		Debug.Log("QuasaRiaDK: achievement unlocked " + achievementId);
	}
}
