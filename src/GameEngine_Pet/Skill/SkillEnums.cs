/*
 * Second set of pet skill codes: status effects, target choices and skill kinds. The effect
 * numbers are fixed and out of list order, so a member's number and its position in the list
 * differ.
 */
namespace GameEngine_Pet.Skill
{
    /// <summary>
    /// Casting an int picks a member by number. For example, 74 is SilencedImmunity, though it sits
    /// right after Silenced 7, and numbers such as 5, 6 or 8 give an unnamed value. Stunned 1050,
    /// StunnedImmunity 1051, RecoveryBuff 2005 and HPBuff 2006 equal the same names in the older
    /// PetSkillStatusEffectType. Others do not match: Burning is 1 here and 1010 there.
    /// </summary>
    public enum PetSkillStatusEffectType_v2
    {
        None = 0,
        Burning = 1,
        BurningImmunity = 2,
        Poisoned = 3,
        PoisonedImmunity = 4,
        Silenced = 7,
        SilencedImmunity = 74,
        AttackBuff = 9,
        HealingBuff = 10,
        AttackBuff2 = 11,
        DefenseBuff = 12,
        DefenseBuff2 = 13,
        DamageDebuff = 15,
        DamageDebuff2 = 37,
        AttackPassive = 17,
        DefensePassive = 18,
        ContinousHealPassive = 19,
        HPPassive = 20,
        DamagePassive = 21,
        DamageTypePurePassive = 22,
        DefenseGrassBuff = 23,
        DefenseFireBuff = 24,
        DefenseWaterBuff = 25,
        DefenseElecBuff = 26,
        DefenseDarkBuff = 57,
        DefenseGrassPassive = 27,
        DefenseFirePassive = 28,
        DefenseWaterPassive = 29,
        DefenseElecPassive = 30,
        DefenseDarkPassive = 72,
        Corruption = 31,
        CorruptionImmunity = 32,
        AttackFireBuff = 33,
        AttackWaterBuff = 34,
        AttackGrassBuff = 35,
        AttackElecBuff = 36,
        AttackDarkBuff = 70,
        DefenseFireDebuff = 38,
        DefenseWaterDebuff = 39,
        DefenseGrassDebuff = 40,
        DefenseElecDebuff = 41,
        DefenseDarkDebuff = 58,
        AttackDebuff = 42,
        AttackDebuff2 = 43,
        RecoveryUpPassive = 44,
        AttackFirePassive = 45,
        AttackWaterPassive = 46,
        AttackGrassPassive = 47,
        AttackElecPassive = 48,
        AttackDarkPassive = 73,
        FirePetAttackBasePassive = 49,
        WaterPetAttackBasePassive = 50,
        GrassPetAttackBasePassive = 51,
        ElecPetAttackBasePassive = 52,
        DarkPetAttackBasePassive = 53,
        AttackBaseUpPassive = 71,
        Taunt = 55,
        DebuffImunity = 56,
        AttackWaterDebuff = 59,
        AttackFireDebuff = 60,
        AttackGrassDebuff = 61,
        AttackElecDebuff = 62,
        AttackDarkDebuff = 63,
        ReflectDamage = 68,
        RoundlySwapBlock = 69,
        Darkening = 64,
        DarkeningImmunity = 76,
        Paralysis = 66,
        ParalysisImmunity = 75,
        DeathImunity = 54,
        Gravity = 65,
        Stunned = 1050,
        StunnedImmunity = 1051,
        RecoveryBuff = 2005,
        HPBuff = 2006,
        Vampire = 85,
    }

    /// <summary>
    /// Same names and values 1 to 6 as the older SkillAffectCharacteristicType, so a cast between
    /// the two keeps the name. No member has 0, so the default value is unnamed.
    /// </summary>
    public enum SkillAffectCharacteristicType_v2
    {
        SingleTarget = 1,
        AreaTargets = 2,
        Random2Targets = 3,
        Random3Targets = 4,
        SenderSelf = 5,
        AllAllies = 6,
    }

    /// <summary>
    /// Skill kinds count from Active 0 to Succinct 7 in listed order.
    /// </summary>
    public enum SkillType
    {
        Active = 0,
        Passive = 1,
        PVP = 2,
        Solid1 = 3,
        Solid2 = 4,
        Coorp = 5,
        Resonance = 6,
        Succinct = 7,
    }
}
