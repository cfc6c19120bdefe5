/*
 * Shows death-match rankings in a tabbed, pooled scroll list, with one tab per phase. For phases
 * before the finals it also switches between a global list and a list around the player. Awake
 * decides which phase tabs can be used and which one opens first. SwitchRankingType and
 * SwitchDisplayMode set the two mode fields and then call SetRankingList. Pre-final lists come
 * from the server and are cached per phase and mode together with the player's own rank, while the
 * finals list is built locally from the manager's final-32 players. Tapping a row loads that
 * player's teams the first time and opens the detail popup in view-only form.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GameEngine_Battle;
using UnityEngine;

public class DeathMatchRankingPage : MonoBehaviour
{
    /// <summary>
    /// Cast to int for the "rank_type" request parameter, so member order decides the value sent to
    /// the server.
    /// </summary>
    private enum DisplayMode
    {
        GlobalRank,
        MyRank,
    }

    public UILabel myRankLabel;
    public UIButtonModule switchModeButton;
    public UIScrollModule rankingScroll;
    public UILabel emptyLabel;

    public TabBar rankingTypeTab;

    /// <summary>
    /// Starts at GlobalRank and is reset to it whenever the phase tab changes.
    /// </summary>
    private DeathMatchRankingPage.DisplayMode displayMode;
    /// <summary>
    /// Starts at None; SwitchRankingType ignores any tab whose phase equals the current value.
    /// </summary>
    private DeathMatchPhase rankingType = DeathMatchPhase.None;

    /// <summary>
    /// Keyed by phase name plus mode name, for example "Preliminary" + "GlobalRank", so revisiting
    /// a tab or mode reuses the downloaded list instead of sending a new request.
    /// </summary>
    private Dictionary<string, List<object>> rankingList_Dict = new Dictionary<string, List<object>>();
    /// <summary>
    /// Same key as rankingList_Dict; holds the user_rank that came with that list.
    /// </summary>
    private Dictionary<string, int> rankingPos_Dict = new Dictionary<string, int>();

    private void Awake()
    {
        var phaseCount = rankingTypeTab.TabBtns.Count;
        // Disables tabs from index count-2 down to Phase+1, so later phases can't be picked. For
        // example, with four tabs and Phase at 0, i runs 3 then 2, disabling TabBtns[2] and
        // TabBtns[1]; the last tab is not touched by this loop.
        for (var i = phaseCount - 1; i - ((int)DeathMatchManager.instance.Phase + 1) > 0; i--)
        {
            rankingTypeTab.TabBtns[i - 1].Button.isEnabled = false;
        }

        // Before group battling starts, tab 2 is locked too and the default tab is the current
        // phase capped at 1; otherwise tab 2 opens first.
        if (DeathMatchManager.instance.PhaseStatus < DeathMatchStatus.Battling_Group)
        {
            rankingTypeTab.TabBtns[2].Button.isEnabled = false;
            rankingTypeTab.defaultClickIndex = Mathf.Min((int)DeathMatchManager.instance.Phase, 1);
            return;
        }

        rankingTypeTab.defaultClickIndex = 2;
    }

    private void Start()
    {
        StartCoroutine(initPage());
        // From here on, tab selections go to SwitchRankingType, which loads the matching list.
        rankingTypeTab.OnTabBarSelected = SwitchRankingType;
    }

    private System.Collections.IEnumerator initPage()
    {
        // The pool has to exist before SetDataList can fill rows; RankCellUpdate binds each
        // recycled row to its data.
        yield return StartCoroutine(rankingScroll.initPool(4, RankCellUpdate, 1, 2));
    }

    public void SetRankingList()
    {
        var rankingList = new List<object>();
        // Phases ordered before Finals use server data, with one cached list per phase and mode;
        // Finals and anything after it use the local final-32 table and are not cached.
        if (rankingType < DeathMatchPhase.Finals)
        {
            var myRank = 0;
            // Cache hit: reuse the stored list and rank and skip the request entirely.
            if (rankingList_Dict.ContainsKey(rankingType.ToString() + displayMode.ToString()))
            {
                rankingList = rankingList_Dict[rankingType.ToString() + displayMode.ToString()];
                myRank = rankingPos_Dict[rankingType.ToString() + displayMode.ToString()];
                SetupScrollView(rankingList);
                CheckPersonlRank(myRank);
                return;
            }
            var rqDataHash = new Hashtable();
            rqDataHash.Add("stage", (int)rankingType);
            rqDataHash.Add("rank_type", (int)displayMode);
            Utility.showLoadingIndicator(false, 0.5f);
            APIRequest.APICall(APIPath.DeathMatchRankingList, NetworkHandler.HTTP_METHOD_GET, rqDataHash,
                (SimpleJSON.JSONNode responseJSONNode) =>
                {
                    myRank = responseJSONNode["user_rank"].AsInt;
                    foreach (SimpleJSON.JSONNode rankingNode in responseJSONNode["rank_list"].AsArray)
                    {
                        var rankingPlayer = new DeathMatchRankingPlayer(rankingNode);
                        rankingList.Add(rankingPlayer);
                    }
                    // The key is rebuilt from rankingType and displayMode as they stand when the
                    // response arrives.
                    rankingList_Dict[rankingType.ToString() + displayMode.ToString()] = rankingList;
                    rankingPos_Dict[rankingType.ToString() + displayMode.ToString()] = myRank;
                    SetupScrollView(rankingList);
                    CheckPersonlRank(myRank);
                    Utility.ForceHideHalfLoadingIndicator();
                }, Utility.hideHalfLoadingIndicator, 10f, false, false, false);
            return;
        }

        var status = 0;
        var players = DeathMatchManager.instance.final32PlayerInfos.Values.ToList();
        // Sorted ascending by status. The local player's status, for example 4, becomes the key
        // "Ranking_Top4"; 0 or no match gives NoRank, and the mode button is hidden because finals
        // have no mode toggle.
        players.Sort((x, y) => { return (x.status.CompareTo(y.status)); });
        foreach (var player in players)
        {
            var rankingPlayer = new DeathMatchRankingPlayer(player);
            rankingList.Add(rankingPlayer);
            if (player.userId == MainGameController.RunningGame.playerInfo.UserID)
                status = player.status;
        }
        SetupScrollView(rankingList);
        myRankLabel.text = status > 0 ? Localization.Get("Ranking_Top" + status) : Localization.Get("DeathMatch_NoRank");
        switchModeButton.gameObject.SetActive(false);
    }

    public void SetupScrollView(List<object> objList)
    {
        rankingScroll.SetDataList(objList);
        emptyLabel.gameObject.SetActive(objList.Count == 0);
    }

    public void SwitchRankingType(int tabIndex)
    {
        var newType = (DeathMatchPhase)tabIndex;
        // Re-selecting the current tab does nothing. A new phase always starts in global mode,
        // with the button offering MyRank.
        if (rankingType == newType) return;

        rankingType = newType;
        displayMode = DeathMatchRankingPage.DisplayMode.GlobalRank;
        switchModeButton.LabelString = Localization.Get("DeathMatch_MyRank");

        SetRankingList();
    }

    public void SwitchDisplayMode()
    {
        // The button label always names the mode that a press would switch to.
        if (displayMode == DeathMatchRankingPage.DisplayMode.MyRank)
        {
            displayMode = DeathMatchRankingPage.DisplayMode.GlobalRank;
            switchModeButton.LabelString = Localization.Get("DeathMatch_MyRank");
        }
        else if (displayMode == DeathMatchRankingPage.DisplayMode.GlobalRank)
        {
            displayMode = DeathMatchRankingPage.DisplayMode.MyRank;
            switchModeButton.LabelString = Localization.Get("DeathMatch_GlobalRank");
        }

        SetRankingList();
    }

    private void RankCellUpdate(GameObject go, object data)
    {
        var hpPlayerRankingCell = go.GetComponent<DeathMatchRankingCell>();
        hpPlayerRankingCell.SetupPlayerData((DeathMatchRankingPlayer)data);
        // The click callback is reassigned on every rebind, so a recycled row reports its current
        // data.
        hpPlayerRankingCell.onClickCell = ListCellClicked;
    }

    private void ListCellClicked(DeathMatchPlayer sender)
    {
        // Teams are fetched only while the list is empty; once filled, later taps reuse it. If the
        // response contains no teams, the next tap requests them again.
        if (sender.teams.Count == 0)
        {
            var postUrl = APIPath.DeathMatchRankingPlayerDetail;
            var rqDataHash = new Hashtable();
            // Finals details are looked up by group id, which requires the sender to be a
            // DeathMatchRankingPlayer; other phases are looked up by stage.
            if (rankingType == DeathMatchPhase.Finals)
            {
                rqDataHash.Add("group_id", ((DeathMatchRankingPlayer)sender).groupId);
                postUrl = APIPath.DeathMatchRankingFinalsPlayerDetail;
            }
            else
            {
                rqDataHash.Add("stage", (int)rankingType);
            }
            rqDataHash.Add("user_id", sender.uid);

            Utility.showLoadingIndicator(false, 0.5f);
            APIRequest.APICall(postUrl, NetworkHandler.HTTP_METHOD_GET, rqDataHash,
                (SimpleJSON.JSONNode responseJSONNode) =>
                {
                    sender.teams = new List<PlayerBattleTeam>();
                    var i = 0;
                    foreach (SimpleJSON.JSONNode team_node in responseJSONNode["team_detail"].AsArray)
                    {
                        sender.teams.Add(new PlayerBattleTeam(team_node));
                        // teamsAbility is written with the same index as teams, so it must have a
                        // slot for every team in the response.
                        sender.teamsAbility[i] = team_node["team_speed"].AsInt;
                        i++;
                    }

                    ShowPlayerDetailPopup(sender);
                    Utility.ForceHideHalfLoadingIndicator();
                }, Utility.hideHalfLoadingIndicator, 10f, false, false, false);
            return;
        }
        ShowPlayerDetailPopup(sender);
    }

    private void CheckPersonlRank(int myRank)
    {
        // && binds tighter than ||, so a rank of 0 or below is never shown, and a rank above 200
        // is hidden except in Preliminary. For example, 250 shows as "250" in Preliminary, but in
        // a later phase it shows NoRank and hides the mode button.
        if (myRank > 200 && rankingType != DeathMatchPhase.Preliminary || myRank <= 0)
        {
            myRankLabel.text = Localization.Get("DeathMatch_NoRank");
            switchModeButton.gameObject.SetActive(false);
        }
        else
        {
            myRankLabel.text = myRank.ToString();
            switchModeButton.gameObject.SetActive(true);
        }
    }

    private void ShowPlayerDetailPopup(DeathMatchPlayer playerData)
    {
        var deathMatchRecordDetailPopup = CommonMethod.ShowPopUpPage(Resources.Load("Prefabs/Pages UI/DeathMatch/DeathMatchRecordDetailPopup") as GameObject, false);
        if (deathMatchRecordDetailPopup.GetComponent<DeathMatchRecordDetailPopup>() != null)
        {
            var recordPage = deathMatchRecordDetailPopup.GetComponent<DeathMatchRecordDetailPopup>();
            // true makes the popup view-only, so it offers no challenge button.
            recordPage.SetupRecordDetail(playerData, true);
        }
    }
}
