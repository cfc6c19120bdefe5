/// <summary>
/// The death match's phases in the season's order; the ranking page's tabs follow this order (tab
/// index = phase) and the server numbers them the same way ("phase", "stage"). None is before any.
/// </summary>
public enum DeathMatchPhase
{
	None = -1,
	Preliminary = 0,
	Trial = 1,
	Classic = 2,
	Finals = 3,
}
