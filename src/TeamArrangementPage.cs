/*
 * Drives the team-arrangement screen. It picks a starting team for the current mode, hands the
 * team data to a TeamSelectionController, shows the team's combat figures, and either sends the
 * player into battle or saves edits. PushPage resets the page and calls Visible, which runs
 * setupMode and the tutorial checks; loading then imports the teams, and Update waits for the page
 * transition before it first animates the figures. Each team change from the controller comes back
 * through onChangeTeam, which stores the new totals, sets the battle button and restarts the
 * count-up. Swapped teams are posted to the server on leaving the page or before a battle, and
 * auto-arrange rebuilds a team from the strongest pets and gods and then reloads it.
 */
using System.Collections;
using System.Collections.Generic;
using GameEngine_Battle;
using GameEngine_Pet;
using UnityEngine;
using System.Linq;
using SimpleJSON;

/// <summary>
/// PushPage gets this page from the scene's team editor object rather than creating a new one, so
/// state from an earlier use stays on its fields until it is reset.
/// </summary>
public class TeamArrangementPage : PageControllerBase
{
    /// <summary>
    /// Selects which flow the page serves: the starting team, the title, whether teams can be
    /// swapped, and what the battle button checks. UnSet and DeathMatch have no case of their own
    /// in setupMode or GoBattle, and in loading they fall into the default branch.
    /// </summary>
    public enum TeamPageMode
    {
        UnSet,
        TeamEditor,
        BattleWithTeamate,
        PVP_attack,
        PVP_deff,
        BattleWithoutTeamate,
        Explore,
        PVP_Tower,
        DeathMatch
    }

    /// <summary>
    /// Optional hook that receives the selected team index. In GoBattle a true result stops the
    /// normal battle start. In willDisappear for BattleWithoutTeamate it is called and its result
    /// is ignored. PushPage clears it on every push.
    /// </summary>
    public TeamArrangementPage.ShouldOverrideConfirmActionDelegate ShouldOverrideConfirmAction;

    public TeamSelectionController teamController;

    /// <summary>
    /// Labels for the five team attributes, shown rounded down by updateCombatPower; the HP and RHP
    /// labels below are rounded up instead.
    /// </summary>
    [SerializeField]
    private UILabel lb_property1;

    [SerializeField]
    private UILabel lb_property2;

    [SerializeField]
    private UILabel lb_property3;

    [SerializeField]
    private UILabel lb_property4;

    [SerializeField]
    private UILabel lb_property5;

    [SerializeField]
    private UILabel lb_hp;

    [SerializeField]
    private UILabel lb_rhp;

    public TeamPropertyIcon propertyIconPrefab;

    public UIGrid teamPropertyGrid;

    public TeamPropertyIcon lb_property_speed;

    /// <summary>
    /// Figures currently on screen. caculateDisplayPower moves them toward currentCombat, so they
    /// differ from it only while an animation is running.
    /// </summary>
    protected TeamCombatPower displayCombat;

    /// <summary>
    /// Latest totals reported for the team; this is the target of the count-up animation.
    /// </summary>
    protected TeamCombatPower currentCombat;

    /// <summary>
    /// Length of the count-up animation, in seconds.
    /// </summary>
    protected const float textAnimateDuration = 0.25f;

    /// <summary>
    /// Running count-up coroutine, kept so that a new team change can stop the old one first; null
    /// when no animation is running.
    /// </summary>
    private Coroutine textAnimate;

    public UILabel title_battlePower;

    public UISprite btn_battle;

    [SerializeField]
    protected UILabel lb_battle;

    /// <summary>
    /// Active mode. WillBeBack resets it to modeOrigin each time the page is returned to.
    /// </summary>
    public TeamArrangementPage.TeamPageMode mode = TeamArrangementPage.TeamPageMode.BattleWithTeamate;

    /// <summary>
    /// Serial id of the selected teammate's leader as of the last loading; empty when no teammate
    /// applies. It is recorded together with loadedMode.
    /// </summary>
    public string loadedLeader = string.Empty;

    public TeamArrangementPage.TeamPageMode modeOrigin = TeamArrangementPage.TeamPageMode.BattleWithoutTeamate;

    /// <summary>
    /// True until Update sees the page fully shown. While it is set, onChangeTeam skips the
    /// animation and Update performs the first one itself.
    /// </summary>
    public bool waitPageMoveIn = true;

    /// <summary>
    /// Stops btnBattleClicked from starting a second GoBattle while one is still running;
    /// RunGoBattle clears it.
    /// </summary>
    public bool isGoingBattle;

    /// <summary>
    /// Set by loading when PVP Tower pets or the god were dropped because they can no longer join;
    /// didAppear reads it to show a notice.
    /// </summary>
    public bool pvpTowerTeamRemoveUnit;

    public UIPanel bgPanel;

    public UIWidget Container;

    private bool _petGodTutorialChecked;

    /// <summary>
    /// Static, so one value is shared by every instance. Once the removal notice has been shown it
    /// stays hidden until a PVP Tower battle starts and clears the flag.
    /// </summary>
    private static bool noShowRemovePetPopup;

    public TeamArrangementPage.TeamPageMode loadedMode;

    /// <summary>
    /// Team index the page opens with. Both setupMode and loading compute it, and loading passes it
    /// to importTeamData.
    /// </summary>
    private int defaultTeamID;

    public override void pageSignature()
    {
        this.signature = PageSignature.TeamArrangementPage;
    }

    /// <summary>
    /// Exposes the battle button's label so other code can change its text.
    /// </summary>
    public UILabel ConfirmBtnLabel
    {
        get { return this.lb_battle; }
    }

    /// <summary>
    /// Shows or hides the content container. Showing reapplies the current mode and the tutorial
    /// guidance. Hiding reparents the page under the scene's controller container.
    /// </summary>
    public void Visible(bool show = true, bool battle = false)
    {
        this.Container.gameObject.SetActive(show);
        if (show)
        {
            this.setupMode(mode, battle);
            turorialCheck();
        }
        else
        {
            this.transform.parent = MainSceneController.Instance._controllerContainer.transform;
        }
    }

    /// <summary>
    /// Resets every per-use field before showing the page and pushing it on the navigation stack.
    /// mode and modeOrigin get the same value, so a later WillBeBack restores this mode.
    /// </summary>
    internal static TeamArrangementPage PushPage(TeamPageMode mode, bool battle = false)
    {
        MainSceneController MainSceneInst = MainSceneController.Instance;
        var teamPage = MainSceneInst.GetTeamEditor().GetComponent<TeamArrangementPage>();
        teamPage.enabled = true;
        teamPage.StartupUIMode = NavBar.NavBarMode._0Normal;
        teamPage.ShouldOverrideConfirmAction = null;
        teamPage.waitPageMoveIn = true;
        teamPage.modeOrigin = mode;
        teamPage.mode = mode;
        teamPage.Visible(true, battle);
        teamPage.teamController.onScreen = true;
        MainGameController.RunningGame.pageManager.PushNewNavPageLayer(teamPage);
        return teamPage;
    }

    /// <summary>
    /// Routes the controller's team-change callback to onChangeTeam. Until a team is reported, the
    /// battle label reads as having no members.
    /// </summary>
    public override void Start()
    {
        base.Start();

        lb_battle.text = Localization.Get("team_no_member");

        this.resizeContentPanel(new RectOffset(), PageControllerBase.contentFitType.full);

        this.teamController.onTeamChanged = this.onChangeTeam;

        this.startupTitleUIMode = NavBar.TtileBarUIMode._0HiddenAllFunButton;
        this.startupUIMode = NavBar.NavBarMode._0Normal;

        if (title_battlePower != null)
        {
            title_battlePower.text = Localization.Get("combatPower");
        }
    }

    /// <summary>
    /// Runs the first combat animation only once the container is active and the page manager's
    /// touch blocker is inactive, so the count-up plays after the page has moved in. Clearing
    /// waitPageMoveIn afterwards lets onChangeTeam animate directly.
    /// </summary>
    public override void Update()
    {
        base.Update();
        PagesManager pagesManager;
        if (this.waitPageMoveIn && this.Container.gameObject.activeInHierarchy &&
            ((pagesManager = MainGameController.RunningGame.pageManager) != null &&
             !pagesManager._touchBlocker.activeInHierarchy))
        {
            this.teamController.didAppear();
            this.currentCombat = this.teamController.CurrentTeamInfoContainer.calculateTeamCombat();
            AnimateCombatPower();
            this.waitPageMoveIn = false;
        }

        // In a guild boss stage this runs every frame and overrides the button state set by
        // onChangeTeam. The button works only while the coop boss socket exists and the global
        // socket is registered.
        if (BattleManager.GetCurrentBattle() != null && BattleManager.GetCurrentBattle().SType == StageType.GuildBoss)
        {
            btn_battle.GetComponent<UIButton>().isEnabled = CoopBossSocket.Instance != null && GlobalSocket.Instance.isRegistered;
        }
    }

    /// <summary>
    /// Hides the left and sort buttons and turns the right button into the auto-arrange action.
    /// Listeners are removed first so that repeated entries do not stack AutoSetTeam calls.
    /// </summary>
    public override void TitleBarBeforeIn()
    {
        base.TitleBarBeforeIn();
        NavTitleBar navTitleBar = NavBar.shardedNavBar.navTitleBar;
        navTitleBar.leftBtn.button.gameObject.SetActive(false);
        navTitleBar.sortBtn.button.gameObject.SetActive(false);
        NavBar.shardedNavBar.setupTitleBarMode(NavBar.TtileBarUIMode.RightBtn, null, Localization.Get("autoSetTeam"));
        navTitleBar.rightBtn.onClick.RemoveAllListeners();
        navTitleBar.rightBtn.onClick.AddListener(AutoSetTeam);
        navTitleBar.rightBtn.shouldShow = true;
    }

    /// <summary>
    /// Called when returning to this page. It restores the pushed mode, shows the container again,
    /// re-arms the first-animation wait, and reloads the current team from stored player data.
    /// </summary>
    public override void WillBeBack()
    {
        base.WillBeBack();
        this.mode = modeOrigin;
        this.Visible(true, this.isToBattle);
        this.waitPageMoveIn = true;
        StartCoroutine(this.BackToSetTeam());
        NavBar.shardedNavBar.navTitleBar.sortBtn.button.gameObject.SetActive(false);
    }

    /// <summary>
    /// Waits for pending API requests, then reimports the controller's current team. The source is
    /// the player's stored team with that index, or the PVP Tower team in that mode. It then feeds
    /// the recalculated totals to onChangeTeam so the labels and the button follow.
    /// </summary>
    public IEnumerator BackToSetTeam()
    {
        yield return StartCoroutine(APIRequester.WaitAPIFinish());
        PlayerData me = MainGameController.RunningGame.playerInfo;
        int teamId = this.teamController.CurrentTeamInfoContainer.teamID;
        PlayerBattleTeam team = this.mode != TeamPageMode.PVP_Tower ? me.battleTeams[teamId] : PVPTowerManager.instance.playerTeam;
        yield return StartCoroutine(this.teamController.CurrentTeamInfoContainer.importTeamInfo(teamId, team, this.mode, me.selectedTeamateData, false));
        this.onChangeTeam(this.teamController.CurrentTeamInfoContainer.calculateTeamCombat());
    }

    /// <summary>
    /// Undoes what didAppear set: lowers the render order, hides the container, and removes the pet
    /// restrictions from the nav bar.
    /// </summary>
    public override void didDisappear()
    {
        base.didDisappear();
        Utility.AddRenderOrder(this.gameObject, -10);
        this.Visible(false, this.isToBattle);
        NavBar.shardedNavBar.RemovePetRestriction();
    }

    /// <summary>
    /// Stops the controller and blocks swapping. Then, if teams were swapped, it posts each swapped
    /// team's pets without waiting for the replies; the page leaves while they are in flight. Both
    /// callbacks hide the half loading indicator, and a failure is only logged.
    /// </summary>
    public override void willDisappear(bool isPageIn = false, PageControllerBase nextPage = null)
    {
        this.teamController.willDisappear();
        this.teamController.tempDisableSwap = true;

        // Forwards whether a next page exists as the isPageIn flag, whatever value was passed in.
        base.willDisappear(nextPage != null, null);

        if (this.teamController.IsSwaped)
        {
            Utility.showLoadingIndicator(false, 0f);
            PlayerData me = MainGameController.RunningGame.playerInfo;
            int cnt = 0;
            foreach (int i in this.teamController.swapedTeamList)
            {
                Hashtable par = new Hashtable();
                // The server's team_id is the list index plus one, so team index 0 is sent as 1.
                // Null pet slots are skipped below.
                par.Add("team_id", (i + 1));
                List<string> petTeamSerialIds = new List<string>();
                foreach (PetSerializedData_v2 petInfo in me.battleTeams[i].PetList)
                {
                    if (petInfo != null)
                    {
                        petTeamSerialIds.Add(petInfo.SerialId);
                    }
                }
                par.Add("pet_team", petTeamSerialIds);
                APIRequester.Instance.SendAPIRequestWithResponse(
                    new APIRequest(APIPath.UpdateTeam, NetworkHandler.HTTP_METHOD_POST, par),
                    delegate (SimpleJSON.JSONNode responseJSONNode)
                    {
                        if (this.mode == TeamPageMode.PVP_deff)
                        {
                            GA.View("PVP_DefChange", null);
                        }
                        Utility.hideHalfLoadingIndicator();
                    },
                    (www, apiError) =>
                    {
                        Utility.Trace("Update team fail!!!!!");
                        Utility.hideHalfLoadingIndicator();
                    }
                );
                cnt++;
            }
        }

        // When a caller supplied an override in this mode, leaving the page counts as picking the
        // current team. It is stored as both the selected team and the normal team, and then the
        // override is called.
        if (this.mode == TeamArrangementPage.TeamPageMode.BattleWithoutTeamate && this.ShouldOverrideConfirmAction != null)
        {
            PlayerData me = MainGameController.RunningGame.playerInfo;
            me.SelectedTeamIndex = this.teamController.CurrentTeamID;
            me.localSetting.NormalTeamID = this.teamController.CurrentTeamID;
            this.ShouldOverrideConfirmAction(this.teamController.CurrentTeamID);
        }
    }

    /// <summary>
    /// Raises the page's render order, puts the background panel at order 9 and shows the chat
    /// button. For story battles, with or without a teammate, it also shows the current battle's
    /// pet restrictions in the nav bar.
    /// </summary>
    public override void didAppear()
    {
        base.didAppear();
        Utility.AddRenderOrder(this.gameObject, 10 - this.GetComponent<UIPanel>().depth);
        Utility.ResetRenderOrder(bgPanel.gameObject, 9);
        NavBar.shardedNavBar.ShowChatButton();
        BattleObject battle = BattleManager.GetCurrentBattle();
        if (battle != null)
        {
            if (this.mode == TeamArrangementPage.TeamPageMode.BattleWithTeamate || this.mode == TeamArrangementPage.TeamPageMode.BattleWithoutTeamate)
            {
                NavBar.shardedNavBar.AddPetRestriction(battle.getPetRestrictions());
            }
        }
        // The PVP Tower removal notice appears only when loading dropped units and the shared flag
        // has not suppressed it yet.
        if (pvpTowerTeamRemoveUnit == true && false == noShowRemovePetPopup)
        {
            PopupAlert.ShowAlertMessage(Localization.Get("removeActionPointZeroPet"), 2f, "FF2B00FF", 10002);
            this.pvpTowerTeamRemoveUnit = false;
            noShowRemovePetPopup = true;
        }
    }

    /// <summary>
    /// Stops any running count-up so that two coroutines never write displayCombat at once, then
    /// starts a new one from the values currently on screen. Nothing starts while the object is
    /// inactive, and the labels keep their old values.
    /// </summary>
    private void AnimateCombatPower()
    {
        if (textAnimate != null)
        {
            StopCoroutine(textAnimate);
        }
        if (gameObject.activeSelf)
        {
            textAnimate = StartCoroutine(caculateDisplayPower());
        }
    }

    /// <summary>
    /// Moves every displayed figure from its starting value toward currentCombat over 0.25 seconds,
    /// stepping once per end of frame. Example: at 0.1 s the percent is 0.4, so a power going from
    /// 100 to 200 shows 140. Because it starts from the values on screen, a change mid-animation
    /// continues from the partly animated numbers.
    /// </summary>
    private IEnumerator caculateDisplayPower()
    {
        WaitForEndOfFrame eof = new WaitForEndOfFrame();

        float start = Time.time;
        float pass = 0;
        float percent = 0;

        // Snapshot of the start values; displayCombat itself is overwritten every frame, so it
        // cannot serve as the start.
        float[] initial =
        {
            displayCombat.Property1, displayCombat.Property2, displayCombat.Property3, displayCombat.Property4,
            displayCombat.Property5, displayCombat.HP, displayCombat.RHP, displayCombat.Speed, displayCombat.BattlePower
        };

        // pass is only updated inside the loop, so the last frame can run past the duration;
        // Clamp01 holds the percent at 1 in that case.
        while (pass.CompareTo(textAnimateDuration) < 0)
        {
            pass = Time.time - start;
            percent = Mathf.Clamp01(Mathf.InverseLerp(0, textAnimateDuration, pass));

            displayCombat.Property1 = Mathf.Lerp(initial[0], this.currentCombat.Property1, percent);
            displayCombat.Property2 = Mathf.Lerp(initial[1], this.currentCombat.Property2, percent);
            displayCombat.Property3 = Mathf.Lerp(initial[2], this.currentCombat.Property3, percent);
            displayCombat.Property4 = Mathf.Lerp(initial[3], this.currentCombat.Property4, percent);
            displayCombat.Property5 = Mathf.Lerp(initial[4], this.currentCombat.Property5, percent);
            displayCombat.HP = Mathf.Lerp(initial[5], this.currentCombat.HP, percent);
            displayCombat.RHP = Mathf.Lerp(initial[6], this.currentCombat.RHP, percent);
            displayCombat.Speed = Mathf.Lerp(initial[7], this.currentCombat.Speed, percent);
            displayCombat.BattlePower = Mathf.Lerp(initial[8], this.currentCombat.BattlePower, percent);

            this.updateCombatPower();
            yield return eof;
        }


        // A final exact assignment, so the labels end on the target even if the last frame stopped
        // short of 1.
        displayCombat.Property1 = this.currentCombat.Property1;
        displayCombat.Property2 = this.currentCombat.Property2;
        displayCombat.Property3 = this.currentCombat.Property3;
        displayCombat.Property4 = this.currentCombat.Property4;
        displayCombat.Property5 = this.currentCombat.Property5;
        displayCombat.HP = this.currentCombat.HP;
        displayCombat.RHP = this.currentCombat.RHP;
        displayCombat.Speed = this.currentCombat.Speed;
        displayCombat.BattlePower = this.currentCombat.BattlePower;

        this.updateCombatPower();

        textAnimate = null;
    }
    
    /// <summary>
    /// Adds a speed icon to the property grid or removes it, repositioning the grid either way; it
    /// does nothing if the grid or the prefab is missing. Enabling always creates a new icon, so
    /// loading disables first. DestroyImmediate removes the child before Reposition runs, so the
    /// grid closes the gap.
    /// </summary>
    private void ShowTeamSpeedIcon(bool enable, int amount = 0)
    {
        if (teamPropertyGrid != null && propertyIconPrefab != null)
        {
            if (enable)
            {
                lb_property_speed = Instantiate(propertyIconPrefab, teamPropertyGrid.transform);
                lb_property_speed.Show(TeamPropertyType.Speed, amount);
                teamPropertyGrid.Reposition();
            }
            else
            {
                if (lb_property_speed != null)
                {
                    DestroyImmediate(lb_property_speed.gameObject);
                }

                lb_property_speed = null;
                teamPropertyGrid.Reposition();
            }
        }
    }

    /// <summary>
    /// Zeroes the displayed figures, picks the starting team for the mode, and imports the teams
    /// into the controller. The PVP modes add the speed icon. Fixed slots are used for three modes:
    /// 5 for PVP attack, 6 for PVP defence and 7 for explore. Other modes use the player's selected
    /// team.
    /// </summary>
    protected override IEnumerator loading()
    {
        NavBar.shardedNavBar.setupTitleBarMode(NavBar.TtileBarUIMode._0HiddenAllFunButton, null, string.Empty);

        this.displayCombat = TeamCombatPower.Zero;
        this.updateCombatPower();
        PlayerData player = MainGameController.RunningGame.playerInfo;
        List<PlayerBattleTeam> teams = MainGameController.RunningGame.playerInfo.battleTeams;
        ShowTeamSpeedIcon(false, 0);

        if (player != null)
        {
            switch (this.mode)
            {
                case TeamPageMode.TeamEditor:
                case TeamPageMode.BattleWithTeamate:
                case TeamPageMode.BattleWithoutTeamate:
                default:
                    this.defaultTeamID = MainGameController.RunningGame.playerInfo.SelectedTeamIndex;
                    break;
                case TeamPageMode.PVP_attack:
                    this.defaultTeamID = 5;
                    ShowTeamSpeedIcon(true, 0);
                    break;
                case TeamPageMode.PVP_deff:
                    this.defaultTeamID = 6;
                    ShowTeamSpeedIcon(true, 0);
                    break;
                case TeamPageMode.Explore:
                    this.defaultTeamID = 7;
                    break;
                // Only the tower team is imported, as a one-element list, so the index is 0. Pets
                // the tower manager rejects are collected first and removed afterwards, so the
                // index loop is not disturbed. Only the first god is checked. Any removal sets
                // pvpTowerTeamRemoveUnit.
                case TeamPageMode.PVP_Tower:
                    defaultTeamID = 0;
                    ShowTeamSpeedIcon(true, 0);

                    teams = new List<PlayerBattleTeam>();
                    List<PetSerializedData_v2> removePets = new List<PetSerializedData_v2>();
                    for (int i = 0; i < PVPTowerManager.instance.playerTeam.PetList.Count; i++)
                    {
                        PetSerializedData_v2 pet = PVPTowerManager.instance.playerTeam.PetList[i];
                        if (false == PVPTowerManager.instance.PetCanJoinTeam(pet.SerialId))
                        {
                            removePets.Add(pet);
                        }
                    }
                    if (PVPTowerManager.instance.playerTeam.GodList.Count > 0 && false == PVPTowerManager.instance.GodCanJoinTeam(PVPTowerManager.instance.playerTeam.GodList[0].pet_id))
                    {
                        PVPTowerManager.instance.playerTeam.GodList.RemoveAt(0);
                        this.pvpTowerTeamRemoveUnit = true;
                    }
                    this.pvpTowerTeamRemoveUnit |= removePets.Count > 0;

                    for (int i = 0; i < removePets.Count; i++)
                    {
                        PVPTowerManager.instance.playerTeam.PetList.Remove(removePets[i]);
                    }
                    teams.Add(PVPTowerManager.instance.playerTeam);
                    break;
            }

            // During the clock tower tutorial battle, an empty chosen team falls back to team 0.
            if (!TutorialManager.CurrentTutorial.GetTutorialStep(TutorialStepID.StageClockTowerBattle1).AsBool() &&
                BattleManager.GetCurrentBattle() != null &&
                BattleManager.GetCurrentBattle().BattleId == ETutorial.TUTORIAL_CLOCK_TOWER_ID &&
                MainGameController.RunningGame.playerInfo.battleTeams[defaultTeamID].PetList.Count == 0)
            {
                defaultTeamID = 0;
            }

            // A teammate applies only in BattleWithTeamate; in every other mode it is null and
            // loadedLeader becomes empty.
            TeamateData friend = mode == TeamPageMode.BattleWithTeamate
                ? MainGameController.RunningGame.playerInfo.selectedTeamateData
                : null;

            loadedMode = mode;
            loadedLeader = friend == null ? string.Empty : friend.LeaderPetData.SerialId;

            this.teamController.first = true;
            yield return StartCoroutine(this.teamController.importTeamData(
                teams,
                defaultTeamID,
                this.mode,
                mode == TeamPageMode.BattleWithTeamate ? MainGameController.RunningGame.playerInfo.selectedTeamateData : null));

            // On the first-stage tutorial step, points a finger at the battle button and locks
            // dragging so the player can only confirm.
            if (TutorialManager.CurrentTutorial.CurrentTutorialStep() == TutorialStepID.Stage1Battle1)
            {
                var MainGameInst = MainGameController.RunningGame;
                var guideControl = MainGameInst.pageManager.TutorialControl;

                guideControl.ShowFingerOnTarget(btn_battle.GetComponent<UIWidget>());

                if (TutorialManager.CurrentTutorial.CurrentTutorialStep() == TutorialStepID.DifficultModeIntro)
                {
                    TutorialManager.CurrentTutorial.SetTutorialStep(TutorialStepID.DifficultModeIntro, true.ToString());
                }

                teamController.setCanDrap(false);
            }
        }
    }

    /// <summary>
    /// Sets the title and the default team for a mode, shows the battle button only when battle is
    /// true, and forbids swapping in all three PVP modes. Modes without a case here (UnSet,
    /// Explore, DeathMatch) keep the previous title.
    /// </summary>
    public void setupMode(TeamArrangementPage.TeamPageMode mode, bool battle = false)
    {
        PlayerData player = MainGameController.RunningGame.playerInfo;
        if (player != null)
        {
            switch (mode)
            {
                case TeamPageMode.BattleWithoutTeamate:
                {
                    this.title = Localization.Get("selectTeam");
                    this.defaultTeamID = player.SelectedTeamIndex;
                    break;
                }
                case TeamPageMode.BattleWithTeamate:
                {
                    this.title = Localization.Get("selectTeam");
                    this.defaultTeamID = player.SelectedTeamIndex;
                    break;
                }
                case TeamPageMode.TeamEditor:
                {
                    this.title = Localization.Get("editTeam");
                    this.defaultTeamID = player.SelectedTeamIndex;
                    break;
                }
                case TeamPageMode.PVP_attack:
                {
                    this.title = Localization.Get("editAttackTeam");
                    this.defaultTeamID = player.localSetting.PVP_ATK_TeamID;
                    break;
                }
                case TeamPageMode.PVP_deff:
                {
                    this.title = Localization.Get("editDefTeam");
                    this.defaultTeamID = player.localSetting.PVP_DEF_TeamID;
                    break;
                }

                case TeamPageMode.PVP_Tower:
                {
                    this.title = Localization.Get("editTeam");
                    this.defaultTeamID = 0;
                    break;
                }
            }

            this.isToBattle = battle;
            this.btn_battle.gameObject.SetActive(battle);
            this.teamController.couldSwap = !(mode == TeamPageMode.PVP_deff
                                              || mode == TeamPageMode.PVP_attack
                                              || mode == TeamPageMode.PVP_Tower);

            // This condition holds for every mode except PVP_Tower. The player's current battle
            // mode then replaces the default team with the team stored for that battle mode.
            // Battle modes not listed leave the value set above.
            if (mode == TeamPageMode.BattleWithoutTeamate || mode == TeamPageMode.BattleWithTeamate || mode == TeamPageMode.PVP_attack
                || mode != TeamPageMode.PVP_Tower)
            {
                switch (player.currentBattleMode)
                {
                    case PlayerData.PlayerBattleMode.Story:
                    case PlayerData.PlayerBattleMode.FreeMisson:
                        this.defaultTeamID = player.localSetting.NormalTeamID;
                        break;

                    case PlayerData.PlayerBattleMode.PVP_ATK:
                        this.defaultTeamID = player.localSetting.PVP_ATK_TeamID;
                        break;

                    case PlayerData.PlayerBattleMode.PVP_DEF:
                        this.defaultTeamID = player.localSetting.PVP_DEF_TeamID;
                        break;

                    case PlayerData.PlayerBattleMode.SevenDayMisson:
                        this.defaultTeamID = player.localSetting.SevenDayTeamID;
                        break;

                    case PlayerData.PlayerBattleMode.PVP_TOWER:
                        defaultTeamID = 0;
                        break;
                }
            }
        }

        // Assigned last, even when player data is missing, so mode always ends up equal to the
        // argument.
        this.mode = mode;
    }

    /// <summary>
    /// Writes displayCombat to the labels, substituting zero totals for either one if it is null.
    /// Attributes are rounded down; HP, RHP and speed are rounded up. For example, 12.7 shows 12 as
    /// an attribute but 13 as HP. Speed is written only when its icon exists.
    /// </summary>
    public void updateCombatPower()
    {
        if (displayCombat == null)
        {
            displayCombat = TeamCombatPower.Zero;
        }
        if (currentCombat == null)
        {
            currentCombat = TeamCombatPower.Zero;
        }

        lb_property1.text = Mathf.FloorToInt(displayCombat.Property1).ToString();
        lb_property2.text = Mathf.FloorToInt(displayCombat.Property2).ToString();
        lb_property3.text = Mathf.FloorToInt(displayCombat.Property3).ToString();
        lb_property4.text = Mathf.FloorToInt(displayCombat.Property4).ToString();
        lb_property5.text = Mathf.FloorToInt(displayCombat.Property5).ToString();
        lb_hp.text = Mathf.CeilToInt(displayCombat.HP).ToString();
        lb_rhp.text = Mathf.CeilToInt(displayCombat.RHP).ToString();
        if (lb_property_speed != null)
        {
            lb_property_speed.lb_value.text = Mathf.CeilToInt(displayCombat.Speed).ToString();
        }

        title_battlePower.text = Localization.Get("combatPower");
    }

    /// <summary>
    /// Callback for team changes: stores the new totals, sets the battle button, and animates
    /// unless the first animation is still pending.
    /// </summary>
    protected void onChangeTeam(TeamCombatPower combat)
    {
        PlayerData me = MainGameController.RunningGame.playerInfo;

        this.currentCombat = combat;

        // In PVP_Tower an empty team leaves the button and label as they were; GoBattle reports
        // the empty team there instead.
        if (this.teamController.currentTeamData.PetList.Count > 0)
        {
            btn_battle.GetComponent<UIButton>().isEnabled = true;
            lb_battle.text = Localization.Get("team_battle");
        }
        else if (this.mode != TeamPageMode.PVP_Tower)
        {
            btn_battle.GetComponent<UIButton>().isEnabled = false;
            lb_battle.text = Localization.Get("team_no_member");
        }

        // Defence mode checks the stored defence team rather than the team on screen, and an empty
        // one disables the button.
        if (this.mode == TeamPageMode.PVP_deff)
        {
            if (me.battleTeams[me.localSetting.PVP_DEF_TeamID].PetList.Count == 0)
            {
                this.btn_battle.GetComponent<UIButton>().isEnabled = false;
                lb_battle.text = Localization.Get("team_no_defence");
            }
        }

        if (!this.waitPageMoveIn)
        {
            this.AnimateCombatPower();
        }

        // Restrictions can only turn the button off, since valid is ANDed into its current state.
        // Every pet, plus the selected teammate's leader if there is one, must pass the battle's
        // pet restrictions, and every id in the team restriction must be present. Example:
        // required ids a and b with a team holding only a gives cnt 1 of 2, so the button is
        // disabled.
        var battle = BattleManager.GetCurrentBattle();
        if (battle != null)
        {
            var restrictions = battle.getPetRestrictions();
            bool valid = true;
            if (restrictions.Count > 0)
            {
                valid = this.teamController.currentTeamData.PetList.TrueForAll(pet => PetRestrictionHelper.isValidToUse(restrictions, pet));
                if (me != null && me.selectedTeamateData != null && me.selectedTeamateData.LeaderPetData != null)
                {
                    valid &= PetRestrictionHelper.isValidToUse(restrictions, me.selectedTeamateData.LeaderPetData);
                }
            }

            var followers = battle.getTeamRestriction();
            var currentTeamIds = this.teamController.currentTeamData.PetList.Select(x => x.pet_id).ToList();
            if (followers.Count > 0)
            {
                int cnt = 0;
                foreach (string follower in followers)
                {
                    if (currentTeamIds.Contains(follower))
                    {
                        cnt++;
                    }
                }

                valid &= cnt == followers.Count;
            }

            btn_battle.GetComponent<UIButton>().isEnabled &= valid;
        }
    }

    /// <summary>
    /// Whether the battle button is shown. setupMode sets it, and Visible passes it back when the
    /// page is returned to or hidden.
    /// </summary>
    public bool isToBattle;
    /// <summary>
    /// Does nothing if a new-day relogin takes over. Otherwise it starts GoBattle unless a run is
    /// already in progress.
    /// </summary>
    public void btnBattleClicked()
    {
        if (MainSceneController.Instance.CheckNewDayRelogin())
        {
            return;
        }

        if (!isGoingBattle)
        {
            isGoingBattle = true;
            this.StartCoroutine(RunGoBattle());
        }
    }

    /// <summary>
    /// Clears the guard when GoBattle finishes, including when it stops early.
    /// </summary>
    private IEnumerator RunGoBattle()
    {
        yield return StartCoroutine(GoBattle());
        isGoingBattle = false;
    }

    /// <summary>
    /// Checks the team for the mode and starts the battle. For story battles the override hook may
    /// take over. Otherwise a non-empty team with enough AP is stored as the selected and normal
    /// team, and swapped teams are posted and awaited. Guild boss and event stages are then
    /// reported to analytics before the start.
    /// </summary>
    public IEnumerator GoBattle()
    {
        PlayerData me = MainGameController.RunningGame.playerInfo;
        SoundManger.PlaySound(SoundManger.SoundEffectType.btn_battle);
        if (this.mode == TeamArrangementPage.TeamPageMode.BattleWithTeamate ||
            this.mode == TeamArrangementPage.TeamPageMode.BattleWithoutTeamate)
        {
            if (this.ShouldOverrideConfirmAction != null && this.ShouldOverrideConfirmAction(this.teamController.CurrentTeamID))
            {
                yield break;
            }

            if (this.teamController.currentTeamData.PetList.Count > 0)
            {
                BattleObject battle = BattleManager.GetCurrentBattle();
                // Compares the player's AP with the current battle's AP cost; too little AP only
                // shows a popup.
                if (me.APAmount >= battle.Meta.ApCost)
                {
                    bool pass = true;

                    me.SelectedTeamIndex = this.teamController.CurrentTeamID;
                    me.localSetting.NormalTeamID = this.teamController.CurrentTeamID;

                    yield return StartCoroutine(UpdateTeam());

                    if (battle.IsGuildBoss)
                    {
                        GA.GuildBossBattle(battle);
                    }
                    else if (battle.SType == StageType.Event)
                    {
                        GA.ClockBattle(battle);
                    }
                    MainGameController.StartBattle();

                }
                else
                {
                    PopupAlert.ShowAlertMessage(Localization.Get("popup_no_ap"), 2f, "ff0000", 10002);
                }
            }
            else
            {
                // An empty team is recorded as no selection (-1), and no battle starts.
                MainGameController.RunningGame.playerInfo.SelectedTeamIndex = -1;
                Utility.Trace("Empty team, please form up the team");
            }
        }
        else if (this.mode == TeamArrangementPage.TeamPageMode.PVP_attack)
        {
            // PVP attack checks the stored attack team from local settings; swapped teams are
            // posted before the start.
            PlayerBattleTeam pvpTeam = me.battleTeams[me.localSetting.PVP_ATK_TeamID];

            if (pvpTeam.PetList.Count > 0)
            {
                yield return StartCoroutine(UpdateTeam());
                BattleObject battle = BattleManager.GetCurrentBattle();
                GA.PVPBattle(battle);
                MainGameController.StartBattle();
            }
            else
            {
                PopupAlert.ShowAlertMessage(Localization.Get("popup_noatk"), 2f, "ff0000", 10002);
            }
        }
        else if (this.mode == TeamPageMode.PVP_Tower)
        {
            // The tower checks run in order: at least one pet, then the server's minimum pet
            // count, then the tower manager's battle allowance. Starting a battle re-enables the
            // removal notice. Tower teams are not posted here.
            PlayerBattleTeam pvpTeam = PVPTowerManager.instance.playerTeam;
            if (pvpTeam.PetList.Count == 0)
            {
                PopupAlert.ShowAlertMessage(Localization.Get("popup_at_least_one_pet"), 2f, "ff0000", 10002);
            }
            else if (pvpTeam.PetList.Count < ServerSettingManager.SharedManager.pvpTowerBattleTeamPetMinCount)
            {
                PopupAlert.ShowAlertMessage(Localization.Format("PVPTower_MinPet",
                        ServerSettingManager.SharedManager.pvpTowerBattleTeamPetMinCount), 2f, "ff0000",
                    10002);
            }
            else if (!PVPTowerManager.instance.CanBattle())
            {
                PopupAlert.ShowAlertMessage(Localization.Get("popup_pvp_tower_point_not_enough"), 2f, "ff0000",
                    10002);
            }
            else
            {

                BattleObject battle = BattleManager.GetCurrentBattle();
                GA.PVPTowerBattle(battle);
                MainGameController.StartBattle();
                noShowRemovePetPopup = false;
            }
        }
    }

    /// <summary>
    /// The awaited counterpart of the posting in willDisappear. GoBattle uses it so that all
    /// swapped teams have had a reply before the battle starts.
    /// </summary>
    private IEnumerator UpdateTeam()
    {
        PlayerData me = MainGameController.RunningGame.playerInfo;

        // Every swapped team is posted, then the coroutine waits until each request has had a
        // success or failure callback. A failure is only logged, and the battle still goes ahead.
        if (this.teamController.IsSwaped)
        {
            Utility.showLoadingIndicator(false, 0f);
            int wait = 0;

            foreach (int i in this.teamController.swapedTeamList)
            {
                Hashtable par = new Hashtable();
                par.Add("team_id", (i + 1));
                List<string> petTeamSerialIds = new List<string>();

                foreach (PetSerializedData_v2 petInfo in me.battleTeams[i].PetList)
                {
                    if (petInfo != null)
                    {
                        petTeamSerialIds.Add(petInfo.SerialId);
                    }
                }

                par.Add("pet_team", petTeamSerialIds);
                APIRequest apiRequest = new APIRequest(APIPath.UpdateTeam, NetworkHandler.HTTP_METHOD_POST, par);

                // Incremented before sending, so the wait loop below counts outstanding requests.
                // Example: three swapped teams push wait to 3, and the loop ends after the third
                // callback.
                wait++;
                APIRequester.Instance.SendAPIRequestWithResponse(
                    apiRequest,
                    delegate (SimpleJSON.JSONNode responseJSONNode) { wait--; },
                    (www, apiError) => { Utility.Trace("Update team fail!!!!!"); wait--; }
                );
            }

            while (wait > 0)
            {
                yield return null;
            }

            Utility.hideHalfLoadingIndicator();
        }
    }

    /// <summary>
    /// Asks for confirmation only when the current team has pets, since auto-arranging replaces
    /// them; an empty team is filled directly.
    /// </summary>
    public void AutoSetTeam()
    {
        if (this.teamController.currentTeamData.PetList.Count > 0)
        {
            Utility.ShowConfirmDialog(Localization.Get("autoSetTeam"), Localization.Get("autoSetTeamPopup"),
                delegate
                {
                    this.StartCoroutine(_AutoSetTeam());
                },
                null
            );
        }
        else
        {
            this.StartCoroutine(_AutoSetTeam());
        }
    }

    /// <summary>
    /// Builds the candidate pet and god lists, keeps the strongest, saves them outside PVP Tower,
    /// advances the god tutorial if it is active, and reloads the team.
    /// </summary>
    IEnumerator _AutoSetTeam()
    {
        Utility.showLoadingIndicator(false, 0.5f);

        List<PetSerializedData_v2> petList = new List<PetSerializedData_v2>();
        List<GodSerializedData> godList = new List<GodSerializedData>();

        // In PVP Tower, candidates come from the tower's pet pool and must pass its join checks.
        // Elsewhere all owned pets and gods are candidates. Entries whose star data id is -1 are
        // skipped, and gods are considered only while team god editing is not blocked.
        if (this.mode == TeamPageMode.PVP_Tower)
        {
            foreach (var pair in PVPTowerManager.instance.playerPetPool)
            {
                if (PVPTowerManager.instance.PetCanJoinTeam(pair.Key))
                {
                    petList.Add(pair.Value);
                }
            }
            if (!MainGameController.RunningGame.dict_blockSysGuide.ContainsKey(GameSystemBlocker.BlockedSystemType.TeamGodEdit))
            {
                foreach (var pet in MainGameController.RunningGame.playerInfo.GodPetList.Values.ToList())
                {
                    if (pet.starData.Id != -1 && PVPTowerManager.instance.GodCanJoinTeam(pet.pet_id))
                        godList.Add(pet);
                }
            }
        }
        else
        {
            foreach (var pet in MainGameController.RunningGame.playerInfo.PetList.Values.ToList())
            {
                if (pet.starData.ID != -1)
                {
                    petList.Add(pet);
                }
            }

            if (!MainGameController.RunningGame.dict_blockSysGuide.ContainsKey(GameSystemBlocker.BlockedSystemType.TeamGodEdit))
            {
                foreach (var pet in MainGameController.RunningGame.playerInfo.GodPetList.Values.ToList())
                {
                    if (pet.starData.Id != -1)
                        godList.Add(pet);
                }
            }
        }

        // Sorted by ability, highest first, and the first four are kept. For example, abilities
        // 50, 90, 70, 30 and 80 give 90, 80, 70 and 50. Fewer candidates simply give a shorter
        // team.
        petList.Sort((x, y) => { return y.ability.CompareTo(x.ability); });
        this.teamController.currentTeamData.PetList.Clear();

        for (int i = 0; i < petList.Count; i++)
        {
            PetSerializedData_v2 item = petList[i];
            this.teamController.currentTeamData.PetList.Add(item);

            if (this.teamController.currentTeamData.PetList.Count == 4)
            {
                break;
            }
        }

        // Gods use the same ordering. The loop stops once the list holds more than one, so at most
        // two are kept, while SaveTeamGod sends only the first.
        godList.Sort((x, y) => { return y.ability.CompareTo(x.ability); });
        this.teamController.currentTeamData.GodList.Clear();
        for (int i = 0; i < godList.Count; i++)
        {
            GodSerializedData item = godList[i];
            this.teamController.currentTeamData.GodList.Add(item);

            if (this.teamController.currentTeamData.GodList.Count > 1)
            {
                break;
            }
        }

        // Outside PVP Tower, pets and gods are saved one after the other, each followed by a wait
        // for pending API calls.
        if (this.mode != TeamPageMode.PVP_Tower)
        {
            SaveTeamPets();
            yield return StartCoroutine(APIRequester.WaitAPIFinish());
            SaveTeamGod();
            yield return StartCoroutine(APIRequester.WaitAPIFinish());
        }

        // On the god tutorial step, marks the step done and then shows the follow-up guide text.
        if (TutorialManager.CurrentTutorial.CurrentTutorialStep() == TutorialStepID.GodPetAddTeam)
        {
            Utility.showLoadingIndicator(false, 0.5f);
            TutorialManager.CurrentTutorial.SetTutorialStep(TutorialStepID.GodPetAddTeam, true.ToString(), delegate(bool success)
            {
                Utility.hideHalfLoadingIndicator();
                GuideDialog.ShowGuideText(Localization.Get("guide_msg_PetGodEdit.1"), GuideDialogPosition.Bottom, delegate
                {
                    GuideDialog.DismissGuideText();
                    MainSceneController.CheckTutorialFingerBottomBar();
                });
            });
        }

        // Reloads the team so the controller and the totals match the new line-up, then enables
        // the battle button and labels it for battle.
        yield return StartCoroutine(BackToSetTeam());
        this.btn_battle.GetComponent<UIButton>().isEnabled = true;
        lb_battle.text = Localization.Get("team_battle");
        Utility.hideHalfLoadingIndicator();
    }

    /// <summary>
    /// Posts the current team's pet serials under its server team_id (index plus one); an empty
    /// team sends nothing. In PVP attack or defence, a successful reply is followed by one
    /// UploadPvpDefKizuna call per pet, and a failure is only logged. It does not wait for the
    /// reply; _AutoSetTeam waits with WaitAPIFinish.
    /// </summary>
    public void SaveTeamPets()
    {
        if (this.teamController.currentTeamData.PetList.Count == 0)
        {
            return;
        }

        Hashtable par = new Hashtable();
            par.Add("team_id", (this.teamController.CurrentTeamInfoContainer.teamID + 1));
            List<string> petTeamSerialIds = new List<string>();
            foreach (PetSerializedData_v2 petInfo in this.teamController.currentTeamData.PetList)
            {
                petTeamSerialIds.Add(petInfo.SerialId);
            }

            par.Add("pet_team", petTeamSerialIds);
            APIRequest apiRequest = new APIRequest(APIPath.UpdateTeam, NetworkHandler.HTTP_METHOD_POST, par);

            Utility.showLoadingIndicator(false, 0f);
            APIRequester.Instance.SendAPIRequestWithResponse(
                apiRequest,
                delegate (SimpleJSON.JSONNode responseJSONNode)
                {
                    PlayerData me = MainGameController.RunningGame.playerInfo;
                    if (this.mode == TeamPageMode.PVP_attack || this.mode == TeamPageMode.PVP_deff)
                    {
                        foreach (PetSerializedData_v2 pet in this.teamController.currentTeamData.PetList)
                        {
                            PlayerData.UploadPvpDefKizuna(pet.pet_id);
                        }
                    }
                },
                (www, apiError) => { Utility.Trace("Update team fail!!!!!"); }
            );
    }

    /// <summary>
    /// Sends only the first god's pet_id as the team's god list. Nothing is sent when there are no
    /// gods, and the reply is not inspected.
    /// </summary>
    public void SaveTeamGod()
    {
        if (this.teamController.currentTeamData.GodList.Count == 0)
        {
            return;
        }
        
        List<string> godTeamSerialIds = new List<string>();
        godTeamSerialIds.Add(this.teamController.currentTeamData.GodList[0].SerialGodData.pet_id);

        Utility.showLoadingIndicator(false, 0.5f);

        Hashtable par = new Hashtable();
        par.Add("team_id", (this.teamController.CurrentTeamInfoContainer.teamID + 1));
        par.Add("pet_god_team", godTeamSerialIds);

        APIRequest.APICall(
            APIPath.UpdateGodTeam,
            NetworkHandler.HTTP_METHOD_POST,
            par,
            delegate (JSONNode response) { }
        );
    }

    /// <summary>
    /// Applies guidance for the current tutorial step each time the page is shown. Dragging is
    /// turned on except in the Stage1Battle1 and TeamEdit steps, where it is left as it was. Both
    /// team-switch colliders are re-enabled first so that an earlier lock does not persist.
    /// </summary>
    protected void turorialCheck()
    {
        var pagesManager = MainGameController.RunningGame.pageManager;
        TutorialStepID stepId = TutorialManager.CurrentTutorial.CurrentTutorialStep();
        switch (stepId)
        {
            case TutorialStepID.Stage1Battle1:
                break;
            case TutorialStepID.TeamEdit:
                break;
            default:
                this.teamController.setCanDrap(true);
                break;
        }

        this.teamController.btn_nextTeam.GetComponent<BoxCollider>().enabled = true;
        this.teamController.btn_preTeam.GetComponent<BoxCollider>().enabled = true;

        // In the TeamEdit step, moving to the next team is blocked, and the fourth pet slot is
        // cleared and flagged. A forced finger then points at that slot; when the step completes,
        // the slot's tutorial flag is cleared and its render order raised.
        if (stepId == TutorialStepID.TeamEdit)
        {
            List<GameObject> widget = new List<GameObject>();
            widget.Add(this.teamController.btn_nextTeam.gameObject);
            this.teamController.btn_nextTeam.GetComponent<BoxCollider>().enabled = false;

            this.teamController.CurrentTeamInfoContainer.PetIconList[3].setupIcon(
                null, null, null, null, true, null);
            this.teamController.CurrentTeamInfoContainer.PetIconList[3].Reset();
            this.teamController.CurrentTeamInfoContainer.PetIconList[3].isTutorial = true;

            var guideControl = pagesManager.TutorialControl;
            guideControl.ShowFingerOnTarget(this.teamController.CurrentTeamInfoContainer.PetIconList[3].GetComponent<UIWidget>(),
                TutorialManager.TutorialMode.Forcibly,
                delegate
                {
                    this.teamController.CurrentTeamInfoContainer.PetIconList[3].isTutorial = false;
                    Utility.AddRenderOrder(this.teamController.CurrentTeamInfoContainer.PetIconList[3].gameObject,
                        10);
                },
                false,
                widget);

            this.teamController.setCanDrap(false);
        }
        else if (!this._petGodTutorialChecked && stepId == TutorialStepID.GodPetAddTeam)
        {
            GameObject tipsPopup =
                CommonMethod.ShowPopUpPage(Resources.Load("Prefabs/Other/GodTutorialTipsPopup") as GameObject, false);
            tipsPopup.transform.parent = tipsPopup.transform.parent.parent;
            tipsPopup.transform.localScale = Vector3.one;
            tipsPopup.GetComponent<UIPanel>().sortingOrder += 100;
            this.teamController.setCanDrap(false);
            this.teamController.couldSwap = false;
            MainSceneController.Instance.blockBackButton = true;
            tipsPopup.GetComponent<PopupPageContainer>().onCloseDelegate = delegate
            {
                MainSceneController.Instance.blockBackButton = false;
                var guideControl = pagesManager.TutorialControl;
                guideControl.ShowFingerOnTarget(this.teamController.CurrentTeamInfoContainer.GodBannerList[0].GetComponent<UIWidget>());
                this._petGodTutorialChecked = true;
            };
        }

        // For the clock tower tutorial battle, points at the battle button and marks the step done
        // afterwards; the PVP attack check below does the same for the first PVP battle.
        if (!TutorialManager.CurrentTutorial.GetTutorialStep(TutorialStepID.StageClockTowerBattle1).AsBool() &&
            BattleManager.GetCurrentBattle() != null &&
            BattleManager.GetCurrentBattle().BattleId == ETutorial.TUTORIAL_CLOCK_TOWER_ID)
        {
            var guideControl = MainGameController.RunningGame.pageManager.TutorialControl;
            guideControl.ShowFingerOnTarget(this.btn_battle.GetComponent<UIWidget>(), TutorialManager.TutorialMode.AfterStep,
                delegate
                {
                    TutorialManager.CurrentTutorial.SetTutorialStep(TutorialStepID.StageClockTowerBattle1, true.ToString(), delegate (bool done)
                    {
                    });
                });
        }

        if (!TutorialManager.CurrentTutorial.GetTutorialStep(TutorialStepID.PVPBattle1).AsBool() &&
            this.mode == TeamPageMode.PVP_attack)
        {
            var guideControl = MainGameController.RunningGame.pageManager.TutorialControl;
            guideControl.ShowFingerOnTarget(this.btn_battle.GetComponent<UIWidget>(), TutorialManager.TutorialMode.AfterStep,
                delegate
                {
                    TutorialManager.CurrentTutorial.SetTutorialStep(TutorialStepID.PVPBattle1, true.ToString(), delegate (bool done)
                    {
                    });
                });
        }
    }

    /// <summary>
    /// Leaving can be refused only in PVP defence before the PVPBattle1 tutorial step is done:
    /// there an empty team shows an alert and returns false. Every other case allows closing.
    /// </summary>
    public override bool canCloseThisPage()
    {
        if (this.mode == TeamPageMode.PVP_deff)
        {
            if (!TutorialManager.CurrentTutorial.GetTutorialStep(TutorialStepID.PVPBattle1).AsBool())
            {
                if (this.teamController.currentTeamData.PetList.Count > 0)
                {
                    return true;
                }
                else
                {
                    Utility.ShowAlertMessageBox(Localization.Get("popup_nodef_title"), Localization.Get("popup_nodef_message"));
                    return false;
                }
            }
            else
            {
                return true;
            }
        }
        return true;
    }

    /// <summary>
    /// Receives the selected team index. Returning true tells GoBattle that the confirmation was
    /// handled elsewhere.
    /// </summary>
    public delegate bool ShouldOverrideConfirmActionDelegate(int selectedTeamId);
}
