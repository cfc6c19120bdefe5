using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using GameEngine_Pet;
using GameEngine_Pet.Skill;

/// <summary>
/// How skills read their effects' parameters (PP_Where*), pick their targets (SC_FindTargets),
/// count what a pet took from the board (SC_Devote), and turn ratios into damage (SDC_Damage).
/// </summary>
public partial class CoreGameSystem
{
    #region parameters

    protected float PP_WhereV(EffectProperty_v2 pp, int i = 0, float def = 0f)
    {
        return pp != null && i >= 0 && i < pp.AffectValues.Count ? (float)pp.AffectValues[i].Value : def;
    }

    static int IdAt(List<EffectProperty_v2.IdParam> list, int i, int def)
    {
        return list != null && i >= 0 && i < list.Count ? list[i].ID : def;
    }

    protected int PP_WhereU(EffectProperty_v2 pp, int i = 0, int def = 0) { return IdAt(pp.AffectUnits, i, def); }
    protected int PP_WhereS(EffectProperty_v2 pp, int i = 0, int def = 0) { return IdAt(pp.AffectBuffs, i, def); }
    protected int PP_WhereM(EffectProperty_v2 pp, int i = 0, int def = 0) { return IdAt(pp.AffectCharacteristics, i, def); }
    protected int PP_WhereP(EffectProperty_v2 pp, int i = 0, int def = 0) { return IdAt(pp.AffectPropertys, i, def); }
    protected int PP_WhereC(EffectProperty_v2 pp, int i = 0, int def = 0) { return IdAt(pp.AffectClans, i, def); }
    protected int PP_WhereF(EffectProperty_v2 pp, int i = 0, int def = 0) { return IdAt(pp.AffectFactions, i, def); }
    protected int PP_WhereB(EffectProperty_v2 pp, int i = 0, int def = 0) { return IdAt(pp.AffectAbilityValues, i, def); }
    protected int PP_WhereR(EffectProperty_v2 pp, int i = 0, int def = 0) { return IdAt(pp.AffectRunes, i, def); }

    #endregion

    #region targets

    /// <summary>The targets an effect names with its first faction, mode, element and clan.</summary>
    protected List<Pet> SC_FindTargets(Pet pet, EffectProperty_v2 pp, bool inBattleOnly = true, bool withFilters = true, bool withHidden = false)
    {
        return SC_FindTargets(pet, PP_WhereF(pp, 0, Faction.ENEMY), PP_WhereM(pp, 0, Target.FIRST_ONE),
            withFilters ? PP_WhereP(pp) : 0, withFilters ? PP_WhereC(pp) : 0, inBattleOnly, withHidden);
    }

    /// <summary>
    /// The pets of faction (seen from pet: its side, the other side, both, itself) picked by mode
    /// (Tiger: the other side's pet with the least HP share; first: the targeted pets, else the
    /// first; all; two or three at random; the first three or four) among those of element
    /// property and clan (0: any) that are in battle (unless inBattleOnly is false); the other
    /// side's pets in stealth (BuffStealth) are left out.
    /// </summary>
    protected List<Pet> SC_FindTargets(Pet pet, int faction, int mode, int property = 0, int clan = 0,
        bool inBattleOnly = true, bool withHidden = false, bool skipTaunt = false, bool excludeSelf = false)
    {
        var pool = new List<Pet>();
        if (faction == Faction.OWN)
        {
            if (pet != null) pool.Add(pet);
            return pool;
        }
        bool mine = faction == Faction.THEIR || faction == Faction.BOTH;
        bool other = faction == Faction.ENEMY || faction == Faction.BOTH;
        foreach (var p in GetTeam(mine ? pet.IsPlayer : pet.IsEnemy, false))
            pool.Add(p);
        if (other)
            foreach (var p in GetTeam(pet.IsEnemy, pet.IsPlayer))
                pool.Add(p);
        if (mine && !pet.IsPlayer && !pet.IsEnemy) pool.Clear();
        pool = pool.Where(p => p != null && (!inBattleOnly || p.InBattle()) && (withHidden || !p.IsHidden)
            && (property <= 0 || (int)p.GetProperty() == property)
            && (clan <= 0 || (p.GetClan() != null && p.GetClan().ID == clan))
            && (!excludeSelf || p != pet) && (p.IsPlayer == pet.IsPlayer || !BuffStealth.Hides(p))).ToList();
        if (pool.Count == 0) return pool;

        if (other && !skipTaunt)
        {
            var taunting = pool.Where(p => p.IsPlayer != pet.IsPlayer && p.negative.Taunt).ToList();
            if (taunting.Count > 0 && (mode == (int)EnemyTargettingType.Tiger || mode == Target.FIRST_ONE))
                return new List<Pet> { taunting[0] };
        }
        switch (mode)
        {
            case 0: // Tiger: the lowest HP share
            {
                Pet best = pool.OrderBy(p => GetHPPercent(p)).First();
                return new List<Pet> { best };
            }
            case Target.FIRST_ONE:
            {
                if (pet.IsPlayer)
                    foreach (var t in targetedPets)
                        if (pool.Contains(t)) return new List<Pet> { t };
                return new List<Pet> { pool[0] };
            }
            case Target.RANDOM_TWO:
            case Target.RANDOM_THREE:
            case Target.RANDOM_ONE:
            {
                int n = mode == Target.RANDOM_TWO ? 2 : mode == Target.RANDOM_THREE ? 3 : 1;
                return ShuffleList(pool, RandomTable.RT_KEY_TARGET, Mode != null ? (float)Mode.round : 0f).Take(n).ToList();
            }
            case Target.BEFORE_THREE: return pool.Take(3).ToList();
            case Target.BEFORE_FOUR: return pool.Take(4).ToList();
            case Target.SELF: return new List<Pet> { pet };
            default: return pool;
        }
    }

    /// <summary>
    /// The targets of pet's attack (a skill's when isSkill), forced by an active BuffTargeting it
    /// holds (SAC12: normal attacks; SAC13: skills too) onto the pets its filters find, when any.
    /// </summary>
    protected List<Pet> SC_ForcedTargets(Pet pet, List<Pet> targets, bool isSkill)
    {
        foreach (var b in pet.GetAllBuffs<BuffTargeting>())
        {
            if (!b.Active() || b.isEnd || !(isSkill ? b.withSkill : b.withNormal)) continue;
            var forced = SC_FindTargets(pet, b.f, b.m, b.p, b.c);
            if (forced.Count > 0) return forced;
        }
        return targets;
    }

    protected List<Pet> SC_FindEnemies(Pet pet, int faction, int mode, int property, int clan)
    {
        return SC_FindTargets(pet, faction, mode, property, clan);
    }

    protected bool SC_FindTypePet(Pet pet, int property)
    {
        return pet != null && (int)pet.GetProperty() == property;
    }

    protected bool SC_FindClanPet(Pet pet, int clan)
    {
        return pet != null && pet.GetClan() != null && pet.GetClan().ID == clan;
    }

    /// <summary>The list in an order drawn from the battle's random table (the same key and round give the same order).</summary>
    protected List<Pet> ShuffleList(List<Pet> list, string key, float round)
    {
        var rest = new List<Pet>(list);
        var result = new List<Pet>();
        while (rest.Count > 0)
        {
            int i = _arcR.Next(rest.Count, key + (int)round);
            result.Add(rest[i]);
            rest.RemoveAt(i);
        }
        return result;
    }

    #endregion

    #region amounts

    /// <summary>One of the four colours at random (1 red .. 4 yellow).</summary>
    protected int SC_RandomBaseRune()
    {
        return _arcR.Next(4, RandomTable.RT_KEY_PUSHBLOCK) + 1;
    }

    /// <summary>How many blocks of type the pet took this move (at most max); type 0 counts all.</summary>
    protected int SC_Devote(Pet pet, int type, int max)
    {
        int n = 0;
        foreach (var t in pet.runeList)
            if (type <= 0 || (int)t == type) n++;
        return Mathf.Min(n, max);
    }

    /// <summary>Damage by ratio: a percent of the pet's attack, times its attack, or the plain ratio.</summary>
    protected float SDC_Damage(Pet pet, float ratio, int unit)
    {
        float atk = pet != null ? pet.GetAttack() : 0f;
        if (unit == Unit.PERCENT) return Mathf.Floor(atk * ratio / 100f);
        if (unit == Unit.TIME) return Mathf.Floor(atk * ratio);
        return Mathf.Floor(ratio);
    }

    protected void SDC150_Heal(Pet sender, EffectProperty_v2 pp, Pet target)
    {
        float heal = SDC_Damage(sender, PP_WhereV(pp, 0), PP_WhereU(pp, 0, Unit.PERCENT));
        if (target.IsEnemy) healOnPet(heal, target, true, true);
        else healOnPlayer(heal, target);
    }

    /// <summary>Removes the pet's code-140 buffs (ended by a heal).</summary>
    protected void Remove140(Pet pet)
    {
        foreach (var b in pet.GetAllBuffs<Buff140>()) pet.RemoveBuff(b);
    }

    #endregion

    #region conditions and delays

    /// <summary>The unit a one-condition property waits in (its first unit; Unknown when none).</summary>
    protected SkillConditionUnit SkillDelayTiming(EffectProperty_v2 condition)
    {
        return (SkillConditionUnit)PP_WhereU(condition, 0, (int)SkillConditionUnit.Unknown);
    }

    /// <summary>How many of its unit a one-condition property waits (its first value).</summary>
    protected int SkillDelayTurns(EffectProperty_v2 condition)
    {
        return Mathf.FloorToInt(PP_WhereV(condition, 0, 0f));
    }

    /// <summary>Whether the sender meets every condition from index start.</summary>
    protected bool checkConditionProperties(Pet sender, List<EffectProperty_v2> conditions, int start)
    {
        if (sender == null) return false;
        if (conditions == null) return true;
        for (int i = Mathf.Max(0, start); i < conditions.Count; i++)
            if (!ConditionHolds(sender, conditions[i])) return false;
        return true;
    }

    /// <summary>
    /// One condition: its first unit says what its first value is measured against, on the side
    /// its first faction names (the other side for ENEMY, the sender alone for OWN, else its own
    /// side). Percent: HP share at most the value; Round, Move, Wave: from that one on; PetCount:
    /// at least that many pets in battle; BlockCount: the sender took at least that many blocks
    /// this move; Count: a combo at least; Damage: at least that damage this move. A condition of
    /// another unit (a timing, Battle, Passive) holds.
    /// </summary>
    protected bool ConditionHolds(Pet sender, EffectProperty_v2 c)
    {
        if (c == null || Mode == null) return true;
        float v = PP_WhereV(c, 0);
        int faction = PP_WhereF(c, 0, Faction.THEIR);
        bool player = faction == Faction.ENEMY ? sender.IsEnemy : sender.IsPlayer;
        switch ((SkillConditionUnit)PP_WhereU(c, 0))
        {
            case SkillConditionUnit.Percent:
                float share = faction == Faction.OWN ? GetHPPercent(sender) : player ? Mode.GetPlayerPercent() : Mode.GetEnemyPercent();
                return share * 100f <= v + 0.001f;
            case SkillConditionUnit.Round: return (float)Mode.round >= v;
            case SkillConditionUnit.Move: return (int)Mode.moveRound >= v;
            case SkillConditionUnit.Wave: return (int)Mode.wave >= v;
            case SkillConditionUnit.PetCount: return GetTeam(player, !player).Count(p => p.InBattle()) >= v;
            case SkillConditionUnit.BlockCount: return SC_Devote(sender, 0, int.MaxValue) >= v;
            case SkillConditionUnit.Count: return (int)Mode.combo >= v;
            case SkillConditionUnit.Damage: return (int)Mode.damageInMove >= v;
            default: return true;
        }
    }

    /// <summary>
    /// A move (AfterMoveEnd) or a wave (a new wave set) has passed for the whole battle: the
    /// pets' delayed skills of that unit count it, and at a wave's end the wave-timed buffs use
    /// one (the ended ones are dropped). Rounds are counted by CheckPassiveSkills.
    /// </summary>
    public void SkillUnitPassed(SkillConditionUnit unit)
    {
        foreach (var p in GetTeam(true, true, true))
        {
            FireDelayedSkills(p, unit);
            if (unit != SkillConditionUnit.Wave) continue;
            foreach (var b in p.GetAllBuffs<StatusLimit>()) b.WhenWaveEnd();
            p.RemoveEndedBuffs();
            p.CheckBuffStatus();
        }
    }

    /// <summary>
    /// One unit of `when` passed for the pets' queued skills (newBuffStatusFromPet): each counts
    /// down, and at none left its delayed properties (one condition in that unit) apply as the
    /// skill's effects would have; one marked removeAfterActive is then dropped.
    /// </summary>
    protected void FireDelayedSkills(Pet pet, SkillConditionUnit when)
    {
        if (pet == null || pet.delaySkill.Count == 0) return;
        foreach (var d in pet.delaySkill.ToList())
        {
            if (d.when != when || d.skill == null) continue;
            d.remain = (int)d.remain - 1;
            if ((int)d.remain > 0) continue;
            if ((string)d.removeAfterActive == "true") pet.delaySkill.Remove(d);
            if (!pet.IsAlive()) continue;
            foreach (var p in d.skill.Properties)
                if (p.Conditions.Count == 1 && SkillDelayTiming(p.Conditions[0]) == when)
                    checkAffectProperties(pet, p.Affects, false);
        }
    }

    #endregion
}
