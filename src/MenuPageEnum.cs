/// <summary>The bottom tabs of the main scene (and Unknown for a page no tab opened).</summary>
public enum MenuPageEnum
{
	Unknown,
	Main,
	Team,
	Summon,
	Shop,
	Guild,
	Friend,
}
