using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GameEngine_Pet;

/// <summary>
/// One team slot on screen: which team it is and its pets' and god's icons; its combat numbers. A tap
/// on a pet's place picks the team's pets in the summoned pets' list.
/// </summary>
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
        {
            PetIconList[i].setupIcon(team != null && i < team.PetList.Count ? team.PetList[i] : null, PetIconController_v2.Mode.Normal);
            UIEventListener.Get(PetIconList[i].gameObject).onClick = petPlaceClicked;
        }
        for (int i = 0; i < GodBannerList.Count && team != null && i < team.GodList.Count; i++)
            GodBannerList[i].importGodData(team.GodList[i], GodBannerController.DisplayMode.Normal, false);
    }

    // a pet's place: the summoned pets' list (one of its own, gone when it closes) starts from the team's pets;
    // the pets picked there become the team, which the team page saves (a tower team is not saved here)
    void petPlaceClicked(GameObject place)
    {
        if (Team == null) return;
        CharacterBackpackPage list = MainSceneController.Instance.GetSummonList(true).GetComponent<CharacterBackpackPage>();
        list.setupTeamSelectionMode(teamID, Team.PetList);
        list.confirmSelection = delegate(List<CharacterBaseInfo_v2> picked)
        {
            Team.PetList.Clear();
            foreach (CharacterBaseInfo_v2 pet in picked) Team.PetList.Add(pet.SerialPetData);
            TeamArrangementPage page = GetComponentInParent<TeamArrangementPage>(true);
            if (page != null && page.mode != TeamArrangementPage.TeamPageMode.PVP_Tower) page.SaveTeamPets();
        };
        MainGameController.RunningGame.pageManager.PushNewNavPageLayer(list);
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
