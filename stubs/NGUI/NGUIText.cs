// Stand-in for NGUI's NGUIText: the text alignment that labels and the game's message boxes take.
static public class NGUIText
{
	public enum Alignment
	{
		Automatic,
		Left,
		Center,
		Right,
		Justified,
	}
}
