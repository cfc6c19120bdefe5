/// <summary>A burning hole.</summary>
public class HoleFlame : BlockHole
{
}
