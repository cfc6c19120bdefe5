// The rules the PvP jobs rest on: the tower manager's setup and its energy clamps, the arena's refresh price
// ladder and refill costs.
using System.Collections.Generic;
using System.Linq;
using GameEngine_Pet;
using Newtonsoft.Json.Linq;
using SimpleJSON;
using UnityEngine;
using Xunit;

public class PvpRuleTests : PvpTestBase
{
	public PvpRuleTests(LoginHost host) : base(host) { }

	static PetSerializedData_v2 Pet(string serial)
	{
		PetSerializedData_v2 pet = new PetSerializedData_v2(JSON.Parse("{\"serial\":\"" + serial + "\",\"pet_id\":\"1048\"}"));
		Me.PetList[serial] = pet;
		return pet;
	}

	[Fact]
	public void TowerSetupReadsTheRunAndClampsEnergy()
	{
		PVPTowerManager m = PVPTowerManager.instance;
		PetSerializedData_v2 one = Pet("1");
		Pet("2");
		Pet("3");
		m.SetUp(JSON.Parse("{\"eligible_difficulty\":1}"));   // no run: nothing read
		Assert.False(m.hasRecord);
		Assert.Equal(PVPTowerDifficulty.Normal, m.challengableLevel);

		m.SetUp(JSON.Parse(@"{""difficulty"":1,""completed_level"":2,""reset_count"":1,""eligible_difficulty"":1,
			""previous_pet_list"":[""1"",""9""],""previous_god_list"":[],
			""my_team"":{""pets"":[{""pet_serial_id"":""1"",""battle_energy"":3},{""pet_serial_id"":""2"",""battle_energy"":0}],""pet_gods"":[]},
			""waves"":[{""display_name"":""A"",""user_id"":""1""},{""display_name"":""B"",""user_id"":""2""}]}"));
		Assert.True(m.hasRecord);
		Assert.Equal(PVPTowerDifficulty.Hard, m.difficulty);
		Assert.Equal(3, m.currentLevel);   // the level after the last completed
		Assert.Equal(1, m.resetCount);
		Assert.Equal(new[] { "1", "2" }, m.playerPetPool.Keys);
		Assert.Equal(new[] { 0, 1 }, m.battleList.Select(b => b.index));
		Assert.Contains(one, m.playerTeam.PetList);   // the unknown serial is left out

		Assert.Equal(3, m.GetTargetPetActionPoint("1"));
		Assert.Equal(0, m.GetTargetPetActionPoint("7"));
		m.UpdatePlayerPetPoint("1", -4);
		Assert.Equal(0, m.GetTargetPetActionPoint("1"));
		Assert.False(m.PetCanJoinTeam("1"));
		m.UpdatePlayerPetPoint("2", ServerSettingManager.SharedManager.pvpTowerPetActionCost);
		Assert.True(m.PetCanJoinTeam("2"));

		// a later answer overwrites the energy it lists and keeps the rest; a whole table replaces it
		m.SetUp(JSON.Parse(@"{""difficulty"":0,""my_team"":{""pets"":[{""pet_serial_id"":""3"",""battle_energy"":4}]},""waves"":[]}"));
		Assert.Equal(1, m.GetTargetPetActionPoint("2"));
		Assert.Equal(1, m.currentLevel);
		m.UpdatePlayerPetsPoint(JSON.Parse("{\"3\":2}"));
		Assert.Equal(0, m.GetTargetPetActionPoint("2"));
		Assert.Equal(2, m.GetTargetPetActionPoint("3"));

		m.UpdatePlayerPetPool(new List<string> { "1", "1", "8" });
		Assert.Equal(new[] { "1" }, m.playerPetPool.Keys);
	}

	[Fact]
	public void ArenaRefreshDoublesUpToItsCapAndRefillsCostByCount()
	{
		LoggedIn();
		Mode("ArenaButton");
		PVPBattlePage battle = TopAs<PVPMainNavPage>().m_BattlePage;
		string[] shown = new string[8];
		for (int n = 0; n < shown.Length; n++)
		{
			bool paid = battle.refreshOpponentCostLabel.transform.parent.gameObject.activeSelf;
			shown[n] = paid ? battle.refreshOpponentCostLabel.text : "free " + battle.freeRefreshOpponentCountLabel.text;
			Tap("m_BtnRefresh");
			if (paid) ConfirmAlert();
			ConfirmAlert();
		}
		Assert.Equal(new[] { "free 3/3", "free 2/3", "free 1/3", "10", "20", "40", "80", "80" }, shown);

		// refills cost 50, 100, 200 gems by the day's count (each after a challenge is used), then none is left
		int gems = ServerGems;
		foreach (int price in new[] { 50, 100, 200, 0 })
		{
			lock (Server.Lock) User["pvp"]["challenge_remain"] = 4;
			Do("back");
			Mode("ArenaButton");
			Tap("m_BtnRefillChallengeLimit");
			if (price == 0) Assert.Equal("challengeNoRemain", ConfirmAlert());
			else ConfirmAlert();
			Assert.Equal(gems -= price, ServerGems);
		}
	}
}
