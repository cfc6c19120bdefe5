using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The link input of the battle: the player presses a block, drags over adjacent blocks of its
/// colour (dragging back onto the one before unlinks the last) and releases; three or more
/// linked blocks are destroyed, the pets of that colour take them for their attack, the board
/// refills, and when the round's moves are spent the pets attack. In auto battle the battle
/// makes the moves itself: a ready skill is cast, else a link is made.
/// </summary>
public class GameSystem_LinkMatch : CoreGameSystem
{
    public const int MinLink = 3;
    public List<Block> selectedBlocks = new List<Block>();

    /// <summary>Whether the player may link the block now.</summary>
    protected virtual bool CanLink(Block b)
    {
        return Linkable(b);
    }

    /// <summary>Whether the block can be linked on the board as it is (whoever's move it is).</summary>
    protected bool Linkable(Block b)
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
        if (SkillReady(pet)) PetSkillcast(pet);
    }

    /// <summary>
    /// A tap on the god's ball when it is full casts the god's skill (godPetSkillPlay), between moves: its cut scene
    /// plays (the skip button skips it) unless the battle setting skips it.
    /// </summary>
    public override void OnGodBallTapped()
    {
        if (_godPet == null || !godball.PrimarySkillActive || !canCastGodSkill || _gameEnd || _gameState != GameState.GAME_PLAYING || playingSkill) return;
        godSkill = _godPet;
        godCutScene = true;
        ui.btnSkipAni.gameObject.SetActive(true);
        godPetSkillPlay(_godPet);
    }

    /// <summary>Whether the pet's active skill is ready: in battle, cooled down, not silenced.</summary>
    bool SkillReady(Pet pet)
    {
        return pet.InBattle() && pet.runtimeSkill.HasSkill && pet.runtimeSkill.skill.Type != GameEngine_Pet.Skill.SkillType.Passive
            && pet.GetSkillCD() <= 0 && !pet.negative.Silenced;
    }

    /// <summary>Three linked blocks that can be linked, of a colour a pet in battle takes when the board has them; null when none.</summary>
    public List<Block> FindLink()
    {
        List<Block> any = null;
        foreach (var a in _tiles)
            foreach (var b in Near(a))
                foreach (var c in Near(b))
                    if (c != a && b._type == a._type && c._type == a._type)
                    {
                        var link = new List<Block> { a, b, c };
                        if (GetPlayerTeam(true).Exists(p => p.InBattle() && GameEngine_Pet.Skill.BuffExtraAccept.Takes(p, (BlockType)a._type))) return link;
                        if (any == null) any = link;
                    }
        return any;
    }

    /// <summary>The blocks around b that can be linked to it (none when b itself can't be linked).</summary>
    IEnumerable<Block> Near(Block b)
    {
        if (!Linkable(b)) yield break;
        for (int x = b.posGrid.x - 1; x <= b.posGrid.x + 1; x++)
            for (int y = b.posGrid.y - 1; y <= b.posGrid.y + 1; y++)
                if (x >= 0 && y >= 0 && x < ECoreGame.GAME_TILE_COLUMN && y < ECoreGame.GAME_TILE_ROW && Linkable(_tiles[x, y]) && _tiles[x, y] != b)
                    yield return _tiles[x, y];
    }

    public override void Update()
    {
        base.Update();
        if (isAutoBattleMode) AutoMove();
    }

    /// <summary>
    /// Auto battle, in the player's move: a pet whose skill is ready casts it, else the battle links blocks, as a
    /// finger's tap and link would (in a co-op battle they go to the room).
    /// </summary>
    void AutoMove()
    {
        if (_gameEnd || _gameState != GameState.GAME_PLAYING || refillingBlocks || playingSkill || coAttack != null || MoveGetRemain() <= 0) return;
        var link = FindLink();
        if (link == null || !CanLink(link[0])) return;
        foreach (var pet in GetPlayerTeam(true))
            if (SkillReady(pet))
            {
                onPetClicked(pet);
                if (playingSkill || !CanLink(link[0])) return;
            }
        selectedBlocks = link;
        OnReleaseBlock();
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
