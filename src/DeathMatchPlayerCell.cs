using System;
using UnityEngine;

/// <summary>
/// A death match player's row: a record of the player's fights (the opponent, WIN/LOSE and points)
/// or a player (an opponent to challenge, a finalist), with its result mark; a tap hands its data on.
/// </summary>
public class DeathMatchPlayerCell : MonoBehaviour
{
	public UILabel nameLabel;
	public UILabel rankLabel;
	public UILabel resultLabel;
	public UISprite titleSprite;
	public GameObject resultMask;

	public Action<object> onClickCell;
	public object data;

	void Awake()
	{
		if (resultMask.GetComponentInChildren<BoxCollider>() == null) resultMask.AddComponent<BoxCollider>();
		UIEventListener.Get(gameObject).onClick = go => { if (onClickCell != null) onClickCell(data); };
	}

	public void SetupPlayerData(DeathMatchRecord record)
	{
		data = record;
		ShowPlayer(record.player);
		string score = record.addScore <= 0 ? string.Empty : " +" + record.addScore;
		resultLabel.text = record.isWin ? "[AEFF00FF]WIN" + score + "[-]" : "[FF2222FF]LOSE[-]";
		resultMask.SetActive(false);
	}

	/// <summary>A player; showResult marks it won or lost (a pending fight shows no mark).</summary>
	public void SetupPlayerData(DeathMatchPlayer player, bool showResult)
	{
		data = player;
		ShowPlayer(player);
		resultLabel.text = !showResult || player.battleStauts == BattleResultStatus.Pending ? string.Empty
			: (player.battleStauts == BattleResultStatus.Win ? "[AEFF00FF]WIN[-]" : "[FF2222FF]LOSE[-]");
		resultMask.SetActive(showResult && player.battleStauts == BattleResultStatus.Lose);
	}

	void ShowPlayer(DeathMatchPlayer player)
	{
		name = "Player_" + player.uid;
		nameLabel.text = Localization.Get("PVPTower_" + player.serverPrefix) + " " + player.name;
		rankLabel.text = player.rank.ToString();
		Utility.GetDeathMatchTitle(player.uid, titleSprite);
	}
}
