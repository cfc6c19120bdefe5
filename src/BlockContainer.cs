using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The board of 7 columns by 5 rows: where each cell sits, the blocks in it (the battle's tiles),
/// what lies on the cells (appendage: holes, rocks), and making new blocks.
/// </summary>
public class BlockContainer
{
    public const float CellSize = 100f;
    readonly CoreGameSystem core;
    public BlockAppendage appendage = new BlockAppendage();

    public BlockContainer(CoreGameSystem core)
    {
        this.core = core;
    }

    public Block[,] blocks { get { return core._tiles; } }

    /// <summary>The local position of cell (col, row); row -1 is just above the board.</summary>
    public Vector3 GetPosition(int col, int row)
    {
        return new Vector3((col - 3) * CellSize, (2 - row) * CellSize, 0f);
    }

    /// <summary>Up to max colour blocks on the board (a column at a time); withLocked keeps locked ones.</summary>
    public List<Block> GetBasic(int max, bool withLocked)
    {
        var list = new List<Block>();
        for (int c = 0; c < ECoreGame.GAME_TILE_COLUMN; c++)
            for (int r = 0; r < ECoreGame.GAME_TILE_ROW; r++)
            {
                var b = blocks[c, r];
                if (b != null && b.isColor() && !b.isEnemyBlock() && (withLocked || b.blockLock == null) && list.Count < max)
                    list.Add(b);
            }
        return list;
    }

    /// <summary>A new block of type under the board's group (ice and death blocks are enemy blocks).</summary>
    public Block Create(BlockType type)
    {
        var go = new GameObject("Block " + (int)type);
        if (core.groupBlocks != null) go.transform.parent = core.groupBlocks.transform;
        var sprite = go.AddComponent<UISprite>();
        Block b;
        if (type == BlockType.DEATH_BLOCK) b = go.AddComponent<DeathBlock>();
        else if (type == BlockType.ICE_BLOCK) b = go.AddComponent<EnemyBlock>();
        else b = go.AddComponent<Block>();
        b._sprite = sprite;
        b.SetType(type);
        return b;
    }
}
