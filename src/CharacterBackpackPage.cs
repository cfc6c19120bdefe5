using UnityEngine;

public partial class CharacterBackpackPage : PageControllerBase
{
    public CharacterBackpackPage.ConfirmSelectionDelegate confirmSelection;
    private UILabel lb_noPet;

    public CharacterBackpackMode mode;


    private const int teamSelectedLimit = 4;
    /// <summary>
    /// Typed float unlike the other limits, so any int count compared with it is converted to float
    /// first.
    /// </summary>
    private const float levelupSelectedLimit = 5;
    private const int pvpTowerPetPoolSelectedLimit = 12;


    protected bool isPVPTeam;
    protected bool isExploreTeam;
    protected bool isPVPTowerTeam;
    public bool isDeathMatchMode;

    public ImageFromFile bgLoader;
    public TeamInfoContainer teaminfo;

    public GameObject petIconControllerPerfab;
    public GameObject godBannerControllerPerfab;

    /// <summary>
    /// SerializeField lets Unity serialize this protected field, so its reference can be assigned
    /// in the Inspector like the public fields here.
    /// </summary>
    [SerializeField]
    protected SymeniaDragScrollView myDragScroll;
    public UIScrollView godScrollView;
    public UIScrollView petScrollView;

    public UIGrid petTable;
    public UIGrid godGrid;

    public UIPanel selectionBaseSprite;
    public UIPanel petSelectionBaseSprite;
    public UIPanel pvpTowerPetPoolSelectionBaseSprite;

    public UIGrid petSelectedGrid;
    public UIGrid pvpTowerPetPoolSelectedGrid;

    [SerializeField]
    protected UIGrid selectedGrid;

    /// <summary>
    /// Serialized despite being private, so Unity can fill this prefab reference from the
    /// Inspector.
    /// </summary>
    [SerializeField]
    private GameObject sortFilterPrefab;

    [SerializeField]
    protected UIScrollModule _petScrollModule;

    protected const int petCellDisplatLimit = 35;
    private bool beforePageChatBtnIsON;
    protected GodBannerController _latestGodPetBanner;

    protected bool skipFadeAnimation;
    /// <summary>
    /// Internal, so code elsewhere in the same assembly can read or set it without it being public.
    /// </summary>
    internal ProfileInfo profile;

    public bool isSelectLeader;

    public bool isPressBack;

    protected bool isTutorial;

    protected bool isLeaderTut;

    /// <summary>
    /// The initializer equals the default value for bool, so it starts false just as the other
    /// flags do.
    /// </summary>
    public bool hadCoopRoom = false;
}
