using UnityEngine;

/// <summary>
/// A finger on a block (NGUI's press, drag-over and release on the block's collider): the link game's engine
/// the block lies under takes the press, each block drawn over, and the release.
/// </summary>
public partial class Block
{
    GameSystem_LinkMatch LinkGame { get { return GetComponentInParent<GameSystem_LinkMatch>(); } }

    void OnPress(bool pressed)
    {
        GameSystem_LinkMatch game = LinkGame;
        if (game == null) return;
        if (pressed) game.OnPressBlock(this);
        else game.OnReleaseBlock();
    }

    void OnDragOver(GameObject dragged)
    {
        GameSystem_LinkMatch game = LinkGame;
        if (game != null) game.OnDragOverBlock(this);
    }
}
