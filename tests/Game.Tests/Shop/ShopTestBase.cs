// The shop's tests start logged in on the main scene (through the login, with the seed's account) and open
// the shop's pages as the main scene does: pushed on its page manager, under its nav bar.
using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;

public abstract class ShopTestBase : LoginTestBase, IDisposable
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

	/// <summary>Logs in with the seed's account and waits on the main scene for the shop's settings.</summary>
	protected void LogIn()
	{
		FormToQuickLogin();
		EnterGame();
		Until(() => ServerSettingManager.SharedManager.dict_MallItemSetting.Count > 0);
		if (MainGameController.RunningGame.pageManager == null)
		{
			PagesManager pm = Engine.Create<PagesManager>();
			pm.pageStore = new GameObject("PageStore").transform;
		}
		if (NavBar.shardedNavBar == null)
		{
			NavTitleBar title = Engine.Create<NavBar>().navTitleBar;
			title.rightBtn = Engine.Create<NavTitleButton>();
			title.sortBtn = Engine.Create<NavTitleButton>();
		}
		if (MainSceneController.Instance == null) Engine.Create<MainSceneController>();
		if (MainPageController.instance == null) Engine.Create<MainPageController>();
	}

	protected static PagesManager Pages { get { return MainGameController.RunningGame.pageManager; } }

	/// <summary>Pushes a page made as the scene makes it and waits until it has appeared.</summary>
	protected static T Open<T>(Action<T> setup = null) where T : PageControllerBase
	{
		T page = Engine.Create<T>();
		if (setup != null) setup(page);
		Pages.PushNewNavPageLayer(page, null, false);
		Until(() => !Pages.isChanging);
		return page;
	}

	/// <summary>The shop hub, with a subscription banner in its first slot and none in its second.</summary>
	protected ShopController OpenShop()
	{
		return Open<ShopController>(shop =>
		{
			shop.subscribeBanner = new[] { Banner("Slot1"), Banner("Slot2") };
			shop.gemShop.shopCellGroup.scrollModule = Engine.Create<UIScrollModule>();
			// set while a package's detail is open only
			shop.packagePopup.gameObject.SetActive(false);
			UnityEngine.Object.Destroy(shop.packagePopup.gameObject);
			shop.packagePopup = null;
		});
	}

	static SubscribeBanner Banner(string slot)
	{
		SubscribeBanner b = Engine.Create<SubscribeBanner>(slot + "Banner");
		b.transform.SetParent(new GameObject(slot).transform, false);
		return b;
	}

	/// <summary>The popup of that type open on top (the newest).</summary>
	protected static T Popup<T>() where T : PopupPageContainer
	{
		return Pages.popUpPageList.OfType<T>().LastOrDefault();
	}

	/// <summary>A cell of a shop list showing the data, its taps going to the page's handler.</summary>
	protected static ShopItemCell Cell(ShopItemData data, ShopItemCell.OnClickCallBack onClick)
	{
		ShopItemCell cell = Engine.Create<ShopItemCell>();
		cell.SetData(data);
		cell.onClickCallBack = onClick;
		return cell;
	}

	protected JArray Orders { get { lock (Server.Lock) return (JArray)(Server.State["orders"] ?? new JArray()).DeepClone(); } }

	protected static void Ok() { Utility.lastAlert.okButton.SendMessage("OnClick"); Engine.Step(); }
}
