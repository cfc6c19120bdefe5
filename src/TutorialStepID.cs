/*
 * Tutorial steps in order. NONE is -1, so Stage1Battle1 is 0 and each step is one above the one
 * before it, up to Ended 45.
 */
using UnityEngine;

public enum TutorialStepID
{
    /// <summary>
    /// default(TutorialStepID) is 0, which is Stage1Battle1, not NONE. A comparison such as step
    /// &gt;= UnlockPvP (39) follows the listed order.
    /// </summary>
    NONE = -1,
    Stage1Battle1,
    DrawPet,
    TeamEdit,
    SetRepresent,
    LeaveSetRepresent,
    Stage2Battle1,
    Stage2Battle2,
    PetLevelUp,
    LeavePetLevelUp,
    Stage3Battle1,
    Stage3Battle2,
    Stage3EliteBattle,
    PetQualityUp,
    Stage4Battle1,
    PurchasePackage1,
    Stage5Battle1,
    Stage5Battle2,
    PetSummon,
    Stage6Battle1,
    AchievementReard,
    PetStarUp,
    PetStarUpDone,
    StageClockTowerBattle1,
    StageClockTowerResult,
    Stage10Battle1,
    CoopIntro,
    ReceiveGodPet,
    GodPetSummon,
    GodPetAddTeam,
    LeaveGodPetAddTeam,
    Stage13Battle1,
    DifficultModeIntro,
    DifficultModeBattleResult,
    Stage15Battle1,
    PVPIntro,
    PVPBattle1,
    Stage18Battle1,
    Map2Point3Stage2,
    GuildIntro,
    UnlockPvP,
    UnlockGuild,
    UnlockClockTower,
    UnlockExplore,
    ExploreIntro,
    UnlockKizuna,
    Ended,
}
