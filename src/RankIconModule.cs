using UnityEngine;

/// <summary>Shows an arena rank: its badge sprite ("pvp_rank_D"...) and its letter.</summary>
public class RankIconModule : MonoBehaviour
{
	public UISprite m_RankSprite;
	public UILabel m_RankLabel;

	PvPData.ERank rank;

	public PvPData.ERank Rank
	{
		get { return rank; }
		set
		{
			rank = value;
			if (m_RankSprite != null) m_RankSprite.spriteName = "pvp_rank_" + value;
			if (m_RankLabel != null) m_RankLabel.text = value.ToString();
		}
	}
}
