// The host's main scene ("MainGameScene", the name the game loads it by): the scene file is not rebuilt; its
// root is made as the host creates components (Engine.CreateObject: missing references become placeholders
// named after their fields), then set as the scene has it: the page manager with its container and store,
// the nav bar with its bottom tabs (each wired to its MainSceneController handler and marked with its page),
// the back button, the top bar's settings and profile buttons, the tab pages as root pages, and the
// settings and profile prefabs (their buttons wired in example/SettingScenes.cs, the main page's mailbox in
// example/MailScenes.cs). A tab page whose class is not in the build yet is a plain root page.
using System;
using System.Reflection;
using UnityEngine;

public static class MainScenes
{

	public static void Register()
	{
		Engine.RegisterScene(LoginScenes.Main, BuildMain);
		ChatScenes.Register();
	}

	static void BuildMain()
	{
		GameObject root = new GameObject("UI Root");
		root.AddComponent<UIRoot>();

		PagesManager pm = Engine.CreateObject("PagesManager", typeof(PagesManager)).GetComponent<PagesManager>();
		pm.transform.SetParent(root.transform, false);
		GameObject container = new GameObject("ControllerContainer");
		container.transform.SetParent(pm.transform, false);
		GameObject store = new GameObject("PageStore");
		store.transform.SetParent(pm.transform, false);
		store.SetActive(false);
		pm.pageContainer = container.transform;
		pm.pageStore = store.transform;

		NavBar nav = Engine.CreateObject("NavBar", typeof(NavBar)).GetComponent<NavBar>();
		nav.transform.SetParent(root.transform, false);
		// the title bar's function buttons, each with its label and button (its tap runs the page's listeners)
		foreach (NavTitleButton b in new NavTitleButton[] { nav.navTitleBar.leftBtn, nav.navTitleBar.rightBtn, nav.navTitleBar.sortBtn, nav.navTitleBar.searchBtn })
		{
			if (b == null) continue;
			if (b.btnLabel == null) b.btnLabel = b.gameObject.AddComponent<UILabel>();
			if (b.button != null) continue;
			b.button = b.gameObject.AddComponent<UIButton>();
			EventDelegate.Add(b.button.onClick, b.OnClick_Button);
		}
		nav.navTitleBar.searchBtn.SetActive(false);   // the co-op lobby's, shown by the lobby

		GameObject go = Engine.CreateObject("MainSceneController", typeof(MainSceneController));
		go.transform.SetParent(root.transform, false);
		MainSceneController msc = go.GetComponent<MainSceneController>();
		msc._controllerContainer = container;
		msc._navBarObject = nav.gameObject;
		msc.pageStore = store.transform;
		msc.uiRoot = root.GetComponent<UIRoot>();

		// the bottom tabs: under the nav bar's bottom bar, each a MenuButton of its page
		Tab(msc, nav, "_mainBtn", "MainTab", MenuPageEnum.Main, g => msc.OnClick_PageMain());
		Tab(msc, nav, "_characterBtn", "TeamTab", MenuPageEnum.Team, g => msc.OnClick_PageTeam());
		Tab(msc, nav, "_summonBtn", "SummonTab", MenuPageEnum.Summon, g => msc.OnClick_PageSummon());
		Tab(msc, nav, "_storeBtn", "ShopTab", MenuPageEnum.Shop, g => msc.OnClick_PageShop());
		Tab(msc, nav, "_GuildBtn", "GuildTab", MenuPageEnum.Guild, g => msc.OnClick_PageGuild(false));
		Tab(msc, nav, "_FriendBtn", "FriendTab", MenuPageEnum.Friend, g => msc.OnClick_PageFriend());
		msc.NewUnlockGuildIcon.gameObject.SetActive(false);
		msc.NewUnlockFriendIcon.gameObject.SetActive(false);

		// the tab pages, kept in the page store until their tab opens them
		msc.pageMain = RootPage(msc, "MainPage", "MainPageController");
		msc.pageTeam = RootPage(msc, "TeamPage", "CharacterMenuControllerPage");
		msc.pageSummon = RootPage(msc, "SummonPage", "SummonPageController");
		msc.pageShop = RootPage(msc, "ShopPage", "ShopController");
		msc.pageFriend = RootPage(msc, "FriendPage", "FriendPage");
		ShopScenes.ShopPage(msc.pageShop.GetComponent<ShopController>());
		// the main page's PvP prefabs, and the welfare page its event banners load
		PvpScenes.Wire(msc);
		MainPage(msc.pageMain.GetComponent<MainPageController>());
		// the back key leaves a tab's page for a fresh main page of the main tab's page prefab
		MenuButton mainTab = msc.MainBtn.GetComponent<MenuButton>();
		UnityEngine.Object.Destroy(mainTab.connectPagePrefab);
		mainTab.connectPagePrefab = msc.pageMain;
		MapScenes.WireMap(msc);
		WelfareScenes.WelfarePage();
		foreach (GameObject placeholder in new[] { msc.pageGuild, msc.pageCreateGuild, msc.pageProfile })
			if (placeholder != null) UnityEngine.Object.Destroy(placeholder);
		msc.pageGuild = null;
		msc.pageCreateGuild = null;
		msc.pageProfile = null;
		// the pet, fragment and god lists are made from their prefab on first use (the scene holds none)
		foreach (GameObject placeholder in new[] { msc.godList, msc.summonedList, msc.nonSummonList })
			if (placeholder != null) UnityEngine.Object.Destroy(placeholder);
		msc.godList = msc.summonedList = msc.nonSummonList = null;

		// prefabs are assets (the placeholders made for them are left out of sight)
		msc.prefabGuild = Scenes.Prefab(msc.prefabGuild, "Prefabs/Pages UI/Guild/GuildPage");
		msc.prefabCreateGuild = Scenes.Prefab(msc.prefabCreateGuild, "Prefabs/Pages UI/Guild/CreateGuildPage");
		msc.prefabProfile = Scenes.Prefab(msc.prefabProfile, "Prefabs/Pages UI/Profile/PlayerProfile");
		// the profile's leader icon is made by the info popup itself on its first show
		ProfileInfo info = msc.prefabProfile.GetComponent<PlayerProfile>().info;
		if (info.leaderIcon != null) UnityEngine.Object.DestroyImmediate(info.leaderIcon.gameObject);
		info.leaderIcon = null;
		Scenes.Set(msc, "_settingPagePrefab", Scenes.Prefab(Scenes.Get<GameObject>(msc, "_settingPagePrefab"), "Prefabs/Pages UI/Setting/SettingPage"));
		SettingPrefabs(Scenes.Get<GameObject>(msc, "_settingPagePrefab"));
		SettingScenes.Wire(Scenes.Get<GameObject>(msc, "_settingPagePrefab"), msc.prefabProfile);
		Scenes.Set(msc, "_DailySigninPrefab", Scenes.Prefab(Scenes.Get<GameObject>(msc, "_DailySigninPrefab"), "Prefabs/Pages UI/DailySignIn"));
		foreach (string field in new[] { "prefabTeamEditor", "prefabExploreTeamEditor", "prefabDeathMatchTeamEditor", "prefabBackPack",
			"prefabPetBackPack", "prefabFriends", "prefabGodDetail", "prefabPetDetail", "prefabItemPack", "prefabMultiSummonResult" })
		{
			FieldInfo f = typeof(MainSceneController).GetField(field);
			f.SetValue(msc, Scenes.Prefab((GameObject)f.GetValue(msc), "Prefabs/Pages UI/" + field.Substring(6)));
		}
		PetScenes.Wire(msc);
		GameObject tapFinger = Scenes.Get<GameObject>(msc, "_tapFinger");
		if (tapFinger != null) tapFinger.SetActive(false);
		msc._GuideMask.SetActive(false);
		msc.storyPlayer.gameObject.SetActive(false);
		Scenes.OnTap<StoryPlayer>(msc.storyPlayer, p => p.OnTapped());

		// the back button pops the page on screen; the top bar's buttons open the settings and the profile
		UIEventListener.Get(nav.navBackButton.gameObject).onClick = g => PagesManager.TapBackButton();
		nav.navChatButton.chatGroupPagePrefab = Scenes.Prefab(nav.navChatButton.chatGroupPagePrefab, "Prefabs/Pages UI/Chat/ChatGroupPage");
		ChatScenes.Wire(nav, msc.pageMain.GetComponent<MainPageController>());
		Button(nav.navTopBar.gameObject, "SettingButton", g => msc.ShowSettingPage());
		Button(nav.navTopBar.gameObject, "ProfileButton", g => msc.ShowProfile());
	}

	// the main page's chapter and PvP buttons, its banner carousel, and the prefabs of the pages it opens
	static void MainPage(MainPageController main)
	{
		Scenes.OnTap<MainPageController>(main.chapterButton, p => p.OnChapterClicked(null));
		Scenes.OnTap<MainPageController>(Scenes.Button(main.gameObject, "PVPButton"), p => p.OnPVPClicked(null));
		UnityEngine.Object.Destroy(main.eventMarquee.gameObject);
		main.eventMarquee = UnityEngine.Object.Instantiate(WelfareScenes.MainPageMarquee()).GetComponent<MainPageEventMarquee>();
		main.eventMarquee.name = "EventMarquee";
		main.eventMarquee.transform.SetParent(main.transform, false);
		main.prefabSevenDayMission = Scenes.Prefab(main.prefabSevenDayMission, WelfareScenes.SevenDayPagePath);
		WelfareScenes.SevenDayPage();
		WelfareScenes.MainPageButtons(main);
		main.prefabCarnivalShop = Scenes.Prefab(main.prefabCarnivalShop, ShopScenes.CarnivalShopPath);
		ShopScenes.CarnivalShop();
		main.prefabWheel = Scenes.Prefab(main.prefabWheel, WelfareScenes.Wheel());
		main.prefabWheelShop = Scenes.Prefab(main.prefabWheelShop, WelfareScenes.WheelShop());
		MailScenes.Wire(main);
	}

	static void Tab(MainSceneController msc, NavBar nav, string field, string name, MenuPageEnum page, UIEventListener.VoidDelegate onClick)
	{
		UIButton button = Scenes.Get<UIButton>(msc, field);
		button.name = name;
		button.transform.SetParent(nav.navBottomBar.transform, false);
		MenuButton menu = button.gameObject.AddComponent<MenuButton>();
		menu.pageFlag = page;
		UIEventListener.Get(button.gameObject).onClick = onClick;
	}

	// a tab's page: the game's page class of that name when it is in the build, as a root page kept in the store
	static GameObject RootPage(MainSceneController msc, string name, string typeName)
	{
		GameObject placeholder = (GameObject)typeof(MainSceneController).GetField("page" + name.Replace("Page", "")).GetValue(msc);
		if (placeholder != null) UnityEngine.Object.Destroy(placeholder);
		Type type = typeof(PageControllerBase).Assembly.GetType(typeName);
		if (type == null || !typeof(PageControllerBase).IsAssignableFrom(type)) type = typeof(PageControllerBase);
		GameObject go = Engine.CreateObject(name, type);
		go.GetComponent<PageControllerBase>().isRootPage = true;
		go.transform.SetParent(msc.pageStore, false);
		go.SetActive(false);
		return go;
	}

	// the settings page's popups and pages, each prefab holding its class; the notification popup lists its switches
	static void SettingPrefabs(GameObject prefab)
	{
		SettingPage page = prefab.GetComponent<SettingPage>();
		foreach (string field in new[] { "accountBindingPrefab", "_battleConfigPrefab", "itemBackpackPrefab", "chatTemplateSettingPrefab", "_notificationSettingPrefab" })
			Scenes.Get<GameObject>(page, field).SetActive(false);
		page.accountBindingPrefab = Scenes.PrefabOf<AccountBindingPopupPage>("Prefabs/Pages UI/Setting/AccountBindingPopup");
		Scenes.Set(page, "_battleConfigPrefab", Scenes.PrefabOf<BattleConfigurePopupPage>("Prefabs/Pages UI/Setting/BattleConfigurePopup"));
		Scenes.Set(page, "itemBackpackPrefab", Scenes.PrefabOf<ItemBackpackPage>("Prefabs/Pages UI/Item/ItemBackpackPage"));
		Scenes.Set(page, "chatTemplateSettingPrefab", Scenes.PrefabOf<ChatTemplatePage>("Prefabs/Pages UI/Chat/ChatTemplatePage"));
		GameObject notifications = Scenes.PrefabOf<PushNotificationPopupPage>("Prefabs/Pages UI/Setting/PushNotificationPopup");
		PushNotificationPopupPage n = notifications.GetComponent<PushNotificationPopupPage>();
		n.switchButtonList = new[] { n._apSwitch, n._dailyLoginSwitch, n._dailyBossSwitch, n._freeDrawSwitch, n._fdCoopRoomSwitch,
			n._guildCoopRoomSwitch, n._skillConfirmSwitch, n._expeditonSwitch, n._exploreSwitch };
		Scenes.Set(page, "_notificationSettingPrefab", notifications);
		((GameObject)Resources.Load("Prefabs/Pages UI/Setting/CreditPage")).GetComponent<CreditPage>();
	}


	static void Button(GameObject parent, string name, UIEventListener.VoidDelegate onClick)
	{
		GameObject go = new GameObject(name);
		go.transform.SetParent(parent.transform, false);
		UIEventListener.Get(go).onClick = onClick;
	}

}
