/*
 * Turns numeric effect data into battle objects for this partial class. Two lookups map a buff ID
 * either to a buff class or to a configured buff instance, and the SAC methods read indexed
 * entries of an EffectProperty_v2 to build buffs, timed effects or rune-changing actions. Several
 * effect numbers come as an overload pair: the (pet, pp) form collects target pets through
 * SC_FindTargets, and the (pet, pp, target) form builds the status for one of those targets. SAC30
 * and the SAC32 to SAC34 group change the board at once, and the column helper reads the shared
 * _tiles grid.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using GameEngine_Pet.Skill;
using Newtonsoft.Json.Linq;

public partial class CoreGameSystem : MonoBehaviour
{
  /// <summary>
  /// Maps a buff ID to its status class without creating anything. Several IDs share one class, for
  /// example 80 to 84 all give StatusPetProperty.Replace, and 91 and 93 both give
  /// BuffDamageCharger. Any unlisted ID falls back to typeof(StatusLimit), so this never returns
  /// null.
  /// </summary>
  private static Type BuffTypeFromID(int b)
  {
    switch(b) // assume default is StatusLimit
    {
      case 2 : return typeof(BuffPositive.Burn);
      case 4 : return typeof(BuffPositive.Poison);
      case 7 : return typeof(BuffNegative.Silence);
      case 31 : return typeof(BuffNegative.Corruption);
      case 32 :
      case 1051 : return typeof(BuffPositive.Sleep);
      case 64 : return typeof(BuffNegative.Darkness);
      case 65 : return typeof(BuffNegative.Gravity);
      case 66 : return typeof(BuffNegative.Paralysis);
      case 54:
      case 95 : return typeof(BuffPositive.Death);
      case 55 : return typeof(BuffNegative.Taunt);
      case 56 : return typeof(BuffPositive.Taunt);
      case 74 : return typeof(BuffPositive.Silence);
      case 75 : return typeof(BuffPositive.Paralysis);
      case 76 : return typeof(BuffPositive.Darkness);
      case 1050 : return typeof(BuffNegative.Sleep);
      case 80:
      case 81:
      case 82:
      case 83:
      case 84 : return typeof(StatusPetProperty.Replace);
      case 85 : return typeof(BuffPositive.Vampire);
      case 87:
      case 88:
      case 89:
      case 90 : return typeof(BuffPositive.BuffShield.Combo);
      case 91 : return typeof(BuffDamageCharger);
      case 93 : return typeof(BuffDamageCharger);
      case 94 : return typeof(BuffPositive.NoDamageReduce);
      case 97 : return typeof(BuffChaseAttack);
      case 124 : return typeof(Buff151);
      case 110 : return typeof(BuffNegative.Restrict);
      case 1 : return typeof(DOT.Burn);
      case 3 : return typeof(DOT.Poison);
      case 10:
      case 11 : return typeof(BuffPositive.KeepHeal);
      case 44 : return typeof(BuffHeal.Up);
      case 96 : return typeof(BuffHeal.Down);
      case 9:
      case 116 : return typeof(BuffAbility.Up);
      case 33:
      case 34:
      case 35:
      case 36:
      case 45:
      case 46:
      case 47:
      case 48:
      case 70:
      case 73:
      case 117 :
      case 118 :
      case 119 :
      case 120 : return typeof(BuffAttackDamage.Up);
      case 42:
      case 43:
      case 59:
      case 60:
      case 61:
      case 62:
      case 63:
        return typeof(BuffAttackDamage.Down);
      case 12:
      case 13:
      case 23:
      case 24:
      case 25:
      case 26:
      case 27:
      case 28:
      case 29:
      case 30:
      case 57:
      case 72:
      case 106:
      case 107:
        return typeof(BuffSelfDamage.Down);
      case 15:
      case 37:
      case 38:
      case 39:
      case 40:
      case 41:
      case 58:
        return typeof(BuffSelfDamage.Up);
      case 14:
        return typeof(Buff14);
      case 98:
      case 99:
      case 100:
      case 101:
        return typeof(BuffSelfDamageFromClan.Down);
      case 102:
      case 103:
      case 104:
      case 105:
        return typeof(BuffSelfDamageFromClan.Up);
      case 108:
        return typeof(BuffDamageReflect.SkillReflect);
      case 109:
        return typeof(BuffDamageReflect.NormalReflect);
      case 122:
        return typeof(BuffStealth);
      case 111:
        return typeof(BuffNegative.Penalty);
      case 112:
        return typeof(Buff66);
      case 113:
        return typeof(BuffDamageReflect.RuneReflect);
      case 123:
        return typeof(Buff67);
      case 128:
        return typeof(GameEngine_Pet.Skill.Buff140);
      default : return typeof(StatusLimit);
    }
  }
  /// <summary>
  /// Builds a ready buff instance for an ID, or null when the ID is not handled here or the target
  /// is immune. Many IDs that BuffTypeFromID recognises (1, 3, 14, 44 and the damage-modifier
  /// groups, among others) reach neither switch and come back null.
  /// </summary>
  private static StatusLimit BuffFromID(Pet pet, Pet target, int b)
  {
    // The first switch holds IDs that need no immunity check, and several of them set a parameter.
    // For example 88 gives a Combo shield with combo 4, and across 87 to 90 combo equals the ID
    // minus 84.
    switch (b)
    {
      case 74 : return new BuffPositive.Silence();
      case 76 : return new BuffPositive.Darkness();
      case 75 : return new BuffPositive.Paralysis();
      case 85 : // vampire
      {
        var a = new BuffPositive.Vampire();
        a.percent = 0.1f;
        return a;
      }
      case 87 :
      {
        var a = new BuffPositive.BuffShield.Combo();
        a.combo = 3;
        return a;
      }
      case 88 :
      {
        var a = new BuffPositive.BuffShield.Combo();
        a.combo = 4;
        return a;
      }
      case 89 :
      {
        var a = new BuffPositive.BuffShield.Combo();
        a.combo = 5;
        return a;
      }
      case 90:
      {
        var a = new BuffPositive.BuffShield.Combo();
        a.combo = 6;
        return a;
      }
      case 80 :
      {
        var a = new StatusPetProperty.Replace();
        a.property = BlockType.COLOR_BLUE;
        return a;
      }
      case 81 :
      {
        var a = new StatusPetProperty.Replace();
        a.property = BlockType.COLOR_RED;
        return a;
      }
      case 82 :
      {
        var a = new StatusPetProperty.Replace();
        a.property = BlockType.COLOR_GREEN;
        return a;
      }
      case 83 :
      {
        var a = new StatusPetProperty.Replace();
        a.property = BlockType.COLOR_YELLOW;
        return a;
      }
      case 84 :
      {
        var a = new StatusPetProperty.Replace();
        a.property = BlockType.COLOR_DARK;
        return a;
      }
      // 91 and 93 build the same class and differ only in onlyMe: true for 91, false for 93.
      case 91:
      {
        var a = new BuffDamageCharger();
        a.onlyMe = true;
        return a;
      }
      case 93 :
      {
        var a = new BuffDamageCharger();
        a.onlyMe = false;
        return a;
      }
      case 94 :
        return new BuffPositive.NoDamageReduce();
      // 95 is Death with couldNotRemoveBySkill set, while 54 in the second switch builds a plain
      // Death.
      case 95 :
      {
        var a = new BuffPositive.Death();
        a.couldNotRemoveBySkill = true;
        return a;
      }
      case 97 :
        return new BuffChaseAttack();
      case 111 :
        return new BuffNegative.Penalty();
    }
    // The second switch holds negative statuses that check the target's negativeImmune flags
    // first. On immunity it shows the localized notice over the target with no delay and returns
    // null instead of a buff.
    switch (b)
    {
      case 2 : return new BuffPositive.Burn();
      case 4 : return new BuffPositive.Poison();
      case 7 : // silence
      {
        if (target.negativeImmune.Silenced)
        {
          pet.core.displayBuffText(Localization.Get("buff_no_silence"), target, 0f);
          return null;
        }
        return new BuffNegative.Silence();
      }
      case 64 : // darkness
      {
        if (target.negativeImmune.Darkening)
        {
          pet.core.displayBuffText(Localization.Get("buff_no_dark"), target, 0f);
          return null;
        }
        return new BuffNegative.Darkness();
      }
      case 66 : // paralysis
      {
        if (target.negativeImmune.Paralysis)
        {
          pet.core.displayBuffText(Localization.Get("buff_no_para"), target, 0f);
          return null;
        }
        return new BuffNegative.Paralysis();
      }
      case 55 : // taunt
      {
        if (target.negativeImmune.Taunt)
        {
          pet.core.displayBuffText(Localization.Get("buff_no_taunt"), target, 0f);
          return null;
        }
        return new BuffNegative.Taunt();
      }
      case 65 : // gravity
      {
        if (target.negativeImmune.Gravity)
        {
          pet.core.displayBuffText(Localization.Get("buff_no_gravity"), target, 0f);
          return null;
        }
        return new BuffNegative.Gravity();
      }
      // Restrict keeps both sides: A is the caster and B the target.
      case 110 :
      {
        var a = new BuffNegative.Restrict();
        a.A = pet;
        a.B = target;
        return a;
      }
      case 31 : // decay
      {
        if (target.negativeImmune.Corruption)
        {
          pet.core.displayBuffText(Localization.Get("buff_no_decay"), target, 0f);
          return null;
        }
        return new BuffNegative.Corruption();
      }
      case 54 : // death
        return new BuffPositive.Death();
      case 32 :
      case 1051 : // sleep group
        return new BuffPositive.Sleep();
      case 56 : // taunt
        return new BuffPositive.Taunt();
      case 1050:
      {
        if (target.negativeImmune.Sleep)
        {
          pet.core.displayBuffText(Localization.Get("buff_no_faint"), target, 0f);
          return null;
        }
        return new BuffNegative.Sleep();
      }
      // 124 fixes the timing itself to 1 Battle unit instead of leaving it to the caller.
      case 124:
      {
        var feed = new Buff151();
        feed.SetTiming(1, SkillConditionUnit.Battle);
        return feed;
      }
    }
    // Reached by any ID that neither switch handles.
    return null;
  }
  /// <summary>
  /// Builds a forced-target buff that applies to normal attacks only. Duration is AffectValues[0]
  /// floored and the unit ID is AffectUnits[0]. Each filter (faction, characteristic, property,
  /// clan) takes the first entry's ID, or 0 when that list is empty.
  /// </summary>
  protected BuffTargeting SAC12(Pet pet, EffectProperty_v2 pp)
  {
    int d1 = Mathf.FloorToInt(pp.AffectValues[0].Value);
    int d2 = pp.AffectUnits[0].ID;
    var st = new BuffTargeting.ForceTargetBuff();
    st.SetTiming(d1, d2);
    st.f = pp.AffectFactions.Count   <= 0 ? 0 : pp.AffectFactions[0].ID;
    st.m = pp.AffectCharacteristics.Count <= 0 ? 0 : pp.AffectCharacteristics[0].ID;
    st.p = pp.AffectPropertys.Count      <= 0 ? 0 : pp.AffectPropertys[0].ID;
    st.c = pp.AffectClans.Count       <= 0 ? 0 : pp.AffectClans[0].ID;
    st.isEffect = true;
    st.withNormal = true;
    st.withSkill = false;
    return st;
  }
  /// <summary>
  /// Same as SAC12 except withSkill is true, so skill attacks are forced as well.
  /// </summary>
  protected BuffTargeting SAC13(Pet pet, EffectProperty_v2 pp)
  {
    int d1 = Mathf.FloorToInt(pp.AffectValues[0].Value);
    int d2 = pp.AffectUnits[0].ID;
    var st = new BuffTargeting.ForceTargetBuff();
    st.SetTiming(d1, d2);
    st.f = pp.AffectFactions.Count   <= 0 ? 0 : pp.AffectFactions[0].ID;
    st.m = pp.AffectCharacteristics.Count <= 0 ? 0 : pp.AffectCharacteristics[0].ID;
    st.p = pp.AffectPropertys.Count      <= 0 ? 0 : pp.AffectPropertys[0].ID;
    st.c = pp.AffectClans.Count       <= 0 ? 0 : pp.AffectClans[0].ID;
    st.isEffect = true;
    st.withNormal = true;
    st.withSkill = true;
    return st;
  }
  /// <summary>
  /// Gathers targets from two filter sets, index 0 and index 1 of the faction, characteristic,
  /// property and clan lists, and merges them with AddUnqiue. A pet matched by both sets should
  /// appear once. Every list must hold at least two entries.
  /// </summary>
  protected List<Pet> SAC14(Pet pet, EffectProperty_v2 pp)
  {
    var ret = new List<Pet>();
    int f1 = pp.AffectFactions[0].ID;
    int m1 = pp.AffectCharacteristics[0].ID;
    int p1 = pp.AffectPropertys[0].ID;
    int c1 = pp.AffectClans[0].ID;
    ret.AddUnqiue(SC_FindTargets(pet, f1, m1, p1, c1));
    int f2 = pp.AffectFactions[1].ID;
    int m2 = pp.AffectCharacteristics[1].ID;
    int p2 = pp.AffectPropertys[1].ID;
    int c2 = pp.AffectClans[1].ID;
    ret.AddUnqiue(SC_FindTargets(pet, f2, m2, p2, c2));
    return ret;
  }
  /// <summary>
  /// Builds the buff for one target. The buff ID is AffectBuffs[0], power and its unit are
  /// AffectValues[0] and AffectUnits[0], and duration and its unit come from index 1. The power
  /// pair is passed along to the five-argument BuffFromID.
  /// </summary>
  protected StatusLimit SAC14(Pet pet, EffectProperty_v2 pp, Pet target)
  {
    int d = Mathf.FloorToInt(pp.AffectValues[1].Value);
    int u = pp.AffectUnits[1].ID;
    int b = pp.AffectBuffs[0].ID;
    float pow = pp.AffectValues[0].Value;
    int powr = pp.AffectUnits[0].ID;
    StatusLimit sl = BuffFromID(pet, target, b, pow, powr);
    // A null result (immune target or unhandled ID) is returned untouched. Timing, affectId and
    // isEffect are set only on a real buff.
    if (sl != null)
    {
      sl.SetTiming(d, u);
      sl.affectId = b;
      sl.isEffect = true;
    }
    return sl;
  }
  /// <summary>
  /// Creates a basic drop-block effect that changes rune AffectRunes[0] into AffectRunes[1]. Its
  /// duration comes from AffectValues[1] and AffectUnits[1], the second pair, not the first.
  /// </summary>
  protected BuffDropBlocks SAC17(Pet pet, EffectProperty_v2 pp)
  {
    int d1 = Mathf.FloorToInt(pp.AffectValues[1].Value);
    int d2 = pp.AffectUnits[1].ID;
    int r1 = pp.AffectRunes[0].ID;
    int r2 = pp.AffectRunes[1].ID;
    var st = new BuffDropBlocks.Basic();
    st.SetTiming(d1, d2);
    st.isEffect = true;
    st.changeFrom = r1;
    st.changeTo = r2;
    return st;
  }
  /// <summary>
  /// Single filter set. Clan is always passed as 0 and AffectClans is not read.
  /// </summary>
  protected List<Pet> SAC18(Pet pet, EffectProperty_v2 pp)
  {
    var ret = new List<Pet>();
    int f1 = pp.AffectFactions[0].ID;
    int m1 = pp.AffectCharacteristics[0].ID;
    int p1 = pp.AffectPropertys[0].ID;
    ret.AddUnqiue(SC_FindTargets(pet, f1, m1, p1, 0));
    return ret;
  }
  /// <summary>
  /// Ability transfer with duration from index 1. The ability IDs in AffectAbilityValues[0] and [1]
  /// are cast straight to BuffAbility.Which, so they must match that enum's values.
  /// </summary>
  protected TransAbility SAC18(Pet pet, EffectProperty_v2 pp, Pet target)
  {
    int d1 = Mathf.FloorToInt(pp.AffectValues[1].Value);
    int d2 = pp.AffectUnits[1].ID;
    int r1 = pp.AffectAbilityValues[0].ID;
    int r2 = pp.AffectAbilityValues[1].ID;
    var st = new TransAbility.Transfer();
    st.SetTiming(d1, d2);
    st.from = (BuffAbility.Which)r1;
    st.to = (BuffAbility.Which)r2;
    return st;
  }
  /// <summary>
  /// Block exchange whose timing unit is fixed to Battle. AffectValues[0] floored becomes howMany,
  /// not a duration, and no SetTiming call is made.
  /// </summary>
  protected BuffBlockExchange.Buff19 SAC19(Pet pet, EffectProperty_v2 pp)
  {
    int d1 = Mathf.FloorToInt(pp.AffectValues[0].Value);
    int r1 = pp.AffectRunes[0].ID;
    int r2 = pp.AffectRunes[1].ID;
    var st = new BuffBlockExchange.Buff19();
    st.when = SkillConditionUnit.Battle;
    st.howMany = d1;
    st.blockFrom = r1;
    st.blockTo = r2;
    return st;
  }
  /// <summary>
  /// Targets come from the index-0 filters. The buff overload below reads AffectPropertys from
  /// index 1 on, so it needs at least three property entries.
  /// </summary>
  protected List<Pet> SAC20(Pet pet, EffectProperty_v2 pp)
  {
    int f1 = pp.AffectFactions[0].ID;
    int m1 = pp.AffectCharacteristics[0].ID;
    int p1 = pp.AffectPropertys[0].ID;
    int c1 = pp.AffectClans[0].ID;
    return SC_FindTargets(pet, f1, m1, p1, c1);
  }
  /// <summary>
  /// Lets the target accept two extra rune kinds for AffectValues[0] rounds. SC_AcceptRunes returns
  /// the block types for each property ID and a display name through its out parameter. The two
  /// lists are merged without duplicates, and both names fill the "rune_accept2" text.
  /// </summary>
  protected BuffExtraAccept SAC20(Pet pet, EffectProperty_v2 pp, Pet target)
  {
    int d = Mathf.FloorToInt(pp.AffectValues[0].Value);
    int r1 = pp.AffectPropertys[1].ID;
    int r2 = pp.AffectPropertys[2].ID;
    var l = new List<BlockType>();
    string n1 = string.Empty, n2 = string.Empty;
    l.AddUnqiue(SC_AcceptRunes(r1, out n1));
    l.AddUnqiue(SC_AcceptRunes(r2, out n2));
    var st = new BuffExtraAccept();
    st.SetTiming(d, SkillConditionUnit.Round);
    st.SetAccept(l);
    st.runeDesc = Localization.Format("rune_accept2", n1, n2);
    return st;
  }
  protected List<Pet> SAC21(Pet pet, EffectProperty_v2 pp)
  {
    int f1 = pp.AffectFactions[0].ID;
    int m1 = pp.AffectCharacteristics[0].ID;
    int p1 = pp.AffectPropertys[0].ID;
    int c1 = pp.AffectClans[0].ID;
    return SC_FindTargets(pet, f1, m1, p1, c1);
  }
  /// <summary>
  /// Chase attack: the duration is AffectValues[1] truncated by the int cast and the unit is
  /// AffectUnits[0]. The damage is AffectValues[0] and it always hits once.
  /// </summary>
  protected BuffChaseAttack SAC21(Pet pet, EffectProperty_v2 pp, Pet target)
  {
    int d = (int)pp.AffectValues[1].Value;
    var st = new GameEngine_Pet.Skill.Buff21();
    st.SetTiming(d, pp.AffectUnits[0].ID);
    st.chaseDamage = pp.AffectValues[0].Value;
    st.hitTimes.Value = 1;
    return st;
  }
  /// <summary>
  /// Extra-block effect. PP_WhereR resolves the two rune entries, and block and extra are their
  /// values cast to BlockType. AffectValues[1] is the percent.
  /// </summary>
  protected BuffBlockExtra SAC22(Pet pet, EffectProperty_v2 pp)
  {
    int d = (int)pp.AffectValues[0].Value;
    int u = pp.AffectUnits[0].ID;
    var st = new BuffBlockExtra();
    st.SetTiming(d, u);
    st.r1 = PP_WhereR(pp, 0, 1);
    st.r2 = PP_WhereR(pp, 1, 2);
    st.block = (BlockType)st.r1.Value;
    st.extra = (BlockType)st.r2.Value;
    st.percent = pp.AffectValues[1].Value;
    return st;
  }
  protected List<Pet> SAC23(Pet pet, EffectProperty_v2 pp)
  {
    int f1 = pp.AffectFactions[0].ID;
    int m1 = pp.AffectCharacteristics[0].ID;
    int p1 = pp.AffectPropertys[0].ID;
    int c1 = pp.AffectClans[0].ID;
    return SC_FindTargets(pet, f1, m1, p1, c1);
  }
  /// <summary>
  /// SAC23 to SAC26 differ only in direction and class. 23 and 25 move Recovery to Attack, 24 and
  /// 26 move Attack to Recovery, 23 and 24 use Transfer, and 25 and 26 use Stacked. Each takes its
  /// duration and unit from index 0.
  /// </summary>
  protected TransAbility SAC23(Pet pet, EffectProperty_v2 pp, Pet target)
  {
    int d = (int)pp.AffectValues[0].Value;
    int u = pp.AffectUnits[0].ID;
    var st = new TransAbility.Transfer();
    st.SetTiming(d, u);
    st.from = BuffAbility.Which.Recovery;
    st.to = BuffAbility.Which.Attack;
    return st;
  }
  protected List<Pet> SAC24(Pet pet, EffectProperty_v2 pp)
  {
    int f1 = pp.AffectFactions[0].ID;
    int m1 = pp.AffectCharacteristics[0].ID;
    int p1 = pp.AffectPropertys[0].ID;
    int c1 = pp.AffectClans[0].ID;
    return SC_FindTargets(pet, f1, m1, p1, c1);
  }
  protected TransAbility SAC24(Pet pet, EffectProperty_v2 pp, Pet target)
  {
    int d = (int)pp.AffectValues[0].Value;
    int u = pp.AffectUnits[0].ID;
    var st = new TransAbility.Transfer();
    st.SetTiming(d, u);
    st.from = BuffAbility.Which.Attack;
    st.to = BuffAbility.Which.Recovery;
  return st;
  }
  protected List<Pet> SAC25(Pet pet, EffectProperty_v2 pp)
  {
    int f1 = pp.AffectFactions[0].ID;
    int m1 = pp.AffectCharacteristics[0].ID;
    int p1 = pp.AffectPropertys[0].ID;
    int c1 = pp.AffectClans[0].ID;
    return SC_FindTargets(pet, f1, m1, p1, c1);
  }
  protected TransAbility SAC25(Pet pet, EffectProperty_v2 pp, Pet target)
  {
    int d = (int)pp.AffectValues[0].Value;
    int u = pp.AffectUnits[0].ID;
    var st = new TransAbility.Stacked();
    st.SetTiming(d, u);
    st.from = BuffAbility.Which.Recovery;
    st.to = BuffAbility.Which.Attack;
  return st;
  }
  protected List<Pet> SAC26(Pet pet, EffectProperty_v2 pp)
  {
    int f1 = pp.AffectFactions[0].ID;
    int m1 = pp.AffectCharacteristics[0].ID;
    int p1 = pp.AffectPropertys[0].ID;
    int c1 = pp.AffectClans[0].ID;
    return SC_FindTargets(pet, f1, m1, p1, c1);
  }
  protected TransAbility SAC26(Pet pet, EffectProperty_v2 pp, Pet target)
  {
    int d = (int)pp.AffectValues[0].Value;
    int u = pp.AffectUnits[0].ID;
    var st = new TransAbility.Stacked();
    st.SetTiming(d, u);
    st.from = BuffAbility.Which.Attack;
    st.to = BuffAbility.Which.Recovery;
  return st;
  }
  /// <summary>
  /// Chance version of SAC17, with timing from index 0 and the percent from AffectValues[1].
  /// </summary>
  protected BuffDropBlocks SAC27(Pet pet, EffectProperty_v2 pp)
  {
    int d = (int)pp.AffectValues[0].Value;
    int u = pp.AffectUnits[0].ID;
    var st = new BuffDropBlocks.Chance();
    st.SetTiming(d, u);
    st.changeFrom = pp.AffectRunes[0].ID;
    st.changeTo = pp.AffectRunes[1].ID;
    st.percent = pp.AffectValues[1].Value;
  return st;
  }
  /// <summary>
  /// Buff29 takes AffectValues[1] truncated to an int as its extra amount.
  /// </summary>
  protected Buff29 SAC29(Pet pet, EffectProperty_v2 pp)
  {
    int d = (int)pp.AffectValues[0].Value;
    int u = pp.AffectUnits[0].ID;
    int e = (int)pp.AffectValues[1].Value;
    var s = new Buff29();
    s.SetTiming(d, u);
    s.extra = e;
    return s;
  }
  /// <summary>
  /// Acts on the board at once and returns whether a swap happened. It collects blocks of rune r1
  /// through SC_RunesInBoard and resolves r2 to a BlockType. An unknown r2 (NONE) returns false
  /// before anything changes.
  /// </summary>
  protected bool SAC30(Pet pet, EffectProperty_v2 pp)
  {
    int t = pp.AffectPlayerActions[0].ID;
    int h = Mathf.FloorToInt(pp.AffectValues[0].Value);
    int u = pp.AffectUnits[0].ID;
    int r1 = pp.AffectRunes[0].ID;
    int r2 = pp.AffectRunes[1].ID;
    var l = SC_RunesInBoard(r1, true);
    var r = SC_RuneSR(r2);
    if (r == BlockType.NONE)
      return false;
    // Blocks already of the destination type are dropped, so the swap targets only blocks that
    // would change.
    l.RemoveAll(b => b._type == (int)r);
    bool r3= false;
    // Enemy pets ignore the configured player action and always use the automatic swap.
    if (pet.IsEnemy)
      t = 2; // always auto
    // With action 1 the result comes from SC_RuneSwap. Action 2 always reports true. Any other
    // action value leaves r3 false and swaps nothing.
    switch (t)
    {
      case 1 : // normal
        r3 = SC_RuneSwap(pet, l, h, r);
      break;
      case 2 : // automatic
        SC_RuneSwapAuto(pet, l, h, r);
        r3 = true;
      break;
    }
    return r3;
  }
  /// <summary>
  /// Round-based block exchange: howMany from AffectValues[0] floored, duration and unit from index
  /// 1.
  /// </summary>
  protected BuffBlockExchange.Round SAC31(Pet pet, EffectProperty_v2 pp)
  {
    int t = pp.AffectPlayerActions[0].ID;
    int h = Mathf.FloorToInt(pp.AffectValues[0].Value);
    int r1 = pp.AffectRunes[0].ID;
    int r2 = pp.AffectRunes[1].ID;
    int sec = Mathf.FloorToInt(pp.AffectValues[1].Value);
    int unit = pp.AffectUnits[1].ID;
    var st = new BuffBlockExchange.Round();
    st.SetTiming(sec, unit);
    st.howMany = h;
    st.blockFrom = r1;
    st.blockTo = r2;
    return st;
  }
  /// <summary>
  /// Converts one board column to rune r1. The column value counts from 1 and is mirrored: a value
  /// of 1 gives c = 0 and column 6 - 0 = 6, so columns are counted from the other side of the grid.
  /// </summary>
  protected bool SAC32(Pet pet, EffectProperty_v2 pp)
  {
    int c = (int)pp.AffectValues[0].Value -1;
    int r1 = pp.AffectRunes[0].ID;
    var t = SC_RuneSR(r1);
    if (t == BlockType.NONE) return false;
    return SAC32(pet, 6 -c, t);
  }
  /// <summary>
  /// Collects the non-null blocks in rows 0 to 4 of a column in 0 to 6 and converts them
  /// automatically with a count of 5. It returns false for an out-of-range column or an empty one,
  /// and then leaves the board alone.
  /// </summary>
  protected bool SAC32(Pet pet, int col, BlockType type)
  {
    var l = new List<Block>();
    if (col >= 0 && col < 7)
      for (int i = 0; i < 5; i++)
      {
        var b = _tiles[col, i];
          if (b != null) l.Add(b);
      }
    if (l.Count > 0)
      SC_RuneSwapAuto(pet, l, 5, type);
    return l.Count > 0;
  }
  /// <summary>
  /// Same as SAC32 but without mirroring: a value of 1 selects column 0.
  /// </summary>
  protected bool SAC33(Pet pet, EffectProperty_v2 pp)
  {
    int c = (int)pp.AffectValues[0].Value -1;
    int r1 = pp.AffectRunes[0].ID;
    var t = SC_RuneSR(r1);
    if (t == BlockType.NONE) return false;
    return SAC32(pet, c, t);
  }
  /// <summary>
  /// Tries column c first. Because || stops at the first true, the mirrored column 6 - c is
  /// converted only when column c gave no blocks. For a value of 4, c = 3 and both candidates are
  /// column 3.
  /// </summary>
  protected bool SAC34(Pet pet, EffectProperty_v2 pp)
  {
    int c = (int)pp.AffectValues[0].Value -1;
    int r1 = pp.AffectRunes[0].ID;
    var t = SC_RuneSR(r1);
    if (t == BlockType.NONE) return false;
    return SAC32(pet, c, t) || SAC32(pet, 6 -c, t);
  }
}
