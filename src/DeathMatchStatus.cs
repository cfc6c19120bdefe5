/// <summary>Where the current phase is (the server's "status"), in the order they follow each other.</summary>
public enum DeathMatchStatus
{
	None = 0,
	Preparing = 1,
	Battling = 2,
	Battling_Group = 3,
	Settling = 4,
	Ended = 5,
}
