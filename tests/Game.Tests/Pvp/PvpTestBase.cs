// The PvP tests' start: the seed's player logged in (level 12, 2000 gems, five pets) on the main scene, with the
// page manager and nav bar the main scene holds, and the PvP prefabs set up as the host has them.
using System.Linq;
using Newtonsoft.Json.Linq;
using SimpleJSON;
using UnityEngine;
using Xunit;

public abstract class PvpTestBase : LoginTestBase
{
	protected PvpTestBase(LoginHost host) : base(host)
	{
		// the managers are the game's singletons: a new login starts them anew
		foreach (System.Type t in new[] { typeof(PVPTowerManager), typeof(DeathMatchManager) })
			t.GetField("_instance", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).SetValue(null, null);
	}

	protected JObject User { get { return (JObject)Server.State["users"][0]; } }

	protected static PlayerData Me { get { return MainGameController.RunningGame.playerInfo; } }

	protected static PagesManager Pages { get { return MainGameController.RunningGame.pageManager; } }

	protected static PageControllerBase Top { get { return Pages._currentDisplayConetentLayer; } }

	/// <summary>Logs the seed's player in (with more pets and gems on the server) and stands on the main scene.</summary>
	protected void LoggedIn(int level = 12)
	{
		lock (Server.Lock)
		{
			User["level"] = level;
			User["gems"] = 2000;
			JArray pets = (JArray)User["pets"];
			for (int s = 4; s <= 6; s++)
				pets.Add(new JObject { ["serial"] = s, ["pet_id"] = 1040 + s, ["level"] = 6 + s, ["star_id"] = 1, ["quality"] = 1, ["property"] = 1, ["rarity"] = 2 });
		}
		FormToQuickLogin();
		EnterGame();
		foreach (JToken p in User["pets"])
			if (!Me.PetList.ContainsKey((string)p["serial"]))
				Me.PetList[(string)p["serial"]] = new GameEngine_Pet.PetSerializedData_v2(JSON.Parse(p.ToString()));
		if (Pages == null)
		{
			PagesManager pm = Engine.CreateObject("PagesManager", typeof(PagesManager)).GetComponent<PagesManager>();
			pm.pageStore = new GameObject("PageStore").transform;
			pm.pageStore.gameObject.SetActive(false);
		}
		if (NavBar.shardedNavBar == null)
		{
			NavBar nav = Engine.CreateObject("NavBar", typeof(NavBar)).GetComponent<NavBar>();
			foreach (NavTitleButton b in new[] { nav.navTitleBar.leftBtn, nav.navTitleBar.rightBtn, nav.navTitleBar.sortBtn })
			{
				if (b.btnLabel == null) b.btnLabel = b.gameObject.AddComponent<UILabel>();
				if (b.button == null) b.button = b.gameObject.AddComponent<UIButton>();
			}
		}
		if (MainPageController.instance == null) Engine.Create<MainPageController>();
		PvpScenes.Wire(MainPageController.instance);
		Me.GemsAmount = 2000;
	}

	/// <summary>Runs frames until the page manager is done changing pages and no call is on its way.</summary>
	protected static void Settle()
	{
		Engine.Step();
		Until(() => !Pages.isChanging && !APIRequester.Instance.isCalling);
		Engine.Step();
	}

	protected static T TopAs<T>() where T : PageControllerBase
	{
		Settle();
		T page = Top as T;
		Assert.True(page != null, "on top: " + (Top == null ? "nothing" : Top.GetType().Name));
		return page;
	}

	/// <summary>The alert on screen (its message), then taps its OK.</summary>
	protected static string ConfirmAlert(bool ok = true)
	{
		Until(() => Utility.lastAlert != null);
		UIAlert alert = Utility.lastAlert;
		string message = alert.messageLabel.text;
		(ok ? alert.okButton : alert.cancelButton).SendMessage("OnClick");
		Settle();
		return message;
	}

	protected int ServerGems { get { lock (Server.Lock) return (int)User["gems"]; } }

	/// <summary>The text of the newest short message on screen.</summary>
	protected static string LastPopupAlert()
	{
		PopupAlert alert = Engine.Roots().SelectMany(r => r.GetComponentsInChildren<PopupAlert>()).LastOrDefault();
		return alert == null ? null : alert.label.text;
	}

	protected static T Popup<T>() where T : Component
	{
		Settle();
		T popup = Engine.Roots().SelectMany(r => r.GetComponentsInChildren<T>()).LastOrDefault(c => c.gameObject.activeInHierarchy);
		Assert.True(popup != null, "no " + typeof(T).Name);
		return popup;
	}
}
