/*
 * Supplies the per-code factories and handlers that the skill code calls, built on a few shared
 * helpers. Timed is the one place that stamps a buff with its code and marks it as an effect. When
 * the effect has a value and unit in the given slot, Timed also sets the buff's timing.
 * NewEffectBuff is Timed on slot 0, and Amount fills a damage buff's amount from slot 0 before
 * timing it on slot 1. Targets guards SC_FindTargets against a null sender, and OnItsTurn tests
 * the Mode counters for periodic codes. Codes 40, 41, 51, 63 and 213 act on the target at once
 * instead of returning a buff.
 */
using System.Collections.Generic;
using UnityEngine;
using GameEngine_Pet.Skill;

/// <summary>
/// The per-code helpers that CoreGameSystem.Skills.cs calls for each skill effect. Codes 2 to 34
/// hand over to the first commit's SACn readers; the codes the table names an effect for make
/// that buff (amount in value slot 0, timing in slot 1); code 9999 makes any status of the
/// status table (BuffFromID). The other codes keep a plain timed marker of their code (its
/// effect is read by the code's own callers, or is board work this engine does not have).
/// </summary>
public partial class CoreGameSystem
{
    /// <summary>Marks a new effect buff with its code and times it by the effect's first value and unit.</summary>
    protected T NewEffectBuff<T>(T buff, int code, EffectProperty_v2 pp) where T : StatusLimit
    {
        // Slot 0 is read as the timing here, so codes that carry an amount in slot 0 use Timed or
        // Amount with slot 1 instead of this helper.
        return Timed(buff, code, pp, 0);
    }

    /// <summary>Marks a new effect buff with its code and times it by value and unit slot `slot` (when the effect has them).</summary>
    protected T Timed<T>(T buff, int code, EffectProperty_v2 pp, int slot) where T : StatusLimit
    {
        // The given code overwrites any affectId already on the buff; FromTable passes the buff's
        // own id back, so that buff keeps its id.
        buff.affectId = code;
        // isEffect is always set true here, and every buff built in this file passes through this
        // method.
        buff.isEffect = true;
        // Both lists must reach past slot, or SetTiming is never called and the buff keeps
        // whatever timing it had. The value is floored and raised to at least 1: 2.7 gives 2, and
        // 0.4 or any negative value gives 1, so a timed buff never gets a zero or negative length.
        // The unit is the ID of the same slot's unit.
        if (pp != null && pp.AffectValues.Count > slot && pp.AffectUnits.Count > slot)
            buff.SetTiming(Mathf.Max(1, Mathf.FloorToInt(pp.AffectValues[slot].Value)), pp.AffectUnits[slot].ID);
        // The same object is returned, so calls can chain and fields set in an object initializer
        // are kept.
        return buff;
    }

    /// <summary>A damage buff of amount value slot 0 (its unit: percent or points), timed by slot 1.</summary>
    protected T Amount<T>(T buff, int code, EffectProperty_v2 pp) where T : BuffAttackDamage
    {
        // v comes from value slot 0, and u comes from unit slot 0, or Unit.PERCENT when that unit
        // is missing. Slot 0 is the amount and slot 1 only the timing. For values [30, 3], the
        // buff gets v = 30 and a timing of 3 in slot 1's unit.
        buff.v = PP_WhereV(pp, 0);
        buff.u = PP_WhereU(pp, 0, Unit.PERCENT);
        // p and c are read from pp as a whole through PP_WhereP and PP_WhereC, not from a numbered
        // slot.
        buff.p = PP_WhereP(pp);
        buff.c = PP_WhereC(pp);
        return Timed(buff, code, pp, 1);
    }

    protected List<Pet> Targets(Pet sender, EffectProperty_v2 pp)
    {
        // A null sender gets a new empty list, so callers can loop over the result without a null
        // check.
        return sender != null ? SC_FindTargets(sender, pp) : new List<Pet>();
    }

    /// <summary>
    /// The status of buff slot 0 from the status table (BuffFromID) with amount value slot 0,
    /// timed by slot 1; an immune target gets none.
    /// </summary>
    protected Status_Buff FromTable(Pet sender, Pet target, EffectProperty_v2 pp, bool isPassive)
    {
        // PP_WhereS picks the status, which gets value and unit slot 0, with percent as the
        // fallback unit.
        StatusLimit buff = BuffFromID(sender, target, PP_WhereS(pp), PP_WhereV(pp, 0), PP_WhereU(pp, 0, Unit.PERCENT));
        // Timed gets the buff's own affectId, so a table status keeps the table's code rather than
        // 9999; a null from BuffFromID is returned as null.
        return buff != null ? Timed(buff, buff.affectId, pp, 1) : null;
    }

    /// <summary>Code 63: the targets' attack is lowered by value slot 0 (percent or points) for slot 1's timing.</summary>
    protected void Skill63_BuffAdd(Pet sender, EffectProperty_v2 pp, Pet target)
    {
        // Value and unit slot 0 set the size of the attack drop, with percent as the fallback
        // unit, and slot 1 sets its timing.
        var down = Timed(new BuffAbility.Down { whichAbility = BuffAbility.Which.Attack, v = PP_WhereV(pp, 0), u = PP_WhereU(pp, 0, Unit.PERCENT) }, 63, pp, 1);
        // The caster is set before AddBuff, so the buff already carries it when it reaches the
        // target.
        down.buffCaster = sender;
        target.AddBuff(down, true, true);
    }

    /// <summary>Whether this is the turn of an "every n units" effect: its value slot n (at least 1) in its unit (move, round, wave; battle or other units: always).</summary>
    protected bool OnItsTurn(EffectProperty_v2 pp, int slot)
    {
        // The period is value slot n floored and held at 1 or more, and it defaults to 1 when
        // missing, so a zero or fractional period never reaches the modulo as 0.
        int every = Mathf.Max(1, Mathf.FloorToInt(PP_WhereV(pp, slot, 1f)));
        // Without a Mode there are no counters to test, so the periodic code does not fire at all.
        if (Mode == null) return false;
        // A missing unit counts as Round. With a period of 3 in rounds, round 6 gives 6 % 3 == 0
        // and fires, and round 7 does not. A counter at 0 fires for any period.
        switch ((SkillConditionUnit)PP_WhereU(pp, slot, (int)SkillConditionUnit.Round))
        {
            case SkillConditionUnit.Move: return (int)Mode.moveRound % every == 0;
            case SkillConditionUnit.Round: return (int)Mode.round % every == 0;
            case SkillConditionUnit.Wave: return (int)Mode.wave % every == 0;
            // Any unit other than move, round and wave falls here, including a value the enum does
            // not name.
            default: return true;
        }
    }

    /// <summary>
    /// Codes 2 to 34 forward unchanged to the SACn member of the same number, and no Timed call is
    /// made on their results here. The argument list picks the overload: a CreateBuff call passes
    /// the target, and a GetTargets call leaves it out.
    /// </summary>
    protected Status_Buff Skill2_CreateBuff(Pet sender, EffectProperty_v2 pp, Pet target) => SAC2(sender, pp, target);
    protected List<Pet> Skill2_GetTargets(Pet sender, EffectProperty_v2 pp) => SAC2(sender, pp);
    /// <summary>
    /// Code 6 removes a buff rather than creating one, and it passes this CoreGameSystem in
    /// explicitly along with the target.
    /// </summary>
    protected void Skill6_BuffRemove(CoreGameSystem core, Pet sender, EffectProperty_v2 pp, Pet target) => SAC6(core, sender, pp, target);
    protected List<Pet> Skill6_GetTargets(Pet sender, EffectProperty_v2 pp) => SAC6(sender, pp);
    protected Status_Buff Skill10_CreateBuff(Pet sender, EffectProperty_v2 pp, Pet target) => SAC10(sender, pp, target);
    protected Status_Buff Skill11_CreateBuff(Pet sender, EffectProperty_v2 pp, Pet target) => SAC11(sender, pp, target);
    protected List<Pet> Skill11_GetPlayers(Pet sender, EffectProperty_v2 pp) => SAC11(sender, pp);
    /// <summary>
    /// These take no target, so their buff is built from the sender and pp alone.
    /// </summary>
    protected Status_Buff Skill12_CreateBuff(Pet sender, EffectProperty_v2 pp) => SAC12(sender, pp);
    protected Status_Buff Skill13_CreateBuff(Pet sender, EffectProperty_v2 pp) => SAC13(sender, pp);
    protected Status_Buff Skill14_CreateBuff(Pet sender, EffectProperty_v2 pp, Pet target) => SAC14(sender, pp, target);
    protected List<Pet> Skill14_GetTargets(Pet sender, EffectProperty_v2 pp) => SAC14(sender, pp);
    protected Status_Buff Skill17_CreateBuff(Pet sender, EffectProperty_v2 pp) => SAC17(sender, pp);
    protected Status_Buff Skill18_CreateBuff(Pet sender, EffectProperty_v2 pp, Pet target) => SAC18(sender, pp, target);
    protected List<Pet> Skill18_GetTargets(Pet sender, EffectProperty_v2 pp) => SAC18(sender, pp);
    protected Status_Buff Skill19_CreateBuff(Pet sender, EffectProperty_v2 pp) => SAC19(sender, pp);
    protected Status_Buff Skill20_CreateBuff(Pet sender, EffectProperty_v2 pp, Pet target) => SAC20(sender, pp, target);
    protected List<Pet> Skill20_GetTargets(Pet sender, EffectProperty_v2 pp) => SAC20(sender, pp);
    protected Status_Buff Skill21_CreateBuff(Pet sender, EffectProperty_v2 pp, Pet target) => SAC21(sender, pp, target);
    protected List<Pet> Skill21_GetTargets(Pet sender, EffectProperty_v2 pp) => SAC21(sender, pp);
    protected Status_Buff Skill22_CreateBuff(Pet sender, EffectProperty_v2 pp) => SAC22(sender, pp);
    protected Status_Buff Skill23_CreateBuff(Pet sender, EffectProperty_v2 pp, Pet target) => SAC23(sender, pp, target);
    protected List<Pet> Skill23_GetTargets(Pet sender, EffectProperty_v2 pp) => SAC23(sender, pp);
    protected Status_Buff Skill24_CreateBuff(Pet sender, EffectProperty_v2 pp, Pet target) => SAC24(sender, pp, target);
    protected List<Pet> Skill24_GetTargets(Pet sender, EffectProperty_v2 pp) => SAC24(sender, pp);
    protected Status_Buff Skill25_CreateBuff(Pet sender, EffectProperty_v2 pp, Pet target) => SAC25(sender, pp, target);
    protected List<Pet> Skill25_GetTargets(Pet sender, EffectProperty_v2 pp) => SAC25(sender, pp);
    protected Status_Buff Skill26_CreateBuff(Pet sender, EffectProperty_v2 pp, Pet target) => SAC26(sender, pp, target);
    protected List<Pet> Skill26_GetTargets(Pet sender, EffectProperty_v2 pp) => SAC26(sender, pp);
    protected Status_Buff Skill27_CreateBuff(Pet sender, EffectProperty_v2 pp) => SAC27(sender, pp);
    protected Status_Buff Skill29_CreateBuff(Pet sender, EffectProperty_v2 pp) => SAC29(sender, pp);
    /// <summary>
    /// Codes 30, 32, 33 and 34 only answer whether the effect activates now, while code 31 returns
    /// a buff.
    /// </summary>
    protected bool Skill30_ChargeAccGetActivate(Pet sender, EffectProperty_v2 pp) => SAC30(sender, pp);
    protected Status_Buff Skill31_ChargeAccGetBuff(Pet sender, EffectProperty_v2 pp) => SAC31(sender, pp);
    protected bool Skill32_ChangeBodyGetActivate(Pet sender, EffectProperty_v2 pp) => SAC32(sender, pp);
    protected bool Skill33_GetActivate(Pet sender, EffectProperty_v2 pp) => SAC33(sender, pp);
    protected bool Skill34_SkillCDReductionPerRound_GetActivate(Pet sender, EffectProperty_v2 pp) => SAC34(sender, pp);
    /// <summary>
    /// From code 35 on, most codes get a bare StatusLimit that carries only its code and its slot 0
    /// timing; the sender and target are not read to build it.
    /// </summary>
    protected Status_Buff Skill35_CreateBuff(Pet sender, EffectProperty_v2 pp) => NewEffectBuff(new StatusLimit(), 35, pp);
    protected Status_Buff Skill36_CreateBuff(Pet sender, EffectProperty_v2 pp, Pet target) => NewEffectBuff(new StatusLimit(), 36, pp);
    /// <summary>
    /// GetTargets for these codes is the shared Targets search, so they differ only in what pp asks
    /// SC_FindTargets for.
    /// </summary>
    protected List<Pet> Skill36_GetTargets(Pet sender, EffectProperty_v2 pp) => Targets(sender, pp);
    protected Status_Buff Skill37_CreateBuff(Pet sender, EffectProperty_v2 pp, Pet target) => NewEffectBuff(new StatusLimit(), 37, pp);
    protected List<Pet> Skill37_GetTargets(Pet sender, EffectProperty_v2 pp) => Targets(sender, pp);
    protected List<Pet> Skill38_GetTargets(Pet sender, EffectProperty_v2 pp) => Targets(sender, pp);
    /// <summary>
    /// 39B and 39 build identical code 39 markers.
    /// </summary>
    protected Status_Buff Skill39B_CreateBuff(Pet sender, EffectProperty_v2 pp, Pet target) => NewEffectBuff(new StatusLimit(), 39, pp);
    protected Status_Buff Skill39_CreateBuff(Pet sender, EffectProperty_v2 pp, Pet target) => NewEffectBuff(new StatusLimit(), 39, pp);
    protected List<Pet> Skill39_GetTargets(Pet sender, EffectProperty_v2 pp) => Targets(sender, pp);
    protected List<Pet> Skill40_GetTargets(Pet sender, EffectProperty_v2 pp) => Targets(sender, pp);
    /// <summary>Code 40 ("전투 시작 액티브 스킬": battle-start active skill): the target's active skill takes effect now, as its cast's would (newBuffStatusFromPet); not for a pet casting already.</summary>
    protected void Skill40_OnActive(Pet sender, EffectProperty_v2 pp, Pet target)
    {
        // Returns with no effect for a null target, a pet already mid-cast, a pet with no skill,
        // or a passive skill. The mid-cast check also stops a nested call from overwriting
        // skillUsing.
        if (target == null || target.skillUsing != null || !target.runtimeSkill.HasSkill || target.runtimeSkill.skill.Type == SkillType.Passive) return;
        // skillUsing is set only for the length of the newBuffStatusFromPet call. The finally
        // clears it even if that call throws, so the pet is not left looking mid-cast, which would
        // make the guard above skip it from then on.
        target.skillUsing = target.runtimeSkill.skill;
        try { newBuffStatusFromPet(target); }
        finally { target.skillUsing = null; }
    }
    protected List<Pet> Skill41_GetTargets(Pet sender, EffectProperty_v2 pp) => Targets(sender, pp);
    /// <summary>
    /// Holds the pets whose battle-start passive is being applied right now, so a nested call for
    /// the same pet returns at once instead of recursing.
    /// </summary>
    readonly List<Pet> battleStartPassive = new List<Pet>();
    /// <summary>Code 41 ("전투 시작 패시브 스킬": battle-start passive skill): the target's passive skill applies now (each property whose conditions hold), as at a round end; once at a time per pet.</summary>
    protected void Skill41_OnAdd(Pet sender, EffectProperty_v2 pp, Pet target)
    {
        // Only a passive skill qualifies here, the reverse of code 40's skill-type check.
        if (target == null || battleStartPassive.Contains(target) || !target.runtimeSkill.HasSkill || target.runtimeSkill.skill.Type != SkillType.Passive) return;
        // The pet is added before its properties run and removed in the finally, so an exception
        // cannot leave it blocked for later calls.
        battleStartPassive.Add(target);
        try
        {
            // Each property is tested on its own, in the skill's property order: one whose
            // conditions fail is skipped, and the rest still apply.
            foreach (var prop in target.runtimeSkill.skill.Properties)
                if (checkConditionProperties(target, prop.Conditions, 0))
                    checkAffectProperties(target, prop.Affects, true);
        }
        finally { battleStartPassive.Remove(target); }
    }
    protected Status_Buff Skill42_CreateBuff(Pet sender, EffectProperty_v2 pp) => NewEffectBuff(new StatusLimit(), 42, pp);
    protected Status_Buff Skill43_CreateBuff(Pet sender, EffectProperty_v2 pp, Pet target) => NewEffectBuff(new StatusLimit(), 43, pp);
    protected List<Pet> Skill43_GetTargets(Pet sender, EffectProperty_v2 pp) => Targets(sender, pp);
    protected Status_Buff Skill44_CreateBuff(Pet sender, EffectProperty_v2 pp, Pet target) => NewEffectBuff(new StatusLimit(), 44, pp);
    protected List<Pet> Skill44_GetTargets(Pet sender, EffectProperty_v2 pp) => Targets(sender, pp);
    /// <summary>
    /// Typed classes such as Buff45 get only the code and slot 0 timing from this helper; any other
    /// field keeps whatever the class itself sets.
    /// </summary>
    protected Status_Buff Skill45_CreateBuff(Pet sender, EffectProperty_v2 pp, Pet target, Pet godPet) => NewEffectBuff(new Buff45(), 45, pp);
    protected List<Pet> Skill45_GetTargets(Pet sender, EffectProperty_v2 pp) => Targets(sender, pp);
    protected Status_Buff Skill46_CreateBuff(Pet sender, EffectProperty_v2 pp, Pet target) => NewEffectBuff(new StatusLimit(), 46, pp);
    /// <summary>
    /// Slot 0 is both this code's period here and, through NewEffectBuff, its buff's timing. With 2
    /// rounds in slot 0, it fires on every second round and its buff is timed at 2 rounds.
    /// </summary>
    protected bool Skill46_GetActivate(Pet sender, EffectProperty_v2 pp) => OnItsTurn(pp, 0);
    protected Status_Buff Skill47_CreateBuff(Pet sender, EffectProperty_v2 pp, Pet target) => NewEffectBuff(new StatusLimit(), 47, pp);
    protected List<Pet> Skill50_GetTargets(Pet sender, EffectProperty_v2 pp) => Targets(sender, pp);
    /// <summary>
    /// The amount is whatever SDC_Damage returns for the sender with value slot 0 and its unit,
    /// percent by default.
    /// </summary>
    protected float Skill50_RemoveBuffheal(Pet sender, EffectProperty_v2 pp) => SDC_Damage(sender, PP_WhereV(pp, 0), PP_WhereU(pp, 0, Unit.PERCENT));
    protected List<Pet> Skill51_GetTargets(Pet sender, EffectProperty_v2 pp) => Targets(sender, pp);
    /// <summary>
    /// Code 51 ("금지된 색을 강제로 주는 스킬": a skill that forces a forbidden colour on its targets):
    /// the target's element becomes the colour of rune slot 0 (as SC_RuneSR reads it) for value slot
    /// 0's timing; a rune of no colour changes nothing.
    /// </summary>
    protected void Skill51_OnAdd(Pet sender, EffectProperty_v2 pp, Pet target)
    {
        if (target == null) return;
        BlockType colour = SC_RuneSR(PP_WhereR(pp, 0));
        if (colour == BlockType.NONE) return;
        // The replacement colour is fixed when the buff is built; NewEffectBuff stamps code 51 and
        // times the buff by value slot 0.
        var replace = NewEffectBuff(new StatusPetProperty.Replace { property = colour }, 51, pp);
        // As with code 63, the caster is set before the buff is added.
        replace.buffCaster = sender;
        target.AddBuff(replace, true, true);
    }
    protected Status_Buff Skill52_CreateBuff(Pet sender, EffectProperty_v2 pp) => NewEffectBuff(new StatusLimit(), 52, pp);
    protected Status_Buff Skill62_CreateBuff(Pet sender, EffectProperty_v2 pp, Pet target) => NewEffectBuff(new StatusLimit(), 62, pp);
    protected Status_Buff Skill64_CreateBuff(Pet sender, EffectProperty_v2 pp, Pet target) => NewEffectBuff(new StatusLimit(), 64, pp);
    /// <summary>
    /// The fallback builds exactly the same code 64 marker as the main path.
    /// </summary>
    protected Status_Buff Skill64_FallBackCreateBuff(Pet sender, EffectProperty_v2 pp, Pet target) => NewEffectBuff(new StatusLimit(), 64, pp);
    /// <summary>Code 66: attack up by value slot 0 percent each round passed (as status 112), timed by slot 1.</summary>
    protected Status_Buff Skill66_CreateBuff(Pet sender, EffectProperty_v2 pp, Pet target) => Timed(new Buff66 { percent = PP_WhereV(pp, 0), everyV = 1, everyU = SkillConditionUnit.Round }, 66, pp, 1);
    protected Status_Buff Skill67_CreateBuff(Pet sender, EffectProperty_v2 pp, Pet target) => NewEffectBuff(new Buff67(), 67, pp);
    protected Status_Buff Skill68_CreateBuff(Pet sender, EffectProperty_v2 pp, Pet target) => NewEffectBuff(new StatusLimit(), 68, pp);
    protected Status_Buff Skill69_CreateBuff(Pet sender, EffectProperty_v2 pp, Pet target) => NewEffectBuff(new StatusLimit(), 69, pp);
    protected Status_Buff Skill70_CreateBuff(Pet sender, EffectProperty_v2 pp, Pet target) => NewEffectBuff(new StatusLimit(), 70, pp);
    protected Status_Buff Skill72_CreateBuff(Pet sender, EffectProperty_v2 pp) => NewEffectBuff(new Buff72(), 72, pp);
    protected Status_Buff Skill73_CreateBuff(Pet sender, EffectProperty_v2 pp) => NewEffectBuff(new StatusLimit(), 73, pp);
    protected Status_Buff Skill74_CreateBuff(Pet sender, EffectProperty_v2 pp) => NewEffectBuff(new Buff74(), 74, pp);
    /// <summary>Code 75: the sender's side of an element swap: it takes the target's element (read before either buff is added).</summary>
    protected Buff75 Skill75_CreateBuff(Pet sender, EffectProperty_v2 pp, Pet target) => NewEffectBuff(new Buff75 { property = target.GetProperty() }, 75, pp);
    protected Status_Buff Skill76_CreateBuff(Pet sender, EffectProperty_v2 pp, Pet target) => NewEffectBuff(new StatusLimit(), 76, pp);
    protected Status_Buff Skill77_CreateBuff(Pet sender, EffectProperty_v2 pp) => NewEffectBuff(new Buff77(), 77, pp);
    protected Status_Buff Skill78_CreateBuff(Pet sender, EffectProperty_v2 pp, Pet target) => NewEffectBuff(new StatusLimit(), 78, pp);
    protected Status_Buff Skill79_CreateBuff(Pet sender, EffectProperty_v2 pp) => NewEffectBuff(new Buff79(), 79, pp);
    protected Status_Buff Skill80_CreateBuff(Pet sender, EffectProperty_v2 pp) => NewEffectBuff(new Buff80(), 80, pp);
    protected Status_Buff Skill81_CreateBuff(Pet sender, EffectProperty_v2 pp) => NewEffectBuff(new Buff81(), 81, pp);
    protected Status_Buff Skill82_CreateBuff(Pet sender, EffectProperty_v2 pp) => NewEffectBuff(new Buff82(), 82, pp);
    protected Status_Buff Skill83_CreateBuff(Pet sender, EffectProperty_v2 pp) => NewEffectBuff(new Buff83(), 83, pp);
    /// <summary>Code 84: rune slot 0 into rune slot 1 for value slot 1 percent of them, timed by slot 0 (as SAC27 reads its chance switch).</summary>
    protected Status_Buff Skill84_CreateBuff(Pet sender, EffectProperty_v2 pp) => NewEffectBuff(new Buff84 { from = PP_WhereR(pp, 0), to = PP_WhereR(pp, 1), percent = PP_WhereV(pp, 1) }, 84, pp);
    protected Status_Buff Skill85_CreateBuff(Pet sender, EffectProperty_v2 pp) => NewEffectBuff(new Buff85(), 85, pp);
    protected Status_Buff Skill86_CreateBuff(Pet sender, EffectProperty_v2 pp) => NewEffectBuff(new Buff86(), 86, pp);
    protected Status_Buff Skill87_CreateBuff(Pet sender, EffectProperty_v2 pp) => NewEffectBuff(new Buff87(), 87, pp);
    protected Status_Buff Skill88_CreateBuff(Pet sender, EffectProperty_v2 pp) => NewEffectBuff(new Buff88(), 88, pp);
    protected Status_Buff Skill89_CreateBuff(Pet sender, EffectProperty_v2 pp, Pet target) => NewEffectBuff(new StatusLimit(), 89, pp);
    protected List<Pet> Skill89_GetTargets(Pet sender, EffectProperty_v2 pp) => Targets(sender, pp);
    protected Status_Buff Skill91_CreateBuff(Pet sender, EffectProperty_v2 pp) => NewEffectBuff(new Buff91(), 91, pp);
    protected Status_Buff Skill92_CreateBuff(Pet sender, EffectProperty_v2 pp) => NewEffectBuff(new Buff92(), 92, pp);
    protected Status_Buff Skill93_CreateBuff(Pet sender, EffectProperty_v2 pp) => NewEffectBuff(new Buff93(), 93, pp);
    protected Status_Buff Skill94_CreateBuff(Pet sender, EffectProperty_v2 pp) => NewEffectBuff(new Buff94(), 94, pp);
    protected Status_Buff Skill95_CreateBuff(Pet sender, EffectProperty_v2 pp) => NewEffectBuff(new Buff95(), 95, pp);
    protected Status_Buff Skill96_CreateBuff(Pet sender, EffectProperty_v2 pp) => NewEffectBuff(new Buff96(), 96, pp);
    protected Status_Buff Skill97_CreateBuff(Pet sender, EffectProperty_v2 pp, Pet target) => NewEffectBuff(new StatusLimit(), 97, pp);
    protected Status_Buff Skill98_CreateBuff(Pet sender, EffectProperty_v2 pp, Pet target) => NewEffectBuff(new StatusLimit(), 98, pp);
    protected Status_Buff Skill99_CreateBuff(Pet sender, EffectProperty_v2 pp) => NewEffectBuff(new Buff99(), 99, pp);
    protected Status_Buff Skill106_CreateBuff(Pet sender, EffectProperty_v2 pp) => NewEffectBuff(new StatusLimit(), 106, pp);
    protected Status_Buff Skill113_CreateBuff(Pet sender, EffectProperty_v2 pp, Pet target) => NewEffectBuff(new StatusLimit(), 113, pp);
    protected List<Pet> Skill113_GetTargets(Pet sender, EffectProperty_v2 pp) => Targets(sender, pp);
    protected Status_Buff Skill114_CreateBuff(Pet sender, EffectProperty_v2 pp) => NewEffectBuff(new StatusLimit(), 114, pp);
    protected List<Pet> Skill115_GetTargets(Pet sender, EffectProperty_v2 pp) => Targets(sender, pp);
    /// <summary>Codes 116 and 2015: extra moves of value slot 0 (case 81 adds them to the moves left), timed by slot 1.</summary>
    protected Buff116 Skill116_CreateBuff(Pet sender, EffectProperty_v2 pp) => Timed(new Buff116 { extra = (int)PP_WhereV(pp, 0) }, 116, pp, 1);
    protected List<Pet> Skill118_GetTargets(Pet sender, EffectProperty_v2 pp) => Targets(sender, pp);
    protected Status_Buff Skill121_CreateBuff(Pet sender, EffectProperty_v2 pp) => NewEffectBuff(new StatusLimit(), 121, pp);
    protected Status_Buff Skill122_CreateBuff(Pet sender, EffectProperty_v2 pp, Pet target) => NewEffectBuff(new StatusLimit(), 122, pp);
    protected List<Pet> Skill122_GetTargets(Pet sender, EffectProperty_v2 pp) => Targets(sender, pp);
    protected Status_Buff Skill123_CreateBuff(Pet sender, EffectProperty_v2 pp, Pet target) => NewEffectBuff(new StatusLimit(), 123, pp);
    protected List<Pet> Skill123_GetTargets(Pet sender, EffectProperty_v2 pp) => Targets(sender, pp);
    /// <summary>
    /// Code 126 goes through Amount, so its attack-damage rise takes v, u, p and c from pp and its
    /// timing from slot 1 rather than slot 0.
    /// </summary>
    protected Status_Buff Skill126_CreateBuff(Pet sender, EffectProperty_v2 pp, Pet target) => Amount(new BuffAttackDamage.Up(), 126, pp);
    /// <summary>
    /// Timed on slot 0 gives the same result as NewEffectBuff; the ice seal takes no value from pp.
    /// </summary>
    protected Status_Buff Skill127_CreateBuff(Pet sender, EffectProperty_v2 pp) => Timed(new BuffNegative.IceSeal(), 127, pp, 0);
    protected Status_Buff Skill128_CreateBuff(Pet sender, EffectProperty_v2 pp, Pet target) => NewEffectBuff(new StatusLimit(), 128, pp);
    protected Status_Buff Skill129_CreateBuff(Pet sender, EffectProperty_v2 pp, Pet target) => NewEffectBuff(new StatusLimit(), 129, pp);
    protected Status_Buff Skill130_CreateBuff(Pet sender, EffectProperty_v2 pp) => NewEffectBuff(new Buff130(), 130, pp);
    protected Status_Buff Skill131_CreateBuff(Pet sender, EffectProperty_v2 pp) => NewEffectBuff(new Buff131(), 131, pp);
    protected Status_Buff Skill132_CreateBuff(Pet sender, EffectProperty_v2 pp) => NewEffectBuff(new Buff132(), 132, pp);
    protected Status_Buff Skill133_CreateBuff(Pet sender, EffectProperty_v2 pp) => NewEffectBuff(new Buff133(), 133, pp);
    protected Status_Buff Skill134_CreateBuff(Pet sender, EffectProperty_v2 pp) => NewEffectBuff(new Buff134(), 134, pp);
    /// <summary>
    /// Codes 136 and 137 use the same OnItsTurn test on slot 0 as codes 46 and 412.
    /// </summary>
    protected bool Skill136_GetActivate(Pet sender, EffectProperty_v2 pp) => OnItsTurn(pp, 0);
    protected bool Skill137_GetActivate(Pet sender, EffectProperty_v2 pp) => OnItsTurn(pp, 0);
    /// <summary>Code 138: its side's skill cooldowns cut by value slot 0 as it is added, timed by slot 1.</summary>
    protected Status_Buff Skill138_CreateBuff(Pet sender, EffectProperty_v2 pp) => Timed(new Buff138 { cut = Mathf.Abs(Mathf.FloorToInt(PP_WhereV(pp, 0))) }, 138, pp, 1);
    protected Status_Buff Skill140_CreateBuff(Pet sender, EffectProperty_v2 pp, Pet target) => Timed(new Buff140(), 140, pp, 0);
    /// <summary>Codes 142 and 143: a heal of value slot 0 percent of the holder's attack after each of its attacks, timed by slot 1.</summary>
    protected Status_Buff Skill142_CreateBuff(Pet sender, EffectProperty_v2 pp) => Timed(new Buff142 { v = PP_WhereV(pp, 0), u = PP_WhereU(pp, 0, Unit.PERCENT) }, 142, pp, 1);
    /// <summary>
    /// Code 143 is built the same way as 142 but with its own Buff143 class: v and u come from slot
    /// 0 with percent as the fallback unit, and the timing comes from slot 1.
    /// </summary>
    protected Status_Buff Skill143_CreateBuff(Pet sender, EffectProperty_v2 pp) => Timed(new Buff143 { v = PP_WhereV(pp, 0), u = PP_WhereU(pp, 0, Unit.PERCENT) }, 143, pp, 1);
    protected Status_Buff Skill145_CreateBuff(Pet sender, EffectProperty_v2 pp) => NewEffectBuff(new Buff145(), 145, pp);
    protected Status_Buff Skill147_CreateBuff(Pet sender, EffectProperty_v2 pp) => NewEffectBuff(new Buff147(), 147, pp);
    protected Status_Buff Skill149_CreateBuff(Pet sender, EffectProperty_v2 pp, Pet target) => NewEffectBuff(new Buff149(), 149, pp);
    protected List<Pet> Skill149_GetTargets(Pet sender, EffectProperty_v2 pp) => Targets(sender, pp);
    protected Status_Buff Skill151_CreateBuff(Pet sender, EffectProperty_v2 pp) => NewEffectBuff(new Buff151(), 151, pp);
    protected Status_Buff Skill153_CreateBuff(Pet sender, EffectProperty_v2 pp, bool flag) => NewEffectBuff(new Buff153(), 153, pp);
    protected Status_Buff Skill154_CreateBuff(Pet sender, EffectProperty_v2 pp) => NewEffectBuff(new Buff154(), 154, pp);
    protected Status_Buff Skill155_CreateBuff(Pet sender, EffectProperty_v2 pp) => NewEffectBuff(new Buff155(), 155, pp);
    protected Status_Buff Skill156_CreateBuff(Pet sender, EffectProperty_v2 pp) => NewEffectBuff(new StatusLimit(), 156, pp);
    protected Status_Buff Skill157_CreateBuff(Pet sender, EffectProperty_v2 pp) => NewEffectBuff(new StatusLimit(), 157, pp);
    protected Status_Buff Skill159_CreateBuff(Pet sender, EffectProperty_v2 pp) => NewEffectBuff(new Buff159(), 159, pp);
    protected Status_Buff Skill160_CreateBuff(Pet sender, EffectProperty_v2 pp, Pet target) => NewEffectBuff(new Buff160(), 160, pp);
    /// <summary>
    /// Runs the whole target search and reports whether it found anyone, so a null sender always
    /// gives false.
    /// </summary>
    protected bool Skill160_GetAny(Pet sender, EffectProperty_v2 pp) => Skill160_GetTargets(sender, pp).Count > 0;
    protected List<Pet> Skill160_GetTargets(Pet sender, EffectProperty_v2 pp) => Targets(sender, pp);
    protected Status_Buff Skill162_CreateBuff(Pet sender, EffectProperty_v2 pp, Pet target, bool forOnce) => NewEffectBuff(new Buff162(), 162, pp);
    protected List<Pet> Skill162_GetTargets(Pet sender, EffectProperty_v2 pp, bool forOnce) => Targets(sender, pp);
    protected Status_Buff Skill163_CreateBuff(Pet sender, EffectProperty_v2 pp, Pet target) => NewEffectBuff(new StatusLimit(), 163, pp);
    protected List<Pet> Skill163_GetTargets(Pet sender, EffectProperty_v2 pp) => Targets(sender, pp);
    /// <summary>
    /// Code 168 returns a one-element list holding its marker, for a caller that takes a list of
    /// buffs.
    /// </summary>
    protected List<Status_Buff> Skill168_CreateBuff(Pet sender, EffectProperty_v2 pp, Pet target) => new List<Status_Buff> { NewEffectBuff(new StatusLimit(), 168, pp) };
    protected List<Pet> Skill168_GetTargets(Pet sender, EffectProperty_v2 pp) => Targets(sender, pp);
    protected Status_Buff Skill170_CreateBuff(Pet sender, EffectProperty_v2 pp, Pet target) => NewEffectBuff(new StatusLimit(), 170, pp);
    protected List<Pet> Skill170_GetTargets(Pet sender, EffectProperty_v2 pp) => Targets(sender, pp);
    protected Status_Buff Skill171_CreateBuff(Pet sender, EffectProperty_v2 pp, Pet target) => NewEffectBuff(new StatusLimit(), 171, pp);
    protected List<Pet> Skill171_GetTargets(Pet sender, EffectProperty_v2 pp) => Targets(sender, pp);
    protected Status_Buff Skill172_CreateBuff(Pet sender, EffectProperty_v2 pp, Pet target) => NewEffectBuff(new StatusLimit(), 172, pp);
    protected List<Pet> Skill172_GetTargets(Pet sender, EffectProperty_v2 pp) => Targets(sender, pp);
    protected Status_Buff Skill202_CreateBuff(Pet sender, EffectProperty_v2 pp, Pet target) => NewEffectBuff(new StatusLimit(), 202, pp);
    protected List<Pet> Skill202_GetTargets(Pet sender, EffectProperty_v2 pp) => Targets(sender, pp);
    protected Status_Buff Skill205_CreateBuff(Pet sender, EffectProperty_v2 pp, Pet target) => NewEffectBuff(new StatusLimit(), 205, pp);
    protected List<Pet> Skill205_GetTargets(Pet sender, EffectProperty_v2 pp) => Targets(sender, pp);
    /// <summary>
    /// The same sum as code 50's heal: SDC_Damage of the sender with value and unit slot 0.
    /// </summary>
    protected float Skill206_HealAmount(Pet sender, EffectProperty_v2 pp) => SDC_Damage(sender, PP_WhereV(pp, 0), PP_WhereU(pp, 0, Unit.PERCENT));
    protected Status_Buff Skill207_CreateBuff(Pet sender, EffectProperty_v2 pp, Pet target) => NewEffectBuff(new StatusLimit(), 207, pp);
    protected List<Pet> Skill207_GetTargets(Pet sender, EffectProperty_v2 pp) => Targets(sender, pp);
    protected Status_Buff Skill208_CreateBuff(Pet sender, EffectProperty_v2 pp, Pet target) => NewEffectBuff(new StatusLimit(), 208, pp);
    protected List<Pet> Skill208_GetTargets(Pet sender, EffectProperty_v2 pp) => Targets(sender, pp);
    protected Status_Buff Skill209_CreateBuff(Pet sender, EffectProperty_v2 pp, Pet target) => NewEffectBuff(new StatusLimit(), 209, pp);
    protected Status_Buff Skill210_CreateBuff(Pet sender, EffectProperty_v2 pp) => NewEffectBuff(new StatusLimit(), 210, pp);
    protected Status_Buff Skill211_CreateBuff(Pet sender, EffectProperty_v2 pp) => NewEffectBuff(new StatusLimit(), 211, pp);
    protected Status_Buff Skill212_CreateBuff(Pet sender, EffectProperty_v2 pp) => NewEffectBuff(new StatusLimit(), 212, pp);
    protected List<Pet> Skill213_GetTargets(Pet sender, EffectProperty_v2 pp) => Targets(sender, pp);
    /// <summary>
    /// Code 213 ("체력 소모 또는 획득": HP spent or gained): the target's HP changes by value slot 0,
    /// a percent of its max HP (unit percent) or points; a gain heals as code 50 does, a spend is
    /// damage with no attacker.
    /// </summary>
    protected void Skill213_OnAdd(Pet sender, EffectProperty_v2 pp, Pet target)
    {
        // A null or dead target is skipped, so HP never changes on a fallen pet.
        if (target == null || !target.IsAlive()) return;
        // The sign of value slot 0 chooses heal or spend; only its size feeds the amount.
        float v = PP_WhereV(pp, 0);
        // With a percent unit the amount is floor(GetMaxHP(true) × |v| / 100), and otherwise
        // floor(|v|). For example, a max HP of 1234 with v = −10 percent gives floor(123.4) = 123
        // HP spent, and v = 0.5 points floors to 0.
        float amount = Mathf.Floor(PP_WhereU(pp, 0, Unit.PERCENT) == Unit.PERCENT ? target.GetMaxHP(true) * Mathf.Abs(v) / 100f : Mathf.Abs(v));
        // A zero amount, as when v is 0 or floors to 0, does nothing at all, not even a display.
        if (amount <= 0f) return;
        if (v > 0f)
        {
            // Enemies are healed through healOnPet, and the player side through healOnPlayer.
            if (target.IsEnemy) healOnPet(amount, target, true, true);
            else healOnPlayer(amount, target);
            return;
        }
        // The shown number is the floored amount cast to int, the same amount damageOnPet then
        // removes; a null attacker is passed because no pet dealt the damage.
        damageOnPetDisplay((int)amount, target);
        damageOnPet(null, target, amount, false, true);
    }
    protected Status_Buff Skill214_CreateBuff(Pet sender, EffectProperty_v2 pp, Pet target) => NewEffectBuff(new StatusLimit(), 214, pp);
    protected List<Pet> Skill214_GetTargets(Pet sender, EffectProperty_v2 pp) => Targets(sender, pp);
    protected Status_Buff Skill215_CreateBuff(Pet sender, EffectProperty_v2 pp, Pet target) => NewEffectBuff(new StatusLimit(), 215, pp);
    protected List<Pet> Skill216_GetTargets(Pet sender, EffectProperty_v2 pp) => Targets(sender, pp);
    protected void Skill216_OnAdd(Pet sender, EffectProperty_v2 pp, Pet target) { }
    protected Status_Buff Skill401_CreateBuff_Activate(Pet sender, EffectProperty_v2 pp) => NewEffectBuff(new StatusLimit(), 401, pp);
    protected Status_Buff Skill402_CreateBuff_Activate(Pet sender, EffectProperty_v2 pp) => NewEffectBuff(new StatusLimit(), 402, pp);
    protected Status_Buff Skill403_CreateBuff_Activate(Pet sender, EffectProperty_v2 pp) => NewEffectBuff(new StatusLimit(), 403, pp);
    protected Status_Buff Skill404_CreateBuff(Pet sender, EffectProperty_v2 pp) => NewEffectBuff(new StatusLimit(), 404, pp);
    protected Status_Buff Skill405_CreateBuff(Pet sender, EffectProperty_v2 pp) => NewEffectBuff(new StatusLimit(), 405, pp);
    protected Status_Buff Skill406_CreateBuff(Pet sender, EffectProperty_v2 pp) => NewEffectBuff(new StatusLimit(), 406, pp);
    protected Status_Buff Skill407_CreateBuff(Pet sender, EffectProperty_v2 pp) => NewEffectBuff(new StatusLimit(), 407, pp);
    /// <summary>
    /// Codes 408 to 432 are built from pp alone and timed by slot 0, unless their own summary says
    /// otherwise.
    /// </summary>
    protected Status_Buff Skill408_CreateBuff(EffectProperty_v2 pp) => NewEffectBuff(new StatusLimit(), 408, pp);
    protected Status_Buff Skill409_CreateBuff(EffectProperty_v2 pp) => NewEffectBuff(new StatusLimit(), 409, pp);
    protected Status_Buff Skill410_CreateBuff(EffectProperty_v2 pp) => NewEffectBuff(new StatusLimit(), 410, pp);
    protected Status_Buff Skill411_CreateBuff(EffectProperty_v2 pp, Pet sender) => NewEffectBuff(new StatusLimit(), 411, pp);
    /// <summary>
    /// With a period of 1 this is true at every counter value, and with no Mode it is false.
    /// </summary>
    protected bool Skill412_GetActivate(EffectProperty_v2 pp, Pet sender) => OnItsTurn(pp, 0);
    /// <summary>Code 413: reflected damage cut by value slot 0 percent, timed by slot 1.</summary>
    protected Status_Buff Skill413_CreateBuff(EffectProperty_v2 pp, Pet sender) => Timed(new Buff413 { v = PP_WhereV(pp, 0) }, 413, pp, 1);
    protected Status_Buff Skill414_CreateBuff(EffectProperty_v2 pp, Pet sender) => NewEffectBuff(new StatusLimit(), 414, pp);
    protected Status_Buff Skill415_CreateBuff(EffectProperty_v2 pp, Pet sender) => NewEffectBuff(new StatusLimit(), 415, pp);
    protected Status_Buff Skill416_CreateBuff(EffectProperty_v2 pp, Pet sender) => NewEffectBuff(new StatusLimit(), 416, pp);
    protected Status_Buff Skill417_CreateBuff(EffectProperty_v2 pp, Pet sender) => NewEffectBuff(new StatusLimit(), 417, pp);
    protected Status_Buff Skill418_CreateBuff(EffectProperty_v2 pp, Pet sender) => NewEffectBuff(new StatusLimit(), 418, pp);
    protected Status_Buff Skill419_CreateBuff(EffectProperty_v2 pp, Pet sender) => NewEffectBuff(new StatusLimit(), 419, pp);
    protected Status_Buff Skill420_CreateBuff(EffectProperty_v2 pp, Pet sender) => NewEffectBuff(new StatusLimit(), 420, pp);
    protected Status_Buff Skill421_CreateBuff(EffectProperty_v2 pp, Pet sender) => NewEffectBuff(new StatusLimit(), 421, pp);
    protected Status_Buff Skill422_CreateBuff(EffectProperty_v2 pp) => NewEffectBuff(new StatusLimit(), 422, pp);
    protected Status_Buff Skill423_CreateBuff(EffectProperty_v2 pp) => NewEffectBuff(new Buff423(), 423, pp);
    /// <summary>Code 424: one revive of its side at value slot 0 percent of max HP, timed by slot 1.</summary>
    protected Status_Buff Skill424_CreateBuff(EffectProperty_v2 pp) => Timed(new Buff424 { revivePercent = PP_WhereV(pp, 0) / 100f }, 424, pp, 1);
    protected Status_Buff Skill425_CreateBuff(EffectProperty_v2 pp) => NewEffectBuff(new StatusLimit(), 425, pp);
    protected Status_Buff Skill426_CreateBuff(EffectProperty_v2 pp) => NewEffectBuff(new StatusLimit(), 426, pp);
    protected Status_Buff Skill427_CreateBuff(EffectProperty_v2 pp) => NewEffectBuff(new StatusLimit(), 427, pp);
    protected Status_Buff Skill428_CreateBuff(EffectProperty_v2 pp) => NewEffectBuff(new StatusLimit(), 428, pp);
    protected Status_Buff Skill429_CreateBuff(EffectProperty_v2 pp) => NewEffectBuff(new StatusLimit(), 429, pp);
    protected Status_Buff Skill430_CreateBuff(EffectProperty_v2 pp) => NewEffectBuff(new StatusLimit(), 430, pp);
    protected Status_Buff Skill431_CreateBuff(EffectProperty_v2 pp) => NewEffectBuff(new StatusLimit(), 431, pp);
    protected Status_Buff Skill432_CreateBuff(EffectProperty_v2 pp) => NewEffectBuff(new StatusLimit(), 432, pp);
    /// <summary>
    /// Codes 700 to 703 are plain markers timed by slot 0; 703 also finds its targets through
    /// Targets.
    /// </summary>
    protected Status_Buff Skill700_CreateBuff(Pet sender, EffectProperty_v2 pp) => NewEffectBuff(new StatusLimit(), 700, pp);
    protected Status_Buff Skill701_CreateBuff(Pet sender, EffectProperty_v2 pp) => NewEffectBuff(new StatusLimit(), 701, pp);
    protected Status_Buff Skill702_CreateBuff(Pet sender, EffectProperty_v2 pp) => NewEffectBuff(new StatusLimit(), 702, pp);
    protected Status_Buff Skill703_CreateBuff(Pet sender, EffectProperty_v2 pp, Pet target) => NewEffectBuff(new StatusLimit(), 703, pp);
    protected List<Pet> Skill703_GetTargets(Pet sender, EffectProperty_v2 pp) => Targets(sender, pp);
    /// <summary>
    /// Codes 704 to 709 each build a typed buff class and time it by slot 0, just as NewEffectBuff
    /// would.
    /// </summary>
    protected Status_Buff Skill704_CreateBuff(Pet sender, EffectProperty_v2 pp) => Timed(new Buff704(), 704, pp, 0);
    protected Status_Buff Skill705_CreateBuff(Pet sender, EffectProperty_v2 pp) => Timed(new BuffPositive.NoDamage.Both(), 705, pp, 0);
    protected Status_Buff Skill706_CreateBuff(Pet sender, EffectProperty_v2 pp) => Timed(new BuffPositive.NoDamage.NormalOnly(), 706, pp, 0);
    protected Status_Buff Skill707_CreateBuff(Pet sender, EffectProperty_v2 pp) => Timed(new BuffPositive.NoDamage.SkillOnly(), 707, pp, 0);
    /// <summary>
    /// 708 and 709 take no amount from pp either; slot 0 only sets their timing.
    /// </summary>
    protected Status_Buff Skill708_CreateBuff(Pet sender, EffectProperty_v2 pp) => Timed(new BuffPositive.PoisonReduce(), 708, pp, 0);
    protected Status_Buff Skill709_CreateBuff(Pet sender, EffectProperty_v2 pp) => Timed(new BuffPositive.BurnReduce(), 709, pp, 0);
    protected void Skill710_ActiveOnce(Pet sender, EffectProperty_v2 pp) { }
    /// <summary>
    /// Codes 801 to 830 follow the same pattern: a typed class where one exists, otherwise a bare
    /// StatusLimit, each timed by slot 0.
    /// </summary>
    protected Status_Buff Skill801_CreateBuff(Pet sender, EffectProperty_v2 pp) => NewEffectBuff(new StatusLimit(), 801, pp);
    protected Status_Buff Skill802_CreateBuff(Pet sender, EffectProperty_v2 pp) => NewEffectBuff(new StatusLimit(), 802, pp);
    protected Status_Buff Skill803_CreateBuff(Pet sender, EffectProperty_v2 pp) => NewEffectBuff(new StatusLimit(), 803, pp);
    protected Status_Buff Skill804_CreateBuff(Pet sender, EffectProperty_v2 pp) => NewEffectBuff(new Buff804(), 804, pp);
    protected Status_Buff Skill806_CreateBuff(Pet sender, EffectProperty_v2 pp) => NewEffectBuff(new Buff806(), 806, pp);
    protected Status_Buff Skill808_CreateBuff(Pet sender, EffectProperty_v2 pp) => NewEffectBuff(new Buff808(), 808, pp);
    protected Status_Buff Skill809_CreateBuff(Pet sender, EffectProperty_v2 pp) => NewEffectBuff(new Buff809(), 809, pp);
    protected Status_Buff Skill810_CreateBuff(Pet sender, EffectProperty_v2 pp) => NewEffectBuff(new Buff810(), 810, pp);
    protected Status_Buff Skill813_CreateBuff(Pet sender, EffectProperty_v2 pp) => NewEffectBuff(new Buff813(), 813, pp);
    protected Status_Buff Skill814_CreateBuff(Pet sender, EffectProperty_v2 pp) => NewEffectBuff(new Buff814(), 814, pp);
    protected Status_Buff Skill815_CreateBuff(Pet sender, EffectProperty_v2 pp) => NewEffectBuff(new StatusLimit(), 815, pp);
    protected Status_Buff Skill816_CreateBuff(Pet sender, EffectProperty_v2 pp) => NewEffectBuff(new Buff816(), 816, pp);
    protected Status_Buff Skill817_CreateBuff(Pet sender, EffectProperty_v2 pp) => NewEffectBuff(new StatusLimit(), 817, pp);
    protected Status_Buff Skill818_CreateBuff(Pet sender, EffectProperty_v2 pp) => NewEffectBuff(new StatusLimit(), 818, pp);
    protected Status_Buff Skill819_CreateBuff(Pet sender, EffectProperty_v2 pp) => NewEffectBuff(new StatusLimit(), 819, pp);
    protected Status_Buff Skill820_CreateBuff(Pet sender, EffectProperty_v2 pp) => NewEffectBuff(new StatusLimit(), 820, pp);
    protected Status_Buff Skill821_CreateBuff(Pet sender, EffectProperty_v2 pp) => NewEffectBuff(new StatusLimit(), 821, pp);
    protected Status_Buff Skill822_CreateBuff(Pet sender, EffectProperty_v2 pp) => NewEffectBuff(new StatusLimit(), 822, pp);
    protected Status_Buff Skill823_CreateBuff(Pet sender, EffectProperty_v2 pp) => NewEffectBuff(new StatusLimit(), 823, pp);
    /// <summary>
    /// 824A, 824B and 824C all build the same code 824 marker, so nothing in the buff tells them
    /// apart.
    /// </summary>
    protected Status_Buff Skill824A_CreateBuff(Pet sender, EffectProperty_v2 pp) => NewEffectBuff(new StatusLimit(), 824, pp);
    protected Status_Buff Skill824B_CreateBuff(Pet sender, EffectProperty_v2 pp) => NewEffectBuff(new StatusLimit(), 824, pp);
    protected Status_Buff Skill824C_CreateBuff(Pet sender, EffectProperty_v2 pp) => NewEffectBuff(new StatusLimit(), 824, pp);
    protected Status_Buff Skill825_CreateBuff(Pet sender, EffectProperty_v2 pp) => NewEffectBuff(new StatusLimit(), 825, pp);
    protected Status_Buff Skill826_CreateBuff(Pet sender, EffectProperty_v2 pp) => NewEffectBuff(new StatusLimit(), 826, pp);
    protected Status_Buff Skill827_CreateBuff(Pet sender, EffectProperty_v2 pp) => NewEffectBuff(new StatusLimit(), 827, pp);
    protected Status_Buff Skill828_CreateBuff(Pet sender, EffectProperty_v2 pp) => NewEffectBuff(new StatusLimit(), 828, pp);
    protected Status_Buff Skill829_CreateBuff(Pet sender, EffectProperty_v2 pp) => NewEffectBuff(new StatusLimit(), 829, pp);
    protected Status_Buff Skill830_CreateBuff(Pet sender, EffectProperty_v2 pp) => NewEffectBuff(new StatusLimit(), 830, pp);
    protected void Skill833_OnAdd(Pet sender, EffectProperty_v2 pp) { }
    protected void Skill2010_OnAdd(Pet sender, EffectProperty_v2 pp) { }
    protected void Skill2012_OnAdd(Pet sender, EffectProperty_v2 pp) { }
    protected Status_Buff Skill2021_CreateBuff(Pet sender, EffectProperty_v2 pp) => NewEffectBuff(new StatusLimit(), 2021, pp);
    /// <summary>
    /// 2022 and 2023 return the StatusLimit type itself rather than Status_Buff, so callers get
    /// StatusLimit members without a cast.
    /// </summary>
    protected StatusLimit Skill2022_CreateBuff(Pet sender, EffectProperty_v2 pp) => NewEffectBuff(new StatusLimit(), 2022, pp);
    protected StatusLimit Skill2023_CreateBuff(Pet sender, EffectProperty_v2 pp) => NewEffectBuff(new StatusLimit(), 2023, pp);
    /// <summary>
    /// Code 9999 passes everything to FromTable, so the status, its amount and its code all come
    /// from the status table entry that pp names.
    /// </summary>
    protected Status_Buff Skill9999_CreateBuff(Pet sender, EffectProperty_v2 pp, Pet target, bool isPassive) => FromTable(sender, target, pp, isPassive);
    protected List<Pet> Skill9999_GetTargets(Pet sender, EffectProperty_v2 pp) => Targets(sender, pp);
    /// <summary>
    /// The largest code here still fits the int that affectId takes, and it is a plain marker timed
    /// by slot 0.
    /// </summary>
    protected StatusLimit Skill98009201_CreateBuff(Pet sender, EffectProperty_v2 pp) => NewEffectBuff(new StatusLimit(), 98009201, pp);
}
