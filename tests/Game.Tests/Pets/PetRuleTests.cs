// The rules the pet screens rest on: which draw machines are open, the pet list's sort and filters, and the
// spirit recycle's check of its totals.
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
		Tap("SummonTab");
		Page<SummonPageController>();
		Assert.True(Shown("Cat1"));
		foreach (string closed in new[] { "Cat2", "Cat3", "Cat4" }) Assert.False(Shown(closed));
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

	[Fact]
	public void ARecycleWhoseTotalsNoLongerMatchTheServersFragmentsIsRefused()
	{
		EnterWithPets();
		OpenRecycle();
		Tap("exchangeButton");
		// the server's fragments changed since the page counted them: 5 x 5 is no longer its total
		lock (Server.Lock) SeedUser["pet_souls"]["1048"] = 7;
		Tap("ExchangeConfirmButton");
		Idle();
		Assert.Equal(0, Me.SpiritPoint);
		lock (Server.Lock)
		{
			Assert.Null(SeedUser["spirit_point"]);
			Assert.Equal(7, (int)SeedUser["pet_souls"]["1048"]);
		}
	}
}
