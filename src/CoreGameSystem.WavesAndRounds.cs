/*
 * Refills the match board and drives the wave and round flow of a battle. Update runs each frame
 * and, while the game is working, updateWorking starts the NextWave coroutine once no wave has
 * begun or every enemy is dead. NextWave clears the old wave, loads the next one and plays its
 * entry transitions before OnFinishedWorking. updateEmptyFill moves the blocks of the 7-by-5
 * _tiles grid down toward row 4, then spawns new blocks one row pass at a time. When they settle,
 * it either refills again or calls onBlockDropDownFinished. nextRound advances the round and
 * resets pets, moves and buffs in a fixed order, sharing _gameState, coNextWave and coRefillBlocks
 * with the other methods.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using UnityEngine;
using SimpleJSON;
using GameEngine_Pet.Skill;

public partial class CoreGameSystem : MonoBehaviour
{
    protected virtual IEnumerator updateEmptyFill(bool willEndMove = true)
    {
        // refillingBlocks stays true for the whole coroutine and is cleared at its end, or just
        // before a restart through FillBlocks.
        refillingBlocks = true;
        refillTime =  Time.time;

		yield return new WaitForSeconds(0.07f);

        // One WaitForSeconds is reused for every pause between row passes and for the settle
        // polling at the end, so each pause lasts Config.Data.dropInterval.
        var wait = new WaitForSeconds(Config.Data.dropInterval);
        // The fall speed is read once, so every block in this refill falls at the speed chosen for
        // the combo count at its start.
        float dropSpeed = drowDownSpeedMultiple();
        Block blk = null;

        ReassignTiles(); // re-assign

        // Starts the block's fall to the screen position of (c, r) and updates its grid
        // coordinates and the _tiles entry straight away, before the animation ends, so later
        // scans already see the block in its target cell.
        Action<Block, int, int> drop = (Block b, int c, int r) =>
        {
            b.moveToY(blocks.GetPosition(c, r).y, dropSpeed);
			b.SetPosition(c, r);
            _tiles[c, r] = b;
        };

        // Compaction pass: in each of the 7 columns, row 4 is the lowest cell. Scanning upward,
        // empty tracks the lowest free cell. For example, with blocks only at rows 4 and 2, row 4
        // leaves empty at 3, then the block at row 2 drops to 3 and empty becomes 2.
        for (int col = 0; col < 7; col++)
        {
            int empty = 4;
            for (int row = 4; row >= 0; row--)
            {
                blk = _tiles[col, row];
                if(blk != null)
                {
					// A block below every free cell found so far stays put, and the next free
					// candidate becomes the row just above it.
					if(row < empty)
                    {
                        drop(blk, col, empty);
						_tiles[col, row] = null;
                        empty--;
                    }
                    else
                        empty = row - 1;
                }
            }
        }

        _lastDropDownBlock = null;
        // The very first fill of the battle never offers a heal block, because firstDrop is only
        // true until this line runs once.
        bool couldDropHeal = !firstDrop;
        firstDrop = false;
        hpStatusCheck();

        //apend new item
        bool fillRow = false;
        // Spawn pass: each outer pass goes over all columns and fills at most one cell per column,
        // the lowest free one. For example, a column with rows 0 to 2 free after compaction gets
        // row 2 on the first pass, row 1 on the second and row 0 on the third; later passes find
        // no free cell.
        for (int row = 4; row >= 0; row--)
        {
            fillRow = false;
            for (int col = 0; col < 7; col++)
            {
                // Searches upward from row for the first null cell. If it stops at row 0 and that
                // cell is occupied, the column is already full and nothing is spawned.
                int empty = row;
                while (empty > 0 &&  _tiles[col, empty] != null)
                    empty--;
                if (_tiles[col, empty] == null) 
                { 

                    blk = null;

                    #region tutorial normal
                    // In the tutorial, the guide scripts the drop order. The four colour types are
                    // shifted down by one before reaching pushNewItem, while any other type keeps
                    // its enum value.
                    if (isGuide)
                    {
                        BlockType type =  modeTutorialGuide.NextDrop();
                        if (BlockType.NONE != type)
                        {
                            int t = (int)type;
                            if (type == BlockType.COLOR_RED || type == BlockType.COLOR_BLUE || type == BlockType.COLOR_GREEN || type == BlockType.COLOR_YELLOW)
                                t--;
                            blk = pushNewItem(t, col, true);
                        }
                    }
                    #endregion //normal block


                    #region powerfull block
                    // When the guide gave no block or this is not a tutorial, the balancer chooses
                    // between the heal block and a basic block.
                    if (blk == null)
                    {
                        // heal
                        if (couldDropHeal && blockBalancer.ShouldHeal())
                        {
                            blockBalancer.dropHeal++;
                            // Spawns the heal block; dropHeal counts how many have dropped so far,
                            // for the balancer's later decisions.
                            blk = pushNewItem(231, col, true);
                            totalSpecial++;
                        }
                        // basic blocks
                        else
                        {
                            // Gathers the BuffDropBlocks buffs of every pet that is in battle,
                            // across the whole team list, so that NextBase can bias which basic
                            // block comes next.
                            List<GameEngine_Pet.Skill.BuffDropBlocks> allBuffList = new List<GameEngine_Pet.Skill.BuffDropBlocks>();

                            var petList = GetTeam(true, true, true);
                            foreach (var pet in petList)
                                if (pet != null && pet.InBattle())
                                    allBuffList.AddRange(pet.GetAllBuffs<GameEngine_Pet.Skill.BuffDropBlocks>());

                            int item = blockBalancer.NextBase(allBuffList);
                            blk = pushNewItem(item, col, true);
                            totalBasic++;
                        }
                    }
                    #endregion

                    // The last block spawned is remembered so the settle check can wait on its
                    // drop animation, which is the last one to start.
                    if (blk != null)
                    {
                        _lastDropDownBlock = blk;
                        fillRow = true;
                        drop(blk, col, empty);
                    }
                }
            }
            // Pauses only after a pass that spawned something, so rows cascade in one after
            // another and full passes cost no time.
            if (fillRow)
                yield return wait;
        }

        // after blocks create and all block settled
        if (willEndMove)
        {
            // Runs once blocks have settled: enemy blocks in row 4 whose DestructionType is
            // ReachBottom are destroyed. If any were destroyed, the refill restarts through
            // FillBlocks so that their cells are filled; otherwise the drop-down finished hook
            // runs.
            Block.OnDropDownFinished handleLastBlockSettle = () =>
            {
                bool needRefill = false;
                for(int col = 0; col < 7; col++)
                {
                    var lastRowBlock = _tiles[col, 4];
                    if (lastRowBlock != null && lastRowBlock is EnemyBlock)
                    {
                        EnemyBlock eb = lastRowBlock as EnemyBlock;
                        if (eb.DestructionType == DestructionType.ReachBottom)
                        {
                            eb.DestroyThisBlock();
                            needRefill = true;
                        }
                    }
                }
                if(needRefill)
                {
                    // The running refill is stopped and its flags cleared before FillBlocks(true)
                    // starts a new one.
                    refillingBlocks = false;
                    StopCoroutine(coRefillBlocks);
                    coRefillBlocks = null;
                    FillBlocks(true);
                }
                else
                    onBlockDropDownFinished();

            };

            
            // If the last block is still animating, the handler is deferred to its OnDropDown
            // callback; otherwise, including when no block was spawned, it runs at once.
            if (_lastDropDownBlock != null && _lastDropDownBlock.isAnimation())
                _lastDropDownBlock.OnDropDown = handleLastBlockSettle;
            else
                handleLastBlockSettle();
            // Polls every dropInterval until _lastDropDownBlock is null, so the state changes
            // below wait for the settle handling. If nothing was spawned, the field is already
            // null and this loop is skipped.
            while(_lastDropDownBlock != null) 
                yield return wait;
        }
        // The first refill of a battle moves the state from GAME_ENTRY to GAME_WORK, which
        // updateWorking reacts to on the next frame.
        if (_gameState == GameState.GAME_ENTRY)
            changeGameState(GameState.GAME_WORK);
        refillingBlocks = false;
        coRefillBlocks = null;
        CheckNoMoreMove(false);
        displayAvailableBlocks();
    }

    /// <summary>
    /// Chooses the drop speed from the current combo: below 2 uses level 1, 2 to 4 uses level 2,
    /// and 5 or more uses level 3. For example, a combo of 3 gives Config.Data.comboSpeedLv2.
    /// </summary>
    protected virtual float drowDownSpeedMultiple()
    {
        int currentComboCount = (int)Mode.combo;
        if (currentComboCount < 2)
            return Config.Data.comboSpeedLv1;
        if (currentComboCount < 5)
            return Config.Data.comboSpeedLv2;
        return Config.Data.comboSpeedLv3;
    }

    /// <summary>
    /// Empty in this class; it is called after refills, waves and rounds to refresh which blocks
    /// can be played.
    /// </summary>
    protected internal virtual void displayAvailableBlocks()
    {

    }

    /// <summary>
    /// Returns false here; it has no effect unless overridden.
    /// </summary>
    protected virtual bool comboDestroy()
    {
        return false;
    }

    /// <summary>
    /// Acts only in GAME_WORK while no NextWave coroutine is running, so a wave change is never
    /// started twice. Wave 0 or below means the battle has not begun a wave yet.
    /// </summary>
    protected virtual void updateWorking()
    {
        if(_gameState == GameState.GAME_WORK && coNextWave == null)
        {
            if (Mode.wave <= 0 || isAllEnemyDead())
            {
                coNextWave = StartCoroutine(NextWave());
            }
            else if (!IsCoopBattle)
            {
                // Enemies remain, so play resumes. In co-op the state is left unchanged at this
                // point.
                changeGameState(GameState.GAME_PLAYING);
            }
        }
    }

    /// <summary>
    /// Advances to the next wave. From wave 2 on, it first removes the previous wave's enemies,
    /// waits out a loss or clears the game, and unloads unused assets. It then loads and shows the
    /// new wave. coNextWave is reset to null at the normal end, which lets updateWorking start
    /// another wave later.
    /// </summary>
    protected virtual IEnumerator NextWave()
    {
        int wave = Mode.wave;
        // Runs before Mode.NextWave and the combo reset below, so it still sees the combo of the
        // wave that is ending.
        GenItemByCombo();
        
        Mode.NextWave();
        wave = Mode.wave;
        MoveReset(false);
        Mode.ComboReset();
        targetedPets.Clear();
        if (wave > 1)
        {

            // Pet ids of both sides are recorded before the enemies are removed, so the asset
            // unloading further down can tell which enemy pets are also used by the player.
            List<string> plyPets = new List<string>();
            List<string> enyPets = new List<string>();
            foreach (var pet in _playerPets)
            {
                if (pet != null && pet.PetData != null)
                    plyPets.Add(pet.PetData.pet_id);
            }
            foreach (var pet in _enemyPets)
            {
                if (pet != null && pet.PetData != null)
                    enyPets.Add(pet.PetData.pet_id);
            }
            // Outside PVP, every enemy still alive is removed: hidden ones by destroying their
            // parent object, visible ones through their death routine.
            if (!IsPVP)
            {
                foreach (var pet in GetEnemyTeam(false))
                {
                    if (pet != null && pet.IsAlive())
                    {
                        if (pet.IsHidden)
                        {
                            Destroy(pet.transform.parent.gameObject);
                        }
                        else
                        {
                            pet.ImDead();
                        }
                    }
                }
            }
            // On a loss, waits for the game-end sequence to start and then to finish, which are
            // two separate null-yield loops, and then another 1.5 seconds before going on.
            if (CheckLose())
            {
                while (!_gameEnd)
                {
                    yield return null;
                }
                while(_gameEnd)
                {
                    yield return null;
                }
                yield return new WaitForSeconds(1.5f);
            }
            // When the last wave has been cleared, control passes to GameClear and this coroutine
            // ends without loading a new wave.
            if (Mode.IsAllWaveClear())
            {
                yield return StartCoroutine(GameClear());
                yield break;
            }

            var s01 = new WaitForSeconds(0.1f);
            bool waitAllDestory = true;
            // Checks every 0.1 seconds until every entry of _enemyPets is null, meaning all
            // removed enemies have been destroyed. It always waits at least one 0.1-second step.
            while (waitAllDestory)
            {
                yield return s01;
                waitAllDestory = false;
                for(int i = 0; i < _enemyPets.Count; i++)
                    waitAllDestory |= _enemyPets[i] != null;
            }

            
            #region kill enemy petSprite load in play resource
            foreach (string enyPetID in enyPets)
            {
                // Unloads an enemy pet's assets only when no player pet shares its id and no PVP
                // result is being generated.
                if (!plyPets.Contains(enyPetID) && !IsGenPVPResult)
                {
                    AssetsManager.UnloadPet(enyPetID);
                }
            }
            #endregion kill enemy petSprite load in play resource
            yield return StartCoroutine(WaitNormalFPS());
            // In a co-op battle that has not switched to single play, waits from wave 2 on until
            // the state returns to GAME_WORK before going on.
            if (IsCoopBattle && !switchToSingle )
                if (Mode.wave > 1)
                    while (_gameState != GameState.GAME_WORK)
                        yield return null;
        }

        // Clears the first-move and first-round flags of this system's StatusLimit buffs, except
        // glyph effects, so they no longer count as being in their first move or round.
        foreach (var b in this.GetAllBuffs<StatusLimit>().Where(x => !x.isGlyphEffect))
        {
            b.FirstMove = false;
            b.FirstRound = false;
        }
        changeGameState(GameState.GAME_WORKING);
        displayAvailableBlocks();
        checkAllEnemyDead = false;
        // Quick PVP skips the background transition and labels and finishes the working step
        // straight away.
        if (m_IsQuickPVPMode)
        {
            OnFinishedWorking();
        }
        else if (!m_IsQuickPVPMode && _top_field.transform.Find("BattleBackground") != null)
        {
            // With no waves left to create, the game is cleared here instead.
            if (_waves.Count <= 0)
            {
                StartCoroutine(GameClear());
                yield break;
            }

            //only in normal battle mode will create enemy by waves.
            if (!IsPVPBattle)
            {
                //formatPets
                yield return StartCoroutine(createEnemyPets());
            }
            //check if all enemy dead
            if (isAllEnemyDead())
            {
                // If the new wave starts with every enemy already dead, a nested NextWave runs at
                // once and this call ends after it.
                yield return StartCoroutine(NextWave());
                yield break;
            }


            _top_field.GetComponent<Field>().transitionOn(true);

            // Once the battle has already had its entry, player pets play their walking animation
            // while the background transitions.
            if (alreadyEntry)
            {
                foreach (var pet in _playerPets)
                {
                    if (pet.SkeletonAnim != null)
                    {
                        pet.WalkingPlay(false);
                    }
                }
            }
            // Not awaited: the transition timer runs on its own and calls OnFinishedWorking later,
            // while this coroutine goes on to the labels and enemy entry.
            StartCoroutine(onBackgroundTransitionFinished());
        }
        if (!m_IsQuickPVPMode)
        {
            // show wave Label
            if (_isBossWave)
            {
                _stageLabel.text = "BOSS WAVE!!!";
                SoundManger.StopBackgroundMusic();
                SoundManger.PlaySound(SoundManger.SoundEffectType.battle_boss_wave);
                StartCoroutine(Mode.BossBGM());
                _stageLabel.color = Color.red;
            }
            else
            {
                _stageLabel.text = "WAVE " + Mode.WaveString;
                _stageLabel.color = Color.yellow;
            }
            _stageLabel.gameObject.GetComponent<Animator>().Play("StageLabel");
        }
        // Each living player pet starts the wave with its attack data and its icon's attack charge
        // cleared.
        foreach (var pet in GetPlayerTeam(true))
        {
            resetPetDmgContainer(pet);
            SetPlayerAttackCharge(pet.PetData.SerialId, 0);
        }
        
        // Enemy entry: bosses are parked off to the side at x 1000 while the others play their
        // entry. The enemy holder starts 400 units to the right and tweens back to its origin over
        // 0.85 seconds after a 2-second delay.
        if (Config.battlePetMoveIn && !IsPVPBattle)
        {
            foreach (var ammo in _enemyPets)
            {
                if (ammo != null && !ammo.IsHidden)
                {
                    if (ammo.PetData.IsBoss)
                    {
                        ammo.transform.parent.localPosition = new Vector3(1000, 0, 0);
                    }
                    else
                        ammo.EntryPlay();
                }
            }
            _PetHoldEnemys.transform.localPosition = new Vector3(400, 0f);
            TweenPosition tweenEny = TweenPosition.Begin(_PetHoldEnemys, 0.85f, Vector3.zero);
            tweenEny.delay = 2f;
            // When the tween ends, the background transition is turned off and bosses are moved
            // into place to play their entry. isBossEntry is set if any boss was found, which
            // BossEntryFinished checks later.
            tweenEny.SetOnFinished(() =>
            {
                _top_field.GetComponent<Field>().transitionOn(false);

                _onFinishedBlocksDropDown = true;
                if (IsCoopBattle && !_isBossWave && Mode.wave > 1)
                {
                    Coop_ChangeWaveFinish();
                }
                isBossEntry = false;
                foreach (var pet in _enemyPets)
                {
                    if (pet != null && !pet.IsHidden && pet.PetData.IsBoss)
                    {
                        pet.transform.parent.localPosition = Vector3.zero; 
                        pet.EntryPlay(); 
                        isBossEntry = true;
                    }
                }
                // With no boss entering and the last wave reached, the pre-boss story is shown
                // here after closing the detail popup and the skill alert. Otherwise
                // BossEntryFinished shows it once the boss entry ends.
                if (!isBossEntry && Mode.wave >= _waves.Count && preBossStory != null )
                {
                    if (_petBattleDetailPopup != null)
                        Destroy(_petBattleDetailPopup.gameObject);
                    if(_skillAlert != null)
                        _skillAlert.OnClick_Cancel();
                    ui.Story.Show(preBossStory, true, null);
                }
                Destroy(tweenEny);
            });
        }
        coNextWave = null;
    }
    /// <summary>
    /// Waits 3 seconds outside PVP battles and 1 second in them, then turns the transition off. If
    /// the game is paused at that moment, it waits one extra 0.2 seconds, but not until the game
    /// resumes, before calling OnFinishedWorking.
    /// </summary>
    private IEnumerator onBackgroundTransitionFinished()
    {
        float sec = !IsPVPBattle ? 3f : 1f;
        yield return new WaitForSeconds(sec);
        _top_field.GetComponent<Field>().transitionOn(false);
        if (_gameState == GameState.GAME_PAUSED)
        {
            yield return new WaitForSeconds(0.2f);
        }
        OnFinishedWorking();
    }
    /// <summary>
    /// Called from Update each frame. Each counter drops by 0.1 per call, so a value of 1 shakes
    /// for about ten frames.
    /// </summary>
    protected void updateShakingScreen()
    {
        if (IsGenPVPResult)
        {
            return;
        }
        //try to shake the screen
        if (_fShakingScreen > 0)
        {
            _fShakingScreen -= 0.1f;
            // Offsets are drawn from half the range on either side of zero; a range of 10 gives
            // offsets between -5 and 5 on both axes.
            _panel.transform.localPosition = new Vector3(
                UnityEngine.Random.Range(0, _fShakeRange) - _fShakeRange * 0.5f,
                UnityEngine.Random.Range(0, _fShakeRange) - _fShakeRange * 0.5f,
                0);

            _drawAfter.transform.localPosition = new Vector3(
                UnityEngine.Random.Range(0, _fShakeRange) - _fShakeRange * 0.5f,
                UnityEngine.Random.Range(0, _fShakeRange) - _fShakeRange * 0.5f,
                0);
            // The panel snaps back to zero only when the counter goes below zero.
            if (_fShakingScreen < 0)
                _panel.transform.localPosition = Vector3.zero;
        }
        
        if (_pShakingScreen > 0)
        {
            _pShakingScreen -= 0.1f;
            // The pet panel shakes on x when the direction is 0 or Horisonal, and on y when it is
            // 0 or Vertical. A range above 18 shakes around zero; a smaller range only moves
            // toward negative values, for example between -10 and 0 for a range of 10.
            _PetHoldPanel.transform.localPosition = new Vector3(
                ((int)_pShakeDirection == 0 || _pShakeDirection == ShakeDirection.Horisonal) ? (_pShakeRange > 18f) ? UnityEngine.Random.Range(-_pShakeRange * 0.5f, _pShakeRange * 0.5f) : UnityEngine.Random.Range(0, -_pShakeRange) : 0f,
                ((int)_pShakeDirection == 0 || _pShakeDirection == ShakeDirection.Vertical) ? (_pShakeRange > 18f) ? UnityEngine.Random.Range(-_pShakeRange * 0.5f, _pShakeRange * 0.5f) : UnityEngine.Random.Range(0, -_pShakeRange) : 0f,
                0);

            // On the last step, a large shake snaps back at once, while a small one tweens back to
            // zero over 0.1 seconds.
            if (_pShakingScreen < 0)
            {
                if (_pShakeRange > 18f)
                    _PetHoldPanel.transform.localPosition = Vector3.zero;
                else
                    TweenPosition.Begin(_PetHoldPanel, 0.1f, new Vector3(0, 0, 0));;
            }
        }
    }
    /// <summary>
    /// Stops both shakes and re-centres the panels; quick PVP leaves them untouched.
    /// </summary>
    protected void ResetShake()
    {
        if (m_IsQuickPVPMode)
        {
            return;
        }
        _fShakingScreen = 0f;
        _pShakingScreen = 0f;
        _PetHoldPanel.transform.localPosition = Vector3.zero;
        _panel.transform.localPosition = Vector3.zero;
    }
    // check there has any player pet could release skill.
    protected internal void checkPlayerPetsSkillReady()
    {
        foreach (var pet in _playerPets)
        {
            checkPlayerPetsSkillReady(pet);
        }
    }
    /// <summary>
    /// A pet is ready when it has a skill, its cooldown has reached zero or below, and it is not
    /// silenced. The result is always passed on, so the ready display is turned off as well as on.
    /// </summary>
    protected internal void checkPlayerPetsSkillReady(Pet pet)
    {
        bool petReadyToSkill = false;
        // if pet has skill
        if (pet.runtimeSkill.HasSkill && pet.GetSkillCD() <= 0)
        {
            if (!pet.negative.Silenced)
                petReadyToSkill = true;
        }

        pet.superAttackReadyPlay(petReadyToSkill);
    }

    protected virtual void onBlockDropDownFinished()
    {}
    
    /// <summary>
    /// Right after entering battle, no countdown is shown: the callback runs at once and move buffs
    /// start. Otherwise a tap effect plays an animation named after the remaining move count, or
    /// "go" when none remain, and is destroyed after 2 seconds.
    /// </summary>
    internal virtual void showMoveCountDownAnimation(EventDelegate.Callback onAnimationEnd = null)
    {
        if(Mode.justBattleIn)
        {
            if (onAnimationEnd != null)
                onAnimationEnd();
            BuffMoveStart();
        }
        else
        {
            int remain = MoveGetRemain();
        
            #region turn end sound
            SoundManger.PlaySound(SoundManger.SoundEffectType.battle_turn_end);
            #endregion
            GameObject prefab = Instantiate(prefabTapEffect) as GameObject;
            prefab.transform.parent = _panel.transform;
            prefab.transform.localScale = Vector3.one;
            prefab.transform.localPosition = Vector3.zero;
            // Move buffs start only while moves remain.
            if(remain > 0)
                BuffMoveStart();

            SkeletonAnimation target = prefab.GetComponentInChildren<SkeletonAnimation>();
            if(target != null)
            {
                try
                {
                    // couldskip stays false while the countdown animation plays and becomes true
                    // when it ends or fails.
                    couldskip = false;
                    string animName = remain > 0 ? remain.ToString() : "go";
                    target.state.SetAnimation(0, animName, false);
                    if (onAnimationEnd != null)
                        target.state.End += (state, trackIndex) => { couldskip = true; onAnimationEnd(); };
                }
                catch
                {
                    // If setting the animation fails, the effect is removed at once and the
                    // callback still runs, so the caller is not left waiting.
                    couldskip = true;
                    DestroyImmediate(prefab);
                    if (onAnimationEnd != null)
                        onAnimationEnd();
                    return;
                }
            }
            Destroy(prefab, 2f);
        }
    }
    /// <summary>
    /// Starts a new round. The round counter advances unless a boss is entering in a boss wave. In
    /// co-op it advances only outside the WORKING, WORK and PLAYING states or while reviving;
    /// otherwise it advances outside GAME_WORKING. Pets, moves and buffs are then reset in order.
    /// </summary>
    protected internal virtual void nextRound()
    {
        if(_isBossWave && isBossEntry)
        {
            
        }
        else if(IsCoopBattle)
        {
            if (_gameState != GameState.GAME_WORKING && _gameState != GameState.GAME_WORK && _gameState != GameState.GAME_PLAYING || isRevive)
            {
                Mode.NextRound(Mode.justNextWave);
            }
        }
        else if (_gameState != GameState.GAME_WORKING)
        {
            Mode.NextRound(Mode.justNextWave);
        }

        //init paramter for new round
        foreach (var pet in GetTeam(true, true, true))
        {
            resetPetDmgContainer(pet);
            pet.charger = 0f;
        }
        RoundWriter.Reset();
        // MoveReset(false) comes before the pet resets, and MoveReset(true) after the buffs end.
        // resetPetRound therefore reads the remaining moves as MoveReset(false) leaves them.
        MoveReset(false);
        if (_moveCountLabel != null)
            _moveCountLabel.text = MoveGetLimit().ToString();
        moveEnd();
        nextRoundAllPetsReset();

        //dispose all bonus and resource in every one block container
        if (!IsPVP)
            blocks.appendage.NextRound();

        // Round-end buffs are processed before justNextWave is cleared and moves are reset, and
        // before move buffs start for the new round.
        BuffRoundEnd();
        Mode.justNextWave = false;
        MoveReset(true);
        if (_moveCountLabel != null)
            _moveCountLabel.text = MoveGetLimit().ToString();
        BuffMoveStart();
        // Skill turns are not counted down on the round right after entering battle. In PVP, the
        // turn and the enemies' skill turns count down as well.
        if (!Mode.justBattleIn)
        {
            if (IsPVP)
            {
                decreaseTurn();
                descreaseEnemyPetsSkillTurn();
            }
            descreasePlayerPetsSkillTurn();
        }
        if (IsPVP)
        {
            updateTurnUI();
        }

        if (IsCoopBattle && switchToSingle)
        {
            Coop_NextMember();
        }

        //go back user fingerdown!
        _isSwitchingFromPlayerToEnemyAttack = true;
        //block destroy witch reach new special gird.
        _pushingNewSpeialBlocks.Clear();
        // Board and skill-ready displays are refreshed only outside co-op or after switching to
        // single play.
        if (!IsCoopBattle || switchToSingle)
        {
            displayAvailableBlocks();

            checkPlayerPetsSkillReady();

            // In a normal battle with no moves left, any selected link is destroyed through the
            // LinkMatch subclass.
            if (IsNormalBattle && MoveGetRemain() <= 0)
            {
                GameSystem_LinkMatch lm = this as GameSystem_LinkMatch;
                lm.DestroySelectedBlocks();
            }
        }
        if (Mode.isEasterRound)
            Mode.isEasterRound = false;
    }

    /// <summary>
    /// Runs WhenRoundEnd on every pet's status buffs and then removes the ended ones. It also
    /// updates each pet's property icon, since buffs can change the property. Block and move buffs
    /// all get WhenRoundEnd before any of them are removed.
    /// </summary>
    protected void BuffRoundEnd()
    {
        foreach(var pet in GetTeam(true, true, true))
        {
            foreach (var statusBuff in pet.GetAllBuffs<Status_Buff>())
                statusBuff.WhenRoundEnd();
            pet.RemoveEndedBuffs();
            pet.CheckBuffStatus();
            // check and change petProperty if needed
            BlockType p = pet.GetProperty();
            if (pet.battleIcon != null)
            {
                pet.battleIcon.SetProperty(p);
            }
            if (pet.hpBarProperty != null)
            {
                pet.hpBarProperty.spriteName = Pet.GetPropertySpriteName(p);
            }
        }

        foreach (var blockBuff in GetAllBlockDestroyBuffs())
        {
            blockBuff.WhenRoundEnd();
        }
        foreach (var moveBuff in moveStatus)
        {
            moveBuff.WhenRoundEnd();
        }
        BlockDestroyEndRemove();
        MoveBuffEndRemove();
    }


    /// <summary>
    /// Shows the warning when the predicted damage is at least the player's HP; for example, 150
    /// damage against 120 HP shows it. The animation is restarted and set to loop whether the
    /// warning is shown or hidden.
    /// </summary>
    public virtual void WillDeadThisRound()
    {
        if (Config.showWarningIfWillDead && deadWarning != null)
        {
            int damage = WillDamageInThisRound();
            int hp = currentMode.GetPlayerHP();
            deadWarning.gameObject.SetActive(damage >= hp);
            Animation animation = deadWarning.GetComponent<Animation>();
            animation.Rewind();
            animation.wrapMode = WrapMode.Loop;
            animation.Play(PlayMode.StopAll);
        }
    }

    /// <summary>
    /// Calucate total attack using this round by enemy
    /// </summary>
    /// <returns></returns>
    protected virtual int WillDamageInThisRound()
    {
        // Always 0 here, so unless it is overridden the warning only appears when HP is 0 or
        // below.
        int damage = 0;
        return damage;
    }

    /// <summary>
    /// Acts only while a boss entry is pending. The flag is cleared first, so a second call does
    /// nothing. On the last wave with a pre-boss story, the story plays first and runs the
    /// follow-up when it closes.
    /// </summary>
    public virtual void BossEntryFinished()
    {
        Action call = () =>
            {
                // Right after battle entry or a wave change, the round is started; otherwise the
                // player may simply play again.
                if (Mode.justBattleIn || Mode.justNextWave)
                {
                    StepPlayRound();
                }
                else
                {
                    _canPlay = true;
                }
                Mode.BossEntry();
                Mode.justNextWave = false;
                isBossEntry = false;
                foreach (var pet in GetEnemyTeam(true))
                {
                    // Each enemy's skill-turn label is shown only when that enemy has a skill.
                    pet._skillTurnLabel.transform.parent.gameObject.SetActive(pet.runtimeSkill.HasSkill);
                }
                if (IsCoopBattle && !switchToSingle)
                    if (Mode.wave > 1)
                        Coop_ChangeWaveFinish();
                if (!IsCoopBattle || switchToSingle )
                    displayAvailableBlocks();
            };

        if (isBossEntry)
        {
            isBossEntry = false;
            if (preBossStory != null && Mode.wave >= _waves.Count)
            {
                if (_petBattleDetailPopup != null)
                    Destroy(_petBattleDetailPopup.gameObject);
                if (_skillAlert != null)
                    _skillAlert.OnClick_Cancel();
                ui.Story.Show(preBossStory, true, call);
            }
            else
                call();
        }
    }

    /// <summary>
    /// Builds the turn log entry with the action "skill". affectLog is replaced with a new array so
    /// it collects only this cast's effects. The log is closed whether or not the skill played.
    /// </summary>
    protected virtual void PetSkillcast(Pet pet)
    {
        Mode.justBattleIn = false;
        Utility.hideHalfLoadingIndicator();
        _skillOnBoard = false; //reset

        var turnJSON = AttackTurnLogStart(pet);
        turnJSON["action"] = new JSONData("skill");
        affectLog = new JSONArray();
        if (petSkillPlay(pet))
        {
            AttackStartUI();
            if (IsCoopBattle)
                Coop_ResetTimer();
            else if (Mode is BattleMode_Normal)
                if (!pet.IsEnemy)
                    modeNormal.missionMarker.hasUsePetSkill = true;
            int currentCD = pet.GetSkillCD();
            int currentMaxCD = pet.GetSkillMaxCD();
            // The icon's cooldown display is updated only when an icon controller exists for the
            // pet and the game is not in quick PVP.
            if (_petIconControllers != null && _petIconControllers.ContainsKey(pet.PetData.SerialId) && !m_IsQuickPVPMode)
            {
                _petIconControllers[pet.PetData.SerialId].SetSkillCDValue(currentCD, currentMaxCD);
            }

            checkPlayerPetsSkillReady();
        }
        turnJSON["affect"] = affectLog;
        AttackTurnLogEnd(turnJSON);
    }
    public virtual void onPetClicked(Pet pet)
    {
    }

    public virtual void onPetLongpressed(Pet pet)
    {
    }
    public virtual void onPetIconClicked(PetIconController_v2 petIcon)
    {
    }
    public virtual void onPetIconLongpressed(PetIconController_v2 petIcon)
    {
    }
    protected virtual void EndSwapBlock()
    {
    }

    // co-op game process
    protected virtual void Coop_Alive()
    { 
    }
    /// <summary>
    /// Co-op hooks: every one of these is empty here, so calling them in this class has no effect.
    /// </summary>
    protected virtual void Coop_RandomTable()
    {
    }
    protected virtual void Coop_InitReady()
    {
    }
    protected virtual void Coop_Timer(int remain)
    {
    }
    protected virtual void Coop_RenewGameBoard()
    {
    }
    protected virtual void Coop_ReplaceBlock(int x, int y, int type, bool effect, float delay)
    {
    }
    protected virtual void Coop_PurifyBlock(int x, int y, int b1, int b2)
    {
    }
    protected virtual void Coop_DestroyBlocks(List<Block> dBlocks)
    {
    }
    protected virtual void Coop_DestroyFinish()
    {
    }
    protected virtual void Coop_AttackFinish()
    {
    }
    protected virtual void Coop_SkillFinish()
    {
    }
    protected virtual void Coop_Revive(bool yes)
    {
    }
    
    protected virtual void Coop_ChangeWaveFinish()
    {
    }
    protected virtual void Coop_HostDone()
    {
    }
    protected virtual void Coop_RoundLogSent()
    {
    }
    protected virtual void Coop_BattleEndSent()
    {
    }
    protected virtual void Coop_ClientDone()
    {
    }
    protected virtual void Coop_PlayTurn()
    {
    }
    protected virtual void Coop_Linking(List<Block> list)
    {
    }
    protected virtual void Coop_SelectEnemy()
    {
    }
    protected virtual void Coop_SkillNotice(int seat, bool isGod)
    {
    }
    protected virtual void Coop_SkillCancel(string who)
    {
    }
    protected virtual void Coop_SkillCast(string pet)
    {
    }
    protected virtual void Coop_SkillSwap(int remain)
    {
    }
    protected virtual void Coop_GodNotice(bool firstSkill)
    {
    }
    protected virtual void Coop_GodCancel()
    {
    }
    protected virtual void Coop_GodCast(bool firstSkill)
    {
    }
    protected virtual void Coop_Kick(string who, string takeover)
    {
    }
    protected virtual void Coop_TouchWait(List<Block> tBlock)
    {
    }
    public virtual void Coop_ResetTimer()
    {}
    public virtual void Coop_NextMember()
    {}
    protected virtual void TakeOver(string who, string take)
    {
    }
    /// <summary>
    /// These placeholder coroutines yield once and end.
    /// </summary>
    protected virtual IEnumerator Coop_PlayTurn_WaitMembersDoneProcess()
    {
        yield return null;
    }
    protected virtual IEnumerator WaitHostDoneAndNoticeImDone()
    { 
        yield return null; 
    }
    public virtual void SwitchToCoopSingle(bool slient = false)
    { 
    }

    // co-op process end

    /// <summary>
    /// Update this instance. Handles the pause key, screen shaking and wave progress.
    /// </summary>
    public virtual void Update()
    {
        // Nothing runs while the battle is initialising or when CoreGameHelper says the current
        // state cannot update.
        if (isInitBattle)
            return;
        
        if (!CoreGameHelper.CanUpdate(_gameState))
            return;

        // Escape is ignored while a story or loading screen is showing. In the tutorial it toggles
        // the game explanation unless a guide dialog is open. Outside co-op it closes the last
        // alert first, then pauses, or resumes from the pause page when already paused; in co-op
        // it does nothing.
        if (Input.GetKeyDown(KeyCode.Escape) && !StoryPlayer.isShow && !Utility.IsLoading)
        {
            if (isGuide)
            {
                if (!GuideDialog.IsShowing)
                {
                    if (modeTutorialGuide.gameExplain == null)
                    {
                        modeTutorialGuide.ShowGameExplain();
                    }
                    else
                    {
                        modeTutorialGuide.HideGameExplain();
                    }
                }
            }
            else if (!IsCoopBattle)
            {
                if (Utility.lastAlert != null)
                    Utility.CloseLastAlert();
                else if (_gameState != GameState.GAME_PAUSED)
                {
                    OnPauseTapped();
                }
                else if (_pausePageObj != null)
                {
                    PausePage pausePage = _pausePageObj.GetComponent<PausePage>();
                    if (pausePage != null)
                    {
                        pausePage.OnResumeTapped();
                    }
                }
            }
        }
        

        // Shaking and wave progress run only once the team and waves are loaded, the battle should
        // start, and the game is not paused.
        if (_myTeam != null && _waves != null && shouldStart && _gameState != GameState.GAME_PAUSED)
        {
            updateShakingScreen();
            updateWorking();
        }

        
    }

    /// <summary>
    /// Changes a panel's active state only when it differs from the one asked for.
    /// </summary>
    protected virtual void ActivatePetPanels(bool activate)
    {
        foreach (var pet in _playerPets)
            if (pet.transform.parent.gameObject.activeSelf != activate)
                pet.transform.parent.gameObject.SetActive(activate);
    }

    /// <summary>
    /// While a skill is playing, only the skill attack is cleared. Otherwise the normal attack is
    /// cleared unless chase is set. Targets, the finished flag and the skill flag are always reset.
    /// </summary>
    protected void resetPetDmgContainer(Pet pet, bool chase = false)
    {
        if (pet != null)
        {
            if (pet.IsSkillPlaying)
                pet.CurrentSkillAttack = null;
            else if (!chase)
                pet.CurrentNormalAttack = null;
            pet.AttackOnTarget.Clear();
            pet.AttackFinished = false;
            pet.isSkillAttack = false;
            
        }
    }

    private void nextRoundAllPetsReset()
    {
        resetPetListRound(_playerPets);
        resetPetListRound(_enemyPets);
    }
    /// <summary>
    /// resetPetRound checks for null itself; the per-round flags and lists are cleared only for
    /// non-null pets.
    /// </summary>
    private void resetPetListRound(List<Pet> petList)
    {
        if (petList != null)
        {
            foreach (var pet in petList)
            {
                resetPetRound(pet);
                if (pet != null)
                {
                    pet.AttackFinished = false;
                    pet.hadReflect = false;
                    pet.attackList.Clear();
                    pet.runeList.Clear();
                }

            }
        }
    }

    /// <summary>
    /// When moves are used up, the pet's normal attack and, for a living player pet, its icon's
    /// attack charge are cleared too. Otherwise they are kept, so charge builds up across the moves
    /// of a round.
    /// </summary>
    protected virtual void resetPetRound(Pet pet)
    {
        if (pet != null)
        {
            bool clear = true;
            clear = checkPetMoveClear();
            if (clear)
            {
                pet.DestroyedRune = 0f;
                pet.CurrentNormalAttack = null;
                pet.CurrentSkillAttack = null;
                pet.AttackOnTarget.Clear();
                if (!pet.IsEnemy && pet.PetData != null && pet.IsAlive())
                    SetPlayerAttackCharge(pet.PetData.SerialId, 0);
            }
            else
            {
                pet.DestroyedRune = 0f;
                pet.CurrentSkillAttack = null;
                pet.AttackOnTarget.Clear();
            }
        }
    }
    /// <summary>
    /// PVP battles and any other kind not listed count as clear. Normal and co-op battles count as
    /// clear only when no moves remain; for example, 2 remaining moves gives false.
    /// </summary>
    protected virtual bool checkPetMoveClear()
    {
        bool remainSucc = true;
        if (IsPVPBattle)
            remainSucc = true;
        if(IsNormalBattle || IsCoopBattle)
            remainSucc = (MoveGetRemain() <= 0);
        
        return remainSucc;
    }

    /// <summary>
    /// Does nothing when no icon controller exists for the serial id.
    /// </summary>
    public void SetPlayerAttackCharge(string SerialID, int Value = 0, bool animation = true)
    {
        if (_petIconControllers != null && _petIconControllers.ContainsKey(SerialID))
        {
            _petIconControllers[SerialID].SetAttackChargeValue(Value, animation);
        }
    }

    private void activatePlayerHPBar(bool Activate)
    {
        foreach (var pet in _playerPets)
        {
            if (pet.HPBarObject != null)
                pet.HPBarObject.SetActive(Activate);
            if (pet.BuffIconConainer != null)
                pet.BuffIconConainer.gameObject.SetActive(Activate);
        }
    }

    private void activateEnemyHPBar(bool Activate)
    {
        foreach (var pet in _enemyPets)
        {
            // Enemy HP bars stay hidden in PVP battles even when activating, while buff icons
            // follow the flag; null enemy entries are skipped.
            if (pet != null && pet.HPBarObject != null)
                pet.HPBarObject.SetActive(Activate && !IsPVPBattle);
            if (pet != null && pet.BuffIconConainer != null)
                pet.BuffIconConainer.gameObject.SetActive(Activate);
        }
    }

}
