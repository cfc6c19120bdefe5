using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The team page's team slot: one of the player's teams shows at a time in CurrentTeamInfoContainer;
/// the previous and next buttons step through the teams given (and tell onTeamChanged the new team's
/// combat power). Teams changed by swapping pets between them are listed in swapedTeamList.
/// </summary>
public class TeamSelectionController : MonoBehaviour
{
	public TeamInfoContainer CurrentTeamInfoContainer;
	public UIButton btn_nextTeam;
	public UIButton btn_preTeam;

	/// <summary>Set while the page is on screen; first is set before the first import of a page entry.</summary>
	public bool onScreen;
	public bool first;
	/// <summary>Pets may be swapped between teams (tempDisableSwap stops it while the page goes).</summary>
	public bool couldSwap = true;
	public bool tempDisableSwap;
	public Action<TeamCombatPower> onTeamChanged;
	/// <summary>The indexes of the teams changed by swapping.</summary>
	public List<int> swapedTeamList = new List<int>();

	List<PlayerBattleTeam> teams = new List<PlayerBattleTeam>();
	int index;
	TeamArrangementPage.TeamPageMode mode;
	TeamateData teamate;
	bool canDrag = true;

	public bool IsSwaped { get { return swapedTeamList.Count > 0; } }
	/// <summary>The team shown: its id and its data.</summary>
	public int CurrentTeamID { get { return CurrentTeamInfoContainer.teamID; } }
	public PlayerBattleTeam currentTeamData { get { return CurrentTeamInfoContainer.Team; } }

	void Start()
	{
		if (btn_nextTeam != null) EventDelegate.Set(btn_nextTeam.onClick, () => StartCoroutine(step(1)));
		if (btn_preTeam != null) EventDelegate.Set(btn_preTeam.onClick, () => StartCoroutine(step(-1)));
	}

	/// <summary>Shows the teams (for the mode, with the battle mate's leader when there is one), starting at defaultTeamID.</summary>
	public IEnumerator importTeamData(List<PlayerBattleTeam> teams, int defaultTeamID, TeamArrangementPage.TeamPageMode mode, TeamateData teamate)
	{
		this.teams = teams ?? new List<PlayerBattleTeam>();
		this.mode = mode;
		this.teamate = teamate;
		swapedTeamList.Clear();
		index = defaultTeamID >= 0 && defaultTeamID < this.teams.Count ? defaultTeamID : 0;
		yield return StartCoroutine(show());
		first = false;
	}

	IEnumerator show()
	{
		if (teams.Count == 0) yield break;
		yield return StartCoroutine(CurrentTeamInfoContainer.importTeamInfo(index, teams[index], mode, teamate, first));
		// the buttons step only through the teams there are, and only in the normal modes
		bool many = teams.Count > 1 && mode != TeamArrangementPage.TeamPageMode.PVP_attack && mode != TeamArrangementPage.TeamPageMode.PVP_deff
			&& mode != TeamArrangementPage.TeamPageMode.Explore && mode != TeamArrangementPage.TeamPageMode.PVP_Tower;
		if (btn_nextTeam != null) btn_nextTeam.gameObject.SetActive(many);
		if (btn_preTeam != null) btn_preTeam.gameObject.SetActive(many);
		if (onTeamChanged != null) onTeamChanged(CurrentTeamInfoContainer.calculateTeamCombat());
	}

	// shows the next (or previous) of the normal teams (0-4)
	IEnumerator step(int by)
	{
		if (!canDrag || teams.Count < 2) yield break;
		int count = Math.Min(teams.Count, 5);
		index = ((index + by) % count + count) % count;
		yield return StartCoroutine(show());
	}

	/// <summary>The page came on screen.</summary>
	public void didAppear()
	{
		onScreen = true;
		tempDisableSwap = false;
	}

	/// <summary>The page goes.</summary>
	public void willDisappear()
	{
		onScreen = false;
	}

	/// <summary>Whether the player may step to other teams (off during a tutorial step).</summary>
	public void setCanDrap(bool can)
	{
		canDrag = can;
	}

	/// <summary>Records that the team of that index was changed by a swap.</summary>
	public void markSwaped(int teamIndex)
	{
		if (couldSwap && !tempDisableSwap && !swapedTeamList.Contains(teamIndex)) swapedTeamList.Add(teamIndex);
	}
}
