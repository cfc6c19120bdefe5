// The rules the PvP jobs rest on: the tower manager's setup and its energy clamps, the arena's refresh price
// ladder and refill costs, the honour exchange's order of refusals, and the tower's card draw costs.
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
		MainPageController.instance.ToPVPArena(null);
		PVPBattlePage battle = TopAs<PVPMainNavPage>().m_BattlePage;
		string[] shown = new string[8];
		for (int n = 0; n < shown.Length; n++)
		{
			lock (Server.Lock) User["pvp"]["refresh_opponent"] = n;
			battle.refreshMyPVPInfo();
			Settle();
			bool paid = battle.refreshOpponentCostLabel.transform.parent.gameObject.activeSelf;
			shown[n] = paid ? battle.refreshOpponentCostLabel.text : "free " + battle.freeRefreshOpponentCountLabel.text;
		}
		Assert.Equal(new[] { "free 3/3", "free 2/3", "free 1/3", "10", "20", "40", "80", "80" }, shown);

		// refills cost 50, 100, 200 gems by the day's count, then none is left; a refill asked at a stale
		// price gets the server's count back and costs nothing
		int gems = ServerGems;
		battle.OnBtnRefillClick();
		ConfirmAlert();
		Assert.Equal(gems -= 50, ServerGems);
		battle.OnBtnRefillClick();
		ConfirmAlert();
		Assert.Equal(gems, ServerGems);
		Assert.Equal(1, Me.m_PvPRefillCount);
		battle.OnBtnRefillClick();
		ConfirmAlert();
		Assert.Equal(gems -= 100, ServerGems);
		battle.refreshMyPVPInfo();
		Settle();
		battle.OnBtnRefillClick();
		ConfirmAlert();
		Assert.Equal(gems -= 200, ServerGems);
		battle.refreshMyPVPInfo();
		Settle();
		battle.OnBtnRefillClick();
		Assert.Equal("challengeNoRemain", ConfirmAlert());
	}

	static string Refusal(string gift)
	{
		PvPRewardExchangeElement row = Engine.CreateObject("Exchange", typeof(UIButton), typeof(PvPRewardExchangeElement)).GetComponent<PvPRewardExchangeElement>();
		if (gift != null) row.SetupEleData(JSON.Parse(gift));
		row.OnBtnExchangeClicked();
		Engine.Step();
		if (Utility.lastAlert == null) return null;
		string message = Utility.lastAlert.messageLabel.text;
		Utility.lastAlert.Close(false);
		return message;
	}

	[Fact]
	public void ExchangeRefusesByRankThenQuantityThenExpiry()
	{
		Me.PvPInfo.ELOScore = 1350;   // rank C
		Me.HonorCrystalAmout = 1000;
		const string item = "\"gift_id\":1,\"asset_type\":5,\"asset_id\":\"7\",\"value\":1,\"exploits_cost\":10,";
		Assert.Equal("peeRank", Refusal("{" + item + "\"store_id\":4,\"qty_limit\":1,\"current_count\":1,\"expiry_time\":1}"));
		Assert.Equal("peeQuantity", Refusal("{" + item + "\"store_id\":0,\"qty_limit\":2,\"current_count\":2,\"expiry_time\":1}"));
		// a limit of 0 is no stock check
		Assert.Equal("peeExpired", Refusal("{" + item + "\"store_id\":0,\"qty_limit\":0,\"current_count\":5,\"expiry_time\":1}"));
		Assert.Null(Refusal("{" + item + "\"store_id\":1,\"qty_limit\":-1,\"current_count\":0,\"expiry_time\":2000000000}"));
		Assert.Null(Refusal(null));   // no data: only blocked
	}

	[Fact]
	public void CardDrawCostsByOpenedCountAndShufflesTheRest()
	{
		LoggedIn();
		JArray rewards = new JArray(
			new JObject { ["asset_type"] = 5, ["asset_id"] = "8", ["value"] = 2 },
			new JObject { ["asset_type"] = 5, ["asset_id"] = "7", ["value"] = 1 },
			new JObject { ["asset_type"] = 0, ["asset_id"] = "", ["value"] = 500 });
		lock (Server.Lock) User["pvp_tower"] = new JObject { ["reset_count"] = 0, ["eligible_difficulty"] = 0, ["card"] = new JObject { ["rewards"] = rewards, ["drew"] = new JArray() } };
		PVPTowerCardController cards = Engine.Create<PVPTowerCardController>();
		cards.Setup(rewards.Select(r => new RewardData(JSON.Parse(r.ToString()))).ToList(), new List<int> { 0, 20, 50 });
		CardReward[] faces = cards.cardGrid.GetComponentsInChildren<CardReward>();
		Assert.Equal("CardReward_Free", cards.costLabel.text);

		faces[0].SendMessage("OnClick");
		Settle();
		Assert.True(faces[0].choosed);
		Assert.Equal(2000, ServerGems);
		Assert.Equal("20", cards.costLabel.text);

		faces[1].SendMessage("OnClick");
		Settle();
		Assert.Equal(1980, ServerGems);
		Assert.Equal(1980, Me.GemsAmount);
		Assert.Equal("50", cards.costLabel.text);
		// the card left shows the reward not drawn yet
		string[] drawn = { faces[0].reward.Value + ":" + faces[0].reward.RewardType, faces[1].reward.Value + ":" + faces[1].reward.RewardType };
		string left = faces[2].reward.Value + ":" + faces[2].reward.RewardType;
		Assert.Equal(new[] { "1:Item", "2:Item", "500:Coin" }, drawn.Concat(new[] { left }).OrderBy(x => x));
	}
}
