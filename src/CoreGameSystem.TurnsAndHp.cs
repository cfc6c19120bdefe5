/*
 * Runs a pet's attack turns, revival after an attack, end-of-move and end-of-round processing, and
 * the routing of damage and heals to pets or to the shared player and enemy HP bars. The attack
 * coroutines set up the hit and then poll the flags waitAttackNormal, waitAttackSkill and
 * AttackFinished until the attack is done. moveEnd leads to AfterMoveEnd, and roundEnd leads to
 * afterRoundEnd, which either starts the next round through StepPlayRound or ends the game. Every
 * HP change, whether damage or heal, finishes in hpStatusCheck, which updates the mission flags,
 * the heal chance and the low-HP warning.
 */
using UnityEngine;

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UniRx;

using SimpleJSON;

using EngineBuff = GameEngine_Pet.Skill.Status_Buff;
using EngineMove = GameEngine_Pet.Skill.Status_Move;

// 动作游戏系统
public partial class CoreGameSystem : MonoBehaviour
{
    #region round wave

    /// <summary>
    /// Coroutine for one normal attack by a pet. Paralysis, Restrict and IceSeal each cancel the
    /// attack: the status is logged and shown, and CurrentNormalAttack is cleared. Otherwise
    /// targets are chosen, PetAttack runs on each target, and the coroutine waits for the hit to
    /// finish. If CurrentNormalAttack is still set afterwards, as it is on a chase hit, the method
    /// recurses and attacks again.
    /// </summary>
    IEnumerator AttackTurnNormal(Pet pet)
    {
        // A single WaitForSeconds instance is reused for every 0.1 s poll below.
        var s01 = new WaitForSeconds(0.1f);
        waitAttackNormal = false;
        pet.PerpareAttack = true;
        pet.AOE = false;
        if (pet.CurrentNormalAttack != null)
        {
            // The negative statuses are checked in this order, so a pet holding several of them
            // logs only the first.
            if (pet.negative.Paralysis)
            {
                damageLog.Add(new JSONData("Paralysis"));
                pet.CurrentNormalAttack = null;
                displayBuffText(Localization.Get("Paralysis"), pet, 0);
                yield return new WaitForSeconds(.5f);
                UpdateAttackCharger(pet);
            }
            else if (pet.negative.Restrict)
            {
                damageLog.Add(new JSONData("Restrict"));
                pet.CurrentNormalAttack = null;
                displayBuffText(Localization.Get("buff_restrict"), pet, 0);
                yield return new WaitForSeconds(.5f);
                UpdateAttackCharger(pet);
            }
            else if (pet.negative.IceSeal)
            {
                damageLog.Add(new JSONData("IceSeal"));
                pet.CurrentNormalAttack = null;
                displayBuffText(Localization.Get("buff_ice"), pet, 0);
                yield return new WaitForSeconds(.5f);
                UpdateAttackCharger(pet);
            }
            else // normal attack
            {
                List<Pet> attackedTeam = new List<Pet>();
                // Against AI enemies, a boss hits the whole player team, while a normal enemy uses
                // SC_FindTargets. Players and PVP enemies call SC_FindTargets with 1 instead of 0
                // as the third argument.
                if (pet.IsEnemy && !IsPVP) {
                    if(pet.PetData.IsBoss)
                        attackedTeam.AddRange(new List<Pet>(GetPlayerTeam(true)));
                    else 
                        attackedTeam.AddRange(SC_FindTargets(pet, 2, 0, 0, 0, false, false, false, false));

                }
                else
                    attackedTeam.AddRange(SC_FindTargets(pet, 2, 1, 0, 0, false, false, false, false));
                // a forced targeting the pet holds (SAC12, SAC13) sends the attack to its pets
                attackedTeam = SC_ForcedTargets(pet, attackedTeam, false);

                // Only the first active ChanceToAOEAttack buff applies. It replaces the whole
                // target list and rescales the attack's x value through CalcVU, and the break
                // stops any later buff from changing them again.
                foreach(var chanceToAoe in pet.GetAllBuffs<GameEngine_Pet.Skill.ChanceToAOEAttack>(true,true,true))
                {
                    if(chanceToAoe.Active())
                    {
                        if (chanceToAoe.isGlyphEffect)
                            ShowPassiveEffect(pet);
                        attackedTeam = chanceToAoe.RetriveTarget();
                        pet.CurrentNormalAttack.x = chanceToAoe.CalcVU(chanceToAoe.v, chanceToAoe.u, pet.CurrentNormalAttack.x);
                        break;
                    }
                }
                    
                if (attackedTeam.Count > 0)
                {
                    // One PetAttack result is stored per victim. AOE is then true whenever
                    // AttackOnTarget holds more than one entry.
                    pet.DestroyedRune = 0;
                    foreach (var victim in attackedTeam)
                    {
                        if(targetLog!=null)
                            targetLog.Add(new JSONData(victim.PetData.SerialId));
                        pet.AttackOnTarget[victim] = PetAttack(pet, victim, pet.CurrentNormalAttack);
                        victim.whoAttackMe.AddUnqiue(pet);
                    }
                    pet.AOE = pet.AttackOnTarget.Count > 1;
                    // In PvP simulation the hit animation is skipped and waitAttackNormal stays
                    // false, so the wait loop below does not run.
                    if (m_IsPvPSimulation)
                    {
                        pet.SkipAttackHit();
                    }
                    else
                    {
						pet.AttackPlay();
					}
					// The target marker is turned back on only when the first victim is the pet
					// currently in targetedPets[0].
					if (targetedPets.Count > 0 &&
						targetedPets[0].GetInstanceID() == attackedTeam[0].GetInstanceID())
					{
						attackedTeam[0].targetMarker.On();
					}
					waitAttackNormal = !m_IsPvPSimulation;
                }
                else
                {
                    // With no targets, the round and damage containers are reset at once and the
                    // attack is marked finished, so nothing waits on an animation.
                    targetLog.Add(new JSONData("none"));
                    resetPetRound(pet);
					resetPetDmgContainer(pet);
					pet.AttackFinished = true;
                }
            }
        }
        pet.PerpareAttack = false;

        // The loop ends only when waitAttackNormal is false and the pet reports AttackFinished.
        if (waitAttackNormal)
            while (waitAttackNormal || !pet.AttackFinished)
                yield return s01;

        // If any chase buff has hitAgain set, the round and damage state is kept for the follow-up
        // hit.
        bool chase = false;
        foreach (var chaseAttack in pet.GetAllBuffs<GameEngine_Pet.Skill.BuffChaseAttack>(true, true, true))
        {
            chase |= chaseAttack.hitAgain;
        }
        if(!chase)
        {
            resetPetRound(pet);
            resetPetDmgContainer(pet);
        }
        if (pet.CurrentNormalAttack != null)
        {
            // Three 0.1 s waits let the damage sum and the attack charger clear before the forced
            // container reset and the repeat attack.
            yield return s01; //this yield is for wait pet damageSum actually disapper
            yield return s01; //wait for attack charger clear
            yield return s01;
            resetPetDmgContainer(pet, true);
            yield return StartCoroutine(AttackTurnNormal(pet));
        }
    }

    void AttackTurnSkillNoWait(Pet pet)
    {
        AttackEndReviveNoWait();
        if (_gameEnd || CheckLose()) return;
        petSkipSkillPlay(pet);
    }

    /// <summary>
    /// Coroutine for a pet's skill turn. It waits at most one second for the hit or skill animation
    /// to finish, then resolves revival. It stops if the game has ended or is lost. Otherwise it
    /// plays the skill, or skips the skill in PvP simulation.
    /// </summary>
    IEnumerator AttackTurnSkill(Pet pet)
    {
        var s01 = new WaitForSeconds(0.1f);
        float timeout = Time.time + 1;
        // The timeout caps this wait at about one second, even if the animation flags stay set.
        while ((pet.IsHitAnimating || pet.IsSkillPlaying) && Time.time < timeout)
            yield return s01;

        yield return StartCoroutine(AttackEndRevive());
        if (_gameEnd || CheckLose()) yield break;

        if (m_IsPvPSimulation)
        {
            waitAttackSkill = false;
            petSkipSkillPlay(pet);
        }
        else
        {
            // petSkillPlay's return value decides whether the coroutine waits for the skill to
            // end.
            waitAttackSkill = petSkillPlay(pet);
        }

        if (waitAttackSkill)
        {
            // The pet's sorting order goes up by one during the skill so it draws above its
            // neighbours. It goes back down by the same amount after the skill.
            var mr = pet.SkeletonAnim.gameObject.GetComponent<MeshRenderer>();
            mr.sortingOrder = mr.sortingOrder + 1;

            while (waitAttackSkill)
                yield return s01;

            yield return s01; //wait for combo display clear
            yield return s01;
            yield return s01;

            var mr2 = pet.SkeletonAnim.gameObject.GetComponent<MeshRenderer>();
            mr2.sortingOrder = mr2.sortingOrder - 1;
        }
    }

    /// <summary>
    /// Works like AttackEndRevive without its pauses. The revive heal is applied to the HP bars and
    /// ImJesus is called on the pets in the same frame.
    /// </summary>
    public void AttackEndReviveNoWait()
    {
        float heal_p = 0;
        float heal_e = 0;
        bool any_p = false;
        bool any_e = false;
        if (Mode.IsPlayerDead)
        {
            foreach (var buffReborn in GetAllBuffs<GameEngine_Pet.Skill.BuffReborn>(true, false, true))
            {
                if (buffReborn.ShouldReborn())
                {
                    // When several reborn buffs apply, the largest heal fraction wins. They are
                    // not added together.
                    heal_p = Mathf.Max(heal_p, buffReborn.GetHeal());
                }
            }
        }
        if (IsPVP && Mode.GetEnemyHP() <= 0)
        {
            foreach (var buffReborn in GetAllBuffs<GameEngine_Pet.Skill.BuffReborn>(false, true, true))
            {
                if (buffReborn.ShouldReborn())
                {
                    heal_e = Mathf.Max(heal_e, buffReborn.GetHeal());
                }
            }
        }
        else
        {
            // Outside PVP, enemy reborn buffs are not read. Any dead, visible enemy with wtfJesus
            // set triggers the revive, and each such enemy revives with its own rebornHeal.
            foreach (var pet in _enemyPets)
            {
                if (pet != null && !pet.IsHidden && pet.IsDead())
                {
                    any_e |= pet.wtfJesus;
                }
            }
        }
        // For non-NaN values, CompareTo(0) > 0 is the same as heal_p > 0.
        any_p |= heal_p.CompareTo(0) > 0;
        any_e |= heal_e.CompareTo(0) > 0;

        // Try to heal
        if (any_p)
        {
            // The heal is a fraction of max HP, rounded down. For example, max 2000 × 0.3 gives
            // 600.
            healOnPlayer(Mathf.Floor(Mode.GetPlayerHPMax(true) * heal_p), null);
        }
        // The enemy HP bar is healed only in PVP. Revived AI enemies get their HP through ImJesus
        // alone.
        if (any_e && IsPVP)
        {
            healOnEnemyTeam(Mathf.Floor(Mode.GetEnemyHPMax(true) * heal_e), null);
        }

        if (any_p)
        {
            foreach (var pet in _playerPets)
            {
                if (pet != null && !pet.IsHidden)
                {
                    pet.ImJesus(heal_p);
                }
            }
        }
        if (any_e)
        {
            foreach (var pet in _enemyPets)
            {
                if (pet != null && !pet.IsHidden && pet.IsDead())
                {
                    pet.ImJesus(IsPVP ? heal_e : pet.rebornHeal);
                }
            }
        }
    }

    /// <summary>
    /// Coroutine that revives the player side when the player is dead and holds an eligible reborn
    /// buff. It also revives enemies, through PVP reborn buffs or through each dead enemy's
    /// wtfJesus flag. It pauses 1 s after healing the bars, then 0.1 s in PVP or 1 s otherwise
    /// after the pets revive. Without any revive, it finishes without waiting.
    /// </summary>
    public IEnumerator AttackEndRevive()
    {
        var s01 = new WaitForSeconds(0.1f);
        var s10 = new WaitForSeconds(1f);

        float heal_p = 0;
        float heal_e = 0;
        bool any_p = false;
        bool any_e = false;
        if (Mode.IsPlayerDead)
        {
            foreach (var buffReborn in GetAllBuffs<GameEngine_Pet.Skill.BuffReborn>(true, false, true))
            {
                if (buffReborn.ShouldReborn())
                {
                    heal_p = Mathf.Max(heal_p, buffReborn.GetHeal());
                }
            }
        }
        if (IsPVP && Mode.GetEnemyHP() <= 0)
        {
            foreach (var buffReborn in GetAllBuffs<GameEngine_Pet.Skill.BuffReborn>(false, true, true))
            {
                if (buffReborn.ShouldReborn())
                {
                    heal_e = Mathf.Max(heal_e, buffReborn.GetHeal());
                }
            }
        }
        else
        {
            foreach (var pet in _enemyPets)
            {
                if (pet != null && !pet.IsHidden && pet.IsDead())
                {
                    any_e |= pet.wtfJesus;
                }
            }
        }
        any_p |= heal_p.CompareTo(0) > 0;
        any_e |= heal_e.CompareTo(0) > 0;

        // Try to heal
        if (any_p)
        {
            healOnPlayer(Mathf.Floor(Mode.GetPlayerHPMax(true) * heal_p), null);
        }
        if (any_e && IsPVP)
        {
            healOnEnemyTeam(Mathf.Floor(Mode.GetEnemyHPMax(true) * heal_e), null);
        }

        if (any_p || any_e)
        {
            // The pause lets the HP-bar heal show before the pets come back.
            yield return s10;
        }

        if (any_p)
        {
            foreach (var pet in _playerPets)
            {
                if (pet != null && !pet.IsHidden)
                {
                    pet.ImJesus(heal_p);
                }
            }
        }
        if (any_e)
        {
            foreach (var pet in _enemyPets)
            {
                if (pet != null && !pet.IsHidden && pet.IsDead())
                {
                    pet.ImJesus(IsPVP ? heal_e : pet.rebornHeal);
                }
            }
        }
        if (any_p || any_e)
        {
            yield return (IsPVP ? s01 : s10);
        }
    }

    #endregion

    /// <summary>
    /// After a link-game move, turns basic blocks into random level-2 special blocks: one per
    /// Config.specialPerCombo combos beyond the first. For example, with combo 7 and
    /// specialPerCombo 3, c = 6, which gives 2 blocks. Blocks holding a rock appendage are
    /// excluded.
    /// </summary>
    void GenItemByCombo()
    {
        if (modeLinkGame != null)
        {
            var itemPerCombo = modeLinkGame.SpecialPerCombo;
            if (itemPerCombo > 0)
            {
                var c = (int)modeLinkGame.combo - 1;
                var r = (int)Mode.roundTotal;
                var z = MoveGetRemain();
                var y = MoveGetLimit(true);
                // The count is divided by Config.specialPerCombo, while
                // modeLinkGame.SpecialPerCombo only has to be positive for this code to run.
                int spAmount = Config.specialPerCombo <= 0 ? 0 : c / Config.specialPerCombo;
                var bs = blocks.GetBasic(35, false).Where(x => !blocks.appendage.HasBlockRock(x)).ToList();
                BlockType[] types = Block.Lv2SpecialBlocks;
                for (int a = 0; a < spAmount; a++)
                {
                    // The pick depends only on the round total and the loop index, so the same
                    // round always gives the same picks. For example, r = 5 and a = 0 gives 5 ^
                    // 30583 = 30578. With 35 candidates, 30578 % 35 = 23 picks block 23, and 23 ×
                    // 13 = 299 then picks type 299 % types.Length.
                    int dice = r + a * 271;
                    dice ^= 30583;
                    dice = Mathf.Abs(dice);
                    dice %= bs.Count;
                    Block pickedTile = bs[dice];
                    dice *= 13;
                    dice %= types.Length;
                    BlockType pickedType = types[dice];
                    replaceWithSpecialBlockType(pickedType, pickedTile, true, 0);
                }
            }
        }
    }

    /// <summary>
    /// Closes a player move. In link-game mode it spawns combo items, then resets the combo unless
    /// a keeper buff holds it and hides the combo UI. It then runs the buff move-end hooks and
    /// drops expired move buffs. Except in a coop battle that has not switched to single play, it
    /// returns the game to playing state and calls AfterMoveEnd. CheckLose runs last in every case.
    /// </summary>
    protected void moveEnd()
    {
        if (Mode is BattleMode_LinkGame)
        {
            // Items are generated before the combo can be reset, because GenItemByCombo reads the
            // current combo count.
            GenItemByCombo();
            CheckKeepCombo();

            if (!Mode.keepCombo)
            {
                Mode.ComboReset();
                if (_combo.gameObject.activeInHierarchy)
                {
                    _combo.Hide();
                }
            }

            if (_hitCombo_UI.gameObject.activeInHierarchy)
            {
                _hitCombo_UI.Hide();
            }

            selectedBlockMode = BlockAvailableMode.DisplayAll;
        }

        Mode.damageInMove.Value = 0;

        BuffMoveEnd();
        BlockDestroyEndRemove();
        MoveBuffEndRemove();
        checkAllEnemyDead = false;

        // In a coop battle that has not switched to single play, no state change or AfterMoveEnd
        // happens here.
        if (IsCoopBattle && !switchToSingle)
        {
        }
        else
        {
            if (_gameState == GameState.GAME_SWAP_BLOCK)
            {
                EndSwapBlock();
            }
            // GAME_WORKING is left as it is. Any other state becomes GAME_PLAYING, and a coop
            // battle switched to single play also has its timer reset.
            if (_gameState != GameState.GAME_WORKING)
            {
                changeGameState(GameState.GAME_PLAYING);
                if (IsCoopBattle && switchToSingle)
                {
                    Coop_ResetTimer();
                }
            }
            AfterMoveEnd();
        }
        CheckLose();
    }

    /// <summary>
    /// The combo is never kept on the move right after a new wave. Otherwise it is kept if any
    /// player-side BuffComboKeep reports CouldKeep.
    /// </summary>
    protected bool IsKeepCombo()
    {
        bool any = false;
        if (!Mode.justNextWave)
        {
            foreach (var comboKeeper in this.GetAllBuffs<GameEngine_Pet.Skill.BuffComboKeep>(true, false, true))
            {
                any |= comboKeeper.CouldKeep();
            }
        }
        return any;
    }
    
    protected void CheckKeepCombo()
    {
        Mode.keepCombo = IsKeepCombo();
    }

    /// <summary>
    /// Advances the move counter and passes the Move skill condition unit. It clears
    /// destroyWaiting, lets AI enemies pick new targets, runs the buff move-end hooks, and in
    /// non-guide link games shows the playable blocks and checks whether any move remains.
    /// </summary>
    public virtual void AfterMoveEnd()
    {
        Mode.NextMove();
        SkillUnitPassed(SkillConditionUnit.Move);
        destroyWaiting = false;
        
        if (!IsPVPBattle)
        {
            var evilTeam = GetEnemyTeam(true);
            foreach (Pet e in evilTeam)
            {
                e.RenewTargets();
            }
        }

        // moveEnd has already called BuffMoveEnd before it calls this method, so the move-end
        // hooks run a second time on this path.
        BuffMoveEnd();

        if (Mode is BattleMode_LinkGame && !isGuide)
        {
            displayAvailableBlocks();
            CheckNoMoreMove();
        }
    }

    /// <summary>
    /// Calls WhenMoveStart on the buffs of every pet in GetTeam(true), then on the block-destroy
    /// buffs, then on the move statuses, in that order.
    /// </summary>
    protected virtual void BuffMoveStart()
    {
        foreach (var pet in GetTeam(true))
        {
            foreach (var buff in pet.GetAllBuffs<EngineBuff>(true, true, false))
            {
                buff.WhenMoveStart();
            }
        }

        foreach (var buff in GetAllBlockDestroyBuffs())
        {
            buff.WhenMoveStart();
        }

        foreach (var status in moveStatus)
        {
            status.WhenMoveStart();
        }
    }

    /// <summary>
    /// Mirrors BuffMoveStart with WhenMoveEnd, over the same three groups in the same order.
    /// </summary>
    protected virtual void BuffMoveEnd()
    {
        foreach (var pet in GetTeam(true))
        {
            var buffs = pet.GetAllBuffs<EngineBuff>(true, true, false);
            foreach (var buff in buffs)
            {
                buff.WhenMoveEnd();
            }
        }

        foreach (var buff in GetAllBlockDestroyBuffs())
        {
            buff.WhenMoveEnd();
        }

        foreach (var status in moveStatus)
        {
            status.WhenMoveEnd();
        }
    }

    protected virtual void CheckNoMoreMove(bool force = false)
    {}

    public virtual void ReloadBlocks()
    {}

    /// <summary>
    /// Ends a round. Calls whose roundNumber is lower than Mode.round are ignored, and so are calls
    /// made while a coop attack is still pending. It clears each pet's KeepingDamage, removes
    /// expired buffs, and then either hands the turn to coop or moves to GAME_WORK when every enemy
    /// is dead. It then runs afterRoundEnd and the passive-skill check.
    /// </summary>
    protected virtual void roundEnd(int roundNumber)
    {
        if (roundNumber < Mode.round)
            return;
        if (attackWaiting && !switchToSingle)
            return;

        bool US = isAllEnemyDead(true);

        // The coop turn flag is cleared before the branch, so the coop path below also gives up
        // the turn.
        coopIsMyTurn = false;

        foreach (var pet in GetTeam(true)) {
            if(pet != null)
                pet.KeepingDamage.Value = 0;
        }

        BlockDestroyEndRemove();
        MoveBuffEndRemove();

        if (IsCoopBattle && !switchToSingle)
        {
            attackWaiting = true;
            Coop_AttackFinish();
            changeGameState(GameState.GAME_ATTACK_FINISHED);
        }
        else
        {
            attackWaiting = false;
            bool EE = isAllEnemyDead(false);
            if (EE)
            {
                changeGameState(GameState.GAME_WORK);
            }
        }
        // Round-end log data is sent only when the state is GAME_ATTACK_FINISHED, which here
        // happens only on the coop path.
        if (_gameState == GameState.GAME_ATTACK_FINISHED)
        {
            sendRoundEndLogData();
        }
        afterRoundEnd();
        CheckPassiveSkills();
    }

    /// <summary>
    /// Removes non-passive block-destroy actives whose remaining count is zero or less, calling
    /// BeforeRemove first. The index advances only when nothing is removed, so the element that
    /// shifts into the removed slot is still checked.
    /// </summary>
    void BlockDestroyEndRemove()
    {
        int index = 0;
        while(index < blockDestroyActives.Count)
        {
            if(!blockDestroyActives[index].isPassive && blockDestroyActives[index].GetRemain() <= 0)
            {
                blockDestroyActives[index].BeforeRemove();
                blockDestroyActives.RemoveAt(index);
            }
            else
            {
                ++index;
            }
        }
    }

    /// <summary>
    /// Same removal rule as BlockDestroyEndRemove, applied to moveStatus.
    /// </summary>
    void MoveBuffEndRemove()
    {
        int index = 0;
        while(index < moveStatus.Count)
        {
            var status = moveStatus[index];
            if (!status.isPassive && status.GetRemain() <= 0)
            {
                status.BeforeRemove();
                moveStatus.RemoveAt(index);
            }
            else
            {
                ++index;
            }
        }
    }

    /// <summary>
    /// Ends the game with LoseIce when the board meets the lose condition. Otherwise it starts the
    /// next round unless all enemies are dead, the player has lost, or the state is GAME_WORKING.
    /// </summary>
    protected void afterRoundEnd()
    {
        if (!reachLostConditions())
        {
            bool EE = isAllEnemyDead(false);
            bool PP = CheckLose();
            if (!EE && !PP && _gameState != GameState.GAME_WORKING)
            {
                StepPlayRound();
            }
        }
        else
        {
            StartCoroutine(GameOver(SocketReason.LoseIce, currentMode.HasEaster));
        }
    }
    
    protected virtual void sendRoundEndLogData()
    {}

    /// <summary>
    /// Scans the board for tiles whose _type is 411 and returns true as soon as six are found. Null
    /// cells are skipped.
    /// </summary>
    protected bool reachLostConditions()
    {
        int counter = 0;
        Block tile;
        Block[,] tiles = _tiles;
        int width = tiles.GetLength(0);
        int height = tiles.GetLength(1);
        for (int x = 0; x < width; x = x + 1)
        {
            for (int y = 0; y < height; y = y + 1)
            {
                tile = tiles[x, y];
                if (tile != null)
                {
                    if (tile._type == 411)
                    {
                        counter++;
                        if (counter >= 6)
                        {
                            return true;
                        }
                    }
                }
            }
        }
        return counter >= 6;
    }

    /// <summary>
    /// Rounds damage up, so 12.2 becomes 13. It adds that to enemyDamageDeal and subtracts it from
    /// the player HP bar. In a guide with Incredible set, HP stops at 1 instead of reaching zero.
    /// Otherwise the computed value, which can be negative, is passed to SetPlayerHP.
    /// </summary>
    public void damageOnPlayer(float damage)
    {
        int dmg = Mathf.CeilToInt(damage);
        var curr = currentMode.GetPlayerHP();

        enemyDamageDeal.Value += dmg;

        int hp = curr - dmg;
        if (hp <= 0)
        {
            if (isGuide && modeTutorialGuide.Incredible)
            {
                hp = 1;
            }
        }

        currentMode.SetPlayerHP(hp);
        hpStatusCheck();
    }

    /// <summary>
    /// Rounds damage up in the same way, counts it in playerDamageDeal, and subtracts it from the
    /// shared enemy HP bar.
    /// </summary>
    protected void damageOnEnemyTeam(float damage)
    {
        int dmg = Mathf.CeilToInt(damage);
        var curr = currentMode.GetEnemyHP();
        int hp = curr - dmg;

        playerDamageDeal.Value += dmg;

        currentMode.SetEnemyHP(hp);
        hpStatusCheck();
    }

    /// <summary>
    /// Rounds the heal down and applies it only when it is positive and the enemy side is alive. It
    /// shows the number and particles, raises the enemy bar, notifies buffs and records the heal in
    /// both logs.
    /// </summary>
    public void healOnEnemyTeam(float healf, Pet pet = null)
    {
        int heal = Mathf.FloorToInt(healf);

        if (heal > 0 && Mode.IsEnemyAlive)
        {
            if (ui != null) {
                Transform healPos = ui.enemyHpBar.healPos;
                if (healPos != null)
                {
                    displayHealingPoints(Mathf.FloorToInt(heal), healPos.position, Vector3.zero, Vector3.one, healPos.gameObject);
                }
            }

            if (healEnyPartSys != null && healEnyPartSys.activeInHierarchy)
            {
                var partHeal = healEnyPartSys.GetComponentsInChildren<ParticleSystem>();
                foreach (var par in partHeal)
                {
                    par.Play();
                }
            }

            var curr = currentMode.GetEnemyHP();
            var hp = curr + heal;
            currentMode.SetEnemyHP(hp);
            hpStatusCheck();
            AfterHealBuffNotify(pet, heal);
            if(healsELog != null)
                healsELog.Add(new JSONData(heal));

            RoundWriter.heal.enemy.Add(heal);
        }
    }

    /// <summary>
    /// Heals the shared player HP bar. If the heal comes from an in-battle pet under Corruption,
    /// the amount is dealt as damage instead. Otherwise the pet's heal-affect buffs add an extra
    /// amount that raises HP but is left out of the logged and displayed value. For example, a heal
    /// of 100 with a +20 buff raises HP by 120 and logs 100.
    /// </summary>
    public void healOnPlayer(float healf, Pet pet = null)
    {
        int heal = Mathf.FloorToInt(healf);

        if (heal > 0 && Mode.IsPlayerAlive)
        {
			bool inBattle = pet != null && pet.InBattle();
			if (inBattle && pet.negative.Corruption)
			{
				damageOnPlayer(heal);
				displayBuffText(Localization.Get("Corruption"), pet);
				return;
			}
			int temp = 0;
			if (pet != null)
			{
				foreach (var buffHeal in pet.GetAllBuffs<GameEngine_Pet.Skill.BuffHealAffect>(true, true, true))
				{
					temp += buffHeal.BeforeHeal(pet, heal);
				}
			}
			// For an in-battle pet, healOnPet shows the effect on that pet. Otherwise the number
			// appears at the player HP bar.
			if (inBattle)
			{
				healOnPet(heal, pet, true, true);
			}
			else
			{
				if (ui != null)
				{
					Transform healPos = ui.playerHpBar.healPos;
					if (healPos != null)
					{
						displayHealingPoints(Mathf.FloorToInt(heal), healPos.position, new Vector3(0, 30, 0), Vector3.one * 1.74f, healPos.gameObject);
					}
				}
			}
			if (healPlyPartSys != null && healPlyPartSys.activeInHierarchy)
			{
				var partHeal = healPlyPartSys.GetComponentsInChildren<ParticleSystem>();
				foreach (var par in partHeal)
				{
					par.Play();
				}
			}
			int hp = currentMode.GetPlayerHP() + heal + temp;
			currentMode.SetPlayerHP(hp);
			hpStatusCheck();
			if (healsPLog != null)
			{
				healsPLog.Add(new JSONData(heal));
			}
			RoundWriter.heal.player.Add(heal);
			// Buffs are notified here only for a pet that is not in battle.
			if (!inBattle && pet != null)
			{
				AfterHealBuffNotify(pet, heal);
			}
		}
    }

    /// <summary>
    /// Calls AfterHeal on every buff returned by GetAllBuffs&lt;EngineBuff&gt;(true). Nothing is
    /// notified when no pet is given.
    /// </summary>
    void AfterHealBuffNotify(Pet pet, int heal)
    {
        if (pet != null)
        {
            foreach (var buff in GetAllBuffs<EngineBuff>(true))
            {
                buff.AfterHeal(pet, heal);
            }
        }
    }

    /// <summary>
    /// Returns HP as a fraction clamped to 0–1. For example, hp 450 of max 900 gives 0.5.
    /// </summary>
    public float GetHPPercent(Pet pet) { 
        int hp = 0, max = 0;
        GetHP(pet, out hp, out max);
        return Mathf.Clamp01((float)hp / max);
    }

    /// <summary>
    /// 取得一个宠物或玩家的 HP.
    /// </summary>
    /// <param name="pet">若无对应宠物, 对应宠物名字为空对象 或 宠物死亡. </param>
    public void GetHP(Pet pet, out int hp, out int max)
    {
        // Both outputs start at zero, so a null pet or a dead AI enemy reports 0 of 0.
        hp = max = 0;
        if (pet != null)
        {
            // Player pets report the shared player bar and PVP enemies report the enemy bar. Only
            // AI enemies report their own HP, rounded down.
            if (pet.IsPlayer)
            {
                hp = Mode.GetPlayerHP();
                max = Mode.GetPlayerHPMax(true);
            }
            else if (IsPVP)
            {
                hp = Mode.GetEnemyHP();
                max = Mode.GetEnemyHPMax(true);
            }
            else if (pet.IsAlive())
            {
                hp = Mathf.FloorToInt(pet.GetHP());
                max = Mathf.FloorToInt(pet.GetMaxHP(true));
            }
        }
    }

    /// <summary>
    /// Does nothing until alreadyEntry is set. It computes the player's HP fraction and then
    /// updates three things: the normal-mode mission flags, the link-game heal chance, and the red
    /// low-HP warning.
    /// </summary>
    protected virtual void hpStatusCheck()
    {
        if (!alreadyEntry)
        {
            return;
        }
        var curr_player_hp = currentMode.GetPlayerHP();
        var max_player_hp = currentMode.GetPlayerHPMax(true);
        float hpProp = Mathf.Clamp01((float)curr_player_hp / max_player_hp);
        if (Mode is BattleMode_Normal)
        {
            // Because of &=, a mission flag can only go from true to false. Once HP drops below
            // 50%, mission1 stays false even after healing.
            modeNormal.missionMarker.mission1 &= hpProp.CompareTo(0.5f) >= 0;
            modeNormal.missionMarker.mission5 &= hpProp.CompareTo(0.6f) >= 0;
            modeNormal.missionMarker.mission6 &= hpProp.CompareTo(0.7f) >= 0;
        }
        if (Mode is BattleMode_LinkGame)
        {
            // At 40% HP or less, the heal-block extra chance becomes 2; above that it is 1.
            if (hpProp.CompareTo(0.4f) <= 0)
            {
                blockBalancer.healExtraChance = 2f;
            }
            else
            {
                blockBalancer.healExtraChance = 1f;
            }
        }
        if (currentMode.IsPlayerAlive && hpProp.CompareTo(0.25f) <= 0)
        {
            _top_field.GetComponent<Field>().RedPlay();
        }
        else
        {
            _top_field.GetComponent<Field>().StopRedPlay();
        }
    }

    /// <summary>
    /// Applies damage to a victim and returns the amount used. Positive damage is rounded up and
    /// may be lowered by DamageOnUndead. Enemies lose it from their own HP, or from the shared bar
    /// in PVP battles. Any other victim damages the player bar.
    /// </summary>
    public virtual float damageOnPet(Pet attacker, Pet victim, float damage, bool couldSpread = true, bool log = true)
    {
        if (damage > 0)
        {
            int dmg = Mathf.CeilToInt(damage);
            bool willSkillPlay = false;

            if (attacker != null)
                willSkillPlay = attacker.IsSkillPlaying;

            DamageOnUndead(attacker, victim, willSkillPlay, ref dmg);

            // The fractional damage is replaced only when the adjusted integer is smaller. For
            // example, 10.3 rounds to 11; if it stays 11, 10.3 is kept, but if it drops to 5, 5 is
            // used.
            if (((float)dmg).CompareTo(damage) < 0)
            {
                // clamp dmg change
                damage = dmg;
            }
        }

        if (victim.IsEnemy)
        {
            if (IsPVPBattle)
            {
                // damage direct deal to pvp bar
                damageOnEnemyTeam(damage);
            }
            else
            {
                var curr = victim.GetHP();
                var hp = curr - damage;
                victim.setHP(hp);
                if (victim.IsDead())
                {
                    victim.ImDead();
                }

#region Coop
                if (log && _isCoopMode) {
                    // Coop logs identify the enemy by its index in _enemyPets.
                    int position = _enemyPets.IndexOf(victim);
                    insertLog("damage" , position , damage);
                }
#endregion
                if (IsNormalBattle && modeNormal.IsStageGold())
                {
                    UiDroppedCoins dropCoins = Mode.ui.dropCoins;
                    if (dropCoins != null)
                    {
                        // Coins drop in proportion to the damage dealt so far. For example, with a
                        // max reward of 100 and the victim at 30% HP, cDropped = 70. If 50 coins
                        // were already dropped, 20 more fall.
                        float propDmg = 1f - Mathf.Clamp01(hp / victim.GetMaxHP(true));
                        int cDropped = Mathf.FloorToInt(_currentBattle.Meta.maxCoinReward * propDmg);
                        int cDrop = cDropped - (int)modeNormal.coinDropped;
                        if (cDrop > 0)
                        {
                            dropCoins.Drop(victim._standbyPosition, cDrop);
                            modeNormal.coinDropped.Value = cDropped;
                        }
                    }
                }
            } 
        }
        else
        {
            damageOnPlayer(damage);
        }
        return damage;
    }
    
    /// <summary>
    /// Positive damage shows a number. Zero or negative damage shows "Miss" only when isTotal is
    /// set; otherwise nothing is shown.
    /// </summary>
    protected void damageOnPetDisplay(int damageValue, Pet pet, bool isTotal = false, bool shouldDelay = false, bool isCritical = false, bool isBlock = false)
    {
        if (damageValue > 0)
        {
            displayDamage(pet, damageValue, isTotal, shouldDelay, isCritical ,isBlock);
        }
        else if (isTotal)
        {
            // note: display miss
            displayBuffText("Miss", pet);
        }
    }
    
    /// <summary>
    /// Heals a pet with the amount rounded down. With buffs on and Corruption present, the pet
    /// takes that amount as damage to itself instead. Otherwise heal-affect buffs add to the
    /// amount, and glyph-sourced buffs show the passive effect. The HP change, raid report, buff
    /// notice and coop log apply only to living enemies, going to the enemy bar in PVP battles.
    /// Other pets only get the visual effect.
    /// </summary>
    public virtual void healOnPet(float heal, Pet pet, bool withBuff = true, bool log = true)
    {
        heal = Mathf.Floor(heal);
        if (withBuff && pet.negative.Corruption)
        {
            damageOnPet(pet, pet, heal);
            displayBuffText(Localization.Get("Corruption"), pet);
            GuildRaidEnemyHeal(pet,heal,log,false);
            return;
        } else {
            float temp = 0;
            bool haveHealAffect = false;
            if (withBuff && pet != null)
            {
                foreach (var buff in pet.GetAllBuffs<GameEngine_Pet.Skill.BuffHealAffect>(true, true, true))
                {
                    temp += buff.BeforeHeal(pet, (int)heal);
                    haveHealAffect |= buff.isGlyphEffect;
                }
            }

            if (haveHealAffect && pet != null)
                ShowPassiveEffect(pet);

            heal += temp;

            // A failure in the visual effect is swallowed so the HP change still happens.
            try {
                HealDisplayEffect(pet, heal);
            } catch { }

            if (pet.IsEnemy && pet.IsAlive()) {
                if (IsPVPBattle)
                {
                    healOnEnemyTeam(heal, pet);
                }
                else
                {
                    pet.HealHP(heal);
                    RoundWriter.heal.Heal(pet.PetData.SerialId, (int)heal);
                }

                GuildRaidEnemyHeal(pet,heal,log,true);

                AfterHealBuffNotify(pet, (int)heal);
                // Send log to the monsters
                if (log && _isCoopMode) {
                    // CoopLog
                    int position = _enemyPets.IndexOf(pet);
                    insertLog("heal", position, heal);
                }
            }
        }
    }

    /// <summary>
    /// Calls SomeoneDead on every buff, but only when the pet is really dead.
    /// </summary>
    internal void PetDead(Pet pet)
    {
        if (pet.IsDead())
        {
            foreach (var buff in GetAllBuffs<EngineBuff>(true))
            {
                buff.SomeoneDead(pet);
            }
        }
    }

    /// <summary>
    /// Skipped in quick PvP. The heal prefab is loaded once and cached in healPrefab, and if
    /// loading fails nothing is shown. The coroutine runs on the pet, so Unity stops it if that pet
    /// is destroyed or deactivated.
    /// </summary>
    public void HealDisplayEffect(Pet pet, float heal)
    {
        if (m_IsQuickPVPMode)
            return;

        if (healPrefab == null)
        {
            healPrefab = AssetsManager.LoadLSkillEffectAssetWithName("SkillHeal");
            if (healPrefab == null) return;
        }
        if (heal > 0)
        {
            pet.StartCoroutine(HealEffect(pet, heal, healPrefab));
        }
    }
    /// <summary>
    /// Waits until the pet has stopped moving and tackling, plus 0.1 s more. It then spawns the
    /// heal animation as a child of the pet, sets the sound to the SFX volume, destroys the
    /// animation after 3 s, and shows the healed number.
    /// </summary>
    public IEnumerator HealEffect(Pet pet, float heal, GameObject prefab)
    {
        if (m_IsQuickPVPMode)
            yield break;

        var s01 = new WaitForSeconds(0.1f);
        while (pet._didMoved || pet._isTackling)
            yield return s01;

        yield return s01;

        if (prefab != null)
        {
            GameObject ani = (GameObject)Instantiate(prefab);
            if (ani != null)
            {
                ani.transform.parent = pet.gameObject.transform;
                // The z of -10 and the render order of 10 put the effect in front of the pet.
                ani.transform.localPosition = new Vector3(0, 0, -10);
                ani.transform.localScale = Vector3.one;
                Utility.ResetSpineShader(ani, "Spine/Skeleton");
                Utility.ResetPariticlesShader(ani);

                var sk = ani.GetComponentInChildren<SkeletonAnimation>();
                if (sk)
                    sk.state.SetAnimation(2, "Play", false);

                Utility.ResetRenderOrder(ani, 10);

                AudioSource voice = ani.GetComponentInChildren<AudioSource>();
                if (voice != null)
                    voice.volume = Config.CurrentSetting[ConfigKey.kLocalSettingSFX].AsFloat;

                Destroy(ani, 3.0f);
            }
        }

        // The number is raised by a quarter of the pet sprite's scaled height so it appears over
        // the pet's body.
        Vector3 offset = new Vector3(0, pet.GetComponent<UISprite>().localSize.y * pet.transform.localScale.y * 0.25f, -1);
        displayHealingPoints(Mathf.FloorToInt(heal), pet.transform.position, offset);
    }
}
