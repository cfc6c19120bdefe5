/*
 * Codes for battle missions, death-match tournament phases, reward materials, pet clans, pet
 * restrictions and stage kinds. Most count up from 0 in the order listed, but PetClanEnum starts
 * at 1.
 */
namespace GameEngine_Battle
{
    public enum BattleMissionType
    {
        BMT_None = 0,
        BMT_StayOverHP = 1,
        BMT_DidNotResurrect = 2,
        BMT_AttackSkill = 3,
        BMT_NoSkill = 4,
    }

    /// <summary>
    /// From the 32-pet round to the final, each knockout round has four steps (PREP, LOCK, START,
    /// RESULT) on consecutive values. So each round's PREP is the previous round's PREP plus 4:
    /// FINAL_32_PREP is 6, FINAL_16_PREP is 10, FINAL_8_PREP is 14, FINAL_4_PREP is 18 and
    /// FINAL_PREP is 22. Values grow in listed order from NONE 0 to REWARD 27.
    /// </summary>
    public enum DeathMatchType
    {
        NONE = 0,
        QUALIFIER = 1,
        FIXURE_PREP = 2,
        FIXURE_START = 3,
        FIXURE_END = 4,
        GEN_FINAL_32 = 5,
        FINAL_32_PREP = 6,
        FINAL_32_LOCK = 7,
        FINAL_32_START = 8,
        FINAL_32_RESULT = 9,
        FINAL_16_PREP = 10,
        FINAL_16_LOCK = 11,
        FINAL_16_START = 12,
        FINAL_16_RESULT = 13,
        FINAL_8_PREP = 14,
        FINAL_8_LOCK = 15,
        FINAL_8_START = 16,
        FINAL_8_RESULT = 17,
        FINAL_4_PREP = 18,
        FINAL_4_LOCK = 19,
        FINAL_4_START = 20,
        FINAL_4_RESULT = 21,
        FINAL_PREP = 22,
        FINAL_LOCK = 23,
        FINAL_START = 24,
        FINAL_RESULT = 25,
        SEASON_END = 26,
        REWARD = 27,
    }

    public enum MaterialType
    {
        NO_TYPE = 0,
        EXP = 1,
        COINS = 2,
        GEMS = 3,
        AP = 4,
        EP = 5,
        Pet = 6,
        Item = 7,
    }

    /// <summary>
    /// No member has 0, so default(PetClanEnum) is an unnamed value rather than Human.
    /// </summary>
    public enum PetClanEnum
    {
        Human = 1,
        Natrual = 2,
        Sprite = 3,
        Machine = 4,
        Unknow = 5,
    }

    public enum PetRestrictionType
    {
        NoRestriction = 0,
        ColorStatModify = 1,
        ColorCDMOdify = 2,
        ClanStatModify = 3,
        ClanCDModify = 4,
        ColorDisable = 5,
        ClanDisable = 6,
    }

    public enum StageType
    {
        Story = 0,
        Event = 1,
        GuildBoss = 2,
        Coop = 3,
        Elite = 4,
        Evo = 5,
    }
}
