/*
 * Damage and target helpers for numbered skill codes, added to the partial CoreGameSystem. Most
 * regions pair a _Target method, which picks pets through SC_FindTargets, with a _Damage method,
 * which reads the effect's AffectValues, AffectUnits and ability IDs and reduces them to a floored
 * number. Some formulas scale a base value by a devote count divided by a ratio; that count comes
 * from a _Devote helper that calls SC_Devote. Some of these cap the result at a limit, which a
 * kizuna-open pet can raise. Others sum or read an ability and scale it by a percent or times
 * unit, or pass a ratio and unit to SDC_Damage. SDC152 instead builds damage from missing HP.
 */
using Skill = GameEngine_Pet.Skill;
using GameEngine_Pet.Skill;
using UnityEngine;
using System;
using System.Collections.Generic;
using GameEngine_Pet;

public partial class CoreGameSystem : MonoBehaviour
{
    #region SDC200

    /// <summary>
    /// Damage is baseDamage times the whole number of ratio steps in devote. For example, ratio 10,
    /// base 50 and devote 37 give 37 / 10 = 3, so the damage is 150.
    /// </summary>
    protected float SDC200_Damage(Pet pet, Skill.EffectProperty_v2 pp, int devote)
    {
        int ratio = Mathf.FloorToInt((float)pp.AffectValues[0].Value);
        SecretFloat baseDamage = pp.AffectValues[1].Value;
        float damage = baseDamage;
        // devote and ratio are both ints, so this is integer division and any remainder is dropped
        // before the multiply.
        devote = Mathf.FloorToInt(devote / ratio);
        damage *= devote;

        return Mathf.FloorToInt(damage);
    }

    #endregion

    #region SDC201

    protected List<Pet> SDC201_Target(Pet pet, Skill.EffectProperty_v2 pp)
    {
        int ctarget = pp.AffectFactions[0].ID;
        int character = pp.AffectCharacteristics[0].ID;
        List<Pet> targets = SC_FindTargets(pet, ctarget, character, 0, 0, true);
        return targets;
    }

    /// <summary>
    /// Sums ability obj over the pets picked by the second faction and characteristic entries
    /// (index 1, while the _Target method uses index 0). The sum is then scaled: PERCENT multiplies
    /// by times/100, TIME by times, and any other unit leaves it raw. For example, abilities of 300
    /// and 200 at 50 percent give 250.
    /// </summary>
    protected int SDC201(Pet pet, Skill.EffectProperty_v2 pp)
    {
        int ctarget = pp.AffectFactions[1].ID;
        int character = pp.AffectCharacteristics[1].ID;

        int obj = pp.AffectAbilityValues[0].ID;
        SecretFloat times = pp.AffectValues[0].Value;
        int utimes = pp.AffectUnits[0].ID;

        List<Pet> targets = SC_FindTargets(pet, ctarget, character, 0, 0, false);
        float val = 0f;
        foreach (Pet ptmp in targets)
        {
            val += SC_PetAbility(ptmp, obj, true);
        }
        if (utimes == GameEngine_Pet.Skill.Unit.PERCENT)
        {
            val *= (float)times / 100;
        }
        else if (utimes == GameEngine_Pet.Skill.Unit.TIME)
        {
            val *= (float)times;
        }

        return Mathf.FloorToInt((float)val);
    }

    #endregion

    #region SDC203

    protected List<Pet> SDC203_Target(Pet pet, Skill.EffectProperty_v2 pp)
    {
        int ctarget = pp.AffectFactions[0].ID;
        int character = pp.AffectCharacteristics[0].ID;
        List<Pet> targets = SC_FindTargets(pet, ctarget, character, 0, 0, true);
        return targets;
    }

    protected int SDC203_Devote(Pet pet, Skill.EffectProperty_v2 pp)
    {
        int type = pp.AffectRunes[0].ID;
        return SC_Devote(pet, type, 35);
    }

    /// <summary>
    /// Works like SDC200_Damage, but a ratio of zero or less counts as devote 1, so the damage
    /// equals the base, and the result is capped at limitDamage. For example, ratio 5, base 40,
    /// limit 300 and devote 42 give 8 × 40 = 320, which is capped to 300.
    /// </summary>
    protected int SDC203_Damage(Pet pet, Skill.EffectProperty_v2 pp, int devote)
    {
        int ratio = Mathf.FloorToInt((float)pp.AffectValues[0].Value);
        SecretFloat baseDamage = pp.AffectValues[1].Value;
        SecretFloat limitDamage = pp.AffectValues[2].Value;

        // The kizuna boost is computed from the unboosted limit and added before the cap is
        // applied.
        if (pet.kizunaOpen)
            limitDamage += KizunaAffect.AffectSkill.GetBoost<KizunaAffect.AffectSkill.DamageLimit>(pet, limitDamage);

        float damage = baseDamage;

        if (ratio > 0)
            devote = Mathf.FloorToInt(devote / ratio);
        else
            devote = 1;

        damage *= devote;
        if (damage.CompareTo((float)limitDamage) > 0)
        {
            damage = limitDamage;
        }

        return Mathf.FloorToInt(damage);
    }


    #endregion

    #region SDC204

    protected List<Pet> SDC204_Target(Pet pet, Skill.EffectProperty_v2 pp)
    {
        int ctarget = pp.AffectFactions[0].ID;
        int character = pp.AffectCharacteristics[0].ID;
        List<Pet> targets = SC_FindTargets(pet, ctarget, character, 0, 0, true);
        return targets;
    }

    protected int SDC204_Devote(Pet pet, Skill.EffectProperty_v2 pp)
    {
        int type = pp.AffectRunes[0].ID;
        return SC_Devote(pet, type, 35);
    }

    /// <summary>
    /// Builds a multiplier and applies it to the caster's own ability obj. The multiplier is
    /// element × devote × rate when devote is positive, otherwise element alone, and it is capped
    /// at max. For example, element 1, rate 0.1 and devote 20 give 2; with max 1.5 it becomes 1.5,
    /// and an ability of 1000 yields 1500.
    /// </summary>
    protected int SDC204_Damage(Pet pet, Skill.EffectProperty_v2 pp, int devote)
    {
        int obj = pp.AffectAbilityValues[0].ID;

        SecretFloat element = pp.AffectValues[0].Value;
        int ques = pp.AffectUnits[0].ID;
        SecretFloat rate = pp.AffectValues[1].Value;
        int qes = pp.AffectUnits[1].ID;
        SecretFloat max = pp.AffectValues[2].Value;
        int unit = pp.AffectUnits[2].ID;
        if (pet.kizunaOpen)
            max += KizunaAffect.AffectSkill.GetBoost<KizunaAffect.AffectSkill.DamageLimit>(pet, max);

        float value = SC_PetAbility(pet, obj, true);
        float damage = element;
        damage = devote > 0 ? damage * (devote * (float)rate) : damage;
        if (damage.CompareTo((float)max) > 0)
        {
            damage = max;
        }
        value *= damage;

        return Mathf.FloorToInt((float)value);
    }
    #endregion

    #region SDC217

    protected List<Pet> SDC217_Target(Pet pet, Skill.EffectProperty_v2 pp)
    {
        int ctarget = pp.AffectFactions[0].ID;
        int character = pp.AffectCharacteristics[0].ID;
        List<Pet> targets = SC_FindTargets(pet, ctarget, character, 0, 0, true);
        return targets;
    }

    /// <summary>
    /// Same summing and unit scaling as SDC201. It is declared float, but it returns the floored
    /// whole value.
    /// </summary>
    protected float SDC217_Damage(Pet pet, Skill.EffectProperty_v2 pp)
    {
        int ctarget = pp.AffectFactions[1].ID;
        int character = pp.AffectCharacteristics[1].ID;

        int obj = pp.AffectAbilityValues[0].ID;
        SecretFloat times = pp.AffectValues[0].Value;
        int utimes = pp.AffectUnits[0].ID;

        List<Pet> targets = SC_FindTargets(pet, ctarget, character, 0, 0, false);
        float val = 0f;
        foreach (Pet ptmp in targets)
        {
            val += SC_PetAbility(ptmp, obj, true);
        }
        if (utimes == GameEngine_Pet.Skill.Unit.PERCENT)
        {
            val *= (float)times / 100;
        }
        else if (utimes == GameEngine_Pet.Skill.Unit.TIME)
        {
            val *= (float)times;
        }

        return Mathf.FloorToInt((float)val);
    }
    #endregion

    #region SDC71

    /// <summary>
    /// Looks up all enemies for the mode first. If none are found, or the mode is RANDOM_ONE, it
    /// falls back to the plain mode lookup. Otherwise it slices the list for FIRST_ONE,
    /// BEFORE_THREE or BEFORE_FOUR, and any other mode returns an empty list.
    /// </summary>
    protected List<Pet> SDC71_Target(Pet pet, Skill.EffectProperty_v2 pp)
    {
        int mode = PP_WhereM(pp, 0, 1);
        int pc = PP_WhereP(pp, 0, 0);
        int cc = PP_WhereC(pp, 0, 0);

        List<Pet> alls = SC_FindTargets(pet, Faction.ENEMY, mode, pc, cc, true, true, true);
        if (alls.Count <= 0 || mode == Target.RANDOM_ONE)
        {
            return SC_FindTargets(pet, Faction.ENEMY, mode);
        }
        List<Pet> targets = new List<Pet>();
        if (mode == Target.FIRST_ONE)
        {
            targets.Add(alls[0]);
        }
        else if (mode == Target.BEFORE_THREE)
        {
            targets.AddRange(alls, 2);
        }
        else if (mode == Target.BEFORE_FOUR)
        {
            targets.AddRange(alls, 3);
        }
        return targets;
    }

    /// <summary>
    /// Scales the caster's own ability by ratio: PERCENT divides the ratio by 100, TIME uses it as
    /// is, and other units return the raw ability. For example, ability 800 at 150 percent gives
    /// 1200.
    /// </summary>
    protected float SDC71_Damage(Pet pet, Skill.EffectProperty_v2 pp)
    {
        int ability = PP_WhereB(pp, 1, 1);
        float ratio = PP_WhereV(pp, 0);
        int ur = PP_WhereU(pp, 0, 2);

        float val = SC_PetAbility(pet, ability, true);
        if (ur == Unit.PERCENT)
        {
            val *= ratio / 100;
        }
        else if (ur == Unit.TIME)
        {
            val *= ratio;
        }

        return Mathf.FloorToInt(val);
    }

    #endregion

    #region SDC123
    protected List<Pet> SDC123_Target(Pet pet, Skill.EffectProperty_v2 pp)
    {
        int mode = PP_WhereM(pp, 0, 1);
        int pc = PP_WhereP(pp, 0, 0);
        int cc = PP_WhereC(pp, 0, 0);

        List<Pet> targets = SC_FindTargets(pet, Faction.ENEMY, mode, pc, cc);
        return targets;
    }

    protected float SDC123_Damage(Pet pet, Skill.EffectProperty_v2 pp)
    {
        float ratio = PP_WhereV(pp, 0);
        int ur = PP_WhereU(pp, 0, 2);

        return SDC_Damage(pet, ratio, ur);
    }
    #endregion


    #region SDC124
    /// <summary>
    /// Takes the enemies found with mode 2 and trims them with GetRange, using value 0 cast to int,
    /// so any fraction is dropped.
    /// </summary>
    protected List<Pet> SDC124_Target(Pet pet, Skill.EffectProperty_v2 pp)
    {
        List<Pet> targets = SC_FindTargets(pet, Faction.ENEMY, 2);
        List<Pet> targets2 = targets.GetRange((int)PP_WhereV(pp, 0));
        return targets2;
    }

    protected float SDC124_Damage(Pet pet, Skill.EffectProperty_v2 pp)
    {
        float ratio = PP_WhereV(pp, 1);
        int ur = PP_WhereU(pp, 0, 2);
        int pop = PP_WhereP(pp);

        return SDC_Damage(pet, ratio, ur);
    }

    /// <summary>
    /// Per-target variant that adds SDC_Damage only when the target matches the type pop and the
    /// clan cop. Either check is skipped when its value is Normal, and a target that fails returns
    /// 0.
    /// </summary>
    protected float SDC124_Damage(Pet pet, Skill.EffectProperty_v2 pp, Pet target)
    {
        float val = 0f;

        int pop = PP_WhereP(pp, 1);
        int cop = PP_WhereC(pp, 0);

        if (pop == Typeface.Normal || SC_FindTypePet(target, pop))
        {
            if (cop == Clan.Normal || SC_FindClanPet(target, cop))
            {
                float ratio = PP_WhereV(pp, 2);
                int ur = PP_WhereU(pp, 1, 2);
                int pj = PP_WhereP(pp, 2);

                val += SDC_Damage(pet, ratio, ur);
            }
        }

        return val;
    }
    #endregion

	#region SDC128
    protected float SDC128_Damage(Pet pet, Skill.EffectProperty_v2 pp)
    {
        float ratio = PP_WhereV(pp, 0);
        int ur = PP_WhereU(pp, 0, 2);
        int popu = PP_WhereP(pp);

        return SDC_Damage(pet, ratio, ur);
    }
    #endregion

    #region SDC152
    /// <summary>
    /// Damage comes from missing HP. OWN counts only the caster's gap. In PVP a player-side caster
    /// counts the player bar for THEIR or BOTH and the enemy bar for ENEMY or BOTH, and an
    /// enemy-side caster reverses this. Outside PVP the player bar comes from Mode, while the enemy
    /// side is summed pet by pet through GetHP. The unit then applies: PERCENT gives lost × ratio /
    /// 100 (2000 at 25 gives 500), TIME gives lost × ratio, NONE gives lost, and any other unit
    /// leaves 0.
    /// </summary>
    protected void SDC152_Damage(Pet pet, Skill.EffectProperty_v2 pp, out List<Pet> targets, out float damage)
    {
        targets = SC_FindTargets(pet, pp);
        damage = 0;
        int hp = 0;
        int hpmax = 0;
        // lost is long so that HP gaps summed over several pets accumulate in 64 bits before the
        // float multiply.
        long lost = 0;
        int fac = PP_WhereF(pp, 1, Faction.THEIR);
        int ok = PP_WhereM(pp, 1, 2);
        float ratio = PP_WhereV(pp, 0, 25);
        int uli = PP_WhereU(pp, 0, 1);
        // BOTH sets both flags, so both sides' gaps are added.
        bool flag1 = fac == Faction.THEIR || fac == Faction.BOTH;
        bool flag2 = fac == Faction.ENEMY || fac == Faction.BOTH;

        if (fac == Faction.OWN)
        {
            GetHP(pet, out hp, out hpmax);
            lost += hpmax - hp;
        }
        else
        {
            if (IsPVP)
            {
                if (pet.IsPlayer)
                {
                    if (flag1)
                    {
                        lost += Mode.GetPlayerHPMax() - Mode.GetPlayerHP(false);
                    }
                    if (flag2)
                    {
                        lost += Mode.GetEnemyHPMax() - Mode.GetEnemyHP();
                    }
                }
                else
                {
                    if (flag2)
                    {
                        lost += Mode.GetPlayerHPMax() - Mode.GetPlayerHP(false);
                    }
                    if (flag1)
                    {
                        lost += Mode.GetEnemyHPMax() - Mode.GetEnemyHP();
                    }
                }

            }
            else
            {
                if ((pet.IsPlayer && flag1) || (!pet.IsPlayer && flag2))
                {
                    lost += Mode.GetPlayerHPMax() - Mode.GetPlayerHP(false);
                }
                if ((pet.IsPlayer && flag2) || (!pet.IsPlayer && flag1))
                {
                    List<Pet> petsl = SC_FindTargets(pet, fac, ok);
                    foreach (Pet ptmp in petsl)
                    {
                        GetHP(ptmp, out hp, out hpmax);
                        lost += hpmax - hp;
                    }
                }
            }
        }

        if (uli == Unit.PERCENT)
        {
            damage = (lost * ratio) / 100;
        }
        else if (uli == Unit.TIME)
        {
            damage = lost * ratio;
        }
        else if (uli == Unit.NONE)
        {
            damage = lost;
        }
    }
    #endregion

    #region SDC164
    protected void SDC164_Damage(Pet pet, Skill.EffectProperty_v2 pp, out List<Pet> targets, out float damage)
    {
        targets = SC_FindTargets(pet, Faction.ENEMY, 1, 0, 0, true, false, false, true);
        float ratio = PP_WhereV(pp, 0, 10);
        int uli = PP_WhereU(pp, 0, 1);
        damage = SDC_Damage(pet, ratio, uli);
    }
    #endregion

    #region SDC166
    protected void SDC166_Damage(Pet pet, Skill.EffectProperty_v2 pp, out List<Pet> targets, out float damage)
    {
        targets = SC_FindTargets(pet, pp);
        float ratio = PP_WhereV(pp, 0, 10);
        int uli = PP_WhereU(pp, 0, 1);
        damage = SDC_Damage(pet, ratio, uli);
    }
    #endregion


    #region SDC168
    /// <summary>
    /// Keeps the values at indices 1 to 4 that are zero or more. _arcR.Next picks one of them under
    /// the key string, and that choice becomes the ratio passed to SDC_Damage.
    /// </summary>
    protected float SDC169_ExtraDamage(Pet pet, Skill.EffectProperty_v2 pp, Pet target)
    {
        List<float> boundaries = new List<float>();
        for (int i = 1; i < 5; i++)
        {
            float b = PP_WhereV(pp, i, 0);
            if (b >= 0)
                boundaries.Add(b);
        }

        return SDC_Damage(pet, _arcR.Next<float>(boundaries, "SDC168_Extra"), PP_WhereU(pp, 1, 2));

    }
    #endregion

    protected static int EnemyBlock_Death_PlayAnimationTrackIndex = 10001;
}
