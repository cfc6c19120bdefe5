/// <summary>Something on a cell (x, y) for a number of rounds (negative: for good).</summary>
public class BlockHole
{
    public int x;
    public int y;
    public int rounds = -1;

    /// <summary>One round passed; true when it is spent.</summary>
    public bool Tick()
    {
        if (rounds < 0) return false;
        rounds--;
        return rounds <= 0;
    }
}
