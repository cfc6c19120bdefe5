/*
 * Shows one ranking row and reports taps with its player. The click handler is set once in Awake
 * and reads whatever player SetupPlayerData stored last, so taps before any data are ignored.
 */
using System;
using UnityEngine;

/// <summary>A row of the death match ranking: place, player, score; a tap shows the player's teams.</summary>
public class DeathMatchRankingCell : MonoBehaviour
{
	public UILabel rankLabel;
	public UILabel nameLabel;
	public UILabel scoreLabel;
	public UISprite titleSprite;

	public Action<DeathMatchPlayer> onClickCell;
	public DeathMatchRankingPlayer player;

	void Awake()
	{
		UIEventListener.Get(gameObject).onClick = go => { if (onClickCell != null && player != null) onClickCell(player); };
	}

	public void SetupPlayerData(DeathMatchRankingPlayer player)
	{
		this.player = player;
		name = "Rank_" + player.uid;
		// A positive status shows a localized top-place title instead of the numeric rank.
		rankLabel.text = player.status > 0 ? Localization.Get("Ranking_Top" + player.status) : player.rank.ToString();
		nameLabel.text = Localization.Get("PVPTower_" + player.serverPrefix) + " " + player.name;
		scoreLabel.text = player.score.ToString();
		Utility.GetDeathMatchTitle(player.uid, titleSprite);
	}
}
