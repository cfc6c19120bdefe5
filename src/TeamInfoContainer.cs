using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>One team slot on screen: which team it is and its pets' and god's icons; its combat numbers.</summary>
public class TeamInfoContainer : MonoBehaviour
{
    public int teamID;
    public List<PetIconController_v2> PetIconList = new List<PetIconController_v2>();
    public List<GodBannerController> GodBannerList = new List<GodBannerController>();

    public PlayerBattleTeam Team { get; private set; }

    /// <summary>Shows the team in the slot's icons.</summary>
    public void importTeam(int id, PlayerBattleTeam team)
    {
        teamID = id;
        Team = team;
        for (int i = 0; i < PetIconList.Count; i++)
            PetIconList[i].setupIcon(team != null && i < team.PetList.Count ? team.PetList[i] : null, PetIconController_v2.Mode.Normal);
        for (int i = 0; i < GodBannerList.Count && team != null && i < team.GodList.Count; i++)
            GodBannerList[i].importGodData(team.GodList[i], GodBannerController.DisplayMode.Normal, false);
    }

    /// <summary>Shows the team of that id (a coroutine, as the icons may load); the mode and the battle mate are kept for the icons' display.</summary>
    public IEnumerator importTeamInfo(int id, PlayerBattleTeam team, TeamArrangementPage.TeamPageMode mode, TeamateData teamate, bool first)
    {
        importTeam(id, team);
        yield return null;
    }

    public TeamCombatPower calculateTeamCombat()
    {
        return TeamCombatPower.Of(Team);
    }
}
