using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A block of the board: its type (a colour, or a special block), its cell, whether the player may
/// select or edit it, a lock on it, and its drop into a cell (OnDropDown fires when it lands).
/// </summary>
public partial class Block : MonoBehaviour
{
    /// <summary>A cell of the board (column x from the left, row y from the top, 4 the bottom).</summary>
    public class GridPos
    {
        public int x;
        public int y;
        public GridPos(int x, int y) { this.x = x; this.y = y; }
    }

    public delegate void OnDropDownFinished();

    /// <summary>The level-2 special blocks a combo may turn a block into.</summary>
    public static readonly BlockType[] Lv2SpecialBlocks = { BlockType.MATCHED_2LINES, BlockType.MATCHED_THUNDER2, BlockType.MATCHED_BOMB2, BlockType.MATCHED_HEAL2 };

    public int _type;
    public GridPos posGrid;
    public UISprite _sprite;
    public UISprite EditingIndicator;
    public BlockLock blockLock;
    public OnDropDownFinished OnDropDown;
    public bool CanSelect = true;
    public bool CanEdit = true;
    public bool CanDestroy = true;
    protected bool _isTriggerring;
    bool animating;
    bool isEnabled = true;

    public BlockType Type { get { return (BlockType)_type; } }

    protected virtual void Start()
    {
        if (_sprite == null) _sprite = GetComponent<UISprite>();
        if (_sprite != null) _sprite.spriteName = "block_" + _type;
    }

    public void SetType(BlockType type)
    {
        _type = (int)type;
        if (_sprite != null) _sprite.spriteName = "block_" + _type;
    }

    /// <summary>Puts the block in cell (col, row) of the board's record.</summary>
    public void SetPosition(int col, int row)
    {
        if (posGrid == null) posGrid = new GridPos(col, row);
        posGrid.x = col;
        posGrid.y = row;
        gameObject.name = "Block_" + col + "_" + row;
    }

    /// <summary>Drops the block to height y (faster with a larger speed); OnDropDown fires when it lands.</summary>
    public void moveToY(float y, float speed)
    {
        Vector3 to = transform.localPosition;
        float distance = Mathf.Abs(to.y - y);
        to.y = y;
        if (distance <= 0f || speed <= 0f)
        {
            transform.localPosition = to;
            Landed();
            return;
        }
        animating = true;
        var tween = TweenPosition.Begin(gameObject, distance / (1000f * speed), to);
        tween.SetOnFinished(Landed);
    }

    void Landed()
    {
        animating = false;
        var done = OnDropDown;
        OnDropDown = null;
        if (done != null) done();
    }

    public bool isAnimation() { return animating; }

    /// <summary>Turns the block's touch on or off (off shows it dimmed).</summary>
    public void setEnabled(bool enabled, bool dim)
    {
        isEnabled = enabled;
        if (_sprite != null) _sprite.alpha = (!enabled && dim) ? 0.5f : 1f;
    }

    public bool IsEnabled { get { return isEnabled; } }

    public bool isRed() { return _type == (int)BlockType.COLOR_RED; }
    public bool isBlue() { return _type == (int)BlockType.COLOR_BLUE; }
    public bool isGreen() { return _type == (int)BlockType.COLOR_GREEN; }
    public bool isYellow() { return _type == (int)BlockType.COLOR_YELLOW; }
    public bool isColor() { return _type > 0 && _type < 200; }
    public bool isSpecialBlock() { return _type >= 200 && _type < 300; }
    public bool isLine() { return _type >= 201 && _type <= 203; }
    public bool isLine1() { return _type == 201; }
    public bool isLine2() { return _type == 202; }
    public bool isLine3() { return _type == 203; }
    public bool isThunder() { return _type >= 211 && _type <= 213; }
    public bool isThunder1() { return _type == 211; }
    public bool isThunder2() { return _type == 212; }
    public bool isThunder3() { return _type == 213; }
    public bool isBomb() { return _type >= 221 && _type <= 223; }
    public bool isBomb1() { return _type == 221; }
    public bool isBomb2() { return _type == 222; }
    public bool isBomb3() { return _type == 223; }
    public bool isHeal() { return _type >= 231 && _type <= 233; }
    public bool isHeal1() { return _type == 231; }
    public bool isHeal2() { return _type == 232; }
    public bool isHeal3() { return _type == 233; }
    public bool isDeath() { return _type == (int)BlockType.DEATH_BLOCK; }
    public bool isIce() { return _type == (int)BlockType.ICE_BLOCK; }
    public bool isEnemyBlock() { return this is EnemyBlock; }

    /// <summary>The localized name of a rune (skill block code).</summary>
    public static string GetRuneName(int rune)
    {
        return Localization.Get("rune_" + rune);
    }
}
