// The board and damage rules of the battle engine, through CoreGameSystem: the refill (gravity and new blocks),
// the loss on six ice tiles, who acts first in PvP, and the damage of PetAttack with its reductions and the
// undying rule. The engine sits on its own object with the battle's mode, as the battle scene holds it.
using System;
using System.Collections;
using System.Reflection;
using GameEngine_Battle;
using GameEngine_Pet;
using GameEngine_Pet.Skill;
using SimpleJSON;
using UnityEngine;
using Xunit;

public class BattleBoardTests : LoginTestBase
{
	public BattleBoardTests(LoginHost host) : base(host) { }

	const BindingFlags Any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

	/// <summary>The engine with the mode of a battle of that kind (its start already run), on its own object.</summary>
	internal static CoreGameSystem NewCore(BattleType kind)
	{
		BattleObject battle = new BattleObject("1") { SType = kind };
		GameObject go = Engine.CreateObject("CoreGameSystem", typeof(CoreGameSystem));
		CoreGameSystem core = go.GetComponent<CoreGameSystem>();
		BattleMode mode = BattleMode.Create(go, battle);
		mode.started = true;
		core.Mode = mode;
		typeof(CoreGameSystem).GetField("_currentBattle", Any).SetValue(core, battle);
		Engine.Step();
		return core;
	}

	static Pet AddPet(CoreGameSystem core, bool enemy, int hp, int attack = 100, float speed = 0f, BlockType property = BlockType.COLOR_RED)
	{
		JSONNode node = JSON.Parse("{}");
		node["pet_id"] = "100" + (core._playerPets.Count + core._enemyPets.Count);
		node["property"].AsInt = (int)property;
		node["hp"].AsInt = hp;
		node["attack"].AsInt = attack;
		node["speed"].AsFloat = speed;
		Pet pet = core.CreatePet(new PetSerializedData_v2(node), enemy, null);
		(enemy ? core._enemyPets : core._playerPets).Add(pet);
		return pet;
	}

	static object Call(CoreGameSystem core, string method, params object[] args)
	{
		foreach (MethodInfo m in typeof(CoreGameSystem).GetMethods(Any))
			if (m.Name == method && m.GetParameters().Length == args.Length) return m.Invoke(core, args);
		throw new MissingMethodException(method);
	}

	static bool Refilling(CoreGameSystem core) { return (bool)typeof(CoreGameSystem).GetField("refillingBlocks", Any).GetValue(core); }

	static void AssertBoardFull(CoreGameSystem core)
	{
		for (int x = 0; x < ECoreGame.GAME_TILE_COLUMN; x++)
			for (int y = 0; y < ECoreGame.GAME_TILE_ROW; y++)
			{
				Block b = core._tiles[x, y];
				Assert.True(b != null, "empty cell " + x + "," + y);
				Assert.Equal(x, b.posGrid.x);
				Assert.Equal(y, b.posGrid.y);
			}
	}

	[Fact]
	public void RefillFillsTheBoardAndBlocksFallIntoTheHoles()
	{
		CoreGameSystem core = NewCore(BattleType.Story);
		core.FillBlocks(false);
		Until(() => !Refilling(core), 20f);
		AssertBoardFull(core);

		// a hole in the middle of column 3: what stood above it falls, a new block comes in at the top
		int col = 3, hole = 2;
		Block above = core._tiles[col, hole - 1];
		Block hit = core._tiles[col, hole];
		core._tiles[col, hole] = null;
		UnityEngine.Object.Destroy(hit.gameObject);
		Engine.Step();
		core.FillBlocks(false);
		Until(() => !Refilling(core), 20f);

		AssertBoardFull(core);
		Assert.Same(above, core._tiles[col, hole]);
		Assert.DoesNotContain(hit, core._tiles.Cast());
	}

	[Fact]
	public void SixIceTilesLoseTheBoard()
	{
		CoreGameSystem core = NewCore(BattleType.Story);
		core.FillBlocks(false);
		Until(() => !Refilling(core), 20f);

		for (int i = 0; i < 5; i++) core._tiles[i, 0]._type = 411;
		Assert.False((bool)Call(core, "reachLostConditions"));
		core._tiles[0, 1]._type = 411;
		Assert.True((bool)Call(core, "reachLostConditions"));

		AddPet(core, false, 100);
		AddPet(core, true, 100);
		Call(core, "afterRoundEnd");
		Until(() => core._gameState == GameState.GAME_END, 5f);
	}

	[Fact]
	public void InPvPTheFasterTeamActsFirstAndATieGoesToThePlayer()
	{
		CoreGameSystem core = NewCore(BattleType.PVP);
		AddPet(core, false, 100, speed: 120);
		AddPet(core, false, 100, speed: 80);
		Pet e1 = AddPet(core, true, 100, speed: 150);
		AddPet(core, true, 100, speed: 50);
		Assert.True((bool)Call(core, "IsPlayerAttackFirstAtPVP"));

		e1.PetData.Speed = 151;
		Assert.False((bool)Call(core, "IsPlayerAttackFirstAtPVP"));
	}

	static CurrentRoundAttack Hit(Pet attacker, float damage)
	{
		CurrentRoundAttack atk = new CurrentRoundAttack();
		atk.x = damage;
		atk.y = 1f;
		atk.z = (float)(int)attacker.GetProperty();
		atk.z2 = -1f;
		return atk;
	}

	[Fact]
	public void PetAttackTakesShieldsOffAndAnUndyingBuffLeavesOneHP()
	{
		CoreGameSystem core = NewCore(BattleType.Story);
		Pet player = AddPet(core, false, 1000);
		Pet enemy = AddPet(core, true, 300);

		// red on red: the element leaves the damage as it is
		DamageContainer plain = (DamageContainer)Call(core, "PetAttack", player, enemy, Hit(player, 120f), false);
		Assert.Equal(120, (int)plain.damage);

		// a stored shield of 50 takes 50 off the hit and is spent
		BuffPositive.BuffShield.Store shield = new BuffPositive.BuffShield.Store { storage = 50 };
		enemy.AddBuff(shield, true, false);
		DamageContainer shielded = (DamageContainer)Call(core, "PetAttack", player, enemy, Hit(player, 120f), false);
		Assert.Equal(70, (int)shielded.damage);
		Assert.Equal(0, shield.storage);

		// a lethal hit on an undying enemy leaves it at 1 HP; without the buff it is lethal
		DamageContainer lethal = (DamageContainer)Call(core, "PetAttack", player, enemy, Hit(player, 500f), false);
		Assert.Equal(500, (int)lethal.damage);
		enemy.AddBuff(new BuffPositive.Death(), true, false);
		DamageContainer saved = (DamageContainer)Call(core, "PetAttack", player, enemy, Hit(player, 500f), false);
		Assert.Equal(299, (int)saved.damage);
	}
}

static class GridExtensions
{
	public static System.Collections.Generic.IEnumerable<Block> Cast(this Block[,] grid)
	{
		foreach (Block b in grid) yield return b;
	}
}
