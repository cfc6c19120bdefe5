// The skills and buffs of the battle engine, through CoreGameSystem: a skill's effect code turns into its buff on the
// pets it names, damage-up and shield buffs change a hit by their values, a buff ends after its timing, a silence stops
// a skill, and a delayed skill fires on its turn. The engine sits on its own object with the battle's mode.
using System;
using System.Collections.Generic;
using System.Reflection;
using GameEngine_Battle;
using GameEngine_Pet;
using GameEngine_Pet.Skill;
using SimpleJSON;
using UnityEngine;
using Xunit;

public class SkillTests : LoginTestBase
{
	public SkillTests(LoginHost host) : base(host) { }

	const BindingFlags Any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

	static CoreGameSystem NewCore() { return BattleBoardTests.NewCore(BattleType.Story); }

	static Pet AddPet(CoreGameSystem core, bool enemy, int hp = 1000, string skill = null, BlockType property = BlockType.COLOR_RED)
	{
		JSONNode node = JSON.Parse("{}");
		node["pet_id"] = "100" + (core._playerPets.Count + core._enemyPets.Count);
		node["property"].AsInt = (int)property;
		node["hp"].AsInt = hp;
		node["attack"].AsInt = 100;
		if (skill != null) node["skill"] = JSON.Parse(skill);
		Pet pet = core.CreatePet(new PetSerializedData_v2(node), enemy, null);
		(enemy ? core._enemyPets : core._playerPets).Add(pet);
		if (!enemy)
		{
			// the player's pets live on the mode's HP pool, which StartBattle fills with their max HP
			int max = 0;
			foreach (Pet p in core._playerPets) max += (int)p.GetMaxHP(true);
			typeof(BattleMode).GetField("playerHPMax", Any).SetValue(core.Mode, (SecretInt)max);
			core.Mode.SetPlayerHP(max);
		}
		return pet;
	}

	static object Call(CoreGameSystem core, string method, params object[] args)
	{
		foreach (MethodInfo m in typeof(CoreGameSystem).GetMethods(Any))
			if (m.Name == method && m.GetParameters().Length == args.Length)
			{
				ParameterInfo[] ps = m.GetParameters();
				bool fits = true;
				for (int i = 0; i < ps.Length; i++)
					fits &= args[i] == null || ps[i].ParameterType.IsInstanceOfType(args[i]);
				if (fits) return m.Invoke(core, args);
			}
		throw new MissingMethodException(method);
	}

	/// <summary>An effect: its code and parameter lists as the skill data gives them.</summary>
	static EffectProperty_v2 Effect(string json) { return new EffectProperty_v2(JSON.Parse(json)); }

	static void Apply(CoreGameSystem core, Pet sender, string effect)
	{
		Call(core, "checkAffectProperties", sender, new List<EffectProperty_v2> { Effect(effect) }, false);
	}

	/// <summary>Code 10 (a status for a while): the status of "buff", its amount in value slot 1, its timing in slot 2.</summary>
	static string Status(int faction, int mode, int buff, float amount, int rounds)
	{
		return "{\"type\":\"10\",\"faction\":[" + faction + "],\"characteristic\":[" + mode + "],\"buff\":[" + buff
			+ "],\"value\":[0," + amount + "," + rounds + "],\"unit\":[0,1," + (int)SkillConditionUnit.Round + "]}";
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

	static int Damage(CoreGameSystem core, Pet attacker, Pet victim, float hit)
	{
		return (int)((DamageContainer)Call(core, "PetAttack", attacker, victim, Hit(attacker, hit), false)).damage;
	}

	[Fact]
	public void AnEffectCodeTurnsIntoItsBuffOnThePetsItNames()
	{
		CoreGameSystem core = NewCore();
		Pet me = AddPet(core, false);
		Pet friend = AddPet(core, false);
		Pet e1 = AddPet(core, true);
		Pet e2 = AddPet(core, true);

		// silence (status 7) on all enemies: both get it, the player's side does not
		Apply(core, me, Status(Faction.ENEMY, Target.ALL, 7, 0, 2));
		Assert.True(e1.negative.Silenced);
		Assert.True(e2.negative.Silenced);
		Assert.False(me.AnyBuff<BuffNegative.Silence>());
		Assert.False(friend.AnyBuff<BuffNegative.Silence>());
		BuffNegative.Silence s = e1.GetAllBuffs<BuffNegative.Silence>()[0];
		Assert.Same(me, s.buffCaster);
		Assert.Equal(7, s.affectId);
		Assert.Equal(2, s.GetRemain());

		// an immunity to silence (status 74) on one enemy keeps the next silence off it
		e1.RemoveBuff(s);
		e2.RemoveBuff(e2.GetAllBuffs<BuffNegative.Silence>()[0]);
		Apply(core, e2, Status(Faction.OWN, Target.SELF, 74, 0, 2));
		Apply(core, me, Status(Faction.ENEMY, Target.ALL, 7, 0, 2));
		Assert.True(e1.negative.Silenced);
		Assert.False(e2.negative.Silenced);

		// the first one only, and the own side (code 126, damage up): the mode and faction pick the pets
		Apply(core, me, Status(Faction.ENEMY, Target.FIRST_ONE, 64, 0, 1));
		Assert.True(e1.negative.Darkening);
		Assert.False(e2.negative.Darkening);
		Apply(core, me, "{\"type\":\"126\",\"faction\":[1],\"characteristic\":[2],\"value\":[20,2],\"unit\":[1,4]}");
		Assert.True(me.AnyBuff<BuffAttackDamage.Up>());
		Assert.True(friend.AnyBuff<BuffAttackDamage.Up>());
		Assert.False(e1.AnyBuff<BuffAttackDamage.Up>());

		// code 9999 makes any status of the table: attack down (42) by 30% on the enemies
		Apply(core, me, "{\"type\":\"9999\",\"faction\":[2],\"characteristic\":[2],\"buff\":[42],\"value\":[30,1],\"unit\":[1,4]}");
		Assert.Equal(70f, e1.GetAttack(), 3);
		Assert.Equal(100f, me.GetAttack(), 3);
	}

	[Fact]
	public void ADamageUpAndAShieldChangeAHitByTheirValues()
	{
		CoreGameSystem core = NewCore();
		Pet me = AddPet(core, false);
		Pet enemy = AddPet(core, true);
		Assert.Equal(100, Damage(core, me, enemy, 100f));

		// damage up 50% (code 126 on itself): the hit deals 150
		Apply(core, me, "{\"type\":\"126\",\"faction\":[5],\"characteristic\":[5],\"value\":[50,2],\"unit\":[1,4]}");
		Assert.Equal(150, Damage(core, me, enemy, 100f));

		// a defence buff of 30% on the enemy (status 12) takes 30 of the 100 off: 120
		Apply(core, enemy, Status(Faction.OWN, Target.SELF, 12, 30, 2));
		Assert.Equal(120, Damage(core, me, enemy, 100f));

		// a combo shield (status 87: from a combo of 3) takes the whole hit while the combo holds
		Apply(core, enemy, Status(Faction.OWN, Target.SELF, 87, 0, 2));
		core.Mode.combo = 2;
		Assert.Equal(120, Damage(core, me, enemy, 100f));
		core.Mode.combo = 3;
		Assert.Equal(0, Damage(core, me, enemy, 100f));
	}

	[Fact]
	public void ABuffFromACastEndsAfterItsRounds()
	{
		CoreGameSystem core = NewCore();
		string skill = "{\"skill_id\":\"5\",\"cd\":3,\"properties\":[{\"conditions\":[],\"affects\":[" + Status(Faction.ENEMY, Target.ALL, 7, 0, 2) + "]}]}";
		Pet me = AddPet(core, false, skill: skill);
		Pet enemy = AddPet(core, true);

		// the cast's effects apply after it (newBuffStatusFromPet): the silence is timed, not kept like a passive's
		me.skillUsing = me.runtimeSkill.skill;
		Call(core, "newBuffStatusFromPet", me);
		BuffNegative.Silence s = enemy.GetAllBuffs<BuffNegative.Silence>()[0];
		Assert.False(s.isPassive);

		Call(core, "BuffRoundEnd");
		Assert.True(enemy.negative.Silenced);
		Assert.Equal(1, s.GetRemain());
		Call(core, "BuffRoundEnd");
		Assert.False(enemy.negative.Silenced);
		Assert.Empty(enemy.GetAllBuffs<Status_Buff>());
	}

	[Fact]
	public void AMoveTimedBuffCountsEachMoveOnceAndAPassiveDoesNotPileUp()
	{
		CoreGameSystem core = NewCore();
		string passive = "{\"skill_id\":\"7\",\"type\":1,\"properties\":[{\"conditions\":[],\"affects\":["
			+ "{\"type\":\"126\",\"faction\":[5],\"characteristic\":[5],\"value\":[10,1],\"unit\":[1,4]}]}]}";
		Pet me = AddPet(core, false, skill: passive);
		Pet enemy = AddPet(core, true);

		// a skill-made silence of 2 moves on the player's pet: BuffMoveEnd (the player's side) runs before and after
		// the move count grows, a move counts once
		Apply(core, enemy, "{\"type\":\"10\",\"faction\":[2],\"characteristic\":[2],\"buff\":[7],\"value\":[0,0,2],\"unit\":[0,1," + (int)SkillConditionUnit.Move + "]}");
		for (int move = 1; move <= 2; move++)
		{
			Assert.Equal(3 - move, me.GetAllBuffs<BuffNegative.Silence>()[0].GetRemain());
			Call(core, "BuffMoveEnd");
			core.Mode.NextMove();
			Call(core, "BuffMoveEnd");
		}
		Assert.Equal(0, me.GetAllBuffs<BuffNegative.Silence>()[0].GetRemain());
		Call(core, "BuffRoundEnd");
		Assert.False(me.negative.Silenced);

		// the passive is checked at each round end: its damage up is there once, however many rounds pass
		for (int i = 0; i < 3; i++) Call(core, "CheckPassiveSkills", new object[] { null });
		Assert.Single(me.GetAllBuffs<BuffAttackDamage.Up>());
		Assert.True(me.GetAllBuffs<BuffAttackDamage.Up>()[0].isPassive);
	}

	[Fact]
	public void ASilenceStopsASkillAndSpendsItsCooldown()
	{
		CoreGameSystem core = NewCore();
		string skill = "{\"skill_id\":\"5\",\"cd\":3,\"properties\":[]}";
		Pet me = AddPet(core, false);
		Pet enemy = AddPet(core, true, skill: skill);
		enemy.IncSkillCD(-3);
		Assert.Equal(0, enemy.GetSkillCD());

		Apply(core, me, Status(Faction.ENEMY, Target.ALL, 7, 0, 1));
		Assert.False((bool)Call(core, "petSkillPlay", enemy));
		Assert.Equal(3, enemy.GetSkillCD());
		Assert.False(enemy.PerpareAttack);
		Assert.Null(enemy.skillUsing);

		// the silence over, the same skill plays
		Call(core, "BuffRoundEnd");
		Assert.False(enemy.negative.Silenced);
		enemy.IncSkillCD(-3);
		Assert.True((bool)Call(core, "petSkillPlayNoAnimation", enemy));
		Assert.Same(enemy.runtimeSkill.skill, enemy.skillUsing);
	}

	[Fact]
	public void ADelayedSkillFiresOnItsRound()
	{
		CoreGameSystem core = NewCore();
		// one property waits two rounds (its one condition in rounds), the other applies at once
		string skill = "{\"skill_id\":\"6\",\"cd\":3,\"properties\":["
			+ "{\"conditions\":[{\"type\":\"1\",\"value\":[2],\"unit\":[" + (int)SkillConditionUnit.Round + "]}],\"affects\":[" + Status(Faction.ENEMY, Target.ALL, 7, 0, 1) + "]},"
			+ "{\"conditions\":[],\"affects\":[" + Status(Faction.ENEMY, Target.ALL, 64, 0, 5) + "]}]}";
		Pet me = AddPet(core, false, skill: skill);
		Pet enemy = AddPet(core, true);
		me.skillUsing = me.runtimeSkill.skill;
		Call(core, "newBuffStatusFromPet", me);
		me.skillUsing = null;

		Assert.True(enemy.negative.Darkening);
		Assert.False(enemy.negative.Silenced);
		Assert.Single(me.delaySkill);

		Call(core, "CheckPassiveSkills", new object[] { null });
		Assert.False(enemy.negative.Silenced);
		Call(core, "CheckPassiveSkills", new object[] { null });
		Assert.True(enemy.negative.Silenced);
		Assert.Empty(me.delaySkill);
		// it fired once: a later round adds no second silence
		Call(core, "CheckPassiveSkills", new object[] { null });
		Assert.Single(enemy.GetAllBuffs<BuffNegative.Silence>());

		// one delayed by a move fires when the move has passed (AfterMoveEnd counts it)
		me.skillUsing = new SkillInfo_v2(JSON.Parse("{\"skill_id\":\"8\",\"properties\":[{\"conditions\":[{\"type\":\"1\",\"value\":[1],\"unit\":["
			+ (int)SkillConditionUnit.Move + "]}],\"affects\":[" + Status(Faction.ENEMY, Target.ALL, 66, 0, 2) + "]}]}"));
		Call(core, "newBuffStatusFromPet", me);
		me.skillUsing = null;
		Assert.False(enemy.negative.Paralysis);
		core.SkillUnitPassed(SkillConditionUnit.Move);
		Assert.True(enemy.negative.Paralysis);
	}

	[Fact]
	public void AChaseAttackHitsAgainOnceForItsShareOfTheHit()
	{
		CoreGameSystem core = NewCore();
		Pet me = AddPet(core, false);
		Pet enemy = AddPet(core, true, hp: 100000);
		// code 21 on itself: a chase of 50% of the hit for 2 rounds
		Apply(core, me, "{\"type\":\"21\",\"faction\":[5],\"characteristic\":[5],\"property\":[0],\"clan\":[0],\"value\":[50,2],\"unit\":[" + (int)SkillConditionUnit.Round + "]}");
		BuffChaseAttack chase = me.GetAllBuffs<BuffChaseAttack>()[0];
		Assert.False(chase.hitAgain);

		// an attack lands (HitFinish): the pet is to hit again, for half of it
		me.CurrentNormalAttack = Hit(me, 100f);
		me.AttackOnTarget[enemy] = (DamageContainer)Call(core, "PetAttack", me, enemy, me.CurrentNormalAttack, false);
		Call(core, "HitFinish", me);
		Assert.True(chase.hitAgain);
		Assert.Equal(50f, (float)me.CurrentNormalAttack.x);

		// the chase hit lands: once a trigger, so the chain stops there
		me.AttackOnTarget[enemy] = (DamageContainer)Call(core, "PetAttack", me, enemy, me.CurrentNormalAttack, false);
		Call(core, "HitFinish", me);
		Assert.False(chase.hitAgain);
		Assert.Equal(100000 - 150, (int)enemy.GetHP());
	}

	[Fact]
	public void Code213SpendsOrGainsHp()
	{
		CoreGameSystem core = NewCore();
		Pet me = AddPet(core, false);
		Pet enemy = AddPet(core, true, hp: 1000);
		// 10% of its max HP spent (a negative value), then 50 points gained
		Apply(core, me, "{\"type\":\"213\",\"faction\":[2],\"characteristic\":[2],\"value\":[-10],\"unit\":[1]}");
		Assert.Equal(900, (int)enemy.GetHP());
		Apply(core, me, "{\"type\":\"213\",\"faction\":[2],\"characteristic\":[2],\"value\":[50],\"unit\":[0]}");
		Assert.Equal(950, (int)enemy.GetHP());
	}

	[Fact]
	public void ARuneShieldTakesTheHitsOfItsRuneAndThePlusOneHoldsPastANoDebuffAttack()
	{
		CoreGameSystem core = NewCore();
		Pet red = AddPet(core, false);
		Pet blue = AddPet(core, false, property: BlockType.COLOR_BLUE);
		Pet enemy = AddPet(core, true);
		int blueHit = Damage(core, blue, enemy, 100f);
		enemy.AddBuff(new BuffPositive.BuffShield.Rune { rune = BlockType.COLOR_RED });
		Assert.Equal(0, Damage(core, red, enemy, 100f));
		Assert.Equal(blueHit, Damage(core, blue, enemy, 100f));

		// an attack that lets no debuff through passes a rune shield, not a RunePlus one
		CurrentRoundAttack noDebuff = Hit(red, 100f);
		noDebuff.couldTargetDeBuff = false;
		Assert.Equal(100, (int)((DamageContainer)Call(core, "PetAttack", red, enemy, noDebuff, false)).damage);
		enemy.AddBuff(new BuffPositive.BuffShield.RunePlus { rune = BlockType.COLOR_RED });
		Assert.Equal(0, (int)((DamageContainer)Call(core, "PetAttack", red, enemy, noDebuff, false)).damage);
	}

	[Fact]
	public void Codes75And51ChangeElements()
	{
		CoreGameSystem core = NewCore();
		Pet me = AddPet(core, false);
		Pet enemy = AddPet(core, true, property: BlockType.COLOR_BLUE);
		// code 75: the two swap elements; one buff removed, the other goes too
		Apply(core, me, "{\"type\":\"75\",\"faction\":[2],\"characteristic\":[1]}");
		Assert.Equal(BlockType.COLOR_BLUE, me.GetProperty());
		Assert.Equal(BlockType.COLOR_RED, enemy.GetProperty());
		me.RemoveBuff(me.GetAllBuffs<Buff75>()[0]);
		Assert.Equal(BlockType.COLOR_RED, me.GetProperty());
		Assert.Equal(BlockType.COLOR_BLUE, enemy.GetProperty());

		// code 51: the colour of rune 4 (yellow) forced on the enemies for a round
		Apply(core, me, "{\"type\":\"51\",\"faction\":[2],\"characteristic\":[2],\"rune\":[4],\"value\":[1],\"unit\":[" + (int)SkillConditionUnit.Round + "]}");
		Assert.Equal(BlockType.COLOR_YELLOW, enemy.GetProperty());
		Call(core, "BuffRoundEnd");
		Assert.Equal(BlockType.COLOR_BLUE, enemy.GetProperty());
	}

	[Fact]
	public void Code2GrowsAnAbilityEachIntervalAndCodes138And116CutCooldownsAndAddMoves()
	{
		CoreGameSystem core = NewCore();
		string skill = "{\"skill_id\":\"5\",\"cd\":3,\"properties\":[]}";
		Pet me = AddPet(core, false, skill: skill);
		Pet friend = AddPet(core, false, skill: skill);
		// code 2: attack +10% every round passed
		Apply(core, me, "{\"type\":\"2\",\"faction\":[5],\"characteristic\":[5],\"ability\":[1],\"value\":[1,10],\"unit\":[" + (int)SkillConditionUnit.Round + ",1]}");
		Assert.Equal(100f, me.GetAttack(), 3);
		Call(core, "BuffRoundEnd");
		Call(core, "BuffRoundEnd");
		Assert.Equal(120f, me.GetAttack(), 3);

		// code 138: the side's skill cooldowns cut by 2; code 116: 3 more moves
		Apply(core, me, "{\"type\":\"138\",\"value\":[2]}");
		Assert.Equal(1, me.GetSkillCD());
		Assert.Equal(1, friend.GetSkillCD());
		int moves = core.MoveGetRemain();
		Apply(core, me, "{\"type\":\"116\",\"value\":[3]}");
		Assert.Equal(moves + 3, core.MoveGetRemain());
	}

	[Fact]
	public void AnElementsDamageDownAnAbsorbAndANormalHitsReflectChangeTheHits()
	{
		CoreGameSystem core = NewCore();
		Pet me = AddPet(core, false);
		Pet blue = AddPet(core, false, property: BlockType.COLOR_BLUE);
		Pet enemy = AddPet(core, true, hp: 1000);
		int blueHit = Damage(core, blue, enemy, 100f);
		// status 134: 30% less from red attackers only; status 129: 40% of every hit absorbed
		Apply(core, enemy, Status(Faction.OWN, Target.SELF, 134, 30, 2));
		Assert.Equal(70, Damage(core, me, enemy, 100f));
		Assert.Equal(blueHit, Damage(core, blue, enemy, 100f));
		Apply(core, enemy, Status(Faction.OWN, Target.SELF, 129, 40, 2));
		Assert.Equal(blueHit - blueHit * 40 / 100, Damage(core, blue, enemy, 100f));
		Assert.Equal(30, Damage(core, me, enemy, 100f));

		// statuses 109 (normal hits, 50%) and 108 (skill hits, 20%) on the player's pet: a normal hit sends half back
		Apply(core, me, Status(Faction.OWN, Target.SELF, 109, 50, 2));
		Apply(core, me, Status(Faction.OWN, Target.SELF, 108, 20, 2));
		enemy.CurrentNormalAttack = Hit(enemy, 100f);
		enemy.AttackOnTarget[me] = (DamageContainer)Call(core, "PetAttack", enemy, me, enemy.CurrentNormalAttack, false);
		Call(core, "HitFinish", enemy);
		Assert.Equal(950, (int)enemy.GetHP());

		// code 19 (once a battle): 3 red blocks of the board turn blue as it is added
		core.FillBlocks(false);
		Until(() => !(bool)typeof(CoreGameSystem).GetField("refillingBlocks", Any).GetValue(core));
		int Of(BlockType t) { int n = 0; foreach (Block b in core._tiles) if (b != null && b._type == (int)t) n++; return n; }
		int red = Of(BlockType.COLOR_RED), blues = Of(BlockType.COLOR_BLUE), turned = Math.Min(3, red);
		Apply(core, me, "{\"type\":\"19\",\"value\":[3],\"rune\":[1,2]}");
		Until(() => Of(BlockType.COLOR_RED) == red - turned);
		Assert.Equal(blues + turned, Of(BlockType.COLOR_BLUE));
	}

	[Fact]
	public void Code84TurnsItsShareOfARuneIntoAnotherAtEachMoveWhileItLasts()
	{
		CoreGameSystem core = NewCore();
		core.FillBlocks(false);
		Until(() => !(bool)typeof(CoreGameSystem).GetField("refillingBlocks", Any).GetValue(core), 20f);
		Pet me = AddPet(core, false);
		Func<BlockType, int> count = t => { int n = 0; foreach (Block b in core._tiles) if (b != null && b._type == (int)t) n++; return n; };
		// code 84 on itself for one move (timing in slot 0, as SAC27): 50% of the red blocks (rune 1) become blue (rune 2)
		Apply(core, me, "{\"type\":\"84\",\"rune\":[1,2],\"value\":[1,50],\"unit\":[" + (int)SkillConditionUnit.Move + ",1]}");
		int red = count(BlockType.COLOR_RED), blue = count(BlockType.COLOR_BLUE), turned = red / 2;
		Assert.True(turned > 0);
		core.Mode.NextMove();
		Call(core, "BuffMoveEnd");
		Until(() => count(BlockType.COLOR_BLUE) == blue + turned, 5f);
		Assert.Equal(red - turned, count(BlockType.COLOR_RED));

		// its move spent, the next move turns none
		core.Mode.NextMove();
		Call(core, "BuffMoveEnd");
		Engine.Run(2f);
		Assert.Equal(red - turned, count(BlockType.COLOR_RED));
	}

	[Fact]
	public void AnExtraAcceptedColourFeedsThePetAndAForcedTargetAndAStealthChangeWhoIsHit()
	{
		GameObject go = Engine.CreateObject("CoreGameSystem", typeof(GameSystem_LinkMatch));
		GameSystem_LinkMatch core = go.GetComponent<GameSystem_LinkMatch>();
		core.Mode = BattleMode.Create(go, new BattleObject("1") { SType = BattleType.Story });
		core.Mode.started = true;
		Engine.Step();
		Pet me = AddPet(core, false), other = AddPet(core, false);
		Pet e1 = AddPet(core, true), e2 = AddPet(core, true, property: BlockType.COLOR_BLUE);
		core.FillBlocks(false);
		Until(() => !(bool)typeof(CoreGameSystem).GetField("refillingBlocks", Any).GetValue(core), 20f);

		// code 20 on itself: the red pet also takes blue (rune 2) for 2 rounds; a blue link feeds it, not the other red pet
		Apply(core, me, "{\"type\":\"20\",\"faction\":[5],\"characteristic\":[5],\"property\":[0,2,2],\"clan\":[0],\"value\":[2]}");
		foreach (Block b in core._tiles)
			if (b != null && b._type == (int)BlockType.COLOR_BLUE && core.selectedBlocks.Count < 3) core.selectedBlocks.Add(b);
		core.changeGameState(GameState.GAME_PLAYING);
		core.DestroySelectedBlocks();
		Assert.Equal(3f, (float)me.DestroyedRune);
		Assert.NotNull(me.CurrentNormalAttack);
		Assert.Equal(0f, (float)other.DestroyedRune);

		// a normal attack goes to the first enemy; code 12 (blue pets, first one) sends it to the blue one
		Func<Pet> hit = () =>
		{
			me.AttackOnTarget.Clear();
			me.DestroyedRune = 3f;
			me.CurrentNormalAttack = (CurrentRoundAttack)Call(core, "calculateCurrentTurnNormalDamage", me);
			((System.Collections.IEnumerator)Call(core, "AttackTurnNormal", me)).MoveNext();
			return Assert.Single(me.AttackOnTarget.Keys);
		};
		Assert.Same(e1, hit());
		Apply(core, me, "{\"type\":\"12\",\"faction\":[2],\"characteristic\":[1],\"property\":[2],\"clan\":[0],\"value\":[2],\"unit\":[" + (int)SkillConditionUnit.Round + "]}");
		Assert.Same(e2, hit());

		// the forced targeting gone, the first enemy in stealth (status 122) is passed over
		me.RemoveBuff(me.GetAllBuffs<BuffTargeting>()[0]);
		Apply(core, e1, Status(Faction.OWN, Target.SELF, 122, 0, 2));
		Assert.Same(e2, hit());
	}
}
