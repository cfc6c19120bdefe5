using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The death match's team page: the player's three teams (pet serials; a pet in one team at most,
/// every team with a pet) to challenge an opponent with. The challenge fights it out on the server;
/// the page then goes back and shows the fight's record (with its replay). Each team's pets and the
/// player's pets show as icons: a tap on a team's label chooses it, on a pet of the player's puts it
/// into the chosen team, on a team's pet takes it out.
/// </summary>
public class DeathMatchTeamArrangementPage : PageControllerBase
{
	public const int TeamSize = 5;

	public UILabel opponentLabel;
	public UILabel[] teamLabels = new UILabel[0];
	public UIGrid[] teamGrids = new UIGrid[0];
	public UIGrid petGrid;
	public PetIconController_v2 petIconPrefab;
	public int chosenTeam;
	public GameObject recordDetailPrefab;

	public DeathMatchPlayer opponent;
	public List<List<string>> teams = new List<List<string>>();

	public override void pageSignature()
	{
		signature = PageSignature.DeathMatchTeamArrangementPage;
	}

	/// <summary>The opponent, and the last saved teams (else the player's pets dealt into the teams in turn).</summary>
	public void Setup(DeathMatchPlayer opponent)
	{
		this.opponent = opponent;
		chosenTeam = 0;
		opponentLabel.text = opponent.name;
		Dictionary<string, GameEngine_Pet.PetSerializedData_v2> owned = MainGameController.RunningGame.playerInfo.PetList;
		teams = DeathMatchManager.instance.myTeams.Select(t => t.Where(owned.ContainsKey).ToList()).ToList();
		if (teams.Count != DeathMatchPlayer.TeamCount || teams.Any(t => t.Count == 0))
		{
			teams = new List<List<string>>();
			for (int i = 0; i < DeathMatchPlayer.TeamCount; i++) teams.Add(new List<string>());
			int n = 0;
			foreach (string serial in owned.Keys)
			{
				if (teams[n % DeathMatchPlayer.TeamCount].Count < TeamSize) teams[n % DeathMatchPlayer.TeamCount].Add(serial);
				n++;
			}
		}
		ShowTeams();
	}

	public override void TitleBarBeforeIn()
	{
		Title = Localization.Get("DeathMatch_SetTeam");
		base.TitleBarBeforeIn();
	}

	/// <summary>Puts the pet into the team (taking it out of any other); false when the team is full.</summary>
	public bool AssignPet(int team, string serial)
	{
		if (teams[team].Contains(serial)) return true;
		if (teams[team].Count >= TeamSize) return false;
		foreach (List<string> t in teams) t.Remove(serial);
		teams[team].Add(serial);
		ShowTeams();
		return true;
	}

	public void RemovePet(int team, string serial)
	{
		teams[team].Remove(serial);
		ShowTeams();
	}

	/// <summary>A team's label: the team the player's pets go into.</summary>
	public void ChooseTeam(int team)
	{
		chosenTeam = team;
		ShowTeams();
	}

	void ShowTeams()
	{
		for (int i = 0; i < teamLabels.Length && i < teams.Count; i++)
			teamLabels[i].text = (i == chosenTeam ? "> " : "") + Localization.Format("DeathMatch_Team", i + 1) + ": "
				+ teams[i].Count + "/" + TeamSize;
		for (int i = 0; i < teamGrids.Length && i < teams.Count; i++)
		{
			int team = i;
			ShowPets(teamGrids[i], teams[i], serial => RemovePet(team, serial));
		}
		ShowPets(petGrid, MainGameController.RunningGame.playerInfo.PetList.Keys.ToList(), serial =>
		{
			if (!AssignPet(chosenTeam, serial)) PopupAlert.ShowAlertMessage(Localization.Get("team_full"), 2f, "ff0000");
		});
	}

	// The grid's icons, one a pet (its team's name on it), each tap handing its pet on; icons left over hide.
	void ShowPets(UIGrid grid, List<string> serials, System.Action<string> tapped)
	{
		Dictionary<string, GameEngine_Pet.PetSerializedData_v2> owned = MainGameController.RunningGame.playerInfo.PetList;
		for (int i = grid.transform.childCount; i < serials.Count; i++) Instantiate(petIconPrefab.gameObject, grid.transform);
		for (int i = 0; i < grid.transform.childCount; i++)
		{
			PetIconController_v2 icon = grid.transform.GetChild(i).GetComponent<PetIconController_v2>();
			icon.gameObject.SetActive(i < serials.Count);
			if (i >= serials.Count) continue;
			string serial = serials[i];
			int team = teams.FindIndex(t => t.Contains(serial));
			string label = team < 0 ? string.Empty : Localization.Format("DeathMatch_Team", team + 1);
			icon.setupIcon(owned[serial], x => tapped(serial), null, null, true, label);
		}
		grid.Reposition();
	}

	/// <summary>The challenge button: every team needs a pet; then the fight, back, and its record.</summary>
	public void OnChallengeClicked()
	{
		if (teams.Count != DeathMatchPlayer.TeamCount || teams.Any(t => t.Count == 0))
		{
			PopupAlert.ShowAlertMessage(Localization.Get("DeathMatch_TeamEmpty"), 2f, "ff0000");
			return;
		}
		DeathMatchManager.instance.Challenge(opponent, teams, record =>
		{
			pageManager.OnBackButtonTapped();
			GameObject prefab = recordDetailPrefab != null ? recordDetailPrefab : Resources.Load("Prefabs/Pages UI/DeathMatch/DeathMatchRecordDetailPopup") as GameObject;
			CommonMethod.ShowPopUpPage(prefab, false).GetComponent<DeathMatchRecordDetailPopup>().SetupRecordDetail(record);
		});
	}
}
