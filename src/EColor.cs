/// <summary>The text colours the game writes into labels (Converter.ColorString gives each its NGUI colour tag).</summary>
public enum EColor
{
	WHITE,
	LIGHT_RED,
}
