// The host's pet parts of the main scene, as the scene and the prefabs have them (neither is rebuilt). The summon
// page: its single and ten draw buttons (each the purchase button of its cost) wired to their handlers, its title
// bar's right button (the pool). The team tab's page: its buttons to the summoned pets, the fragments, the gods and
// the team editor. The pet lists: their pet icons in their pet table, their sort/filter popup, the team pick's and
// the tower pool pick's confirm buttons. The pet detail: the pet icon it shows, its seven stars, its buttons
// (level-up and quality-up open their popups, whose buttons are wired; star-up; where to get; the info pages'
// arrows), the redirect popup of a pet with its route cells. The team editor: its four pet places, its battle
// button. The settings page's item backpack button, the item multi-use popup's buttons, the spirit recycle page's two
// tabs, its exchange button and its exchange popup, its shop's list. The scene holds no team editor, pet or god detail
// or multi-summon result: they are made from their prefabs.
using System.Reflection;
using UnityEngine;

public static class PetScenes
{
	public const string LevelUpPath = "Prefabs/Pages UI/PetLevelUpPopup";
	public const string QualityPath = "Prefabs/Pages UI/PetQualityPopup";
	public const string RedirectPath = "Prefabs/Pages UI/RedirectSys/PetRedirectPopup";
	public const string MultiUsePath = "Prefabs/PageControllers/PetTablePage/MultiItemUsePopup";
	public const string PetIconPath = "Prefabs/Icons/PetIcon";
	public const string RecyclePath = "Prefabs/Pages UI/SpiritRecycle/SpiritRecyclePage";

	/// <summary>Sets the main scene's pet parts up (the prefabs once: a reset engine loads them anew).</summary>
	public static void Wire(MainSceneController msc)
	{
		foreach (string field in new[] { "teamEditor", "petDetail", "godDetail", "multiSummonResult" })
		{
			FieldInfo f = typeof(MainSceneController).GetField(field);
			GameObject placeholder = (GameObject)f.GetValue(msc);
			if (placeholder != null) Object.Destroy(placeholder);
			f.SetValue(msc, null);
		}
		SummonPage(msc.pageSummon.GetComponent<SummonPageController>());
		CharacterMenuControllerPage menu = msc.pageTeam.GetComponent<CharacterMenuControllerPage>();
		Scenes.OnTap<CharacterMenuControllerPage>(Scenes.Button(menu.gameObject, "SummonButton"), p => p.OnClick_Summon());
		Scenes.OnTap<CharacterMenuControllerPage>(Scenes.Button(menu.gameObject, "NonSummonButton"), p => p.OnClick_NonSummon());
		Scenes.OnTap<CharacterMenuControllerPage>(Scenes.Button(menu.gameObject, "GodButton"), p => p.OnClick_God());
		Scenes.OnTap<CharacterMenuControllerPage>(Scenes.Button(menu.gameObject, "TeamButton"), p => p.OnClick_Team());
		PetList(msc.prefabPetBackPack);
		PetList(msc.prefabBackPack);
		PetDetail(msc.prefabPetDetail);
		TeamEditor(msc.prefabTeamEditor);
		MultiUse();
		SpiritRecycle();
	}

	// the draw buttons: the single one (m_BtnSingle, its widget the tutorial's target) and the ten one (_btnMulti)
	static void SummonPage(SummonPageController page)
	{
		page.startupTitleUIMode = NavBar.TtileBarUIMode.RightBtn;
		PurchaseButtonModule single = Scenes.Get<PurchaseButtonModule>(page, "m_BtnSingle");
		PurchaseButtonModule multi = Scenes.Get<PurchaseButtonModule>(page, "m_BtnMulti");
		Replace(page, "_btnSingleDraw", single.gameObject);
		Replace(page, "_btnMulti", multi.gameObject);
		Object.Destroy(Scenes.Get<UIWidget>(page, "_btnSingleDrawWidget").gameObject);
		Scenes.Set(page, "_btnSingleDrawWidget", single.gameObject.AddComponent<UIWidget>());
		Scenes.OnTap<SummonPageController>(single, p => p.OnBtnSingleDrawClicked());
		Scenes.OnTap<SummonPageController>(multi, p => p.OnBtnMultiDrawClicked());
	}

	// a serialized GameObject field of the page: the part given (its placeholder goes)
	static void Replace(object owner, string field, GameObject part)
	{
		Object.Destroy(Scenes.Get<GameObject>(owner, field));
		Scenes.Set(owner, field, part);
	}

	// a pet list: its pooled pet icons in its pet table, its sort/filter popup; in a team pick and in a tower
	// pool pick, the confirm button under the picked pets
	static void PetList(GameObject prefab)
	{
		CharacterBackpackPage page = prefab.GetComponent<CharacterBackpackPage>();
		if (page.petSelectionBaseSprite.transform.Find("ConfirmButton") != null) return;
		UIScrollModule module = Scenes.Get<UIScrollModule>(page, "_petScrollModule");
		module.grid.gameObject.SetActive(false);
		module.grid = page.petTable;
		module.elementPrefab.SetActive(false);
		module.elementPrefab = Scenes.PrefabOf<PetIconController_v2>(PetIconPath);
		UIBetterGrid cells = page.petTable.gameObject.AddComponent<UIBetterGrid>();
		Object.DestroyImmediate(cells.module.gameObject);
		cells.module = module;
		Scenes.Get<GameObject>(page, "sortFilterPrefab").SetActive(false);
		Scenes.Set(page, "sortFilterPrefab", Scenes.PrefabOf<SummonedPetFilterPopup>("Prefabs/Pages UI/SummonedPetFilterPopup"));
		Scenes.OnTap<CharacterBackpackPage>(Scenes.Button(page.petSelectionBaseSprite.gameObject, "ConfirmButton"), p => p.ConfirmSelection());
		Scenes.OnTap<CharacterBackpackPage>(Scenes.Button(page.pvpTowerPetPoolSelectionBaseSprite.gameObject, "ConfirmButton"), p => p.ConfirmSelection());
	}

	static void PetDetail(GameObject prefab)
	{
		PetDetailPage_v2 page = prefab.GetComponent<PetDetailPage_v2>();
		if (page.info.stars.Count > 0) return;
		page.prefabIcon.SetActive(false);
		page.prefabIcon = Scenes.PrefabOf<PetIconController_v2>(PetIconPath);
		for (int i = 0; i <= 6; i++)
		{
			GameObject star = new GameObject("Star" + i);
			star.transform.SetParent(page.info.starsGrid.transform, false);
			page.info.stars.Add(star.AddComponent<UISprite>());
		}
		// the popups open from the level-up (right) and quality-up (middle) buttons; the page's own are out of sight
		page.popupLevelUp.gameObject.SetActive(false);
		page.popupQuality.gameObject.SetActive(false);
		// each popup's pet detail is the page that opens it
		GameObject levelUp = Scenes.PrefabOf<LevelUpPageController_v2>(LevelUpPath);
		levelUp.GetComponent<LevelUpPageController_v2>().parent.gameObject.SetActive(false);
		Scenes.OnTap<LevelUpPageController_v2>(Scenes.Button(levelUp, "LevelUpButton"), p => p.OnClick_LevelUp());
		page.btnR.gameObject.AddComponent<MenuButton>().connectPagePrefab = levelUp;
		GameObject quality = Scenes.PrefabOf<PetQualityPage>(QualityPath);
		quality.GetComponent<PetQualityPage>().parent.gameObject.SetActive(false);
		Scenes.OnTap<PetQualityPage>(Scenes.Button(quality, "QualityUpButton"), p => p.OnClick_QualityUp());
		page.btnM.gameObject.AddComponent<MenuButton>().connectPagePrefab = quality;
		Scenes.OnTap<PetDetailPage_v2>(page.btnR, p => p.OnClick_Right());
		Scenes.OnTap<PetDetailPage_v2>(page.btnM, p => p.OnClick_Middle());
		Scenes.OnTap<PetDetailPage_v2>(page.btn_getWay, p => p.OnClick_GetWay());
		Scenes.OnTap<PetDetailPage_v2>(page.btn_starUp, p => p.OnClick_StarUp());
		Scenes.OnTap<PetDetailPage_v2>(page.info.btnStarUp, p => p.OnClick_StarUp());
		Scenes.OnTap<PetDetailBottomUI>(page.bottomUI.arrowLeft, p => p.OnClick_Left());
		Scenes.OnTap<PetDetailBottomUI>(page.bottomUI.arrowRight, p => p.OnClick_Right());
	}

	// the team editor's team: four pet places; its battle button
	static void TeamEditor(GameObject prefab)
	{
		TeamArrangementPage page = prefab.GetComponent<TeamArrangementPage>();
		TeamInfoContainer slot = page.teamController.CurrentTeamInfoContainer;
		if (slot.PetIconList.Count > 0) return;
		Scenes.OnTap<TeamArrangementPage>(page.btn_battle, p => p.btnBattleClicked());
		for (int i = 0; i < 4; i++)
		{
			GameObject icon = Engine.CreateObject("PetIcon_empty", typeof(PetIconController_v2));
			icon.transform.SetParent(slot.transform, false);
			slot.PetIconList.Add(icon.GetComponent<PetIconController_v2>());
		}
	}

	// the spirit recycle page: its two tabs (exchange, shop), its pet cells and exchange button; the exchange
	// popup's cells and confirm button; the shop's list of cells
	static void SpiritRecycle()
	{
		SpiritRecyclePage page = Scenes.PrefabOf<SpiritRecyclePage>(RecyclePath).GetComponent<SpiritRecyclePage>();
		SpiritRecycleListPage list = page.petListLayer;
		if (list.petScroll.elementPrefab != null && list.petScroll.elementPrefab.name == "PetIcon") return;
		PvpScenes.Tabs(page.tabBar, 2);
		Scenes.OnTap<SpiritRecycleListPage>(list.exchangeButton, p => p.ShowExchangePopUp());
		list.petScroll.elementPrefab = Scenes.PrefabOf<PetIconController_v2>(PetIconPath);
		SpiritRecycleResultPopup popup = Scenes.PrefabOf<SpiritRecycleResultPopup>("Prefabs/Pages UI/SpiritRecycle/SpiritRecycleResultPopup").GetComponent<SpiritRecycleResultPopup>();
		popup.ExchangePrefab.SetActive(false);
		popup.ExchangePrefab = Scenes.PrefabOf<SpiritExchangeElement>("Prefabs/Pages UI/SpiritRecycle/SpiritExchangeCell");
		Scenes.OnTap<SpiritRecycleResultPopup>(Scenes.Button(popup.gameObject, "ExchangeConfirmButton"), p => p.ExchangeConfirm());
		ShopScenes.List(page.shopLayer.shopCellGroup, true);
		page.title = Localization.Get("SpiritExchange");	// its first tab's: the title bar (with the button to the other shop) shows
	}

	// the multi-use popup: use one, use as many as the limit allows, or cancel
	static void MultiUse()
	{
		MultiItemUsePopup popup = Scenes.PrefabOf<MultiItemUsePopup>(MultiUsePath).GetComponent<MultiItemUsePopup>();
		if (((PopupPageContainer)popup).closeButton == popup.closeButton.gameObject) return;
		Scenes.OnTap<MultiItemUsePopup>(popup.useOnceButton, p => p.OnClick_ItemUse(UIButton.current));
		Scenes.OnTap<MultiItemUsePopup>(popup.useLimitButton, p => p.OnClick_ItemUse(UIButton.current));
		Scenes.OnTap<MultiItemUsePopup>(popup.closeButton, p => p.OnCancelUse());
		// its one close button is the popup's too
		Object.DestroyImmediate(((PopupPageContainer)popup).closeButton);
		((PopupPageContainer)popup).closeButton = popup.closeButton.gameObject;
	}
}
