// The pet screens' jobs, one a test, each typed through the main scene's tabs and the pages' buttons.
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

public class PetJobTests : PetsTestBase
{
	public PetJobTests(LoginHost host) : base(host) { }

	[Fact]
	public void DrawsSpendGemsAddPetsAndLeaveThePageUsableAndTooFewGemsAreRefused()
	{
		EnterWithPets(gems: 300);
		Tap("SummonTab");
		Page<SummonPageController>();
		Assert.True(Shown("navTitleBar/rightBtn"));   // the pool

		// the day's free draw: no confirmation; closing its result gives the page its bars back
		Tap("m_BtnSingle");
		Until(() => Shown("SummonResult"));
		Tap("SummonResultClose");
		Assert.True(Shown("navBottomBar/TeamTab") && Shown("navTitleBar/rightBtn"));

		// then the machine's gems, once and ten times
		Tap("m_BtnSingle");
		Confirm();
		Until(() => Shown("SummonResult"));
		Assert.Equal(270, Me.GemsAmount);
		Tap("SummonResultClose");
		Tap("m_BtnMulti");
		Confirm();
		Until(() => Shown("SummonResult"));
		Assert.Equal(10, GameObject.Find("SummonResult").GetComponent<SummonResultController>().Icons.Count);
		Assert.Equal(0, Me.GemsAmount);
		Tap("SummonResultClose");

		// too few gems: the notice, and nothing is asked of the server
		Tap("m_BtnMulti");
		Assert.Equal("gemNotEnough", Utility.lastAlert.messageLabel.text);
		Assert.False(APIRequester.Instance.isCalling);
		Confirm();

		// the drawn pets are the player's, and the pet list shows them
		lock (Server.Lock) Assert.Contains("1020", SeedUser["pets"].Select(p => (string)p["pet_id"]));
		FromTeamTab<CharacterBackpackPage>("SummonButton");
		Until(() => Shown("PetIcon_1020"));
	}
}

public class PetDetailJobTests : PetsTestBase
{
	public PetDetailJobTests(LoginHost host) : base(host) { }

	static int LitStars(PetDetailPage_v2 detail) { return detail.info.stars.Count(s => s.spriteName == "Star"); }

	[Fact]
	public void ADetailShowsItsPetAndStarsItUpWithItsFragmentsOrShowsWhereToGetThem()
	{
		// the seed: 12 fragments of 1012 (star 1 to 2 takes 10), 10 of 1001 (star 3 to 4 takes 50); the routes are
		// not loaded before the login
		RedirectSetting.clearRedirectData();
		EnterWithPets();
		PetDetailPage_v2 detail = Detail("1012");
		Assert.Equal("pet_1012", detail.info.icon.GetComponentInChildren<PetIconController_v2>().IconSprite.spriteName);
		Assert.Equal(2, LitStars(detail));

		// the results show the stats and the star before and after
		Tap("btn_starUp");
		Idle();
		Assert.Equal(2, (int)ServerPet("3")["star_id"]);
		Until(() => Shown("PopupPetQualityResultPanel"));
		Assert.Equal("102 > 120", GameObject.Find("PopupPetQualityResultPanel").GetComponent<PetQualityUpSuccessPage>().atkLabel.text);
		Engine.Step();   // its close button is wired at its first frame
		Tap("PopupPetQualityResultPanel/closeButton");
		Until(() => Shown("PetLimitBreakResultPopup"));
		Assert.Equal("1 > 2", GameObject.Find("PetLimitBreakResultPopup").GetComponent<PetLimitBreakResultPopup>().starLabel.text);
		Tap("PetLimitBreakResultPopup/closeButton");
		Until(() => LitStars(detail) == 3);
		Assert.Equal(2, Me.PetList["3"].starSoul);
		// its fragments' routes at the first look: the summon, the wheel
		Tap("btn_getWay");
		Assert.Equal(new[] { "[A]", "[Z]" }, Routes());
		Tap("PetRedirectPopup/closeButton");

		// too few fragments: where to get them (chapter 2's battle), and no star
		Do("back");
		Page<CharacterBackpackPage>();
		Tap("PetIcon_1001");
		Page<PetDetailPage_v2>();
		Tap("btn_starUp");
		Assert.Equal(new[] { "[N]020001000100002001", "[Z]" }, Routes());
		Assert.False(APIRequester.Instance.isCalling);
		Assert.Equal(3, (int)ServerPet("2")["star_id"]);
	}

	static string[] Routes() { return GameObject.Find("PetRedirectPopup").GetComponentsInChildren<RedirectCell>().Select(c => c.name).ToArray(); }
}

public class PetListJobTests : PetsTestBase
{
	public PetListJobTests(LoginHost host) : base(host) { }

	static string[] Shown(CharacterBackpackPage page)
	{
		return page.petTable.GetComponent<UIBetterGrid>().AllCells.Select(c => c.GetComponent<PetIconController_v2>().PetData.pet_id).ToArray();
	}

	[Fact]
	public void ThePetListSortsAndFiltersAndKeepsItsSortAndTheFragmentAndGodListsShowTheirKinds()
	{
		lock (Server.Lock) SeedUser["pet_souls"]["1020"] = 4;
		EnterWithPets();
		CharacterBackpackPage list = FromTeamTab<CharacterBackpackPage>("SummonButton");
		Until(() => Shown(list).Length == 3);
		Assert.Equal(new[] { "1001", "1012", "1048" }, Shown(list));

		// the title bar's sort/filter popup: rarity first, and no water pets
		Tap("sortFilterButton");
		Tap("Sort_Rarity");
		Tap("Filter_water");
		Tap("SummonedPetFilterPopup/closeButton");
		Assert.Equal(new[] { "1001", "1012" }, Shown(list));

		// another start (from the team page, whose title bar is hidden): the sort is kept, and its button names it
		// with no error; the filters start full again
		Tap("TeamTab");
		Assert.Empty(Logged(LogType.Error, () => list = FromTeamTab<CharacterBackpackPage>("SummonButton")));
		Until(() => Shown(list).Length == 3);
		Assert.Equal(new[] { "1001", "1048", "1012" }, Shown(list));
		Until(() => NavBar.shardedNavBar.navTitleBar.sortBtn.btnLabel.text == "sort_Rarity");

		// the kinds held as a few fragments, each with its count; the gods
		Tap("TeamTab");
		CharacterBackpackPage fragments = FromTeamTab<CharacterBackpackPage>("NonSummonButton");
		Until(() => Shown(fragments).Length == 1);
		Assert.Equal("4", fragments.dict_tableIcons["1020"].lb_level.text);
		Tap("TeamTab");
		FromTeamTab<CharacterBackpackPage>("GodButton");
		Assert.True(Shown("GodBanner_5001"));
	}

	[Fact]
	public void TheProfilesLeaderPickMakesThePickedPetTheLeader()
	{
		EnterWithPets();
		Tap("ProfileButton");
		Tap("btnChangeLeader");
		CharacterBackpackPage pick = Page<CharacterBackpackPage>();
		Until(() => Shown("PetIcon_1012"));
		Tap("PetIcon_1012");
		Idle();
		lock (Server.Lock) Assert.Equal("3", (string)SeedUser["leader_pet"]);
		Assert.Equal("3", Me.leaderPetSerial);
		Until(() => Pm._currentDisplayConetentLayer != pick);
	}
}

public class ItemAndRecycleJobTests : PetsTestBase
{
	public ItemAndRecycleJobTests(LoginHost host) : base(host) { }

	[Fact]
	public void TheItemBackpackUsesABoxsChoiceAndAnItemOnceAndUpToItsLimit()
	{
		SetServerItem("9001002", 2);
		int ap;
		lock (Server.Lock) ap = (int)SeedUser["ap"];
		EnterWithPets();
		Tap("SettingButton");
		Page<SettingPage>();
		Tap("ItemBackpackButton");
		Page<ItemBackpackPage>();

		// a choose-a-reward box: confirm, pick the pet fragments, and they are the player's
		Tap("Item_9001002");
		Confirm();
		Until(() => Shown("ConfirmButton"));
		Tap("Option0");
		Tap("ConfirmButton");
		Idle();
		Assert.Equal(1, ServerItem("9001002"));
		Assert.Equal(20, ServerSettingManager.SharedManager.dict_AllPetBaseInfo["1001"].starSoul);

		// the seed's 5 AP items: one, then the other 4 at once (the limit is 5)
		Tap("Item_1");
		Tap("useOnceButton");
		Idle();
		Assert.Equal(4, ServerItem("1"));
		Tap("Item_1");
		Tap("useLimitButton");
		Idle();
		Assert.Equal(0, ServerItem("1"));
		lock (Server.Lock) Assert.Equal(ap + 50, (int)SeedUser["ap"]);
		Assert.Equal(0, Me.itemDict["1"].ItemQTY);
	}

	[Fact]
	public void AMaxedPetsWayToGetLeadsToTheRecycleWhichExchangesItsFragmentsForSpirit()
	{
		// the seed: pet 1048 (a summoned SR) at the star limit with 5 fragments, at 5 spirit each
		EnterWithPets();
		SpiritRecyclePage page = OpenRecycle();
		Tap("exchangeButton");
		Assert.Equal("25", GameObject.Find("SpiritRecycleResultPopup").GetComponent<SpiritRecycleResultPopup>().totalLabel.text);
		Tap("ExchangeConfirmButton");
		Idle();
		lock (Server.Lock) Assert.Equal(25, (int)SeedUser["spirit_point"]);
		Assert.Equal(25, Me.SpiritPoint);
		Assert.Equal("25", page.pointLabel.text);
		Assert.Equal(0, Me.PetList["1"].starSoul);
		Assert.Equal(12, Me.PetList["3"].starSoul);   // a pet below the limit keeps its fragments
	}

	[Fact]
	public void TheSpiritShopsSellForTheirPointsAndRefuseWhenShort()
	{
		lock (Server.Lock) SeedUser["spirit_point"] = 25;
		EnterWithPets();
		SpiritRecyclePage page = OpenRecycle();
		ShopCellGroup cells = page.shopLayer.shopCellGroup;
		Tap("Tab1");
		Until(() => cells.dataList != null);
		ShopItemData[] goods = cells.dataList.Cast<ShopItemData>().ToArray();
		Assert.All(goods, g => Assert.Equal(ShopItemData.ItemPayment.SpiritPoint, g.itemPayment));
		// each price shows its points' icon
		ShopItemCell cell = GameObject.Find("grid/Cell0").GetComponent<ShopItemCell>();
		Assert.True(cell.m_AssetIcon.gameObject.activeInHierarchy);
		Assert.Equal(RewardType.SpiritPoint, cell.m_AssetIcon.AssetType);

		Tap("grid/Cell0");	// 5 fragments of 1012 for 20
		Until(() => Shown("UIAlert"));
		Confirm();
		Assert.Equal("5", page.pointLabel.text);
		Assert.Equal(17, Me.PetList["3"].starSoul);
		Assert.True(page.shopLayer.refreshPetList);
		Assert.Equal(2, goods[0].currentAmount);
		lock (Server.Lock) Assert.Equal(5, (int)SeedUser["spirit_point"]);

		Tap("grid/Cell1");	// a stone for 10
		Engine.Run(0.5f);
		Assert.False(Shown("UIAlert"));
		Assert.Equal("notEnough", Engine.Roots().SelectMany(r => r.GetComponentsInChildren<PopupAlert>()).Last().label.text);

		Tap("leftBtn");	// the god spirit shop, its points the seed's 40
		Until(() => cells.dataList.Cast<ShopItemData>().All(g => g.itemPayment == ShopItemData.ItemPayment.GodSpiritPoint));
		Tap("grid/Cell0");
		Until(() => Shown("UIAlert"));
		Confirm();
		Assert.Equal("10", page.pointLabel.text);
		Assert.Equal(5, Me.GodPetList["g1"].starSoul);
	}
}
