/// <summary>
/// Edges a web view transition can use, with None 0 as the default.
/// </summary>
public enum UniWebViewTransitionEdge
{
    None,
    Top,
    Left,
    Bottom,
    Right
}
