// The pet screens' tests: each logs in (the seed's account) to the main scene, loads the pet setting and
// the player's pets, and opens the page through the page manager (PagesManager.PushNewNavPageLayer) as the
// main scene's tabs do; the main scene's own tab handlers join with MainSceneController.
using System;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

public abstract class PetsTestBase : LoginTestBase
{
	protected PetsTestBase(LoginHost host) : base(host)
	{
		Utility.lastAlert = null;
	}

	protected JObject SeedUser { get { return (JObject)Server.State["users"][0]; } }
	protected static PlayerData Me { get { return MainGameController.RunningGame.playerInfo; } }
	protected static PagesManager Pm { get { return MainGameController.RunningGame.pageManager; } }

	/// <summary>Logs in with the seed's account holding these gems, and loads the pets as the main scene does.</summary>
	protected void EnterWithPets(int gems = 0)
	{
		lock (Server.Lock) SeedUser["gems"] = gems;
		FormToQuickLogin();
		EnterGame();
		if (MainSceneController.Instance == null) Engine.CreateObject("MainSceneController", typeof(MainSceneController));
		if (NavBar.shardedNavBar == null)
		{
			// the title bar's buttons hold their label and button as the scene's would
			Engine.CreateObject("NavBar", typeof(NavBar));
			NavTitleBar bar = NavBar.shardedNavBar.navTitleBar;
			foreach (NavTitleButton b in new[] { bar.leftBtn, bar.rightBtn, bar.sortBtn })
			{
				if (b.btnLabel == null) b.btnLabel = b.gameObject.AddComponent<UILabel>();
				if (b.button == null) b.button = b.gameObject.AddComponent<UIButton>();
			}
		}
		if (Pm == null) Engine.CreateObject("PagesManager", typeof(PagesManager));
		bool loaded = false;
		MainGameController.GetPetSetting(() => MainGameController.GetUserPetData(() => loaded = true));
		Until(() => loaded);
	}

	/// <summary>Opens the page T made as the scene's prefab would be (its references placeholders).</summary>
	protected T Open<T>(Action<T> setup = null) where T : PageControllerBase
	{
		T page = Engine.CreateObject(typeof(T).Name, typeof(T)).GetComponent<T>();
		if (setup != null) setup(page);
		Pm.PushNewNavPageLayer(page);
		Until(() => Pm._currentDisplayConetentLayer == page && !Pm._touchBlocker.activeInHierarchy);
		return page;
	}

	/// <summary>The active component of that type on screen (null when none).</summary>
	protected static T Find<T>() where T : Component
	{
		foreach (GameObject root in Engine.Roots())
			foreach (T c in root.GetComponentsInChildren<T>())
				return c;
		return null;
	}

	protected static void Idle()
	{
		Until(() => !APIRequester.Instance.isCalling);
		Engine.Step();
	}

	/// <summary>Confirms the alert on screen.</summary>
	protected static void Confirm()
	{
		Assert.NotNull(Utility.lastAlert);
		Utility.lastAlert.okButton.SendMessage("OnClick");
		Idle();
	}

	protected int ServerItem(string id)
	{
		lock (Server.Lock)
		{
			foreach (JToken i in SeedUser["items"]) if ((string)i["item_id"] == id) return (int)i["count"];
			return 0;
		}
	}

	protected void SetServerItem(string id, int count)
	{
		lock (Server.Lock)
		{
			foreach (JToken i in SeedUser["items"]) if ((string)i["item_id"] == id) { i["count"] = count; return; }
			((JArray)SeedUser["items"]).Add(new JObject { ["item_id"] = int.Parse(id), ["count"] = count });
		}
	}
}
