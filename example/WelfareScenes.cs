// The host's welfare prefabs (prefab files are not rebuilt): each is the placeholder prefab of its path, set up
// as the prefab has it. The welfare page ("Prefabs/Pages UI/Welfare/WelfarePage", the path the event banners load
// it by): its sub-pages under it in the bar's order (first week, growing pack, daily top-up, item exchange, double
// exp), each pointing at the page; the time labels under their group; the lists' cell prefabs; the growing pack's
// buy button and its two tabs (in the buyers' tab group, hidden until the buyers' count comes); the daily
// top-up's five reward boxes, two target rows and its claim button; the catalog bar (its view, grid and arrows)
// and its button prefab, each wired to the page's handler (a tap steps the bar a slot; the sub-page of the slot
// it rests on shows). The seven-day
// mission page: its seven day buttons (named 0..6, as SelectDay reads them, each selecting its day) with their
// labels, masks and notices, the next/previous day and final reward buttons, the quest grid's one column, the
// progress bar's seven parts, the quest cell prefab and its claim popup. The main page's banner carousel: the wrap
// with its centring inside the scroll view, the banner (a tap opens its event's page) and dot prefabs; the main
// page's seven-day mission, carnival and online reward buttons. The wheel's page with its spin buttons, and the
// wheel shop's page with its list of packs. A prefab's button runs the handler of the part that holds it, in each
// copy its own (Wire).
using System;
using UnityEngine;

public static class WelfareScenes
{
	public const string WelfarePagePath = "Prefabs/Pages UI/Welfare/WelfarePage";
	public const string SevenDayPagePath = "Prefabs/Pages UI/Welfare/SevenDayMissionPage";

	/// <summary>The welfare page's prefab, set up on first use.</summary>
	public static GameObject WelfarePage()
	{
		GameObject prefab = Resources.Load<GameObject>(WelfarePagePath);
		WelfarePage page = prefab.GetComponent<WelfarePage>();
		if (page.catalogs.Count > 0) return prefab;

		page.prefabCatalogBtn = Asset("CatalogBtn");
		page.prefabCatalogBtn.GetComponent<WelfareCatalog>().noticeIcon.SetActive(false);
		// the catalog bar: its view with the grid of buttons (its wrap, a slot as wide as the page steps it) and arrows
		page.catalogView.transform.SetParent(page.bottom.transform, false);
		GameObject grid = new GameObject("catalogGrid");
		grid.transform.SetParent(page.catalogView.transform, false);
		Scenes.Set(page, "catalogGrid", grid.transform);
		Scenes.Set(page, "catalogWrap", grid.AddComponent<UIWrapContent>());
		page.catalogWrap.itemSize = 200;
		page.scrollAmount = 200f;
		Scenes.OnTap<WelfarePage>(page.prefabCatalogBtn.transform, p => p.OnClickCatalog(UIButton.current.gameObject));
		Scenes.OnTap<WelfarePage>(Scenes.Button(page.bottom.gameObject, "CatLeftButton"), p => p.OnClickCatLeft());
		Scenes.OnTap<WelfarePage>(Scenes.Button(page.bottom.gameObject, "CatRightButton"), p => p.OnClickCatRight());
		Transform timeGroup = Asset("TimeGroup").transform;
		timeGroup.SetParent(prefab.transform, false);
		page.timeSlotLabel.transform.SetParent(timeGroup, false);
		page.timeLeftLabel.transform.SetParent(timeGroup, false);

		Welfare_FirstWeek week = Sub<Welfare_FirstWeek>(page);
		Cells(week.scrollModule, "SignRewardCell");
		page.catalogs.Add(week);
		Welfare_GrowingPack pack = Sub<Welfare_GrowingPack>(page);
		Cells(pack.scrollModule, "LevelRewardCell");
		Cells(pack.ServerBounesScrollModule, "ServerBonusCell");
		Scenes.OnTap<Welfare_GrowingPack>(pack.buyButton, p => p.OnClick_BuyPack());
		// the pack buyers' tab and the pack's, shown once the buyers' count has come
		pack.ServerBounesBtnGroup.gameObject.SetActive(false);
		pack.ShowGrowingPackBtn.transform.SetParent(pack.ServerBounesBtnGroup.transform, false);
		pack.ShowServerBounesBtn.transform.SetParent(pack.ServerBounesBtnGroup.transform, false);
		Scenes.OnTap<Welfare_GrowingPack>(pack.ShowGrowingPackBtn, p => p.ToGrowingPack());
		Scenes.OnTap<Welfare_GrowingPack>(pack.ShowServerBounesBtn, p => p.ToServerBounes());
		page.catalogs.Add(pack);
		Welfare_DailyTopup topup = Sub<Welfare_DailyTopup>(page);
		topup.rewardBoxes = Children<RewardBoxModule>(topup.content.transform, "RewardBox", 5);
		topup.topupMissions = Children<SpendingRewardElement>(topup.content.transform, "TopupMission", 2);
		Scenes.OnTap<Welfare_DailyTopup>(topup.claimBtn.transform, t => t.ClaimBtnClick());
		page.catalogs.Add(topup);
		Welfare_ExchangeItem exchange = Sub<Welfare_ExchangeItem>(page);
		Cells(exchange.scrollModule, "ExchangeItemCell");
		page.catalogs.Add(exchange);
		page.catalogs.Add(Sub<Welfare_DoubleExp>(page));
		return prefab;
	}

	/// <summary>The wheel's page prefab (its spin buttons), set up on first use: its path.</summary>
	public static string Wheel()
	{
		const string path = "Prefabs/Pages UI/Wheel/WheelPage";
		WheelPage page = Resources.Load<GameObject>(path).GetComponent<WheelPage>();
		if (page.transform.Find("SpinButton") != null) return path;
		Scenes.OnTap<WheelPage>(Scenes.Button(page.gameObject, "SpinButton"), p => p.OnClick_Spin());
		Scenes.OnTap<WheelPage>(Scenes.Button(page.gameObject, "MultiSpinButton"), p => p.OnClick_MultiSpin());
		return path;
	}

	/// <summary>The wheel shop's page prefab (its list of packs), set up on first use: its path.</summary>
	public static string WheelShop()
	{
		const string path = "Prefabs/Pages UI/Wheel/WheelShopPage";
		ShopScenes.List(Resources.Load<GameObject>(path).GetComponent<WheelShopPage>().shopCellGroup, true);
		return path;
	}

	/// <summary>The seven-day mission page's prefab, set up on first use.</summary>
	public static GameObject SevenDayPage()
	{
		GameObject prefab = Resources.Load<GameObject>(SevenDayPagePath);
		SevenDayMissionPage page = prefab.GetComponent<SevenDayMissionPage>();
		if (page.DaySelectButtons.Length > 0) return prefab;

		page.DaySelectButtons = new UIButton[7];
		page.DaySelectLabels = new UILabel[7];
		page.DaySelectMask = new UISprite[7];
		page.DayNotice = new UISprite[7];
		for (int i = 0; i < 7; i++)
		{
			GameObject day = Asset("Day" + Guid.NewGuid().ToString("N"));
			day.name = i.ToString();
			day.transform.SetParent(prefab.transform, false);
			page.DaySelectButtons[i] = day.GetComponent<UIButton>();
			page.DaySelectLabels[i] = Child<UILabel>(day.transform, "Label");
			page.DaySelectMask[i] = Child<UISprite>(day.transform, "Mask");
			page.DayNotice[i] = Child<UISprite>(day.transform, "Notice");
			EventDelegate.Add(page.DaySelectButtons[i].onClick, () => UIButton.current.GetComponentInParent<SevenDayMissionPage>().SelectDay(UIButton.current.gameObject));
		}
		Scenes.OnTap<SevenDayMissionPage>(page.NextDayButton, p => p.NextDay());
		Scenes.OnTap<SevenDayMissionPage>(page.PreviousDayButton, p => p.PreviousDay());
		Scenes.OnTap<SevenDayMissionPage>(page.claimAllMissionDoneButton, p => p.OnFinalFinshClaim());
		page.sevenDayProgressBar = Children<UISprite>(prefab.transform, "Progress", 7);
		page.MissionGrid.maxPerLine = 1;	// a column of quest rows
		UnityEngine.Object.DestroyImmediate(page.SevenDayQuestCellPrefab.gameObject);
		page.SevenDayQuestCellPrefab = Asset("SevenDayQuestCell").GetComponent<SevenDayQuestCell_v2>();
		UnityEngine.Object.DestroyImmediate(page.SevenDayQuestCellPrefab.boxPopup);
		page.SevenDayQuestCellPrefab.boxPopup = Asset("GachaBoxPopup");
		return prefab;
	}

	public const string MarqueePath = "Prefabs/Pages UI/Main/MainPageEventMarquee";

	/// <summary>The main page's banner carousel prefab: the wrap (with its centring) inside the scroll view, the banner and dot prefabs.</summary>
	public static GameObject MainPageMarquee()
	{
		GameObject prefab = Resources.Load<GameObject>(MarqueePath);
		MainPageEventMarquee m = prefab.GetComponent<MainPageEventMarquee>();
		if (m.wrapUiCenter.gameObject == m.bannerWrap.gameObject) return prefab;
		m.bannerWrap.transform.SetParent(m.bannerScrollView.transform, false);
		m.wrapUiCenter.transform.SetParent(null);
		m.wrapUiCenter = m.bannerWrap.gameObject.AddComponent<UICenterOnChild>();
		m.prefab = Asset("Marquee");
		Scenes.OnTap<EventMarquee>(m.prefab.transform, e => e.OnClick_Marquee());
		m.prefabPoint = Asset("Point");
		m.pointsTrans = m.pointsGrid.transform;
		return prefab;
	}

	/// <summary>The main page's event openers: the seven-day mission and carnival buttons, and the online reward button.</summary>
	public static void MainPageButtons(MainPageController main)
	{
		Scenes.OnTap<MainPageController>(Scenes.Button(main.gameObject, "SevenDayMissionButton"), p => p.OnClick_SevenDayMissionBtn());
		Scenes.OnTap<MainPageController>(Scenes.Button(main.gameObject, "CarnivalButton"), p => p.OnClick_CarnivalBtn());
		Scenes.OnTap<MainPageController>(main.onlineRewardButton.transform, p => p.OnClick_OnlineRewardBtn());
	}

	static T Sub<T>(WelfarePage page) where T : WelfareSub
	{
		T sub = Asset(typeof(T).Name).GetComponent<T>();
		sub.transform.SetParent(page.transform, false);
		// the page it belongs to (no nested copy); its catalog button is the one the page makes
		UnityEngine.Object.DestroyImmediate(sub.page.gameObject);
		UnityEngine.Object.DestroyImmediate(sub.catalog.gameObject);
		sub.page = page;
		sub.catalog = null;
		return sub;
	}

	// The list's cell prefab is an asset (not a child of the list).
	static void Cells(UIScrollModule list, string name)
	{
		list.elementPrefab.transform.SetParent(null);
		list.elementPrefab = Asset(name);
	}

	static T[] Children<T>(Transform parent, string name, int count) where T : Component
	{
		T[] list = new T[count];
		for (int i = 0; i < count; i++) list[i] = Child<T>(parent, name + i);
		return list;
	}

	static T Child<T>(Transform parent, string name) where T : Component
	{
		GameObject go = Asset(name);
		go.name = name;
		go.transform.SetParent(parent, false);
		return go.GetComponent<T>();
	}

	/// <summary>Puts the widget in a group of its own (where the prefab has it inside a frame that hides with it).</summary>
	public static void Group(Component widget, string name)
	{
		GameObject group = Asset(name);
		group.transform.SetParent(widget.transform.parent, false);
		widget.transform.SetParent(group.transform, false);
	}

	/// <summary>A new placeholder prefab (out of the scene; a copy of the page copies it with the page).</summary>
	public static GameObject Asset(string name)
	{
		GameObject go = Resources.Load<GameObject>("Prefabs/Pages UI/Welfare/Parts/" + name + "/" + Guid.NewGuid().ToString("N"));
		go.name = name;
		return go;
	}
}
