/// <summary>How an enemy block goes away: when hit (Normal) or when it reaches the bottom row.</summary>
public enum DestructionType
{
    Normal,
    ReachBottom,
}
