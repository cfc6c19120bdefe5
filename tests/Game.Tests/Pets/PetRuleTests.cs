// The rules the pet screens rest on: which draw machines are open, the pet list's sort and filters,
// the multi-use limit of an item, and the spirit recycle totals.
using System;
using System.Collections.Generic;
using System.Linq;
using GameEngine_Pet;
using Newtonsoft.Json.Linq;
using SimpleJSON;
using UnityEngine;
using Xunit;

public class PetRuleTests : PetsTestBase
{
	public PetRuleTests(LoginHost host) : base(host) { }

	[Fact]
	public void OnlyStartedUnexpiredMachinesInTheirTimeslotAreListed()
	{
		long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
		lock (Server.Lock)
		{
			JArray machines = (JArray)Server.PetSetting["draw_machines"];
			JObject later = (JObject)machines[0].DeepClone(), slotted = (JObject)machines[0].DeepClone();
			later["id"] = 3; later["start_time"] = now + 3600;
			slotted["id"] = 4; slotted["timeslot_detail"] = JArray.Parse("[{\"type\":3,\"start_datetime\":\"2001-01-01 00:00:00\",\"end_datetime\":\"2002-01-01 00:00:00\"}]");
			machines.Add(later);
			machines.Add(slotted);
		}
		EnterWithPets();
		Open<SummonPageController>();
		Assert.NotNull(GameObject.Find("Cat1"));
		foreach (string closed in new[] { "Cat2", "Cat3", "Cat4" }) Assert.Null(GameObject.Find(closed));
	}

	static CharacterBaseInfo_v2 Kind(string id, Rarity rarity, int property, int clan)
	{
		return new CharacterBaseInfo_v2(JSON.Parse("{\"pet_id\":\"" + id + "\",\"rarity\":" + (int)rarity + ",\"property\":" + property + ",\"clans\":[" + clan + "]}"));
	}

	[Fact]
	public void PetsSortByTheFirstKeyThenTheNextThenTheirId()
	{
		List<CharacterBaseInfo_v2> pets = new List<CharacterBaseInfo_v2>
		{
			Kind("3", Rarity.R, 2, 11), Kind("1", Rarity.SR, 5, 12), Kind("2", Rarity.R, 1, 13),
		};
		pets.Sort(new PetComparer(new List<SummonedPetFilterPopup.SortingEnum> { SummonedPetFilterPopup.SortingEnum.Rarity, SummonedPetFilterPopup.SortingEnum.Property }));
		Assert.Equal(new[] { "1", "2", "3" }, pets.Select(p => p.pet_id));
		pets.Sort(new PetComparer(new List<SummonedPetFilterPopup.SortingEnum> { SummonedPetFilterPopup.SortingEnum.Property }));
		Assert.Equal(new[] { "2", "3", "1" }, pets.Select(p => p.pet_id));

		// an element outside the five colours counts as nihility, a clan outside 11-14 as unknown
		Assert.Equal(SummonedPetFilterPopup.FilterEnum.water, SummonedPetFilterPopup.FilterOfProperty(2));
		Assert.Equal(SummonedPetFilterPopup.FilterEnum.nihility, SummonedPetFilterPopup.FilterOfProperty(9));
		Assert.Equal(SummonedPetFilterPopup.FilterEnum.unknown, SummonedPetFilterPopup.FilterOfClan(20));
	}

	static int UseAll(ItemData item)
	{
		MultiItemUsePopup popup = Engine.CreateObject("MultiItemUsePopup", typeof(MultiItemUsePopup)).GetComponent<MultiItemUsePopup>();
		int amount = -1;
		popup.SetupData(item);
		popup.SetitemUseAmount = a => amount = a;
		popup.OnClick_ItemUse(popup.useLimitButton);
		return amount;
	}

	[Fact]
	public void MultiUseTakesAsManyAsHeldUpToTheLimitOfItsKind()
	{
		ServerSettingManager s = ServerSettingManager.SharedManager;
		s.itemUseLimit = 10;
		s.apItemUseLimit = 5;
		ItemData ap = new ItemData { Item_id = "1", ItemQTY = 8, Item_Type = ItemData.ItemType.consumable, Consumable_Item = ItemData.ConsumableItem.Ap_item };
		ItemData box = new ItemData { Item_id = "9001001", ItemQTY = 12, Item_Type = ItemData.ItemType.gacha_box };
		ItemData few = new ItemData { Item_id = "9001001", ItemQTY = 3, Item_Type = ItemData.ItemType.gacha_box };
		ItemData single = new ItemData { Item_id = "9001005", ItemQTY = 7, Item_Type = ItemData.ItemType.gacha_box };
		Assert.Equal(5, UseAll(ap));
		Assert.Equal(10, UseAll(box));
		Assert.Equal(3, UseAll(few));
		Assert.Equal(1, UseAll(single));
	}

	[Fact]
	public void RecycleTotalsAreFragmentsTimesTheRateOfTheirRarityAndTheServerChecksThem()
	{
		EnterWithPets();
		SpiritRecycleResultPopup popup = Engine.CreateObject("SpiritRecycleResultPopup", typeof(SpiritRecycleResultPopup)).GetComponent<SpiritRecycleResultPopup>();
		popup.SetupData(new Dictionary<Rarity, int> { { Rarity.SSR, 3 }, { Rarity.R, 4 } }, new Dictionary<Rarity, int> { { Rarity.SR, 2 } }, SpiritRecyclePage.SpiritShopType.Pet);
		// summoned: 3 x 10 + 4 x 2; event: 2 x 10
		Assert.Equal("58", popup.totalLabel.text);

		// the server has no such fragments: the totals differ and nothing is recycled
		popup.ExchangeConfirm();
		Idle();
		Assert.Equal(0, Me.SpiritPoint);
		lock (Server.Lock) Assert.Null(SeedUser["spirit_point"]);
	}
}
