using UnityEngine;

/// <summary>
/// Members take values from their position starting at 0, so inserting or reordering a page changes
/// the number of every page after it.
/// </summary>
public enum PageSignature
{
    SummonPageController,
    PetDetailPage_v2,
    GuildPageCotorller,
    CreateGuildPanel,
    GodDetailPage,
    EventCooperationPage,
    Event_BurstMission,
    MainPage,
    CharacterBackpackPage,
    PetEvolutionPage,
    FriendPage,
    FriendSelectionPage,
    PetPickingLayer,
    RegistrationLayer,
    GodSelectionPage,
    GuildBossNavPage,
    GuildLobbyNavPage,
    GuildAltar,
    GuildShopNavPage,
    PVPEnemyInfoPage,
    PVPMainNavPage,
    PVPSeasonRewardList,
    LevelUpPageController,
    PetMenuControllerPage,
    StageSelectionLayer,
    TeamArrangementPage,
    MailBoxPage,
    GodDetailPage_v2,
    GodLevelUpPage,
    NormalShopPage,
    ChapterMap,
    WorldMap,
    GemShopController,
    SummonMultiResult,
    MissionMainPage,
    ChatTamplatePage,
    GuildChatRoomPage,
    ChatGroupPage,
    PlayerProfile,
    LevelRewardPage,
    ExploreMainPage,
    ExploreTeamArrangementPage,
    PackageListPage,
    WelfarePage,
    SwitchRootPage,
    LeaderBoardPage,
    SpiritRecyclePage,
    SevenDayQuestPage,
    StorePage,
    PVPTower,
    PVPTowerMemberEdit,
    PVPTowerShop,
    CarnivalMainPage,
    CarnivalShopPage,
    CollectAndExchangeItemPage,
    LimitedTimeQuest,
    NewbieQuest,
    DeathMatchTeamArrangementPage,
    DeathMatchMainPage,
    WheelPage,
};

/// <summary>
/// Black is 0 and therefore the default for an unset field of this type.
/// </summary>
public enum PagesManagerLayerMaskColor
{
    Black,
    White
}

/// <summary>
/// The main scene's page stack (the main scene's issue writes it); the login passes it along
/// when a character is registered from a page.
/// </summary>
public partial class PagesManager : MonoBehaviour
{
}
