// The pet screens' jobs, one a test, each through the game's own pages.
using System;
using System.Linq;
using GameEngine_Pet;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

public class PetJobTests : PetsTestBase
{
	public PetJobTests(LoginHost host) : base(host) { }

	[Fact]
	public void SummonOnceAndTenTimesPaysFreeThenTicketThenGemsAndTheNewPetIsInTheBackpack()
	{
		SetServerItem(GameServer.TicketItem, 1);
		EnterWithPets(gems: 300);
		SummonPageController page = Open<SummonPageController>();
		Assert.NotNull(GameObject.Find("Cat1"));
		Assert.Null(GameObject.Find("Cat2"));

		// the day's free draw: no confirmation, nothing paid, the result shown
		page.OnBtnSingleDrawClicked();
		Idle();
		Until(() => GameObject.Find("SummonResult") != null);
		Assert.False(Me.CanFreeDraw);
		Tap("SummonResultClose");
		Assert.Null(GameObject.Find("SummonResult"));

		// then the ticket, then the machine's gems
		page.OnBtnSingleDrawClicked();
		Confirm();
		Until(() => GameObject.Find("SummonResult") != null);
		Assert.Equal(0, ServerItem(GameServer.TicketItem));
		Assert.Equal(300, Me.GemsAmount);
		Tap("SummonResultClose");
		page.OnBtnSingleDrawClicked();
		Confirm();
		Assert.Equal(270, Me.GemsAmount);
		Tap("SummonResultClose");

		// ten at once: ten results; then gems too few: nothing is asked of the server
		page.OnBtnMultiDrawClicked();
		Confirm();
		Until(() => GameObject.Find("SummonResult") != null);
		Assert.Equal(10, GameObject.Find("SummonResult").GetComponent<SummonResultController>().Icons.Count);
		Assert.Equal(0, Me.GemsAmount);
		Tap("SummonResultClose");
		page.OnBtnMultiDrawClicked();
		Assert.Null(Utility.lastAlert);
		Assert.False(APIRequester.Instance.isCalling);

		// the drawn pets are the player's, and the pet list shows them
		string[] owned;
		lock (Server.Lock) owned = SeedUser["pets"].Select(p => (string)p["pet_id"]).ToArray();
		Assert.Contains("1020", owned);
		CharacterBackpackPage list = Open<CharacterBackpackPage>(p => p.setupPetListOutMode(true));
		Until(() => list.dict_tableIcons.Count == owned.Length);
		Assert.True(list.dict_tableIcons.ContainsKey("1020"));
	}
}

public class PetDetailJobTests : PetsTestBase
{
	public PetDetailJobTests(LoginHost host) : base(host) { }

	[Fact]
	public void APetOfTheListOpensItsDetailAndStarsUpWithItsFragments()
	{
		lock (Server.Lock) SeedUser["pet_souls"] = new JObject { ["1048"] = 30 };
		EnterWithPets();
		CharacterBackpackPage list = Open<CharacterBackpackPage>(p => p.setupPetListOutMode(true));
		Until(() => GameObject.Find("PetIcon_1048") != null);
		Tap("PetIcon_1048");
		Until(() => Pm._currentDisplayConetentLayer is PetDetailPage_v2 && !Pm._touchBlocker.activeInHierarchy);
		PetDetailPage_v2 detail = (PetDetailPage_v2)Pm._currentDisplayConetentLayer;
		Assert.Equal("1048", detail.MyPetData.pet_id);
		Assert.Equal(30, detail.MyPetData.starSoul);

		detail.OnClick_StarUp();
		Idle();
		lock (Server.Lock) Assert.Equal(3, (int)SeedUser["pets"].First(p => (string)p["pet_id"] == "1048")["star_id"]);
		Until(() => Me.PetList["1"].starData.ID == 3);
		Assert.Equal(5, Me.PetList["1"].starSoul);
	}
}

public class PetListJobTests : PetsTestBase
{
	public PetListJobTests(LoginHost host) : base(host) { }

	static string[] Shown(CharacterBackpackPage page)
	{
		UIScrollModule module = (UIScrollModule)typeof(CharacterBackpackPage).GetField("_petScrollModule", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(page);
		return module.DataList.Select(d => ((CharacterBaseInfo_v2)d).pet_id).ToArray();
	}

	GameObject SortPopupPrefab;

	CharacterBackpackPage OpenList(bool summoned)
	{
		GameObject prefab = SortPopupPrefab = Engine.CreateObject("SortFilterPopup", typeof(SummonedPetFilterPopup));
		prefab.SetActive(false);
		return Open<CharacterBackpackPage>(p =>
		{
			typeof(CharacterBackpackPage).GetField("sortFilterPrefab", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(p, prefab);
			p.setupPetListOutMode(summoned);
		});
	}

	[Fact]
	public void ThePetListSortsAndFiltersAndKeepsItsSortAcrossStarts()
	{
		// kinds held as a few fragments are not in the pet list
		lock (Server.Lock) SeedUser["pet_souls"] = new JObject { ["1020"] = 4, ["1030"] = 6 };
		EnterWithPets();
		CharacterBackpackPage list = OpenList(true);
		Until(() => Shown(list).Length == 3, 2f);
		Assert.Equal(new[] { "1001", "1012", "1048" }, Shown(list));

		// the title bar's sort/filter button hands the popup to the page: rarity first, and no water pets
		GameObject shown = CommonMethod.ShowPopUpPage(SortPopupPrefab);
		NavBar.shardedNavBar.sortFilterButton.openSortFilter(shown.GetComponent<PopupPageContainer>());
		Tap("Sort_Rarity");
		Tap("Filter_water");
		shown.GetComponent<SummonedPetFilterPopup>().OnClose();
		Assert.Equal(new[] { "1001", "1012" }, Shown(list));

		// another start: the sort is kept, the filters start full again
		Pm.OnBackButtonTapped();
		Until(() => !Pm._touchBlocker.activeInHierarchy);
		CharacterBackpackPage again = OpenList(true);
		Until(() => Shown(again).Length == 3);
		Assert.Equal(new[] { "1001", "1048", "1012" }, Shown(again));

		// the fragment list (the main scene's own page): those kinds, most fragments first, each showing its count
		Pm.OnBackButtonTapped();
		Until(() => !Pm._touchBlocker.activeInHierarchy);
		CharacterBackpackPage fragments = Msc.GetNonSummonList().GetComponent<CharacterBackpackPage>();
		Pm.PushNewNavPageLayer(fragments, Msc._controllerContainer.transform, true);
		Until(() => Pm._currentDisplayConetentLayer == fragments && !Pm._touchBlocker.activeInHierarchy);
		Until(() => Shown(fragments).Length == 2, 2f);
		Assert.Equal(new[] { "1030", "1020" }, Shown(fragments));
		Until(() => fragments.dict_tableIcons.ContainsKey("1020"));
		Assert.Equal("4", fragments.dict_tableIcons["1020"].lb_level.text);
	}

	[Fact]
	public void TheGodListShowsTheGodsAndTheLeaderPickMakesALeader()
	{
		EnterWithPets();
		CharacterBackpackPage gods = Open<CharacterBackpackPage>(p => p.Mode = CharacterBackpackPage.CharacterBackpackMode.AllGodBackpack);
		Until(() => gods.GodBanners.Count == 1);
		Assert.NotNull(GameObject.Find("GodBanner_5001"));
		Pm.OnBackButtonTapped();
		Until(() => !Pm._touchBlocker.activeInHierarchy);

		CharacterBackpackPage pick = Open<CharacterBackpackPage>(p => p.setupOnePetMode(true));
		Until(() => GameObject.Find("PetIcon_1012") != null);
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
	public void TheItemBackpackUsesOneChoosesARewardAndUsesManyUpToTheLimit()
	{
		SetServerItem("1", 8);
		int ap;
		lock (Server.Lock) ap = (int?)SeedUser["ap"] ?? 0;
		SetServerItem("9001002", 2);
		EnterWithPets();
		Open<ItemBackpackPage>(p => p.setupItemBackPack());
		Until(() => GameObject.Find("Item_9001002") != null);

		// a choose-a-reward box: confirm, pick the pet fragments, and they are the player's
		Tap("Item_9001002");
		Confirm();
		Until(() => GameObject.Find("ConfirmButton") != null);
		Tap("Option0");
		Tap("ConfirmButton");
		Idle();
		Assert.Equal(1, ServerItem("9001002"));
		Assert.Equal(10, ServerSettingManager.SharedManager.dict_AllPetBaseInfo["1001"].starSoul);

		// an AP item: the popup offers one or as many as the limit allows (5 of 8)
		Tap("Item_1");
		MultiItemUsePopup multi = Find<MultiItemUsePopup>();
		Assert.NotNull(multi);
		multi.OnClick_ItemUse(multi.useLimitButton);
		Idle();
		Assert.Equal(3, ServerItem("1"));
		lock (Server.Lock) Assert.Equal(ap + 50, (int)SeedUser["ap"]);
		Assert.Equal(3, Me.itemDict["1"].ItemQTY);
	}

	[Fact]
	public void SpiritRecycleTotalsTheFragmentsOfMaxedPetsAndExchangesThem()
	{
		lock (Server.Lock)
		{
			JToken pet = SeedUser["pets"].First(p => (string)p["pet_id"] == "1001");
			pet["star_id"] = 6;
			((JArray)SeedUser["pets"]).Add(new JObject { ["serial"] = 9, ["pet_id"] = "1030", ["level"] = 1, ["star_id"] = 6, ["quality"] = 0 });
			SeedUser["pet_souls"] = new JObject { ["1001"] = 8, ["1030"] = 5, ["1048"] = 40 };
		}
		EnterWithPets();
		SpiritRecyclePage page = Open<SpiritRecyclePage>();
		Until(() => !page.petListLayer.firstIn);
		page.petListLayer.ShowExchangePopUp();
		SpiritRecycleResultPopup result = Find<SpiritRecycleResultPopup>();
		// 8 fragments of a summoned SSR at 10, 5 of an event SR at 10; the unmaxed pet's stay
		Assert.Equal("130", result.totalLabel.text);
		result.ExchangeConfirm();
		Idle();
		lock (Server.Lock) Assert.Equal(130, (int)SeedUser["spirit_point"]);
		Assert.Equal(130, Me.SpiritPoint);
		Assert.Equal(0, Me.PetList["2"].starSoul);
		Assert.Equal(40, Me.PetList["1"].starSoul);
	}
}
