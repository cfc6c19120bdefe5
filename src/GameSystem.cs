/// <summary>
/// The game's systems, as the server numbers them: a quest's "system_id", the system keys of
/// the redirect ("where to get it") data, an event banner's system. The order of the first 25
/// follows the switches that list them all (MainSceneController.QuestRediect,
/// SevenDayQuestCell.OnClick_Redirect); the later ones follow the order in which their features
/// came (Kizuna is the last unlock of GameSystemBlocker; tower, event shop, death match and wheel
/// follow their reward kinds in RewardType). Numbering from 1 leaves 0 as "no system" for a
/// quest whose data has none; NONE sits apart at 999, as BlockedSystemType.None does.
/// </summary>
public enum GameSystem
{
    SYSTEM = 1,
    BATTLE = 2,
    Stage = 3,
    Story = 4,
    GM = 5,
    GUILD = 6,
    MAIL = 7,
    PvP = 8,
    Friend = 9,
    SignInReward = 10,
    Summon = 11,
    CMS = 12,
    Auth = 13,
    Mall = 14,
    Pet = 15,
    God = 16,
    PushNotification = 17,
    Achievement = 18,
    Coop = 19,
    User = 20,
    VIP = 21,
    ClockTower = 22,
    Explore = 23,
    Store = 24,
    GameItem = 25,
    Quest = 26,
    GameEvent = 27,
    Kizuna = 28,
    PVPTower = 29,
    EventShop = 30,
    DeathMatch = 31,
    WheelOfFortune = 32,
    NONE = 999
}
