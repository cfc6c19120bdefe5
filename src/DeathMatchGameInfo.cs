using System.Collections.Generic;
using GameEngine_Battle;
using SimpleJSON;

/// <summary>
/// A death match fight to play back: its battles (one a team: both teams, who won) and the two
/// players' profiles. PrepareNextBattle fills the battle object with the next battle; the battle
/// scene reads Current to play it.
/// </summary>
public class DeathMatchGameInfo
{
	/// <summary>The fight being played back (set by PrepareNextBattle).</summary>
	public static DeathMatchGameInfo Current;

	public PlayerData playerProfile;
	public PlayerData enemyProfile;
	public readonly List<DeathMatchRecord.Battle> battles = new List<DeathMatchRecord.Battle>();
	public int currentIndex = -1;

	/// <summary>Reads {battles: [{index, is_win, my_team, enemy_team, detail}]}.</summary>
	public DeathMatchGameInfo(JSONNode battleDetail)
	{
		if (battleDetail == null) return;
		foreach (JSONNode b in battleDetail["battles"].AsArray) battles.Add(new DeathMatchRecord.Battle(b));
	}

	public DeathMatchGameInfo(IEnumerable<DeathMatchRecord.Battle> list)
	{
		battles.AddRange(list);
	}

	public bool HasNextBattle { get { return currentIndex + 1 < battles.Count; } }

	public DeathMatchRecord.Battle CurrentBattle { get { return currentIndex >= 0 && currentIndex < battles.Count ? battles[currentIndex] : null; } }

	/// <summary>Moves to the next battle and sets it up on the battle object (false when none is left).</summary>
	public bool PrepareNextBattle(ref BattleObject battleObject)
	{
		Current = this;
		if (!HasNextBattle) return false;
		currentIndex++;
		DeathMatchRecord.Battle battle = battles[currentIndex];
		battleObject.Team = battle.myTeam;
		battleObject.BattleName = Localization.Format("DeathMatch_Battle", currentIndex + 1);
		battleObject.playerData = playerProfile;
		battleObject.Meta.OpponentData = enemyProfile;
		battleObject.Meta.IsReplay = true;
		battleObject.IsPVPBattle = true;
		if (enemyProfile != null)
		{
			enemyProfile.PetList.Clear();
			foreach (var pet in battle.enemyTeam.PetList) enemyProfile.PetList[pet.SerialId] = pet;
		}
		return true;
	}
}
