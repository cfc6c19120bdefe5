/*
 * Runs a death-match screen with three tabs: battle, leaderboard and exchange reward. Each tab is
 * backed by a panel object. Start collects the panel objects in tab order and routes tab-bar
 * selections to OnTabClicked. That method reconfigures the shared nav title bar, sets the page
 * title and shows only the chosen panel. TitleBarAfterIn repeats the title-bar setup for the
 * current tab whenever the bar comes back in. didAppear checks the running game's restore-page
 * action and either ends it or jumps straight to the shop tab.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DeathMatchMainPage : PageControllerBase
{
    #region MemberVariables

    /// <summary>
    /// These indexes follow the order in which Start fills _pageObjectList. Only TAB_MAX is used by
    /// name; the rest of the code writes the indexes as literals 0, 1 and 2.
    /// </summary>
    private const int TAB_STAGE    = 0;
    private const int TAB_LEADERBOARD = 1;
    private const int TAB_EXCHANGE_REWARD  = 2;
    private const int TAB_MAX       = 3;
    
    [SerializeField] protected DeathMatchBattlePage m_BattlePanel;
    [SerializeField] protected DeathMatchRankingPage m_LeaderboardPanel;
    [SerializeField] protected DeathMatchShopPage m_ShopPanel;
    
    [SerializeField] protected TabBar m_TabBar;
    
    public GameObject sortFilterPrefab;
    
    /// <summary>
    /// Starts at 0, so a first selection of tab 0 is ignored by OnTabClicked.
    /// </summary>
    private int	_currentTabIdx   = 0;

    /// <summary>
    /// Entries are null for any panel left unassigned, and tabPageControl skips those entries.
    /// </summary>
    private List<GameObject> _pageObjectList;

    #endregion
    
    #region Public Operations

    public DeathMatchMainPage()
    {
        
    }

    public override void pageSignature()
    {
        signature = PageSignature.DeathMatchMainPage;
    }
    
    #endregion
    
    #region Local

    /** @brief Control TAB Panel Page */
    void tabPageControl(int index)
    {
        // Relies on Start having built the list with exactly TAB_MAX entries. For example, index 2
        // hides the battle and leaderboard panels and shows the shop panel. An index outside 0 to
        // 2 hides every panel.
        for (int i = 0; i < TAB_MAX; ++i)
        {
            if (_pageObjectList[i] != null)
            {
                _pageObjectList[i].SetActive(index == i);
            }
        }
    }
    
    public override void restorePageActionImplementation()
    {
        // The restore action is ended before the base implementation runs.
        MainGameController.RunningGame.RestorePageActionEnd();
            
        base.restorePageActionImplementation();
    }
    #endregion

    #region Override Methods

    // loading
    protected override IEnumerator loading()
    {
        // The battle panel is initialised during loading only when the tab bar opens on tab 0. The
        // other panels get no setup here.
        if (m_TabBar.defaultClickIndex == 0) { yield return StartCoroutine(m_BattlePanel.Init()); }

        yield return base.loading();
    }
    
    public override void Start()
    {
        base.Start();

        // The tab 0 label is not set here; SetTitle fills it in from the current phase.
        m_TabBar.TabBtns[1].TitleLabel.text = Localization.Get("leaderBoard");
        m_TabBar.TabBtns[2].TitleLabel.text = Localization.Get("exchangeReward");

        m_TabBar.OnTabBarSelected = OnTabClicked;

        // The list order must match the TAB_ indexes, because tabPageControl compares list
        // positions with the tab index.
        _pageObjectList = new List<GameObject>(TAB_MAX);
        _pageObjectList.Add(m_BattlePanel == null ? null : m_BattlePanel.gameObject);
        _pageObjectList.Add(m_LeaderboardPanel == null ? null : m_LeaderboardPanel.gameObject);
        _pageObjectList.Add(m_ShopPanel == null ? null : m_ShopPanel.gameObject);

        // _currentTabIdx is still 0 here unless a tab was selected earlier.
        SetTitle(_currentTabIdx);
    }

    public void UpdateStartIndex(int index)
    {
        // Loading reads this value, so it only affects battle-panel initialisation if it is set
        // before loading runs.
        m_TabBar.defaultClickIndex = index;
    }
    
    public override void Update()
    {
        base.Update();
    }

    // will appear
    public override IEnumerator willAppear()
    {
        return base.willAppear();
    }

    // will be back
    public override void WillBeBack()
    {
        // The finals container is told about the return only in the finals phase and only while
        // the battle panel is visible.
        if (DeathMatchManager.instance.Phase == DeathMatchPhase.Finals && m_BattlePanel.gameObject.activeSelf)
        {
            m_BattlePanel.finalsContainer.WillBeBack();
        }
        
        base.WillBeBack();
    }
    
    // did appear
    public override void didAppear()
    {
        base.didAppear();
        
        // A DeathMatch restore ends here. A shop restore instead simulates a click on the third
        // tab, which reaches OnTabClicked, and the action is not ended in this method.
        if (MainGameController.RunningGame.RestorePageAction.PageId == RestorePageId.DeathMatch)
        {
            MainGameController.RunningGame.RestorePageActionEnd();
        }
        else if (MainGameController.RunningGame.RestorePageAction.PageId == RestorePageId.DeathMatch_Shop)
        {
            m_TabBar.ButtonDidClick(m_TabBar.TabBtns[2]);
        }
    }

    // did Disappear
    public override void didDisappear()
    {
        base.didDisappear();
        
        // Re-enables the back button when the page leaves the screen.
        MainGameController.RunningGame.pageManager.disableBackButton = false;
    }

    #endregion

    #region Tab

    public void OnTabClicked(int tabIdx)
    {
        // Selecting the tab that is already active changes nothing, including the title bar.
        if (_currentTabIdx == tabIdx)
        {
            return;
        }

        NavTitleBar navTitleBar = NavBar.shardedNavBar.navTitleBar;
        
        // The sort-filter button is shown only on the shop tab.
        NavBar.shardedNavBar.sortFilterButton.gameObject.SetActive(tabIdx == 2);

        if (tabIdx == 2)
        {
            NavBar.shardedNavBar.setupTitleBarMode(NavBar.TtileBarUIMode._1SortFilterButton, sortFilterPrefab, Localization.Get("Filter"));
            startupTitleUIMode = NavBar.TtileBarUIMode._0HiddenAllFunButton;

            NavBar.shardedNavBar.sortFilterButton.openSortFilter = m_ShopPanel.OpenSortFilterPopup;
        }

        // Clearing the listeners first stops RulePopUp handlers from piling up on every tab
        // switch.
        navTitleBar.rightBtn.onClick.RemoveAllListeners();
        navTitleBar.rightBtn.onClick.AddListener(RulePopUp);
        navTitleBar.rightBtn.btnLabel.text = Localization.Get("ruleDescription");                                   // Rule
        // The rule button is hidden on the shop tab, where the sort filter takes its place.
        navTitleBar.rightBtn.button.gameObject.SetActive(tabIdx != 2);

        // The index is stored before SetTitle and tabPageControl, which both act on the new tab.
        _currentTabIdx = tabIdx;

        SetTitle(tabIdx);
        
        tabPageControl(_currentTabIdx);
        
        MainGameController.RunningGame.pageManager.disableBackButton = false;
    }

    public void SetTitle(int index)
    {
        // Tab 0 takes its title from the death-match phase and also writes it into the first tab's
        // label. Indexes other than 0 to 2 leave Title unchanged.
        switch (index)
        {
            case 0:
                switch (DeathMatchManager.instance.Phase)
                {
                    case DeathMatchPhase.Trial:
                        Title = m_TabBar.TabBtns[0].TitleLabel.text = Localization.Get("DeathMatch_Trial");
                        break;
                    
                    case DeathMatchPhase.Classic:
                        Title = m_TabBar.TabBtns[0].TitleLabel.text = Localization.Get("DeathMatch_Classic");
                        break;
                    
                    case DeathMatchPhase.Finals:
                        Title = m_TabBar.TabBtns[0].TitleLabel.text = Localization.Get("DeathMatch_Final");
                        break;
                    
                    default:
                        Title = m_TabBar.TabBtns[0].TitleLabel.text = Localization.Get("DeathMatch");
                        break;
                }                
                
                break;
            
            case 1:
                Title = Localization.Get("leaderBoard");                                    // Leaderboard
                break;
            
            case 2:
                Title = Localization.Get("exchangeReward");
                break;
        }
    }

    public override void TitleBarAfterIn()
    {
        base.TitleBarAfterIn();

        NavTitleBar navTitleBar = NavBar.shardedNavBar.navTitleBar;
        
        NavBar.shardedNavBar.sortFilterButton.gameObject.SetActive(_currentTabIdx == 2);

        // Mirrors OnTabClicked for the tab that is already current. The shop branch here does not
        // hide the rule button itself.
        if (_currentTabIdx != 2)
        {
            navTitleBar.rightBtn.onClick.RemoveAllListeners();
            navTitleBar.rightBtn.onClick.AddListener(RulePopUp);
            navTitleBar.rightBtn.btnLabel.text = Localization.Get("ruleDescription");
            navTitleBar.rightBtn.button.gameObject.SetActive(true);
        }
        else
        {
            NavBar.shardedNavBar.setupTitleBarMode(NavBar.TtileBarUIMode._1SortFilterButton, sortFilterPrefab, Localization.Get("Filter"));
            startupTitleUIMode = NavBar.TtileBarUIMode._0HiddenAllFunButton;
            NavBar.shardedNavBar.sortFilterButton.openSortFilter = m_ShopPanel.OpenSortFilterPopup;
        }
    }
    
    public override void TitleBarAfterOut()
    {
        base.TitleBarAfterOut();
    }

    public void RulePopUp()
    {
        // Shows the instruction text in a scrolling, left-aligned message box, with an empty
        // string and null passed as the third and fourth arguments.
        Utility.ShowScrollAlertMessageBox(Localization.Get("DeathMatch")
                                          , Localization.Get("deathMatchInstruction")
                                          ,string.Empty
                                          , null
                                          , NGUIText.Alignment.Left);

    }

    #endregion
}
