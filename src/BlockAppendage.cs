using System.Collections.Generic;

/// <summary>What lies on the board's cells besides blocks: holes (cells blocks cannot fill) and rocks.</summary>
public class BlockAppendage
{
    public List<BlockHole> hole = new List<BlockHole>();
    public List<BlockHole> rocks = new List<BlockHole>();

    /// <summary>Whether a rock lies on the block's cell.</summary>
    public bool HasBlockRock(Block b)
    {
        if (b == null || b.posGrid == null) return false;
        foreach (var r in rocks)
            if (r.x == b.posGrid.x && r.y == b.posGrid.y) return true;
        return false;
    }

    /// <summary>A round passed: the timed holes and rocks count down and go when spent.</summary>
    public void NextRound()
    {
        hole.RemoveAll(h => h.Tick());
        rocks.RemoveAll(h => h.Tick());
    }
}
