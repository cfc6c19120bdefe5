// The pet screens' tests: each logs in (the seed's account) to the main scene, whose profile load brings the
// pet setting and the player's pets, and opens the page through the page manager (PagesManager.PushNewNavPageLayer)
// as the main scene's tabs do.
using System;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

public abstract class PetsTestBase : MainTestBase
{
	protected PetsTestBase(LoginHost host) : base(host) { }

	protected JObject SeedUser { get { return (JObject)Server.State["users"][0]; } }
	protected static PlayerData Me { get { return MainGameController.RunningGame.playerInfo; } }

	/// <summary>Logs in with the seed's account holding these gems to the main scene (the profile load brings the pets).</summary>
	protected void EnterWithPets(int gems = 0)
	{
		lock (Server.Lock) SeedUser["gems"] = gems;
		EnterMain();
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
		// a frame first: a closed popup's delegate runs at the end of its frame
		Engine.Step();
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
