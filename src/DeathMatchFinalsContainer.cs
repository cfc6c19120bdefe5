using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The death match page's finals: the final 32's matches, one row a match (its players and who won);
/// a tap shows the match (DeathMatchRecordResultPopup) with its replay.
/// </summary>
public class DeathMatchFinalsContainer : MonoBehaviour
{
	public UIGrid matchGrid;
	public UILabel matchRowPrefab;
	public GameObject resultPopupPrefab;

	public readonly List<UILabel> rows = new List<UILabel>();

	public void Setup(List<DeathMatchFinal32Record> matches)
	{
		foreach (UILabel r in rows) Destroy(r.gameObject);
		rows.Clear();
		for (int i = 0; i < matches.Count; i++)
		{
			DeathMatchFinal32Record match = matches[i];
			UILabel row = Instantiate(matchRowPrefab, matchGrid.transform) as UILabel;
			row.gameObject.SetActive(true);
			row.name = "Match" + (i + 1);
			row.text = match.player.name + " vs " + match.opponent.name;
			UIEventListener.Get(row.gameObject).onClick = go => ShowMatch(match);
			rows.Add(row);
		}
		matchGrid.Reposition();
	}

	public void ShowMatch(DeathMatchFinal32Record match)
	{
		GameObject prefab = resultPopupPrefab != null ? resultPopupPrefab : Resources.Load("Prefabs/Pages UI/DeathMatch/DeathMatchRecordResultPopup") as GameObject;
		GameObject popup = CommonMethod.ShowPopUpPage(prefab, false);
		popup.GetComponent<DeathMatchRecordResultPopup>().Setup(match, Localization.Format("DeathMatch_Round", match.round));
	}

	/// <summary>Back from a replay: the matches again (the info may have moved on).</summary>
	public void WillBeBack()
	{
		Setup(DeathMatchManager.instance.final32Records);
	}
}
