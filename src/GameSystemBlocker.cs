/*
 * Decides which game features are still locked for a player. A fixed static table of BlockSysGuide
 * entries pairs each feature with an unlock rule: either a battle that must be completed, with the
 * battle id in Value, or a minimum player level. Each entry also carries localized hint and
 * unlock-message texts. checkSystemIsBlock walks that table, refreshes the Explore rank from
 * server settings, and returns only the entries whose rule the player does not yet meet, keyed by
 * feature. On the call that finds the running game's shared dictionary null, it also fills that
 * dictionary with the battle-gated entries locked at that moment.
 */
using System.Collections.Generic;
using System;
public class GameSystemBlocker
{
    /// <summary>
    /// Features that can be gated; None is fixed at 999, outside the 0-based run of the other
    /// members.
    /// </summary>
    public enum BlockedSystemType
    {
        Summon,
        TeamPetEdit,
        TeamGodEdit,
        PetLevelUp,
        PetQualityUp,
        PetStarUp,
        DailySignin,
        RewardSystem,
        PVP,
        Guild,
        Friend,
        Shop,
        Mail,
        ClockTower,
        CoopBattle,
        Explore,
        LevelReward,
        Announcement,
        Kizuna,
        None = 999
    }

    public GameSystemBlocker() { }

    /// <summary>
    /// Unlock table, built once when the class is first used, so its hint texts come from
    /// Localization at that point. Several features share one battle; for example, battle 1006
    /// gates level-up, sign-in, quality-up and more. The two PlayerRank entries format their level
    /// into the hint, and the Explore entry's 20 is replaced at check time.
    /// </summary>
    public static List<BlockSysGuide> blockSysGuideList = new List<BlockSysGuide>() {
        new BlockSysGuide(BlockSysGuide.BlockType.CompletedBattle, 14, BlockedSystemType.Summon, Localization.Get("unlock_require_1"), Localization.Get("unlock_system_1")),
        new BlockSysGuide(BlockSysGuide.BlockType.CompletedBattle, 14, BlockedSystemType.TeamPetEdit, Localization.Get("unlock_require_2"), Localization.Get("unlock_system_2")),
        new BlockSysGuide(BlockSysGuide.BlockType.CompletedBattle, 1006, BlockedSystemType.PetLevelUp, Localization.Get("unlock_require_3"), Localization.Get("unlock_system_3")),
        new BlockSysGuide(BlockSysGuide.BlockType.CompletedBattle, 1006, BlockedSystemType.DailySignin, Localization.Get("unlock_require_4"), Localization.Get("unlock_system_4")),
        new BlockSysGuide(BlockSysGuide.BlockType.CompletedBattle, 1006, BlockedSystemType.PetQualityUp, Localization.Get("unlock_require_5"), Localization.Get("unlock_system_5")),
        new BlockSysGuide(BlockSysGuide.BlockType.CompletedBattle, 1006, BlockedSystemType.RewardSystem, Localization.Get("unlock_require_6"), Localization.Get("unlock_system_6")),
        new BlockSysGuide(BlockSysGuide.BlockType.CompletedBattle, 89, BlockedSystemType.PetStarUp, Localization.Get("unlock_require_7"), Localization.Get("unlock_system_7")),
        new BlockSysGuide(BlockSysGuide.BlockType.CompletedBattle, 1009, BlockedSystemType.TeamGodEdit, Localization.Get("unlock_require_8"), Localization.Get("unlock_system_8")),
        new BlockSysGuide(BlockSysGuide.BlockType.CompletedBattle, 1016, BlockedSystemType.PVP, Localization.Get("unlock_require_9"), Localization.Get("unlock_system_9")),
        new BlockSysGuide(BlockSysGuide.BlockType.CompletedBattle, 1013, BlockedSystemType.Guild, Localization.Get("unlock_require_10"), Localization.Get("unlock_system_10")),
        new BlockSysGuide(BlockSysGuide.BlockType.CompletedBattle, 1006, BlockedSystemType.Friend, Localization.Get("unlock_require_11"), Localization.Get("unlock_system_11")),
        new BlockSysGuide(BlockSysGuide.BlockType.CompletedBattle, 1006, BlockedSystemType.Shop, Localization.Get("unlock_require_12"), Localization.Get("unlock_system_12")),
        new BlockSysGuide(BlockSysGuide.BlockType.CompletedBattle, 1006, BlockedSystemType.Mail, Localization.Get("unlock_require_13"), Localization.Get("unlock_system_13")),
        new BlockSysGuide(BlockSysGuide.BlockType.CompletedBattle, 1006, BlockedSystemType.Announcement, Localization.Get("unlock_require_14"), Localization.Get("unlock_system_14")),
        new BlockSysGuide(BlockSysGuide.BlockType.CompletedBattle, 1006, BlockedSystemType.LevelReward, Localization.Get("unlock_require_15"), Localization.Get("unlock_system_15")),
        new BlockSysGuide(BlockSysGuide.BlockType.CompletedBattle, 1012, BlockedSystemType.ClockTower, Localization.Get("unlock_require_16"), Localization.Get("unlock_system_16")),
        new BlockSysGuide(BlockSysGuide.BlockType.CompletedBattle, 1007, BlockedSystemType.CoopBattle, Localization.Get("unlock_require_17"), Localization.Get("unlock_system_17")),
        new BlockSysGuide(BlockSysGuide.BlockType.PlayerRank, 20, BlockedSystemType.Explore, Localization.Format("unlock_require_18",20), Localization.Get("unlock_system_18")),
        new BlockSysGuide(BlockSysGuide.BlockType.PlayerRank, 30, BlockedSystemType.Kizuna, Localization.Format("unlock_require_19",30), Localization.Get("unlock_system_19"))

    };

    /// <summary>
    /// Returns a new dictionary of the features the player has not unlocked; an empty result means
    /// everything in the table is open. Its values are the shared table objects, not copies, so
    /// edits to them are seen by every later call. If a feature appeared twice in the table, the
    /// last matching entry would win.
    /// </summary>
    public static Dictionary<BlockedSystemType, BlockSysGuide> checkSystemIsBlock(PlayerData player)
    {
        // The null check is taken once, before the loop, so the shared snapshot is filled only on
        // the call that creates it and is left untouched afterwards.
        bool isOriNull = MainGameController.RunningGame.dict_oriBlockSysGuide == null;
        Dictionary<BlockedSystemType, BlockSysGuide> dict_needBlockSysGuide = new Dictionary<BlockedSystemType, BlockSysGuide>();
        if (isOriNull)
        {
            MainGameController.RunningGame.dict_oriBlockSysGuide = new Dictionary<BlockedSystemType, BlockSysGuide>();
        }
        foreach (var blockGuide in blockSysGuideList)
        {
            var sys = blockGuide.BlockedSystem;
            // Explore's required rank is read from server settings on every call, overwriting both
            // the static entry's Value and its hint. For example, a server rank of 25 keeps a
            // level-24 player blocked, and the hint shows 25.
            if (sys == BlockedSystemType.Explore)
            {
                blockGuide.Value = ServerSettingManager.SharedManager.exploreUnlockRank;
                blockGuide.Tips = Localization.Format("unlock_require_18",ServerSettingManager.SharedManager.exploreUnlockRank);
            }
                
            if (blockGuide.Type == BlockSysGuide.BlockType.CompletedBattle)
            {
                // Battle ids are stored as ints but looked up as strings, so 1006 is checked as
                // "1006".
                if (!player.IsCompleteBattle(blockGuide.Value.ToString()))
                {
                    dict_needBlockSysGuide[blockGuide.BlockedSystem] = blockGuide;

                    // Only battle-gated entries go into the shared snapshot; level-gated ones are
                    // returned but never recorded there.
                    if (isOriNull)
                    {
                        MainGameController.RunningGame.dict_oriBlockSysGuide[blockGuide.BlockedSystem] = blockGuide;
                    }
                }
            }
            else if (blockGuide.Type == BlockSysGuide.BlockType.PlayerRank)
            {
                // The comparison is strictly less, so a player whose level equals Value is
                // unlocked; for Kizuna, level 30 opens it.
                if (player.Level < blockGuide.Value)
                {
                    dict_needBlockSysGuide[blockGuide.BlockedSystem] = blockGuide;
                }
            }
        }
        return dict_needBlockSysGuide;
    }
}

/// <summary>
/// One unlock rule, where Type decides whether Value is a battle id or a required player level.
/// </summary>
public class BlockSysGuide
{
    public enum BlockType
    {
        CompletedBattle,
        PlayerRank
    }
    public BlockType Type;
    public GameSystemBlocker.BlockedSystemType BlockedSystem;
    public int Value;
    public string Tips;
    public string sysActivateMsg;
    public bool JustCompleted = false;
    public bool UserCheckedOut = false;

    public BlockSysGuide(BlockType type, int Value, GameSystemBlocker.BlockedSystemType blockedSystem , string tips, string sysActivateMsg)
    {
        Type = type;
        this.Value = Value;
        BlockedSystem = blockedSystem;
        Tips = tips;
        this.sysActivateMsg = sysActivateMsg;
    }

    public override string ToString()
    {
        // Text for logging; sysActivateMsg and the two flags are left out.
        return string.Format("[BlockSysGuide] Blocked System:{0}, Type:{1}, Value:{2}, Tips:{3}",BlockedSystem,Type,Value,Tips);
    }
}
