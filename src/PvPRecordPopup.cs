using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

/// <summary>
/// The arena's battle records: the attacks and the defences (newest first), one row a battle.
/// Seeing them marks the defences seen (the "lastDefBattleTime" preference the arena's alert reads).
/// </summary>
public class PvPRecordPopup : PopupPageContainer
{
	public const string TimeFormat = "yyyy-MM-dd HH:mm:ss";

	public UIGrid attackGrid;
	public UIGrid defendGrid;
	public UILabel rowPrefab;
	public UILabel emptyLabel;

	public readonly List<PvPRecord> attackRecords = new List<PvPRecord>();
	public readonly List<PvPRecord> defendRecords = new List<PvPRecord>();

	public void initPage()
	{
		TitleLabel.text = Localization.Get("pvpRecord");
	}

	/// <summary>Reads {attack_records: [..], defend_records: [..]} (records without pvp_data are left out).</summary>
	public void SetupRecordData(JSONNode node)
	{
		Fill(node["attack_records"], attackRecords, attackGrid);
		Fill(node["defend_records"], defendRecords, defendGrid);
		emptyLabel.gameObject.SetActive(attackRecords.Count + defendRecords.Count == 0);
		if (defendRecords.Count > 0)
		{
			PvPRecord newest = defendRecords[0];
			foreach (PvPRecord r in defendRecords) if (r.BattleTime > newest.BattleTime) newest = r;
			PlayerPrefs.SetString("lastDefBattleTime", newest.BattleTime.ToString(TimeFormat));
			MainGameController.RunningGame.playerInfo.PvPInfo.lastDefBattleTime = newest.BattleTime;
		}
	}

	void Fill(JSONNode list, List<PvPRecord> into, UIGrid grid)
	{
		into.Clear();
		foreach (JSONNode n in list.AsArray)
		{
			if (n["pvp_data"] == null) continue;
			PvPRecord record = new PvPRecord(n);
			into.Add(record);
			UILabel row = Instantiate(rowPrefab, grid.transform) as UILabel;
			row.gameObject.SetActive(true);
			row.name = "Record" + into.Count;
			row.text = record.Describe();
		}
		into.Sort((a, b) => b.BattleTime.CompareTo(a.BattleTime));
		grid.Reposition();
	}
}
