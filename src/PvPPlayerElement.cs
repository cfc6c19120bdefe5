using UnityEngine;

/// <summary>An opponent slot of the arena: who, its level, score and rank, and its challenge button.</summary>
public class PvPPlayerElement : MonoBehaviour
{
	public delegate void EleClickedDelegate(PvPPlayerElement ele);
	public EleClickedDelegate OnPVPBattleBtnClicked;

	public UILabel m_NameLabel;
	public UILabel m_LevelLabel;
	public UILabel m_ScoreLabel;
	public RankIconModule m_RankIcon;
	public UIButton BtnChallenge;

	public PlayerData playerData;

	bool challengeOpen = true;

	/// <summary>The challenge button is open (not while the arena cools down).</summary>
	public bool canChallenge
	{
		get { return challengeOpen; }
		set
		{
			challengeOpen = value;
			BtnChallenge.isEnabled = value;
		}
	}

	void Awake()
	{
		UIEventListener.Get(BtnChallenge.gameObject).onClick = go => OnChallengeClicked();
	}

	public void SetupPvPData(PlayerData data)
	{
		playerData = data;
		m_NameLabel.text = data.PlayerName;
		m_LevelLabel.text = "Lv." + data.Level;
		m_ScoreLabel.text = Mathf.FloorToInt(data.PvPInfo.ELOScore).ToString();
		m_RankIcon.Rank = Converter.EloScoreToRank(data.PvPInfo.ELOScore);
	}

	public void OnChallengeClicked()
	{
		if (!challengeOpen || playerData == null) return;
		if (OnPVPBattleBtnClicked != null) OnPVPBattleBtnClicked(this);
	}
}
