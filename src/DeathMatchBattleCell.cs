using GameEngine_Battle;
using UnityEngine;

/// <summary>One battle of a death match fight: the team's number, its speed and pets, and (for a record) who won.</summary>
public class DeathMatchBattleCell : MonoBehaviour
{
	public UILabel indexLabel;
	public UILabel abilityLabel;
	public UILabel resultLabel;
	public UILabel petsLabel;

	public PlayerBattleTeam team;
	public DeathMatchRecord.Battle battle;

	/// <summary>A player's team (index from 0).</summary>
	public void SetupBattleDetail(int index, int teamAbility, PlayerBattleTeam team)
	{
		this.team = team;
		name = "Battle" + (index + 1);
		indexLabel.text = Localization.Format("DeathMatch_Team", index + 1);
		abilityLabel.text = teamAbility.ToString();
		resultLabel.text = string.Empty;
		petsLabel.text = team.PetList.Count.ToString();
	}

	/// <summary>A battle of a record: the player's team against the opponent's and who won.</summary>
	public void SetupBattleDetail(DeathMatchRecord.Battle battle)
	{
		this.battle = battle;
		team = battle.myTeam;
		name = "Battle" + (battle.index + 1);
		indexLabel.text = Localization.Format("DeathMatch_Team", battle.index + 1);
		abilityLabel.text = battle.teamAbility.ToString();
		resultLabel.text = battle.isWin ? "[AEFF00FF]WIN[-]" : "[FF2222FF]LOSE[-]";
		petsLabel.text = battle.myTeam.PetList.Count + " vs " + battle.enemyTeam.PetList.Count;
	}
}
