/// <summary>The coins a battle drops.</summary>
public class UiDroppedCoins : UiDropped
{
}
