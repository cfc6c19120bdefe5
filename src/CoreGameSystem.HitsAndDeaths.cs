/*
 * Resolves what happens after a pet's attack lands and decides when a battle ends, on the battle
 * controller. HitFinish walks the per-target damage map in pet.AttackOnTarget, applies each hit,
 * fires buff hooks, updates damage counters and the round log, then settles vampire healing,
 * reflected damage and chase attacks before clearing the map. PetAttack computes the damage for a
 * single victim through buff hooks, damage reducers, shield storage and DamageOnUndead. CheckLose
 * and CheckLoseNoWait choose between game over, game clear, a revive coroutine, or carrying on.
 * The reviving flag is shared by these methods: while it is set, CheckLose, CheckLoseNoWait,
 * isAllEnemyDead and KillEnemey do nothing.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public partial class CoreGameSystem : MonoBehaviour {

    /// <summary>
    /// Entries in AttackOnTarget that have a null target or floor to zero damage get no damage,
    /// hooks, display, vampire or log entry, but they are still passed to the AfterAttack reflect
    /// pass and still receive AttackStopped. The map is cleared at the end, so HitFinish is meant
    /// to run once per filled map.
    /// </summary>
    protected virtual void HitFinish(Pet pet) {
        // godAttack counts for only one call, because it is reset to false on the last line of
        // this method.
        bool isSkillAttack = pet.IsSkillPlaying || (godAttack && pet.IsGod);
        // The battle-wide buffs are copied into their own list before any damage is applied, and
        // this list is what the AfterAttack reflect loop below iterates.
        var allBuffs = new List<GameEngine_Pet.Skill.Status_Buff>(GetAllBuffs<GameEngine_Pet.Skill.Status_Buff>(true, true, true, true, true, true));
        pet.isSkillAttack = isSkillAttack;
        //write damage log
        BattleHitWriter.Attack hit = new BattleHitWriter.Attack {
            serial = pet.IsGod ? pet.GodData.pet_id : pet.PetData.SerialId,
            charger = pet.charger,
            baseExtra = pet.baseExtra,
            buffExtra = pet.buffExtra,
            isSkill = isSkillAttack ? 1 : 0,
        };
        //write damege log end

        foreach (KeyValuePair<Pet, DamageContainer> pair in pet.AttackOnTarget) {
            Pet attackable = pair.Key;
            // Damage is floored before use: 12.9 becomes 12, and 0.7 becomes 0, which makes the
            // entry skipped.
            int damage = Mathf.FloorToInt(pair.Value.damage);

            if (attackable == null || damage <= 0) {
                continue;
            } else {
                damageOnPet(pet, attackable, damage, true, true);
            }

            // Crit hooks run after the damage has been applied, attacker's buffs first and then
            // the target's. The block hooks below follow the same order.
            if (pair.Value.isCrit) {
                foreach (GameEngine_Pet.Skill.Status_Buff i in pet.GetAllBuffs<GameEngine_Pet.Skill.Status_Buff>(true, true, true)) {
                    i.AfterCriticalDamage(pet, attackable, damage, pair.Value.criticalMultiplier, isSkillAttack);
                }
                foreach (GameEngine_Pet.Skill.Status_Buff i in attackable.GetAllBuffs<GameEngine_Pet.Skill.Status_Buff>(true, true, true)) {
                    i.AfterCriticaled(pet, attackable, damage, pair.Value.criticalMultiplier, isSkillAttack);
                }
            }

            if (pair.Value.isBlock) {
                foreach (GameEngine_Pet.Skill.Status_Buff i in pet.GetAllBuffs<GameEngine_Pet.Skill.Status_Buff>(true, true, true)) {
                    i.AfterBlocked(pet, attackable, damage, pair.Value.blockMultiplier, isSkillAttack);
                }
                foreach (GameEngine_Pet.Skill.Status_Buff i in attackable.GetAllBuffs<GameEngine_Pet.Skill.Status_Buff>(true, true, true)) {
                    i.AfterBlockDamage(pet, attackable, damage, pair.Value.blockMultiplier, isSkillAttack);
                }
            }
            // The hit can be shown as two numbers. With damage 100 and damage2Display 30, it shows
            // 70 as a normal number and 30 with the fourth flag set. If the remainder is 1 or less
            // (damage 30, damage2Display 29.5 gives floor(0.5) = 0), the full damage is shown as a
            // single number instead.
            int damageShow = Mathf.FloorToInt(damage - pair.Value.damage2Display);
            if (pair.Value.damage2Display > 0) {
                if (damageShow > 1) {
                    damageOnPetDisplay(Mathf.FloorToInt(damage - pair.Value.damage2Display), attackable, true, false, pair.Value.isCrit, pair.Value.isBlock);
                    damageOnPetDisplay(Mathf.FloorToInt(pair.Value.damage2Display), attackable, true, true, pair.Value.isCrit, pair.Value.isBlock);
                } else {
                    damageOnPetDisplay(damage, attackable, true, false, pair.Value.isCrit, pair.Value.isBlock);
                }
            } else {
                damageOnPetDisplay(damage, attackable, true, false, pair.Value.isCrit, pair.Value.isBlock);
            }
            // This per-target overload only lets each Vampire buff absorb against this victim. The
            // amount gathered is healed later by the single-pet overload after the loop.
            VampireHeal(pet, attackable, damage);

            Mode.damageInBattle.Value += damage;
            Mode.damageInMove.Value += damage;

            // damageHighest keeps the largest damageInMove value seen so far, and it is checked
            // after every target's damage is added.
            if (Mode.damageHighest < Mode.damageInMove) {
                Mode.damageHighest.Value = Mode.damageInMove;
            }

            if (damageLog != null) { damageLog.Add(new SimpleJSON.JSONData(damage)); }
            //write damage log
            int isCrit = pair.Value.isCrit ? 1 : 0,
                isblock = pair.Value.isBlock ? 1 : 0;
            // The logged multipliers come from the PVP config plus the attacker's ability
            // percentages, not from the DamageContainer. For example, critDamage 50 adds 0.5 to
            // pvpCritMultiplier.
            float critMultiplier = Config.pvpCritMultiplier + pet.Ability.critDamage / 100f,
                blockMult = Config.pvpBlockDamageReduction + pet.Ability.blockPercent / 100f;
            hit.hits.Add(new BattleHitWriter.Hit {
                who = attackable.PetData.SerialId,
                damage = damage,
                critMultiplier = critMultiplier,
                blockPercent = blockMult,
                isCrit = isCrit,
                isBlock = isblock
            });
            //write damage log end
        }
        // The attack record is added to the round log only if at least one target produced a
        // logged hit.
        if (hit.hits.Count > 0) { RoundWriter.hits.list.Add(hit); }
        // Reflect is summed over every map entry times every buff in the snapshot, using floored
        // damage, so skipped entries still count here.
        int reflect = 0;
        foreach (KeyValuePair<Pet, DamageContainer> pair in pet.AttackOnTarget) {
            foreach (GameEngine_Pet.Skill.Status_Buff i in allBuffs) {
                reflect += i.AfterAttack(pet, pair.Key,
                    Mathf.FloorToInt(pair.Value.damage), isSkillAttack
                );
            }
        }
        // Vampire healing runs before reflect, so the heal is applied while the attacker has not
        // yet taken the reflected damage. Both methods write their results into the same hit
        // record.
        GuildRaidSendDamage(pet);
        VampireHeal(pet, hit);
        ReflectDamage(pet, reflect, hit);
        if (reflexLog != null) { reflexLog.Add(new SimpleJSON.JSONData(Mathf.FloorToInt(reflect))); }
        foreach (GameEngine_Pet.Skill.Status_Buff i in pet.GetAllBuffs<GameEngine_Pet.Skill.Status_Buff>(true, true, true)) {
            i.AfterAttack(pet, isSkillAttack);
        }
        bool haveChase = false;
        float extraChaseDamage = 0;
        // In PVP, a skill attack sets DestroyedRune to 3 and recalculates the normal attack, so a
        // chase below uses the refreshed value.
        if (isSkillAttack && this.IsPVP) {
            pet.DestroyedRune = 3;
            pet.CurrentNormalAttack = this.calculateCurrentTurnNormalDamage(pet);
        }
        // haveChase is true if any chase buff has hitAgain set. The chase damage is the sum of
        // GetChaseDamage over those buffs, and it replaces x rather than adding to it. For
        // example, with x = 200 and two buffs returning 100 and 60, x becomes 160.
        foreach (GameEngine_Pet.Skill.BuffChaseAttack i in pet.GetAllBuffs<GameEngine_Pet.Skill.BuffChaseAttack>(true, true, true)) {
            haveChase |= i.hitAgain;
            if (i.hitAgain && pet.CurrentNormalAttack != null) {
                extraChaseDamage += i.GetChaseDamage(pet.CurrentNormalAttack.x);
            }
        }
        if (haveChase && pet.CurrentNormalAttack != null) { pet.CurrentNormalAttack.x = extraChaseDamage; }
        // AttackStopped must run while the map still holds every target, because the map is
        // cleared on the next step.
        foreach (KeyValuePair<Pet, DamageContainer> pair in pet.AttackOnTarget) {
            pair.Key.AttackStopped();
        }

        pet.AttackOnTarget.Clear();

        // Only skill attacks check for win or loss at this point. Normal hits leave that check to
        // other code.
        if (isSkillAttack) { CheckLose(); }

        godAttack = false;
    }

    /// <summary>
    /// Nothing happens unless the reflect amount is positive. That check is made before the hooks
    /// run, so the amount shown and applied is whatever is left after BeforeReflect (which may
    /// change it through ref) and the attacker's Buff413 AnyReduce subtractions. Each subtraction
    /// is truncated to int. The damage is applied with a null sender, and AfterReflect and
    /// hit.reflect receive the final amount.
    /// </summary>
    protected virtual void ReflectDamage(Pet pet, int reflect, BattleHitWriter.Attack hit = null) {
        if (reflect > 0) {
            pet.hadReflect = true;
            foreach (GameEngine_Pet.Skill.Status_Buff j in GetAllBuffs<GameEngine_Pet.Skill.Status_Buff>(true, true, true, true, true, true)) {
                j.BeforeReflect(pet, ref reflect);
            }
            foreach (GameEngine_Pet.Skill.Buff413 i in pet.GetAllBuffs<GameEngine_Pet.Skill.Buff413>(true, true, true)) {
                reflect -= (int)i.AnyReduce(reflect);
            }
            damageOnPetDisplay(reflect, pet, true, false, false, false);
            damageOnPet(null, pet, reflect, true, true);
            foreach (GameEngine_Pet.Skill.Status_Buff j in GetAllBuffs<GameEngine_Pet.Skill.Status_Buff>(true, true, true, true, true, true)) {
                j.AfterReflect(pet, reflect);
            }
            if (hit != null) { hit.reflect = reflect; }
        }
    }
    /// <summary>
    /// Revives the player team at once. Each pet's HP becomes its max HP times the percent, so 1000
    /// max HP at 0.3 gives 300. Negative StatusLimit buffs are ended and removed, and the pet's
    /// position is reset. _canPlay and reviving stay changed only for the duration of the call.
    /// </summary>
    public void RevivePlayerNoWait(float withHPPercent) {
        _canPlay = false;
        reviving = true;
        foreach (Pet i in _playerPets) {
            i.setHP(i.GetMaxHP(true) * withHPPercent);
            ShowPassiveEffect(i);
            i.IsDeadFinish = false;
            foreach (GameEngine_Pet.Skill.StatusLimit j in i.GetAllBuffs<GameEngine_Pet.Skill.StatusLimit>(true, true, false)) {
                if (j.isNegative) { j.isEnd = true; }
            }
            i.RemoveEndedBuffs();
            i.resetPostion();
        }
        currentMode.SetPlayerHP(withHPPercent);
        _canPlay = true;
        reviving = false;
    }
    /// <summary>
    /// Coroutine version of the player revive. It waits 2 seconds, plays idle, and waits for each
    /// pet's position reset in turn. reviving stays true for the whole time, so death checks and
    /// isAllEnemyDead return false until it finishes.
    /// </summary>
    public IEnumerator RevivePlayer(float withHPPercent) {
        _canPlay = false;
        reviving = true;
        yield return new WaitForSeconds(2);
        foreach (Pet i in _playerPets) {
            i.setHP(i.GetMaxHP(true) * withHPPercent);
            ShowPassiveEffect(i);
            i.IdlePlay();
            i.IsDeadFinish = false;
            foreach (GameEngine_Pet.Skill.StatusLimit j in i.GetAllBuffs<GameEngine_Pet.Skill.StatusLimit>(true, true, false)) {
                if (j.isNegative) { j.isEnd = true; }
            }
            i.RemoveEndedBuffs();
            yield return i.resetPostionAfterDelay(0);
        }
        currentMode.SetPlayerHP(withHPPercent);
        _canPlay = true;
        reviving = false;
    }
    /// <summary>
    /// Enemy counterpart of RevivePlayer. Team HP is set to the floor of max HP times the percent,
    /// so 5000 at 0.25 gives 1250.
    /// </summary>
    public IEnumerator ReviveEnemy(float withHpPercent) {
        _canPlay = false;
        reviving = true;
        yield return new WaitForSeconds(2);
        foreach (Pet i in _enemyPets) {
            i.setHP(i.GetMaxHP(true) * withHpPercent);
            ShowPassiveEffect(i);
            i.IdlePlay();
            i.IsDeadFinish = false;
            foreach (GameEngine_Pet.Skill.StatusLimit j in i.GetAllBuffs<GameEngine_Pet.Skill.StatusLimit>(true, true, false)) {
                if (j.isNegative) { j.isEnd = true; }
            }
            i.RemoveEndedBuffs();
            yield return i.resetPostionAfterDelay(0);
        }
        currentMode.SetEnemyHP(Mathf.FloorToInt(currentMode.GetEnemyHPMax(true) * withHpPercent), false);
        _canPlay = true;
        reviving = false;
    }
    /// <summary>
    /// Works like CheckLose, except that a player revive is applied at once through
    /// RevivePlayerNoWait and the RevivePlayer coroutine is then started as well. It returns true
    /// only when a GameOver or GameClear coroutine is started.
    /// </summary>
    public bool CheckLoseNoWait() {
        if (reviving) { return false; }
        if (currentMode.IsPlayerDead) {
            canCastGodSkill = false;
            foreach (Pet i in GetPlayerTeam(true)) {
                i.DiePlay(true);
            }

            // Revive buffs are looked for only in PVP, and the first Buff424 that reports
            // HasRevive decides the revive percent.
            if (IsPVP) {
                foreach (GameEngine_Pet.Skill.Buff424 i in GetAllBuffs<GameEngine_Pet.Skill.Buff424>(true, false)) {
                    if (i.HasRevive()) {
                        _canPlay = false;
                        reviving = true;
                        RevivePlayerNoWait(i.revivePercent);
                        StartCoroutine(RevivePlayer(i.revivePercent));
                        return false;
                    }
                }
            }
            StartCoroutine(GameOver(SocketReason.LoseZero, currentMode.HasEaster));
            return true;
        } else if (IsPVP) {
            // Passing true forces a fresh count instead of the cached allEnemyDead value.
            if (isAllEnemyDead(true)) {
                foreach (Pet i in _enemyPets) {
                    if (i != null && i.InBattle()) {
                        i.DiePlay(false);
                    }
                }
                foreach (GameEngine_Pet.Skill.Buff424 i in GetAllBuffs<GameEngine_Pet.Skill.Buff424>(false)) {
                    if (i.HasRevive()) {
                        _canPlay = false;
                        reviving = true;
                        StartCoroutine(ReviveEnemy(i.revivePercent));
                        return false;
                    }
                }
                StartCoroutine(GameClear());
                return true;
            } else if (currentMode.IsOverRoundLimit()) {
                StartCoroutine(GameOver(SocketReason.RoundOver));
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Returns true only when a GameOver or GameClear coroutine has started. It returns false while
    /// reviving, when a revive coroutine was started instead, or when the battle carries on.
    /// </summary>
    public bool CheckLose() {
        if (reviving) { return false; }
        if (currentMode.IsPlayerDead) {
            canCastGodSkill = false;
            foreach (Pet i in GetPlayerTeam(true)) {
                i.DiePlay(true);
            }

            if (IsPVP) {
                foreach (GameEngine_Pet.Skill.Buff424 i in GetAllBuffs<GameEngine_Pet.Skill.Buff424>(true, false)) {
                    if (i.HasRevive()) {
                        _canPlay = false;
                        reviving = true;
                        StartCoroutine(RevivePlayer(i.revivePercent));
                        return false;
                    }
                }
            }
            StartCoroutine(GameOver(SocketReason.LoseZero, currentMode.HasEaster));
            return true;
        } else if (IsPVP) {
            if (isAllEnemyDead(true)) {
                foreach (Pet i in _enemyPets) {
                    if (i != null && i.InBattle()) {
                        i.DiePlay(false);
                    }
                }
                foreach (GameEngine_Pet.Skill.Buff424 i in GetAllBuffs<GameEngine_Pet.Skill.Buff424>(false)) {
                    if (i.HasRevive()) {
                        _canPlay = false;
                        reviving = true;
                        StartCoroutine(ReviveEnemy(i.revivePercent));
                        return false;
                    }
                }
                StartCoroutine(GameClear());
                return true;
            } else if (currentMode.IsOverRoundLimit()) {
                StartCoroutine(GameOver(SocketReason.RoundOver));
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Coroutine that tidies up after a skill cast. It clears targets, runs AfterSkill hooks,
    /// refreshes buff icons and the board, waits out any block swap, moves the game state on, runs
    /// a chase attack if one is pending, and finally resets the skill flags.
    /// </summary>
    private IEnumerator AfterSkillCast(Pet pet) {

        pet.AttackOnTarget.Clear();

        pet.GetAllBuffs<GameEngine_Pet.Skill.Status_Buff>(true, true, true).ForEach(buff => {
            buff.AfterSkill();
        });

        newBuffStatusFromPet(pet);
        if (_top_field != null) {
            _top_field.GetComponent<Field>().resumeDarkPlay();
        }

        displayAvailableBlocks();

        // The wait loop ends only when isSwapBlock is set false outside this method. After that,
        // one extra 0.1 second passes before EndSwapBlock is called.
        isSwapBlock = _gameState == GameState.GAME_SWAP_BLOCK;
        if (isSwapBlock) {
            WaitForSeconds s01 = new WaitForSeconds(0.1f);
            while (isSwapBlock) {
                yield return s01;
            }
            yield return s01;
            EndSwapBlock();
        }

        // Enemy death is counted once, after the swap wait, and the same value is used by both
        // state branches below.
        bool isEnemyAllDead = isAllEnemyDead(true);

        // Outside PVP, a player cast hands off to coop or moves to GAME_WORK once all enemies are
        // dead. An enemy cast returns to GAME_PLAYING unless the game has ended or CheckLose ends
        // it now.
        if (!IsPVP) {
            _lastAnimationName = "SkillCastEnd";
            Mode.SkillCastEnd(pet);

            if (pet.IsPlayer) {
                if (IsCoopBattle && !switchToSingle) {
                    Coop_SkillFinish();
                } else if (isEnemyAllDead) {
                    changeGameState(GameState.GAME_WORK);
                }
            } else if (!_gameEnd && !CheckLose()) {
                changeGameState(GameState.GAME_PLAYING);
            }
        }
        if (!pet.IsEnemy) {
            if (IsCoopBattle && !switchToSingle) {
                if (isEnemyAllDead) {
                    sendRoundEndLogData();
                }
            } else if (_gameState != GameState.GAME_WORK) {
                // With no skill on the board, play resumes only from GAME_ATTACKING while enemies
                // remain. With a skill on the board, play always resumes, unless the state is
                // GAME_WORK.
                if (!_skillOnBoard) {
                    if (_gameState == GameState.GAME_ATTACKING && !isEnemyAllDead) {
                        changeGameState(GameState.GAME_PLAYING);
                        displayAvailableBlocks();
                    }
                } else {
                    changeGameState(GameState.GAME_PLAYING);
                }
            }
            _skillOnBoard = false;
            AttackEndUI();
        }

        bool chase = false;
        foreach (GameEngine_Pet.Skill.BuffChaseAttack i in pet.GetAllBuffs<GameEngine_Pet.Skill.BuffChaseAttack>(true, true, true)) {
            chase |= i.hitAgain;
        }
        // A chase attack runs to completion before the skill flags below are cleared, so the skill
        // still counts as playing during the chase.
        if (chase) {
            resetPetDmgContainer(pet, true);
            yield return StartCoroutine(AttackTurnNormal(pet));
        }

        try {
            pet.skillWriter = null;
        } catch (System.Exception ex) {
            throw ex;
        }

        pet.skillUsing = null;
        waitAttackSkill = false;
        playingSkill = false;
        coopWaitSkill = false;
        isAutoCalculating = false;

        // actionTotal is counted only outside PVP.
        if (!IsPVP) {
            ++Mode.actionTotal;
        }
    }

    private void VampireHeal(Pet attacker, Pet victim, float damage) {
        foreach (GameEngine_Pet.Skill.BuffPositive.Vampire vampire in attacker.GetAllBuffs<GameEngine_Pet.Skill.BuffPositive.Vampire>(true, true, true)) {
            if (vampire.CouldVampire(attacker, victim)) {
                vampire.AbsorbHeal(victim, damage);
            }
        }
    }
    /// <summary>
    /// Sums every Vampire buff's stored amount (truncated to int) and resets each buff so the
    /// amount is not healed twice. The heal goes to the player team's HP, to the enemy team in PVP,
    /// or otherwise to the pet alone. A null or dead pet gets nothing, its buffs are not reset, and
    /// hit.vampire is not written.
    /// </summary>
    private void VampireHeal(Pet pet, BattleHitWriter.Attack hit = null) {
        if (pet != null && pet.IsAlive()) {
            int vampire = 0;
            foreach (GameEngine_Pet.Skill.BuffPositive.Vampire i in pet.GetAllBuffs<GameEngine_Pet.Skill.BuffPositive.Vampire>(true, true, true)) {
                vampire += (int)i.vampire;
                i.Reset();
            }
            if (vampire > 0) {
                if (pet.IsPlayer) {
                    healOnPlayer(vampire);
                } else if (IsPVP) {
                    healOnEnemyTeam(vampire);
                } else {
                    healOnPet(vampire, pet);
                }
                displayBuffText(Localization.Format("buff_vampire", vampire), pet, 0);
            }
            if (hit != null) { hit.vampire = vampire; }
        }
    }
    /// <summary>
    /// Computes one victim's damage. When atk.z2 is not -1, a second damage value is calculated on
    /// a copy with z replaced by z2, so atk itself keeps its z. Both values go through the same
    /// hooks and reducers, and the larger one is kept. The returned container keeps the crit and
    /// block data of the first calculation, with only its damage replaced. A null attacker or
    /// victim yields a zero container.
    /// </summary>
    private DamageContainer PetAttack(Pet attacker, Pet victim, CurrentRoundAttack atk, bool isSkill = false) {

        int damage = 0;

        if (attacker != null && victim != null) {
            DamageContainer d = calculateFinalDamage(atk, victim, attacker);
            DamageContainer dx = DamageContainer.Empty();
            if (atk.z2 != -1) {

                CurrentRoundAttack ax = atk.Copy();
                ax.z = atk.z2;
                dx = calculateFinalDamage(ax, victim, attacker);
            }
            damage = Mathf.FloorToInt(d.damage);
            int damage2 = Mathf.FloorToInt(dx.damage);

            atk.targets.AddUnqiue(victim);

            // before attack

            int reflect = 0;
            int reflect2 = 0;
            // Each BeforeAttack hook runs twice per buff, once for each damage value, and whatever
            // it returns is added to that value.
            if (atk.couldSelfBuff) {
                foreach (GameEngine_Pet.Skill.Status_Buff i in attacker.GetAllBuffs<GameEngine_Pet.Skill.Status_Buff>(true, true, true)) {
                    reflect += i.BeforeAttack(attacker, victim, damage, isSkill);
                    reflect2 += i.BeforeAttack(attacker, victim, damage2, isSkill);
                }
            }

            if (atk.couldTargetBuff) {
                foreach (GameEngine_Pet.Skill.Status_Buff i in victim.GetAllBuffs<GameEngine_Pet.Skill.Status_Buff>(true, true, true)) {
                    reflect += i.BeforeAttack(attacker, victim, damage, isSkill);
                    reflect2 += i.BeforeAttack(attacker, victim, damage2, isSkill);
                }
            }

            damage += reflect;
            damage2 += reflect2;

            // Reducers and shields are skipped when damage is not positive or when (int)atk.y
            // equals 3.
            if (damage > 0 && (int)atk.y != 3) {
                int reduce = 0;
                int reduce2 = 0;
                bool haveDodge = false;
                foreach (GameEngine_Pet.Skill.Status_Buff i in victim.GetAllBuffs<GameEngine_Pet.Skill.Status_Buff>(true, true, true)) {
                    if (i is GameEngine_Pet.Skill.BuffPositive.IDamageReduce) {
                        bool ok = true;
                        // When the attack cannot be affected by the target's debuffs, only the
                        // Combo, RunePlus and IceSeal reducers still apply. Rune and every other
                        // reducer are ignored.
                        if (!atk.couldTargetDeBuff) {
                            if (i is GameEngine_Pet.Skill.BuffPositive.BuffShield.Combo) {
                                ok = true;
                            } else if (i is GameEngine_Pet.Skill.BuffPositive.BuffShield.RunePlus) {
                                ok = true;
                            } else if (i is GameEngine_Pet.Skill.BuffPositive.BuffShield.Rune) {
                                ok = false;
                            } else if (i is GameEngine_Pet.Skill.BuffNegative.IceSeal) {
                                ok = true;
                            } else {
                                ok = false;
                            }
                        }
                        if (ok) {
                            GameEngine_Pet.Skill.BuffPositive.IDamageReduce t = (GameEngine_Pet.Skill.BuffPositive.IDamageReduce)i;
                            reduce += t.ReduceDamage(attacker, victim, damage, (int)atk.z, isSkill);
                            reduce2 += t.ReduceDamage(attacker, victim, damage2, (int)atk.z2, isSkill);
                        }
                        // haveDodge is set for any dodge reducer, whether or not it was allowed to
                        // reduce this attack.
                        if (i is GameEngine_Pet.Skill.BuffDodge) { haveDodge = true; }
                    }
                }

                damage -= reduce;
                damage2 -= reduce2;

                // The larger result wins: 80 from z and 120 from z2 gives 120.
                if (damage2 > damage) {
                    damage = damage2;
                }

                // Stored shields absorb only after the choice between the two values, and they use
                // z rather than z2.
                int stored = 0;
                if (damage > 0) {
                    foreach (GameEngine_Pet.Skill.Status_Buff i in victim.GetAllBuffs<GameEngine_Pet.Skill.Status_Buff>(true, true, true).Where(x => { return x is GameEngine_Pet.Skill.BuffPositive.BuffShield.Store; })) {
                        GameEngine_Pet.Skill.BuffPositive.BuffShield.Store x = (GameEngine_Pet.Skill.BuffPositive.BuffShield.Store)i;
                        stored += x.ReduceShieldStorage(attacker, victim, damage, (int)atk.z, isSkill);
                    }

                    damage -= stored;
                }

                // Message priority is dodge, then stored shield, then immune, then reduced. The
                // immune check sees negative damage because the clamp to zero comes after it.
                if (reduce > 0 || reduce2 > 0 || stored > 0) {
                    if (haveDodge) {
                        displayBuffText(Localization.Get("buff_dodge_desc"), victim, 0);
                    } else if (stored > 0) {
                        displayDamageShieldStore(victim, stored);
                    } else if (damage < 0) {
                        displayBuffText(Localization.Get("immune"), victim, 0);
                    } else {
                        displayBuffText(Localization.Get("dmgreduce"), victim, 0);
                    }
                }
            }

            if (damage < 0) { damage = 0; }

            if (damage > 0) {
                DamageOnUndead(attacker, victim, isSkill, ref damage);
            }

            d.damage = damage;
            return d;
        }
        return new DamageContainer(damage, false, 0, false, 0);
    }

    /// <summary>
    /// Acts only when the damage would reach the target's HP from GetHP. Player targets, and any
    /// target in PVP, use the team-wide Death buffs for their side; other targets use their own.
    /// Once any IsUndead returns true, that buff and every later one call ReduceDamage. The logged
    /// value is hp minus final damage minus original damage: hp 100, original 150, final 99 gives
    /// -149.
    /// </summary>
    protected void DamageOnUndead(Pet Sender, Pet Target, bool isSkill, ref int damageOnTarget) {
        if (damageOnTarget <= 0) {
            return;
        }
        int hp = 0;
        int thp = 0;

        GetHP(Target, out hp, out thp);

        if (damageOnTarget >= hp) {
            bool undead = false;
            int s = damageOnTarget;
            List<GameEngine_Pet.Skill.BuffPositive.Death> death = new List<GameEngine_Pet.Skill.BuffPositive.Death>();
            if (Target.IsPlayer || IsPVP) {
                death.AddRange(GetAllBuffs<GameEngine_Pet.Skill.BuffPositive.Death>(Target.IsPlayer, Target.IsEnemy));
            } else {
                death.AddRange(Target.GetAllBuffs<GameEngine_Pet.Skill.BuffPositive.Death>(true, true, true));
            }
            foreach (GameEngine_Pet.Skill.BuffPositive.Death i in death) {
                undead |= i.IsUndead(Sender, Target, damageOnTarget, isSkill);
                if (undead) {
                    i.ReduceDamage(hp, ref damageOnTarget);
                }
            }

            if (undead) {
                SimpleJSON.JSONData data = new SimpleJSON.JSONData(hp - damageOnTarget - s);
                if (Target.IsPlayer) {
                    if (absorbLogP != null) { absorbLogP.Add(data); }
                } else if (absorbLogE != null) {
                    absorbLogE.Add(data);
                }
            }
        }
    }
    /// <summary>
    /// Acts only on an enemy and never while reviving. The enemy's slot is set to null rather than
    /// removed, so other enemies keep their indices. The state moves to GAME_WORK only when no
    /// enemy is left in battle, none is animating or holding a normal attack, the battle is not
    /// coop, and the state is not already GAME_WORKING; a block swap keeps its own state.
    /// </summary>
    private void KillEnemey(Pet sender) {
        if (sender != null && sender.IsEnemy && !reviving) {
            int index = _enemyPets.IndexOf(sender);
            if (index >= 0) {
                _enemyPets[index] = null;
            }
            sender.isDyingAnimating = false;
            Object.Destroy(sender.transform.parent.gameObject);

            bool allP = true;
            bool allNull = true;

            foreach (Pet p in _enemyPets) {
                if (p != null) {
                    if (p.InBattle()) {
                        allNull = false;
                    }
                    if (p.IsHitAnimating || p.isDyingAnimating || p.CurrentNormalAttack != null) {
                        allP = false;
                    }
                }
            }

            if (allNull) {
                if (allP && !IsCoopBattle && _gameState != GameState.GAME_WORKING) {
                    if (this.coNextWave != null) {
                        StopCoroutine(this.coNextWave);
                    }
                    if (_gameState != GameState.GAME_SWAP_BLOCK) {
                        changeGameState(GameState.GAME_WORK);
                    }
                }
            }
        }
    }
    /// <summary>
    /// RewardList is nulled right after the coroutine starts, so a later call for the same pet
    /// drops nothing. The coroutine keeps its own reference to the list.
    /// </summary>
    public void WillDie(Pet sender) {
        if (sender.IsEnemy && sender.PetData.RewardList != null) {
            StartCoroutine(readReward(sender.PetData.RewardList, sender._standbyPosition));
            sender.PetData.RewardList = null;
        }
    }
    /// <summary>
    /// Drops are spaced 0.2 seconds apart, so three rewards finish about 0.4 seconds after the
    /// first.
    /// </summary>
    protected IEnumerator readReward(List<RewardData> dataList, Vector3 stand) {
        foreach (RewardData data in dataList) {
            DropReward(stand, data);
            yield return new WaitForSeconds(0.2f);
        }
    }

    /// <summary>
    /// Coin rewards use the coin drop, and every other reward type uses the chest drop. Nothing is
    /// dropped if that UI element is null.
    /// </summary>
    private void DropReward(Vector3 stand, RewardData data) {
        UiDropped drop = null;
        if (data.RewardType == RewardType.Coin) {
            drop = Mode.ui.dropCoins;
        } else {
            drop = Mode.ui.dropChest;
        }
        if (drop != null) {
            drop.Drop(stand, data.Value);
        }
    }
    /// <summary>
    /// In a PVP battle, enemies keep idling while the enemy team is alive. Elsewhere, each enemy
    /// decides for itself, and player pets follow the player team's HP.
    /// </summary>
    public bool PetShouldResumeIdlePlay(Pet sender) {
        if (sender.IsEnemy) {
            if (IsPVPBattle) {
                return !isAllEnemyDead(false);
            } else {
                return sender.IsAlive();
            }
        } else {
            return currentMode.IsPlayerAlive;
        }
    }

    protected void PlayWalkingAnimation(List<Pet> petList, bool isEntry = true) {
        if (m_IsQuickPVPMode) {
            return;
        }
        if (petList != null) {
            foreach (Pet pet in petList) {
                pet.WalkingPlay(isEntry);
            }
        }
    }

    /// <summary>
    /// Bosses are skipped. The parent of the skill-turn label is shown only when the pet has a
    /// skill.
    /// </summary>
    protected virtual void PrepareEnemyPetsOnFinishedWorking() {
        if (m_IsQuickPVPMode) {
            return;
        }
        foreach (Pet enemy in _enemyPets) {
            if (enemy != null && !enemy.PetData.IsBoss) {
                SetPetIdleForm(enemy);
                if (enemy._skillTurnLabel != null) {
                    enemy._skillTurnLabel.transform.parent.gameObject.SetActive(enemy.runtimeSkill.HasSkill);
                }
            }
        }
    }

    protected virtual void SetPetIdleForm(Pet pet) {
        if (m_IsQuickPVPMode) {
            return;
        }
        if (pet != null) {
            pet.IdlePlay();
            pet.transform.parent.gameObject.SetActive(true);
            pet.HPBarObject.SetActive(true);
        }
    }

    /// <summary>
    /// The entry walk runs at most once, and only when move-in is enabled and the holder exists.
    /// Quick PVP jumps straight to playing without setting alreadyEntry. The tween's finish
    /// callback sets alreadyEntry, starts play or coop readiness, and destroys the tween.
    /// </summary>
    protected virtual void MoveInPetsOnFinished() {
        if (!alreadyEntry && Config.battlePetMoveIn && _PetHoldPlayers != null) {
            if (m_IsQuickPVPMode) {
                changeGameState(GameState.GAME_PLAYING);
            } else {
                PlayWalkingAnimation(_playerPets);

                var tween = TweenPosition.Begin(
                    _PetHoldPlayers, Config.battlePetMoveInTime, Vector3.zero
                );
                tween.SetOnFinished(delegate () {
                    alreadyEntry = true;
                    if (!IsCoopBattle || switchToSingle) {
                        changeGameState(GameState.GAME_PLAYING);
                        displayAvailableBlocks();
                    } else if (IsCoopBattle && Mode.moveTotal <= 0) {
                        Coop_InitReady();
                    }
                    Object.Destroy(tween);
                });
            }
        }
    }

    /// <summary>
    /// Returns the cached result unless checkAgain is true or nothing has been cached yet, and
    /// returns false while reviving without touching the cache. A PVE recount counts enemies that
    /// are alive and in battle, plus those that are not alive but have wtfJesus set. If that count
    /// is zero and some living enemy is hidden, BuffHidden AllMemberDie runs on the hidden ones,
    /// which are then counted if they are in battle. For example, with one enemy dead and one
    /// hidden one alive, the hidden one is recounted after AllMemberDie.
    /// </summary>
    public bool isAllEnemyDead(bool checkAgain = false) {
        if (reviving) { return false; }
        if (checkAllEnemyDead && !checkAgain) { return allEnemyDead; }
        if (IsPVPBattle) {
            allEnemyDead = currentMode.IsEnemyDead;
        } else {
            int c = 0;
            bool b = false;
            foreach (Pet i in GetEnemyTeam()) {
                if (i.IsAlive()) {
                    b = b || i.IsHidden;
                    if (i.InBattle()) {
                        ++c;
                    }
                } else if (i.wtfJesus) {
                    ++c;
                }
            }
            if (c <= 0) {
                if (b) {
                    foreach (Pet i in GetEnemyTeam(true)) {
                        if (i.IsHidden) {
                            foreach (GameEngine_Pet.Skill.BuffHidden j in i.GetAllBuffs<GameEngine_Pet.Skill.BuffHidden>(true, true, true)) {
                                j.AllMemberDie();
                            }
                            if (i.InBattle()) {
                                ++c;
                            }
                        }
                    }
                }
            }
            allEnemyDead = c <= 0;
        }
        checkAllEnemyDead = true;
        return allEnemyDead;
    }
}
