// The host's shop prefabs (prefab files are not rebuilt): the shop hub (the main scene's ShopPage) as its prefab
// has it: the gem shop's list with its cell prefab, the two monthly banners (each in its slot of the monthly grid,
// its buy and claim buttons wired), no package detail until a package is opened, the package carousel's banner
// prefab (a tap opens its own package) and the package detail popup (its bonus and original price badges each in
// a group of its own), the menu's gem shop, store, guild and PvP shop buttons, and the prefabs of the pages it
// pushes. The rotating store's page and the carnival shop's page (the main page's) each with their list. A
// prefab's button runs the handler of the part that holds it, in each copy its own (as a prefab's wired handler).
using System;
using UnityEngine;

public static class ShopScenes
{
	public const string StorePagePath = "Prefabs/Pages UI/Shop/StorePage";
	public const string CarnivalShopPath = "Prefabs/Pages UI/Shop/CarnivalShopPage";

	/// <summary>The shop hub's parts (the main scene's ShopPage).</summary>
	public static void ShopPage(ShopController shop)
	{
		List(shop.gemShop.shopCellGroup, false);
		shop.subscribeBanner = new[] { Monthly(shop, 1), Monthly(shop, 2) };
		// set while a package's detail is open only
		UnityEngine.Object.Destroy(shop.packagePopup.gameObject);
		shop.packagePopup = null;
		shop.carouselSlide.cellPrefab.SetActive(false);
		shop.carouselSlide.cellPrefab = PackageBanner();

		EventDelegate.Add(Scenes.Button(shop.shopButtonGrid.gameObject, "GemShopButton").onClick, shop.GemShopOnClick);
		EventDelegate.Add(Scenes.Button(shop.guildShopButton.gameObject, null).onClick, shop.GuildShopOnClick);
		EventDelegate.Add(Scenes.Button(shop.pvpShopButton.gameObject, null).onClick, shop.PvPShopOnClick);
		if (shop.storeButton != null) EventDelegate.Add(shop.storeButton.onClick, shop.StoreOnClick);
		shop.guildShopPrefab = Scenes.Prefab(shop.guildShopPrefab, "Prefabs/Pages UI/Guild/GuildShopNavPage");
		shop.pvpMainPanelPrefab = Scenes.Prefab(shop.pvpMainPanelPrefab, PvpScenes.ArenaPath);
		shop.packageListPagePrefab = Scenes.Prefab(shop.packageListPagePrefab, "Prefabs/Pages UI/Shop/PackageListPage");
		shop.packageListPagePrefab.GetComponent<PackageListPage>();
		shop.storePagePrefab = Scenes.Prefab(shop.storePagePrefab, StorePagePath);
		List(shop.storePagePrefab.GetComponent<StorePage>().shopCellGroup, true);
	}

	/// <summary>The carnival shop's page prefab (its list and filter popup), set up on first use.</summary>
	public static GameObject CarnivalShop()
	{
		GameObject prefab = Resources.Load<GameObject>(CarnivalShopPath);
		CarnivalShopPage page = prefab.GetComponent<CarnivalShopPage>();
		if (page.sortFilterPrefab.name == "ItemFilterPopup") return prefab;
		List(page.shopCellGroup, true);
		UnityEngine.Object.Destroy(page.sortFilterPrefab);
		page.sortFilterPrefab = WelfareScenes.Asset("ItemFilterPopup");
		page.sortFilterPrefab.GetComponent<ItemFilterPopup>();
		return prefab;
	}

	// A shop list: its scroll module, the cell prefab a ShopItemCell whose tap is the cell's (once: a prefab is set up on first use).
	public static void List(ShopCellGroup group, bool inPrefab)
	{
		UIScrollModule list = group.scrollModule;
		if (list == null)
		{
			GameObject go = inPrefab ? WelfareScenes.Asset("scrollModule") : new GameObject("scrollModule");
			go.transform.SetParent(group.transform, false);
			list = group.scrollModule = NGUITools.AddMissingComponent<UIScrollModule>(go);
		}
		if (list.elementPrefab != null && list.elementPrefab.name == "ShopItemCell") return;
		if (list.elementPrefab != null) UnityEngine.Object.Destroy(list.elementPrefab);
		list.elementPrefab = WelfareScenes.Asset("ShopItemCell");
		list.elementPrefab.GetComponent<ShopItemCell>();
		Scenes.OnTap<ShopItemCell>(list.elementPrefab.transform, c => c.OnCellClick());
	}

	// A monthly banner in its slot of the monthly grid (the slot hides when the banner has no subscription).
	static SubscribeBanner Monthly(ShopController shop, int id)
	{
		GameObject slot = new GameObject("MonthlySlot" + id);
		slot.transform.SetParent(shop.monthlyGrid.transform, false);
		SubscribeBanner banner = Engine.Create<SubscribeBanner>();
		banner.transform.SetParent(slot.transform, false);
		EventDelegate.Add(banner.mothlyBuyButton.onClick, banner.Purchase);
		EventDelegate.Add(banner.mothlyGetButton.onClick, banner.CollectItem);
		banner.mothlyGetButton.gameObject.SetActive(false);	// shown while subscribed
		UnityEngine.Object.Destroy(banner.boxPopup);
		banner.boxPopup = WelfareScenes.Asset("GachaBoxPopup");
		banner.boxPopup.GetComponent<GachaBoxPopup>();
		return banner;
	}

	// The package carousel's banner: its tap opens its package's detail popup.
	static GameObject PackageBanner()
	{
		GameObject prefab = WelfareScenes.Asset("PackageBanner");
		prefab.GetComponent<UIButtonScale>();
		PackageBanner banner = prefab.GetComponent<PackageBanner>();
		Scenes.OnTap<PackageBanner>(prefab.transform, b => b.ShowPackageDetail());

		banner.packageDetailPrefab.transform.SetParent(null);
		banner.packageDetailPrefab = WelfareScenes.Asset("PackageDetailPopup");
		PackageDetailPopup popup = banner.packageDetailPrefab.GetComponent<PackageDetailPopup>();
		WelfareScenes.Group(popup.extraValueLabel, "ExtraValueBadge");
		WelfareScenes.Group(popup.oriCostLabel, "OriCostBadge");
		Scenes.OnTap<PackageDetailPopup>(popup.purchaseBtn, p => p.PurchasePackage());
		Scenes.OnTap<PackageDetailPopup>(popup.cancelBtn, p => p.OnClose());
		popup.claimRewardResultPrefab.transform.SetParent(null);
		popup.claimRewardResultPrefab = WelfareScenes.Asset("MailClaimAllPopup");
		popup.claimRewardResultPrefab.GetComponent<MailClaimAllPopup>();
		return prefab;
	}
}
