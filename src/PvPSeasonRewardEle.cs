/*
 * Fills one reward row and reuses its reward icons across calls. A new icon is instantiated from
 * the prefab only when a row has more rewards than any earlier row had. Spare icons are hidden
 * rather than destroyed.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>A row of season rewards: the places (death match) or the rank (arena) and the rewards' icons.</summary>
public class PvPSeasonRewardEle : ListEleBase
{
	public UILabel m_RankLabel;
	public RankIconModule m_RankIcon;
	public UIGrid m_RewardGrid;
	public RewardIconController m_RewardIconPrefab;

	public DataSeasonReward Data { get; private set; }
	readonly List<RewardIconController> icons = new List<RewardIconController>();

	public void SetupCellData(DataSeasonReward data, bool isDeathMatch)
	{
		Data = data;
		m_RankLabel.gameObject.SetActive(isDeathMatch);
		m_RankIcon.gameObject.SetActive(!isDeathMatch);
		// Death match rows show the text label and arena rows show the rank icon; the other one is
		// hidden.
		if (isDeathMatch) m_RankLabel.text = data.RankText;
		else m_RankIcon.Rank = data.eloRank;
		for (int i = 0; i < data.rewards.Count; i++)
		{
			if (i >= icons.Count)
			{
				RewardIconController icon = Instantiate(m_RewardIconPrefab, m_RewardGrid.transform) as RewardIconController;
				icons.Add(icon);
			}
			icons[i].gameObject.SetActive(true);
			icons[i].SetupRewardData(data.rewards[i]);
		}
		for (int i = data.rewards.Count; i < icons.Count; i++) icons[i].gameObject.SetActive(false);
		// Runs after the activation changes so the grid lays out only the icons now shown.
		m_RewardGrid.Reposition();
	}
}
