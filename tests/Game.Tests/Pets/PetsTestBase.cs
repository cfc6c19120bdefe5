// The pet screens' tests: each logs in (the seed's account) to the main scene, whose profile load brings the
// pet setting and the player's pets, and opens the pages as a player does: the bottom tabs, the team tab's
// buttons, the pets' icons and the pages' buttons, tapped through the host's device.
using System;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

public abstract class PetsTestBase : MainTestBase
{
	protected PetsTestBase(LoginHost host) : base(host) { }

	protected JObject SeedUser { get { return (JObject)Server.State["users"][0]; } }
	protected static PlayerData Me { get { return MainGameController.RunningGame.playerInfo; } }

	/// <summary>Logs in with the seed's account holding these gems and coins to the main scene (the profile load brings the pets).</summary>
	protected void EnterWithPets(int gems = 0, int coins = 0)
	{
		lock (Server.Lock)
		{
			SeedUser["gems"] = gems;
			SeedUser["coin"] = coins;
		}
		EnterMain();
	}

	/// <summary>Waits for the page T on screen, done changing.</summary>
	protected static T Page<T>() where T : PageControllerBase
	{
		Until(() => Pm._currentDisplayConetentLayer is T && !Pm.isChanging && !APIRequester.Instance.isCalling);
		return (T)Pm._currentDisplayConetentLayer;
	}

	/// <summary>The team tab, then its button to a pet list or the team editor: the page it opens.</summary>
	protected static T FromTeamTab<T>(string button) where T : PageControllerBase
	{
		Tap("TeamTab");
		Page<CharacterMenuControllerPage>();
		Tap(button);
		return Page<T>();
	}

	/// <summary>The detail of the pet, tapped in the summoned pets' list.</summary>
	protected static PetDetailPage_v2 Detail(string petId)
	{
		FromTeamTab<CharacterBackpackPage>("SummonButton");
		Until(() => Shown("PetIcon_" + petId));
		Tap("PetIcon_" + petId);
		return Page<PetDetailPage_v2>();
	}

	/// <summary>
	/// The spirit recycle page, as the way-to-get popup of the seed's maxed pet 1048 leads to it; the popup is
	/// closed over it.
	/// </summary>
	protected static SpiritRecyclePage OpenRecycle()
	{
		Detail("1048");
		Tap("btn_getWay");
		Tap("[Z]");
		SpiritRecyclePage page = Page<SpiritRecyclePage>();
		Tap("PetRedirectPopup/closeButton");
		Assert.Same(page, Pm._currentDisplayConetentLayer);
		return page;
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
		Tap("UIAlert/okButton");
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

	protected JToken ServerPet(string serial)
	{
		lock (Server.Lock)
			foreach (JToken p in SeedUser["pets"]) if ((string)p["serial"] == serial) return p.DeepClone();
		return null;
	}
}
