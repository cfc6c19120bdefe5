using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The link input of the battle: the player presses a block, drags over adjacent blocks of its
/// colour (dragging back onto the one before unlinks the last) and releases; three or more
/// linked blocks are destroyed, the pets of that colour take them for their attack, the board
/// refills, and when the round's moves are spent the pets attack.
/// </summary>
public class GameSystem_LinkMatch : CoreGameSystem
{
    public const int MinLink = 3;
    public List<Block> selectedBlocks = new List<Block>();

    protected virtual bool CanLink(Block b)
    {
        return b != null && _gameState == GameState.GAME_PLAYING && !refillingBlocks && !_gameEnd && b.CanSelect && b.isColor()
            && b.blockLock == null && (Mode == null || Mode.BlockAvailable(b));
    }

    public void OnPressBlock(Block b)
    {
        selectedBlocks.Clear();
        if (CanLink(b)) selectedBlocks.Add(b);
    }

    public void OnDragOverBlock(Block b)
    {
        if (selectedBlocks.Count == 0 || b == null) return;
        if (selectedBlocks.Count >= 2 && selectedBlocks[selectedBlocks.Count - 2] == b)
        {
            selectedBlocks.RemoveAt(selectedBlocks.Count - 1);
            return;
        }
        Block last = selectedBlocks[selectedBlocks.Count - 1];
        if (selectedBlocks.Contains(b) || !CanLink(b) || b._type != last._type) return;
        if (Mathf.Abs(b.posGrid.x - last.posGrid.x) > 1 || Mathf.Abs(b.posGrid.y - last.posGrid.y) > 1) return;
        selectedBlocks.Add(b);
    }

    public virtual void OnReleaseBlock()
    {
        DestroySelectedBlocks();
    }

    /// <summary>Destroys the linked blocks when there are enough (else drops the link).</summary>
    public void DestroySelectedBlocks()
    {
        var list = new List<Block>(selectedBlocks);
        selectedBlocks.Clear();
        if (list.Count < MinLink || _gameState != GameState.GAME_PLAYING) return;

        // the first move ends the battle's (or the wave's) entry: from now on rounds end and cooldowns tick
        if (Mode != null) Mode.justBattleIn = false;
        var type = (BlockType)list[0]._type;
        foreach (var b in list)
        {
            _tiles[b.posGrid.x, b.posGrid.y] = null;
            b.transform.parent = null;
            Destroy(b.gameObject);
        }
        foreach (var pet in GetPlayerTeam())
            if (pet.InBattle() && GameEngine_Pet.Skill.BuffExtraAccept.Takes(pet, type))
            {
                pet.DestroyedRune = pet.DestroyedRune + list.Count;
                for (int i = 0; i < list.Count; i++) pet.runeList.Add(type);
                pet.CurrentNormalAttack = calculateCurrentTurnNormalDamage(pet);
            }
        if (modeLinkGame != null) modeLinkGame.AddCombo();
        if (Mode != null) Mode.AfterBlocksDestroy();
        MoveSetRemain(MoveGetRemain() - 1);
        changeGameState(GameState.GAME_WORKING);
        FillBlocks(true);
    }

    /// <summary>A tap on a player's pet whose skill is ready (cooled down, not silenced) casts it, between moves.</summary>
    public override void onPetClicked(Pet pet)
    {
        if (pet == null || pet.IsEnemy || pet.IsGod || _gameEnd || _gameState != GameState.GAME_PLAYING || playingSkill) return;
        if (!pet.InBattle() || !pet.runtimeSkill.HasSkill || pet.GetSkillCD() > 0 || pet.negative.Silenced) return;
        PetSkillcast(pet);
    }

    /// <summary>The board has refilled: the move ends; with no moves left the pets attack.</summary>
    protected override void onBlockDropDownFinished()
    {
        // the refill has landed: its coroutine may end
        _lastDropDownBlock = null;
        if (_gameState == GameState.GAME_WORKING) changeGameState(GameState.GAME_PLAYING);
        if (MoveGetRemain() <= 0 && coAttack == null && !_gameEnd)
            coAttack = StartCoroutine(AttackFlow());
        else
            moveEnd();
    }
}
