/*
 * Hosts the spirit recycle screen. A two-tab bar switches between the exchange list layer and the
 * shop layer, and the nav bar's left button toggles between pet and god spirit. The tab index maps
 * directly onto SpiritRecycleMode, and ShopType is pushed to both layers whenever it changes. The
 * point label shows SpiritPoint or GodSpiritPoint to match the type. The list layer calls back
 * into ShowPetListPrompt, ShowChangeButtonPrompt and UpdateCurrentPoint.
 */
using UnityEngine;
using UnityEngine.Events;
using GameEngine_Pet;

public class SpiritRecyclePage : PageControllerBase
{
	/// <summary>
	/// Values match the tab indices, PetList being 0 and Shop being 1; onTabBarSelected relies on
	/// this.
	/// </summary>
	public enum SpiritRecycleMode
	{
		PetList,
		Shop
	}
	
	public enum SpiritShopType
	{
		Pet,
		God
	}

	public SpiritRecycleListPage petListLayer;
	public SpiritRecycleShopPage shopLayer;
	public TabBar tabBar;

	public GameObject petPrompt;

	public GameObject sortFilterPrefab;

	public UISprite pointSprite;
	public UILabel pointLabel;

	public SpiritRecycleMode mode;
	public SpiritShopType shopType;

	public SpiritRecycleMode Mode {
		get
		{
			return mode;
		}
		protected set
		{
			mode = value;
			switch (mode)
			{
				case SpiritRecycleMode.PetList:
					break;
				case SpiritRecycleMode.Shop:
					break;
			}
		}
	}
	public SpiritShopType ShopType 
	{
		get
		{
			return shopType;
		}
		protected set
		{
			shopType = value;
			switch (shopType)
			{
				case SpiritShopType.Pet:
					break;
				case SpiritShopType.God:
					break;
			}
		}
	}

	/// <summary>
	/// When set, Start calls SwitchShopType instead of writing the pet-type tab labels.
	/// </summary>
	public bool redirectToGod = false;

	public override void pageSignature()
	{
		signature = PageSignature.SpiritRecyclePage;
	}

	void Start()
	{
		tabBar.OnTabBarSelected = onTabBarSelected;
		ShowFilterBtn();

		UpdateCurrentPoint();

		if (redirectToGod)
		{
			SwitchShopType();
		}
		else
		{
			tabBar.TabBtns[0].TitleLabel.text = Localization.Get("SpiritExchange");
			tabBar.TabBtns[1].TitleLabel.text = Localization.Get("SpiritShop");
			NavBar.shardedNavBar.navTitleBar.leftBtn.btnLabel.text = Localization.Get("GodSpiritShop");
		}
	}

	public override void TitleBarAfterIn()
	{
		base.TitleBarAfterIn();
		// Clearing listeners first stops repeated title-bar entries from stacking more than one
		// SwitchShopType handler.
		NavBar.shardedNavBar.navTitleBar.leftBtn.onClick.RemoveAllListeners();
		NavBar.shardedNavBar.navTitleBar.leftBtn.onClick.AddListener(SwitchShopType);
		NavBar.shardedNavBar.navTitleBar.leftBtn.button.gameObject.SetActive(true);
	}

	public void ShowPetListPrompt(bool show)
	{
		petPrompt.SetActive(show);
	}

	public void ShowChangeButtonPrompt(bool show)
	{
		NavBar.shardedNavBar.navTitleBar.leftBtn.ShowNotice(show);
	}
	
	protected void onTabBarSelected(int selectedIndex)
	{
		// Reselecting the current tab does nothing.
		if(selectedIndex == (int)mode)
			return;

		switch(selectedIndex)
		{
			case 0:
				mode = SpiritRecycleMode.PetList;
				Title = tabBar.TabBtns[0].TitleLabel.text;
				// The left button names the other spirit type, the one SwitchShopType would move
				// to.
				NavBar.shardedNavBar.navTitleBar.leftBtn.btnLabel.text = ShopType != SpiritShopType.Pet ? Localization.Get("SpiritExchange") : Localization.Get("GodSpiritExchange");
				petListLayer.gameObject.SetActive(true);
				shopLayer.gameObject.SetActive(false);
				NavBar.shardedNavBar.navTitleBar.sortBtn.SetActive(false);
				// Rebuilds the list on return only if the list page has run Start and the shop has
				// flagged a change.
				if (!petListLayer.firstIn && shopLayer.refreshPetList)
				{
					petListLayer.Setup(ShopType);
					shopLayer.refreshPetList = false;
				}
			break;
			
			case 1:
				mode = SpiritRecycleMode.Shop;
				Title = tabBar.TabBtns[1].TitleLabel.text;
				NavBar.shardedNavBar.navTitleBar.leftBtn.btnLabel.text = ShopType != SpiritShopType.Pet ? Localization.Get("SpiritShop") : Localization.Get("GodSpiritShop");
				petListLayer.gameObject.SetActive(false);
				shopLayer.gameObject.SetActive(true);
				shopLayer.GetStoreData(ShopType);
				NavBar.shardedNavBar.navTitleBar.sortBtn.SetActive(true);
				ShowChangeButtonPrompt(false);
			break;
		}
	}

	/// <summary>
	/// Toggles between Pet and God and relabels the tabs, the left button (named for the other
	/// type) and the title (current type and tab). It swaps the point sprite, then refreshes points
	/// and passes the new type to both layers.
	/// </summary>
	public void SwitchShopType()
	{
		if (ShopType == SpiritShopType.Pet)
		{
			ShopType = SpiritShopType.God;
			tabBar.TabBtns[0].TitleLabel.text = Localization.Get("GodSpiritExchange");
			tabBar.TabBtns[1].TitleLabel.text = Localization.Get("GodSpiritShop");
			NavBar.shardedNavBar.navTitleBar.leftBtn.btnLabel.text = mode != SpiritRecycleMode.PetList ? Localization.Get("SpiritShop") : Localization.Get("SpiritExchange");
			Title = mode != SpiritRecycleMode.PetList ? Localization.Get("GodSpiritShop") : Localization.Get("GodSpiritExchange");
			pointSprite.spriteName = "UI_SHOP_celestials";
		}
		else if (ShopType == SpiritShopType.God)
		{
			ShopType = SpiritShopType.Pet;
			tabBar.TabBtns[0].TitleLabel.text = Localization.Get("SpiritExchange");
			tabBar.TabBtns[1].TitleLabel.text = Localization.Get("SpiritShop");
			NavBar.shardedNavBar.navTitleBar.leftBtn.btnLabel.text = mode != SpiritRecycleMode.PetList ? Localization.Get("GodSpiritShop") : Localization.Get("GodSpiritExchange");
			Title = mode != SpiritRecycleMode.PetList ? Localization.Get("SpiritShop") : Localization.Get("SpiritExchange");
			pointSprite.spriteName = "UI_SHOP_charsoul";
		}

		UpdateCurrentPoint();
		petListLayer.switchList(ShopType);
		shopLayer.GetStoreData(ShopType);
	}

	public void UpdateCurrentPoint()
	{
		// Reads the backing field, so the label follows ShopType as last set.
		pointLabel.text = shopType == SpiritShopType.Pet ? MainGameController.RunningGame.playerInfo.SpiritPoint.ToString() : MainGameController.RunningGame.playerInfo.GodSpiritPoint.ToString();
	}

	private void ShowFilterBtn ()
	{
		NavBar.shardedNavBar.setupTitleBarMode(NavBar.TtileBarUIMode._1SortFilterButton, sortFilterPrefab, Localization.Get("Filter"), false);
		startupTitleUIMode = NavBar.TtileBarUIMode._1SortFilterButton;
		NavBar.shardedNavBar.sortFilterButton.openSortFilter = shopLayer.OpenSortFilterPopup;
	}
}
