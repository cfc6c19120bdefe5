/// <summary>
/// Web view orientations: Portrait 0 and LandScape 1.
/// </summary>
public enum UniWebViewOrientation
{
    Portrait,
    LandScape
}
