/// <summary>Where an expedition is: running, its time over (rewards to claim), or claimed.</summary>
public enum ExpeditionStatus
{
	NONE,
	PROCESSING,
	COMPLETE,
	FINISHED,
}
