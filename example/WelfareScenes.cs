// The host's welfare prefabs (prefab files are not rebuilt): each is the placeholder prefab of its path, set up
// as the prefab has it. The welfare page ("Prefabs/Pages UI/Welfare/WelfarePage", the path the event banners load
// it by): its sub-pages under it in the bar's order (first week, growing pack, daily top-up, item exchange, double
// exp), each pointing at the page; the time labels under their group; the lists' cell prefabs; the daily top-up's
// five reward boxes and two target rows; the catalog button prefab. The seven-day mission page: its seven day
// buttons (named 0..6, as SelectDay reads them) with their labels, masks and notices, the quest grid's one
// column, the progress bar's seven parts, the quest cell prefab and its claim popup. The main page's banner
// carousel: the wrap with its centring inside the scroll view, the banner and dot prefabs.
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
		page.catalogs.Add(pack);
		Welfare_DailyTopup topup = Sub<Welfare_DailyTopup>(page);
		topup.rewardBoxes = Children<RewardBoxModule>(topup.content.transform, "RewardBox", 5);
		topup.topupMissions = Children<SpendingRewardElement>(topup.content.transform, "TopupMission", 2);
		page.catalogs.Add(topup);
		Welfare_ExchangeItem exchange = Sub<Welfare_ExchangeItem>(page);
		Cells(exchange.scrollModule, "ExchangeItemCell");
		page.catalogs.Add(exchange);
		page.catalogs.Add(Sub<Welfare_DoubleExp>(page));
		return prefab;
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
		}
		page.sevenDayProgressBar = Children<UISprite>(prefab.transform, "Progress", 7);
		page.MissionGrid.maxPerLine = 1;	// a column of quest rows
		page.SevenDayQuestCellPrefab = Asset("SevenDayQuestCell").GetComponent<SevenDayQuestCell_v2>();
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
		m.prefabPoint = Asset("Point");
		m.pointsTrans = m.pointsGrid.transform;
		return prefab;
	}

	static T Sub<T>(WelfarePage page) where T : WelfareSub
	{
		T sub = Asset(typeof(T).Name).GetComponent<T>();
		sub.transform.SetParent(page.transform, false);
		sub.page = page;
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

	// A new placeholder prefab (out of the scene; a copy of the page copies it with the page).
	static GameObject Asset(string name)
	{
		GameObject go = Resources.Load<GameObject>("Prefabs/Pages UI/Welfare/Parts/" + name + "/" + Guid.NewGuid().ToString("N"));
		go.name = name;
		return go;
	}
}
