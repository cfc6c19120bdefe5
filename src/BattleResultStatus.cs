/// <summary>A death match fight's outcome for a player: still to fight, won or lost (the server's "battle_status").</summary>
public enum BattleResultStatus
{
	Pending = 0,
	Win = 1,
	Lose = 2,
}
