/*
 * Older pet skill codes: status effects numbered by family, the stages of building a skill
 * description, and parameter slots and kinds. Effects use fixed numbers rather than list order.
 */
namespace GameEngine_Pet.Classes
{
    /// <summary>
    /// Each debuff sits at 1000 plus a multiple of 10 and its immunity at the next number, for
    /// example Burning 1010 and BurningImmunity 1011. Buffs start at 2002. The passives 1, 2, 4 and
    /// 8 are single bits, and AllAbilityPassive 7 is Attack 1 plus Recovery 2 plus HP 4, which
    /// leaves Defense 8 out.
    /// </summary>
    public enum PetSkillStatusEffectType
    {
        None = 0,
        AttackBuff = 2002,
        HealingBuff = 2003,
        DefenseBuff = 2004,
        RecoveryBuff = 2005,
        HPBuff = 2006,
        DamageDebuff = 2010,
        AttackDebuff = 2011,
        Poisoned = 1000,
        PoisonedImmunity = 1001,
        Burning = 1010,
        BurningImmunity = 1011,
        Corruption = 1020,
        CorruptionImmunity = 1021,
        Silenced = 1030,
        SilencedImmunity = 1031,
        Darkening = 1040,
        DarkeningImmunity = 1041,
        Stunned = 1050,
        StunnedImmunity = 1051,
        AttackPassive = 1,
        RecoveryPassive = 2,
        HPPassive = 4,
        DefensePassive = 8,
        AllAbilityPassive = 7,
        DamagePassive = 113,
        DamageByPetTypePassive = 114,
        DamageTypePurePassive = 115,
    }

    /// <summary>
    /// The stages run 0 to 4 in listed order, with Ready last.
    /// </summary>
    public enum SKILL_DESCRIPTION_STAGE
    {
        Need_Skill_Type = 0,
        Need_Skill_t = 1,
        Skill_t_Need_Other_Parameter = 2,
        Need_Parameter_With_NO_Skill_t = 3,
        Ready = 4,
    }

    /// <summary>
    /// The numbered slots (Property1 and Property2, Rune1 and Rune2, and so on) share a kind in
    /// SKILL_PARAMETER_TYPE. The numbers differ between the two enums, though: Affect_Type is 1
    /// here and 5 there, so casting from one to the other does not keep the name.
    /// </summary>
    public enum SKILL_PARAMETER_IMPORT
    {
        Skill_Type = 0,
        Affect_Type = 1,
        Characteristic = 2,
        Property1 = 3,
        Property2 = 4,
        Rune1 = 5,
        Rune2 = 6,
        Value1 = 7,
        Value2 = 8,
        PlayerAction = 9,
        AbilityValue1 = 10,
        AbilityValue2 = 11,
        Buff1 = 12,
        Buff2 = 13,
    }

    public enum SKILL_PARAMETER_TYPE
    {
        Skill_Type = 0,
        Characteristic = 1,
        Property = 2,
        Rune = 3,
        Value = 4,
        Affect_Type = 5,
        PlayerAction = 6,
        AbilityValue = 7,
        Buff = 8,
    }

    /// <summary>
    /// No member has 0; the values 1 to 6 match SkillAffectCharacteristicType_v2 name for name.
    /// </summary>
    public enum SkillAffectCharacteristicType
    {
        SingleTarget = 1,
        AreaTargets = 2,
        Random2Targets = 3,
        Random3Targets = 4,
        SenderSelf = 5,
        AllAllies = 6,
    }
}
