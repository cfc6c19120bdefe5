/*
 * Fills the death match stage tab from the shared state that DeathMatchManager holds. Init asks
 * the manager to refresh, waits for pending API calls, and builds the view only if the refresh
 * callback ran. OnEnable rebuilds whenever info is already loaded. Setup picks the finals bracket
 * or the opponent list by phase, and it pools opponent cells so later calls reuse them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The death match page's stage tab: the phase, the player's rank, points and challenges left, and
/// the opponents to challenge (a tap shows the opponent's teams with the challenge); in the finals
/// the final 32's matches instead. Its buttons show the player's records and the season's rewards.
/// </summary>
public class DeathMatchBattlePage : MonoBehaviour
{
	public UILabel phaseLabel;
	public UILabel myRankLabel;
	public UILabel myScoreLabel;
	public UILabel challengeRemainLabel;
	public GameObject opponentContainer;
	public UIGrid opponentGrid;
	public DeathMatchPlayerCell opponentCellPrefab;
	public DeathMatchFinalsContainer finalsContainer;
	public GameObject recordPopupPrefab;
	public GameObject rewardPopupPrefab;

	/// <summary>
	/// Opponent cells created so far; Setup grows this pool but never shrinks it, and hides spare
	/// cells instead.
	/// </summary>
	public readonly List<DeathMatchPlayerCell> opponentCells = new List<DeathMatchPlayerCell>();

	/// <summary>Loads the info and shows it.</summary>
	public IEnumerator Init()
	{
		bool done = false;
		DeathMatchManager.instance.RefreshInfo(() => done = true);
		yield return APIRequester.WaitAPIFinish();
		// If the refresh callback never ran, done stays false and the labels keep their earlier
		// text.
		if (done) Setup();
	}

	void OnEnable()
	{
		if (DeathMatchManager.instance.info != null) Setup();
	}

	public void Setup()
	{
		DeathMatchManager dm = DeathMatchManager.instance;
		phaseLabel.text = Localization.Get("DeathMatch_Phase_" + dm.Phase) + " " + Localization.Get("DeathMatch_Status_" + dm.PhaseStatus);
		// A rank of 0 or below counts as unranked and shows the localized no-rank text.
		myRankLabel.text = dm.myRank > 0 ? dm.myRank.ToString() : Localization.Get("DeathMatch_NoRank");
		myScoreLabel.text = dm.myScore.ToString();
		challengeRemainLabel.text = dm.challengeRemain.ToString();

		bool finals = dm.Phase == DeathMatchPhase.Finals;
		opponentContainer.SetActive(!finals);
		finalsContainer.gameObject.SetActive(finals);
		// In the finals the opponent cells are left as they are and only the finals container is
		// filled.
		if (finals)
		{
			finalsContainer.Setup(dm.final32Records);
			return;
		}
		for (int i = 0; i < dm.opponents.Count; i++)
		{
			// Example: with 5 cells pooled and 7 opponents, indexes 5 and 6 create new cells; with
			// 3 opponents, the loop below hides cells 3 and 4.
			if (i >= opponentCells.Count)
			{
				DeathMatchPlayerCell cell = Instantiate(opponentCellPrefab, opponentGrid.transform) as DeathMatchPlayerCell;
				cell.onClickCell = OnOpponentClicked;
				opponentCells.Add(cell);
			}
			opponentCells[i].gameObject.SetActive(true);
			opponentCells[i].SetupPlayerData(dm.opponents[i], true);
		}
		for (int i = dm.opponents.Count; i < opponentCells.Count; i++) opponentCells[i].gameObject.SetActive(false);
		opponentGrid.Reposition();
	}

	void OnOpponentClicked(object player)
	{
		SoundManger.PlaySound(SoundManger.SoundEffectType.btn_nonFooter);
		DeathMatchManager.instance.ShowPlayerTeamDetail((DeathMatchPlayer)player, false);
	}

	public void OnRecordClicked()
	{
		SoundManger.PlaySound(SoundManger.SoundEffectType.btn_nonFooter);
		// Falls back to loading the prefab from Resources when none is assigned.
		GameObject prefab = recordPopupPrefab != null ? recordPopupPrefab : Resources.Load("Prefabs/Pages UI/DeathMatch/DeathMatchRecordPopup") as GameObject;
		DeathMatchRecordPopup popup = CommonMethod.ShowPopUpPage(prefab, true).GetComponent<DeathMatchRecordPopup>();
		popup.initPage();
		popup.SetupRecordList(DeathMatchManager.instance.records);
	}

	public void OnRewardClicked()
	{
		SoundManger.PlaySound(SoundManger.SoundEffectType.btn_nonFooter);
		GameObject prefab = rewardPopupPrefab != null ? rewardPopupPrefab : Resources.Load("Prefabs/Pages UI/DeathMatch/DeathMatchRewardPage") as GameObject;
		CommonMethod.ShowPopUpPage(prefab, true);
	}
}
