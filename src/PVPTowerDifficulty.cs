/// <summary>The tower's difficulty as the server numbers it ("difficulty", "eligible_difficulty").</summary>
public enum PVPTowerDifficulty
{
	Normal = 0,
	Hard = 1,
}
