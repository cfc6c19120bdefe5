/*
 * Runs one battle attack phase in two mirrored forms: the NoWait methods finish the whole phase
 * inside one call, and the coroutines yield between steps for sub-coroutines, short waits and the
 * _canPlay flag. In PVP (and, in the coroutine, death match) the two teams take turns with single
 * pet actions inside a loop that repeats rounds until a break on _gameEnd or CheckLose. Otherwise
 * one call runs the player pets' attacks, then enemy normal attacks, then enemy skills. Each pet
 * action sits between AttackTurnLogStart and AttackTurnLogEnd, which share per-turn JSON arrays on
 * the instance and append a record to battleLog. Status buffs are told when the flow starts and
 * ends and after each side acts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SimpleJSON;
using UnityEngine;
using Object = UnityEngine.Object;

public partial class CoreGameSystem : MonoBehaviour
{
	/// <summary>
	/// Same phase order as AttackFlow with no waiting. Only IsPVP takes the alternating branch
	/// here, the PVP loop checks the end conditions after more of its steps, and the non-PVP branch
	/// never serializes or sends RoundWriter.
	/// </summary>
	protected void AttackFlowNoWait()
	{
		this.changeGameState(GameState.GAME_ATTACKING);
		this.Mode.justBattleIn = false;
		if (this.IsPVP)
		{
			int firstPvpPlayerActionIndex = 0;
			int secondPvpPlayerActionIndex = 0;
			Pet pet = null;
			List<Pet> firstActionTeam = null;
			List<Pet> secondActionTeam = null;
			// The acting order is fixed once for the whole loop from summed team speed, and a tie
			// goes to the player.
			bool isPlayerFirst = this.IsPlayerAttackFirstAtPVP();
			if (!isPlayerFirst)
			{
				firstActionTeam = this._enemyPets;
				secondActionTeam = this._playerPets;
			}
			else
			{
				firstActionTeam = this._playerPets;
				secondActionTeam = this._enemyPets;
			}

			// Each pass is one round: one action from the first team, that team's turn end, one
			// action from the second team, then round bookkeeping. A break on _gameEnd or
			// CheckLose is the only way out.
			while (true)
			{
				// before attack flow
				var befores = GetAllBuffs<GameEngine_Pet.Skill.Status_Buff>(true, true, true, true, true, true);
				foreach (var buff in befores)
				{
					buff.BeforeAttackFlow();
				}

				if (this._gameEnd || this.CheckLose())
				{
					break;
				}

				// Each counter is post-incremented, so every round asks PickPetFrom for the next
				// position in that team's order. How a position past the team size is handled is
				// left to PickPetFrom.
				pet = this.PickPetFrom(firstActionTeam, firstPvpPlayerActionIndex++, true);
				if (pet != null)
				{
					this.AttackTurnPvpNoWait(pet);
				}

				Mode.moveTotal++;
				Mode.actionTotal++;
				// The first two flags come from the acting pet's IsPlayer, so only that side's
				// buffs get AfterAttackEnd. GetTeam(isPlayer, !isPlayer) elsewhere in this class
				// uses the same side-selection pattern.
				var ends1 = GetAllBuffs<GameEngine_Pet.Skill.Status_Buff>(pet.IsPlayer, !pet.IsPlayer, true, true, true,
					true);
				foreach (var buff in ends1)
				{
					buff.AfterAttackEnd();
				}

				this.AttackEndReviveNoWait();

				if (this._gameEnd || this.CheckLose())
				{
					break;
				}

				// The first team's turn ends here, after its action and revives. The second team's
				// turn ends after the round's after-flow buffs, so each side's turn end runs once
				// per round.
				if (isPlayerFirst)
				{
					this.PvpPlayerTurnEnd();
				}
				else
				{
					this.PvpEnemyTurnEnd();
				}

				if (this._gameEnd || this.CheckLose())
				{
					break;
				}

				pet = this.PickPetFrom(secondActionTeam, secondPvpPlayerActionIndex++, true);
				if (pet != null)
				{
					this.AttackTurnPvpNoWait(pet);
				}

				Mode.moveTotal++;
				Mode.actionTotal++;
				ends1 = GetAllBuffs<GameEngine_Pet.Skill.Status_Buff>(pet.IsPlayer, !pet.IsPlayer, true, true, true, true);
				foreach (var buff in ends1)
				{
					buff.AfterAttackEnd();
				}
				this.AttackEndReviveNoWait();


				if (this._gameEnd || this.CheckLose())
				{
					break;
				}

				// after attack flow
				foreach (var buff in GetAllBuffs<GameEngine_Pet.Skill.Status_Buff>(true, true, true, true, true, true))
				{
					buff.AfterAttackFlow();
				}

				if (this._gameEnd || this.CheckLose())
				{
					break;
				}

				// round and roundTotal are floats and go up by exactly 1 per completed round.
				this.Mode.round += 1f;
				this.Mode.roundTotal += 1f;
				if (isPlayerFirst)
				{
					this.PvpEnemyTurnEnd();
				}
				else
				{
					this.PvpPlayerTurnEnd();
				}


				if (this._gameEnd || this.CheckLose())
				{
					break;
				}

				// round 초기화 등..

				this.decreaseSkillCdTurn();
				this.nextRoundAllPetsReset();
				foreach (var p in this.GetTeam(true, true, true))
				{
					this.resetPetDmgContainer(p, false);
					foreach (GameEngine_Pet.Skill.StatusLimit statusLimit in
						p.GetAllBuffs<GameEngine_Pet.Skill.StatusLimit>(true, true, false))
					{
						statusLimit.WhenMoveEnd();
						statusLimit.WhenRoundEnd();
					}
					p.RemoveEndedBuffs();
					p.CheckBuffStatus();
				}
				currentMode.turn++;

				// Passive skills are rechecked for both sides after the reset, so they see the new
				// round's state.
				CheckPassiveSkills(true);
				CheckPassiveSkills(false);
			}
			
			ResetShake();
		}
		else
		{
			// Turn counters and enemy skill turns are decreased before the turn UI is updated, so
			// the UI shows the decreased values.
			this.decreaseTurn();
			this.descreaseEnemyPetsSkillTurn();
			this.updateTurnUI();

			this.displayAvailableBlocks();
			this.AttackStartUI();
			RoundWriter.skill.Reset();
			RoundWriter.hits.Reset();

			// Snapshots both sides' god and pets into RoundWriter as the state before any attack
			// of this phase.
			this.RoundWriter.player.god = this.RoundWriter.player.WriteGod(this._godPet);
			this.RoundWriter.player.before = this.RoundWriter.player.WritePets();
			this.RoundWriter.enemy.god = this.RoundWriter.enemy.WriteGod(this._enemyGodPet);
			this.RoundWriter.enemy.before = this.RoundWriter.enemy.WritePets();

			// before attack flow
			var befores1 = GetAllBuffs<GameEngine_Pet.Skill.Status_Buff>(true, true, true, true, true, true);
			foreach (var buff in befores1)
			{
				buff.BeforeAttackFlow();
			}

			// Player pets attack first. AttackSwitchTurnNoWait then loops until no in-battle enemy
			// is still hit-animating or tackling.
			this.AttackTurnPlayerNoWait();
			this.AttackSwitchTurnNoWait();

			// Only player-side buffs get AfterAttackEnd here. Enemy-side buffs get it after the
			// enemy phase.
			var ends2 = GetAllBuffs<GameEngine_Pet.Skill.Status_Buff>(true, false, true, true, true, true);
			foreach (var buff in ends2)
			{
				buff.AfterAttackEnd();
			}
			// The enemy phase is skipped once the player is dead. Enemy target markers are
			// switched off before any enemy acts.
			if (!currentMode.IsPlayerDead)
			{
				foreach (Pet enemy in this.GetEnemyTeam(true))
				{
					if (enemy.targetMarker != null)
					{
						enemy.targetMarker.Off();
					}
				}
				// Normal attacks for all enemies run in one pass and skills in a second. An enemy
				// whose skill is ready makes no normal attack in the first pass.
				this.AttackTurnEnemyNoWait();
				this.AttackTurnEnemySkillNoWait();
			}

			var ends1 = GetAllBuffs<GameEngine_Pet.Skill.Status_Buff>(false, true, true, true, true, true);
			foreach (var buff in ends1)
			{
				buff.AfterAttackEnd();
			}
			this.AttackEndReviveNoWait();

			// after attack flow
			foreach (var buff in GetAllBuffs<GameEngine_Pet.Skill.Status_Buff>(true, true, true, true, true, true))
			{
				buff.AfterAttackFlow();
			}

			this.AttackEndUI();

			ResetShake();

			// Mode.round is truncated to int, e.g. 3.0 becomes 3.
			roundEnd((int) Mode.round);
		}

		coAttack = null;
	}

	private bool IsPlayerAttackFirstAtPVP()
	{
		// Sums GetAbility(true).speed over each list. Example: player 10 + 15 = 25 against enemy
		// 12 + 12 = 24 gives true, and 24 against 24 also gives true. An empty list sums to 0.
		float playerCommonSpeed = this._playerPets.Sum(x => x.GetAbility(true).speed);
		float enemyCommonSpeed = this._enemyPets.Sum(x => x.GetAbility(true).speed);
		return playerCommonSpeed >= enemyCommonSpeed;
	}

	/// <summary>
	/// Coroutine form of the attack phase. One WaitForSeconds(0.1f) instance is reused for every
	/// short pause, and sub-steps are awaited through StartCoroutine.
	/// </summary>
	protected IEnumerator AttackFlow()
	{
		var s01 = new WaitForSeconds(0.1f);
		this.changeGameState(GameState.GAME_ATTACKING);
		this.Mode.justBattleIn = false;
		if (this.IsPVP || this.IsDeathMatch)
		{
			int firstPvpPlayerActionIndex = 0;
			int secondPvpPlayerActionIndex = 0;
			Pet pet = null;
			List<Pet> firstActionTeam = null;
			List<Pet> secondActionTeam = null;
			bool isPlayerFirst = this.IsPlayerAttackFirstAtPVP();
			if (!isPlayerFirst)
			{
				firstActionTeam = this._enemyPets;
				secondActionTeam = this._playerPets;
			}
			else
			{
				firstActionTeam = this._playerPets;
				secondActionTeam = this._enemyPets;
			}

			while (true)
			{
				// In the alternating branch, RoundWriter is reset and the before-snapshot is
				// retaken at the start of every round.
				this.RoundWriter.Reset();
				RoundWriter.skill.Reset();
				RoundWriter.hits.Reset();

				this.RoundWriter.player.god = this.RoundWriter.player.WriteGod(this._godPet);
				this.RoundWriter.player.before = this.RoundWriter.player.WritePets();
				this.RoundWriter.enemy.god = this.RoundWriter.enemy.WriteGod(this._enemyGodPet);
				this.RoundWriter.enemy.before = this.RoundWriter.enemy.WritePets();

				// before attack flow
				var befores = GetAllBuffs<GameEngine_Pet.Skill.Status_Buff>(true, true, true, true, true, true);
				foreach (var buff in befores)
				{
					buff.BeforeAttackFlow();
				}

				pet = this.PickPetFrom(firstActionTeam, firstPvpPlayerActionIndex++, true);
				if (pet != null)
				{
					yield return StartCoroutine(this.AttackTurnPvp(pet));
				}

				Mode.moveTotal++;
				Mode.actionTotal++;
				// The side flags come from isPlayerFirst rather than from the picked pet, so the
				// first team's side gets AfterAttackEnd even when PickPetFrom returned null.
				var ends1 = GetAllBuffs<GameEngine_Pet.Skill.Status_Buff>(isPlayerFirst, !isPlayerFirst, true, true, true,
					true);
				foreach (var buff in ends1)
				{
					buff.AfterAttackEnd();
				}

				// End conditions are checked only after revives. Unlike AttackFlowNoWait, there is
				// no check right after the before-flow buffs or after the first turn end.
				yield return StartCoroutine(this.AttackEndRevive());

				if (this._gameEnd || this.CheckLose())
				{
					break;
				}

				// Polls every 0.1 s until _canPlay is true before the first team's turn ends.
				while (!_canPlay)
				{
					yield return s01;
				}

				if (isPlayerFirst)
				{
					this.PvpPlayerTurnEnd();
				}
				else
				{
					this.PvpEnemyTurnEnd();
				}

				yield return s01;

				pet = this.PickPetFrom(secondActionTeam, secondPvpPlayerActionIndex++, true);
				if (pet != null)
				{
					yield return StartCoroutine(this.AttackTurnPvp(pet));
				}

				Mode.moveTotal++;
				Mode.actionTotal++;
				var ends = GetAllBuffs<GameEngine_Pet.Skill.Status_Buff>(!isPlayerFirst, isPlayerFirst, true, true, true,
					true);
				foreach (var buff in ends)
				{
					buff.AfterAttackEnd();
				}
				// RoundWriter is reset after the second action, and this branch never serializes
				// it.
				this.RoundWriter.Reset();

				yield return StartCoroutine(this.AttackEndRevive());


				// after attack flow
				foreach (var buff in GetAllBuffs<GameEngine_Pet.Skill.Status_Buff>(true, true, true, true, true, true))
				{
					buff.AfterAttackFlow();
				}

				if (this._gameEnd || this.CheckLose())
				{
					break;
				}

				// Waits for _canPlay again before the round counters advance.
				while (!_canPlay)
				{
					yield return s01;
				}

				this.Mode.round += 1f;
				this.Mode.roundTotal += 1f;
				if (isPlayerFirst)
				{
					this.PvpEnemyTurnEnd();
				}
				else
				{
					this.PvpPlayerTurnEnd();
				}

				// round 초기화 등..
				this.decreaseSkillCdTurn();
				this.nextRoundAllPetsReset();
				foreach (var p in this.GetTeam(true, true, true))
				{
					this.resetPetDmgContainer(p, false);
					foreach (GameEngine_Pet.Skill.StatusLimit statusLimit in
						p.GetAllBuffs<GameEngine_Pet.Skill.StatusLimit>(true, true, false))
					{
						statusLimit.WhenMoveEnd();
						statusLimit.WhenRoundEnd();
					}
					p.RemoveEndedBuffs();
					p.CheckBuffStatus();
				}
				currentMode.turn++;

				CheckPassiveSkills(true);
				CheckPassiveSkills(false);

				// Short pause between rounds.
				yield return s01;
			}
			ResetShake();
		}
		else
		{
			this.decreaseTurn();
			this.descreaseEnemyPetsSkillTurn();
			this.updateTurnUI();

			this.displayAvailableBlocks();
			this.AttackStartUI();
			RoundWriter.skill.Reset();
			RoundWriter.hits.Reset();

			this.RoundWriter.player.god = this.RoundWriter.player.WriteGod(this._godPet);
			this.RoundWriter.player.before = this.RoundWriter.player.WritePets();
			this.RoundWriter.enemy.god = this.RoundWriter.enemy.WriteGod(this._enemyGodPet);
			this.RoundWriter.enemy.before = this.RoundWriter.enemy.WritePets();

			// before attack flow
			var befores1 = GetAllBuffs<GameEngine_Pet.Skill.Status_Buff>(true, true, true, true, true, true);
			foreach (var buff in befores1)
			{
				buff.BeforeAttackFlow();
			}

			// AttackSwitchTurn waits for enemies to finish hit animations and tackles before enemy
			// buffs and attacks run.
			yield return StartCoroutine(this.AttackTurnPlayer());
			yield return StartCoroutine(this.AttackSwitchTurn());

			var ends2 = GetAllBuffs<GameEngine_Pet.Skill.Status_Buff>(true, false, true, true, true, true);
			foreach (var buff in ends2)
			{
				buff.AfterAttackEnd();
			}
			if (!currentMode.IsPlayerDead)
			{
				foreach (Pet enemy in this.GetEnemyTeam(true))
				{
					if (enemy.targetMarker != null)
					{
						enemy.targetMarker.Off();
					}
				}
				
				yield return StartCoroutine(this.AttackTurnEnemy());
				yield return StartCoroutine(this.AttackTurnEnemySkill());
				// After enemy skills, waits until _canPlay is true.
				while (!_canPlay)
				{
					yield return s01;
				}
			}

			var ends1 = GetAllBuffs<GameEngine_Pet.Skill.Status_Buff>(false, true, true, true, true, true);
			foreach (var buff in ends1)
			{
				buff.AfterAttackEnd();
			}

			// The round record is written out as JSON text, converted to LZ4-compressed
			// MessagePack bytes, Base64-encoded and sent with ChatSocket.verify_request. This must
			// come before RoundWriter.Reset and the revives, because Reset clears what Write
			// reads.
			var s = RoundWriter.Write().ToString();
			var bin = MessagePack.LZ4MessagePackSerializer.FromJson(s);
			s = Convert.ToBase64String(bin);
			ChatSocket.verify_request(this, s);

			RoundWriter.Reset();
			yield return StartCoroutine(this.AttackEndRevive());

			// after attack flow
			foreach (var buff in GetAllBuffs<GameEngine_Pet.Skill.Status_Buff>(true, true, true, true, true, true))
			{
				buff.AfterAttackFlow();
			}

			this.AttackEndUI();

			ResetShake();

			// If the game has not already ended but CheckLose reports a loss, the coroutine stops
			// here, skipping roundEnd and leaving coAttack unchanged.
			if (!this._gameEnd && this.CheckLose())
			{
				yield break;
			}

			while (!_canPlay)
			{
				yield return s01;
			}
			roundEnd((int)Mode.round);
		}

		coAttack = null;
	}

	/// <summary>
	/// Virtual hook that does nothing here. Both non-PVP flows call it before the player's attacks.
	/// </summary>
	public virtual void AttackStartUI()
	{
		
	}

	/// <summary>
	/// Virtual hook that does nothing here. Both non-PVP flows call it after the after-flow buffs.
	/// </summary>
	public virtual void AttackEndUI()
	{
		
	}


	/// <summary>
	/// Each player pet gets one normal attack, in list order, logged with action "normal". The loop
	/// stops early on game end, on player death, or in PVP once all enemies are dead. A null entry
	/// is skipped but still advances the index.
	/// </summary>
	private void AttackTurnPlayerNoWait()
	{
		Pet pet = null;
		int petIndex = 0;
		while (petIndex >= 0 && petIndex < this._playerPets.Count)
		{
			if (this._gameEnd)
			{
				break;
			}

			if (this.currentMode.IsPlayerDead)
			{
				break;
			}

			if (this.IsPVP && this.isAllEnemyDead(true))
			{
				break;
			}

			pet = this._playerPets[petIndex];
			if (pet != null)
			{
				JSONNode turn = this.AttackTurnLogStart(pet);
				turn["action"] = new JSONData("normal");
				this.AttackTurnNormalNoWait(pet);

				Mode.actionTotal++;

				this.AttackTurnLogEnd(turn);
			}

			petIndex++;
		}
	}

	/// <summary>
	/// Coroutine form of AttackTurnPlayerNoWait that waits for each AttackTurnNormal to finish
	/// before logging and moving on.
	/// </summary>
	private IEnumerator AttackTurnPlayer()
	{
		Pet pet = null;
		int petIndex = 0;
		while (petIndex >= 0 && petIndex < this._playerPets.Count)
		{
			if (this._gameEnd)
			{
				break;
			}

			if (this.currentMode.IsPlayerDead)
			{
				break;
			}

			if (this.IsPVP && this.isAllEnemyDead(true))
			{
				break;
			}

			pet = this._playerPets[petIndex];
			if (pet != null)
			{
				JSONNode turn = this.AttackTurnLogStart(pet);
				turn["action"] = new JSONData("normal");
				yield return StartCoroutine(this.AttackTurnNormal(pet));

				Mode.actionTotal++;

				this.AttackTurnLogEnd(turn);
			}

			petIndex++;
		}
	}

	/// <summary>
	/// Creates a fresh turn record and replaces the seven per-turn arrays. Attack code appends to
	/// these arrays until AttackTurnLogEnd attaches them, so a second start before the end gives
	/// the first record's arrays to nobody.
	/// </summary>
	private JSONNode AttackTurnLogStart(Pet pet)
	{
		JSONNode turn = JSON.Parse("{}");

		if (!this.IsPVP)
		{
			// wave, round and move are written only outside PVP, each truncated to int. move also
			// takes Mode.round.
			turn["wave"] = new JSONData((int) Mode.wave);
			turn["round"] = new JSONData((int) Mode.round);
			turn["move"] = new JSONData((int)Mode.round);
		}

		turn["turn"] = new JSONData(pet.IsPlayer ? "player" : "enemy");
		// A god is identified by its GodData.pet_id, and any other pet by its PetData.SerialId.
		if (pet.IsGod)
		{
			turn["is_god"] = new JSONData(true);
			turn["who"] = new JSONData(pet.GodData.pet_id);
		}
		else
		{
			turn["is_god"] = new JSONData(false);
			turn["who"] = new JSONData(pet.PetData.SerialId);
		}

		// Records, per side, whether any Death buff reports undead at the start of this action.
		turn["player_undead"] = new JSONData(this.AttackTurnIsUndead(true));
		turn["enemy_undead"] = new JSONData(this.AttackTurnIsUndead(false));

		this.targetLog = new JSONArray();
		this.damageLog = new JSONArray();
		this.reflexLog = new JSONArray();
		this.absorbLogP = new JSONArray();
		this.absorbLogE = new JSONArray();
		this.healsPLog = new JSONArray();
		this.healsELog = new JSONArray();
		return turn;
	}

	private void AttackTurnLogEnd(JSONNode turn)
	{
		// Attaches the arrays filled during the action, plus HP after it. PVP stores one enemy HP
		// value from Mode. Otherwise the record gets an array with the HP of each non-null enemy,
		// in _enemyPets order.
		turn["target"] = this.targetLog;
		turn["damage"] = this.damageLog;
		turn["reflex"] = this.reflexLog;
		turn["player_absorb"] = this.absorbLogP;
		turn["enemy_absorb"] = this.absorbLogE;
		turn["player_heal"] = this.healsPLog;
		turn["enemy_heal"] = this.healsELog;
		turn["player_hp"] = new JSONData(Mode.GetPlayerHP());

		if (this.IsPVP)
		{
			turn["enemy_hp"] = new JSONData(Mode.GetEnemyHP());
		}
		else
		{
			var enemyHpArr = new JSONArray();
			foreach (var enemy in _enemyPets)
			{
				if (enemy != null)
				{
					enemyHpArr.Add(new JSONData(enemy.GetHP()));
				}
			}
			turn["enemy_hp"] = enemyHpArr;
		}

		battleLog.Add(turn);
	}

	/// <summary>
	/// Returns true if any Death buff on any pet of the chosen side reports IsUndead. The |= keeps
	/// visiting every buff, and an empty team gives false.
	/// </summary>
	private bool AttackTurnIsUndead(bool isPlayer)
	{
		bool isUndead = false;
		var team = this.GetTeam(isPlayer, !isPlayer);
		foreach (var t in team)
		{
			foreach (var death in t.GetAllBuffs<GameEngine_Pet.Skill.BuffPositive.Death>())
			{
				isUndead |= death.IsUndead();
			}
		}
		return isUndead;
	}
	/// <summary>
	/// Besides ending the player's turn in the mode, sets the flag that AttackSwitchTurn and
	/// AttackSwitchTurnNoWait loop on.
	/// </summary>
	private void PvpPlayerTurnEnd()
	{
		this.currentMode.PlayerEndTurn();
		this._isSwitchingFromPlayerToEnemyAttack = true;
	}
	/// <summary>
	/// Ends the enemy's turn in the mode and leaves the switching flag untouched.
	/// </summary>
	private void PvpEnemyTurnEnd()
	{
		this.currentMode.EnemyEndTurn();
	}
	
	/// <summary>
	/// Scans the enemies repeatedly without yielding, and clears the flag on the first scan where
	/// no in-battle enemy is hit-animating or tackling. It returns at once if the flag is already
	/// false.
	/// </summary>
	private void AttackSwitchTurnNoWait()
	{
		while (this._isSwitchingFromPlayerToEnemyAttack)
		{
			bool isPlayerAttackEnd = true;
			foreach (var enemy in this._enemyPets)
			{
				if (enemy != null && enemy.InBattle())
				{
					if (enemy.IsHitAnimating || enemy._isTackling)
					{
						isPlayerAttackEnd = false;
						break;
					}
				}
			}
			if (isPlayerAttackEnd)
			{
				this._isSwitchingFromPlayerToEnemyAttack = false;
			}
		}
	}

	/// <summary>
	/// Same scan as AttackSwitchTurnNoWait, but it yields between scans: 1 s outside a PVP battle
	/// and 0.05 s in one.
	/// </summary>
	private IEnumerator AttackSwitchTurn()
	{
		WaitForSeconds wait = new WaitForSeconds(!this.IsPVPBattle ? 1f : 0.05f);
		while (this._isSwitchingFromPlayerToEnemyAttack)
		{
			bool isPlayerAttackEnd = true;
			foreach (var enemy in this._enemyPets)
			{
				if (enemy != null && enemy.InBattle())
				{
					if (enemy.IsHitAnimating || enemy._isTackling)
					{
						isPlayerAttackEnd = false;
						break;
					}
				}
			}
			if (isPlayerAttackEnd)
			{
				this._isSwitchingFromPlayerToEnemyAttack = false;
			}
			else
			{
				yield return wait;
			}
		}
	}

	/// <summary>
	/// Normal-attack pass for enemies. An in-battle enemy whose AttackCD has reached 0 gets it
	/// reset to AttackMaxCd, even when a ready skill then makes it skip to the skill pass. Example:
	/// AttackCD 0, AttackMaxCd 3, skill ready gives CD 3 and no normal attack. actionTotal counts
	/// each in-battle enemy not skipped for a skill, whether or not it attacked.
	/// </summary>
	private void AttackTurnEnemyNoWait()
	{
		Pet enemy = null;
		bool isSkill = false;
		bool isNormal = false;
		int enemyIndex = 0;
		while (enemyIndex >= 0 && enemyIndex < this._enemyPets.Count)
		{
			isSkill = false;
			isNormal = false;
			// Once the game has ended or the player is dead, the empty branches just advance the
			// index without acting.
			if (this._gameEnd)
			{
			}
			else if (this.currentMode.IsPlayerDead)
			{
			}
			else
			{
				enemy = this._enemyPets[enemyIndex];
				if (enemy != null && enemy.InBattle())
				{
					isSkill = (enemy.runtimeSkill.HasSkill && enemy.GetSkillCD() <= 0);
					isNormal = ((int) enemy.AttackCD <= 0);
					if (isNormal)
					{
						enemy.AttackCD.Value = (int) enemy.PetData.AttackMaxCd;
					}

					if (isSkill)
					{
						enemyIndex++;
						continue;
					}

					if (isNormal)
					{
						JSONNode turn = this.AttackTurnLogStart(enemy);
						// DestroyedRune is set to 3 before the damage is computed, and charger
						// takes the computed attack's x value.
						enemy.DestroyedRune = 3f;
						enemy.CurrentNormalAttack = calculateCurrentTurnNormalDamage(enemy);
						enemy.charger = enemy.CurrentNormalAttack.x.Value;
						turn["action"] = new JSONData("normal");
						this.AttackTurnNormalNoWait(enemy);
						this.AttackTurnLogEnd(turn);
					}

					this.Mode.actionTotal++;
				}
			}

			enemyIndex++;
		}
	}

	/// <summary>
	/// Coroutine form of AttackTurnEnemyNoWait that waits for AttackTurnNormal before logging.
	/// </summary>
	private IEnumerator AttackTurnEnemy()
	{
		Pet enemy = null;
		bool isSkill = false;
		bool isNormal = false;
		int enemyIndex = 0;
		while (enemyIndex >= 0 && enemyIndex < this._enemyPets.Count)
		{
			isSkill = false;
			isNormal = false;
			if (this._gameEnd)
			{
			}
			else if (this.currentMode.IsPlayerDead)
			{
			}
			else
			{
				enemy = this._enemyPets[enemyIndex];
				if (enemy != null && enemy.InBattle())
				{
					isSkill = (enemy.runtimeSkill.HasSkill && enemy.GetSkillCD() <= 0);
					isNormal = ((int) enemy.AttackCD <= 0);
					if (isNormal)
					{
						enemy.AttackCD.Value = (int) enemy.PetData.AttackMaxCd;
					}

					if (isSkill)
					{
						enemyIndex++;
						continue;
					}

					if (isNormal)
					{
						JSONNode turn = this.AttackTurnLogStart(enemy);
						enemy.DestroyedRune = 3f;
						enemy.CurrentNormalAttack = calculateCurrentTurnNormalDamage(enemy);
						enemy.charger = enemy.CurrentNormalAttack.x.Value;
						turn["action"] = new JSONData("normal");
						yield return StartCoroutine(this.AttackTurnNormal(enemy));
						this.AttackTurnLogEnd(turn);
					}

					this.Mode.actionTotal++;
				}
			}

			enemyIndex++;
		}
	}

	/// <summary>
	/// One PVP action. BeforePetAction buffs run first. Then the pet uses its skill if one exists
	/// with cooldown at or below 0, otherwise a normal attack with freshly computed damage.
	/// AfterPetAction buffs run last, and the result is logged. A skill action also records
	/// affectLog.
	/// </summary>
	private void AttackTurnPvpNoWait(Pet pet)
	{
		JSONNode turn = this.AttackTurnLogStart(pet);

		// before attack of pet
		pet.GetAllBuffs<GameEngine_Pet.Skill.Status_Buff>(true, true, true)
			.ForEach(buff => { buff.BeforePetAction(pet); });


		if (pet.runtimeSkill.HasSkill && pet.GetSkillCD() <= 0)
		{
			turn["action"] = new JSONData("skill");
			this.affectLog = new JSONArray();
			this.AttackTurnSkillNoWait(pet);
			turn["affect"] = this.affectLog;
		}
		else
		{
			turn["action"] = new JSONData("normal");
			pet.DestroyedRune = 3f;
			pet.CurrentNormalAttack = calculateCurrentTurnNormalDamage(pet);
			this.AttackTurnNormalNoWait(pet);
		}
		
		pet.GetAllBuffs<GameEngine_Pet.Skill.Status_Buff>(true, true, true)
			.ForEach(buff => { buff.AfterPetAction(pet); });
		
		AttackTurnLogEnd(turn);
	}

	private IEnumerator AttackTurnPvp(Pet pet)
	{
		JSONNode turn = this.AttackTurnLogStart(pet);

		// before attack of pet
		pet.GetAllBuffs<GameEngine_Pet.Skill.Status_Buff>(true, true, true)
			.ForEach(buff => { buff.BeforePetAction(pet); });

		// The skill branch waits 0.1 s twice before the skill starts.
		WaitForSeconds s01 = new WaitForSeconds(0.1f);

		if (pet.runtimeSkill.HasSkill && pet.GetSkillCD() <= 0)
		{
			turn["action"] = new JSONData("skill");
			this.affectLog = new JSONArray();
			yield return s01;
			yield return s01;
			yield return StartCoroutine(this.AttackTurnSkill(pet));
			turn["affect"] = this.affectLog;
		}
		else
		{
			turn["action"] = new JSONData("normal");
			pet.DestroyedRune = 3f;
			pet.CurrentNormalAttack = calculateCurrentTurnNormalDamage(pet);

			yield return StartCoroutine(this.AttackTurnNormal(pet));
		}

		pet.GetAllBuffs<GameEngine_Pet.Skill.Status_Buff>(true, true, true)
			.ForEach(buff => { buff.AfterPetAction(pet); });
		
		AttackTurnLogEnd(turn);
	}

	/// <summary>
	/// Skill pass for enemies. Each in-battle enemy with a ready skill uses it, and the turn is
	/// logged as "skill" together with its affect array.
	/// </summary>
	private void AttackTurnEnemySkillNoWait()
	{
		Pet pet = null;
		int petIndex = 0;
		while (petIndex >= 0 && petIndex < this._enemyPets.Count)
		{
			if (this._gameEnd)
			{
			}
			else if (this.currentMode.IsPlayerDead)
			{
			}
			else
			{
				pet = this._enemyPets[petIndex];
				if (pet != null && pet.InBattle())
				{
					if (pet.runtimeSkill.HasSkill && pet.GetSkillCD() <= 0)
					{
						JSONNode turn = this.AttackTurnLogStart(pet);
						turn["action"] = new JSONData("skill");
						this.affectLog = new JSONArray();
						this.AttackTurnSkillNoWait(pet);
						turn["affect"] = this.affectLog;
						AttackTurnLogEnd(turn);
					}
				}
			}

			petIndex++;
		}
	}

	private IEnumerator AttackTurnEnemySkill()
	{
		Pet pet = null;
		int petIndex = 0;
		while (petIndex >= 0 && petIndex < this._enemyPets.Count)
		{
			if (this._gameEnd)
			{
			}
			else if (this.currentMode.IsPlayerDead)
			{
			}
			else
			{
				pet = this._enemyPets[petIndex];
				if (pet != null && pet.InBattle())
				{
					if (pet.runtimeSkill.HasSkill && pet.GetSkillCD() <= 0)
					{
						JSONNode turn = this.AttackTurnLogStart(pet);
						// Each enemy skill is preceded by a 0.3 s pause, except when
						// IsGenPVPResult is set.
						if (!this.IsGenPVPResult)
						{
							yield return new WaitForSeconds(0.3f);
						}

						turn["action"] = new JSONData("skill");
						this.affectLog = new JSONArray();
						yield return StartCoroutine(this.AttackTurnSkill(pet));
						turn["affect"] = this.affectLog;
						this.AttackTurnLogEnd(turn);

					}
				}
			}

			petIndex++;
		
		}
	}


	/// <summary>
	/// Runs a normal attack only while CurrentNormalAttack is non-null. Paralysis, Restrict and
	/// IceSeal are checked in that order; the first that holds logs its name, clears the attack and
	/// updates the charger. Otherwise a non-PVP boss targets the whole player team, other non-PVP
	/// enemies use Tiger targeting, and everyone else uses Normal targeting. SC_ForcedTargets may
	/// then replace the list.
	/// </summary>
	private void AttackTurnNormalNoWait(Pet pet)
	{
		this.waitAttackNormal = false;
		pet.PerpareAttack = true;
		pet.AOE = false;
		if (pet.CurrentNormalAttack != null)
		{
			if (pet.negative.Paralysis)
			{
				this.damageLog.Add(new JSONData("Paralysis"));
				
				pet.CurrentNormalAttack = null;
				UpdateAttackCharger(pet);
			}
			else if (pet.negative.Restrict)
			{
				this.damageLog.Add(new JSONData("Restrict"));
				
				pet.CurrentNormalAttack = null;
				UpdateAttackCharger(pet);
			}
			else if (pet.negative.IceSeal)
			{
				this.damageLog.Add(new JSONData("IceSeal"));
				
				pet.CurrentNormalAttack = null;
				UpdateAttackCharger(pet);
			}
			else
			{
				
				List<Pet> normalTargets = new List<Pet>();
				if (pet.IsEnemy && !this.IsPVP)
				{
					if (pet.PetData.IsBoss)
					{
						normalTargets.AddRange(new List<Pet>(GetPlayerTeam()));
					}
					else
					{
						normalTargets.AddRange(
							SC_FindTargets(pet, 2, (int) EnemyTargettingType.Tiger, 0, 0,
								false, false, false, false)
							);
					}
				}
				else
				{
					normalTargets.AddRange(
						SC_FindTargets(pet, 2, (int) EnemyTargettingType.Normal, 0, 0,
							false, false, false, false)
						);
				}
				normalTargets = SC_ForcedTargets(pet, normalTargets, false);

				// Only the first active ChanceToAOEAttack buff applies: it supplies the target
				// list and rescales the attack's x through CalcVU.
				foreach (var r in pet.GetAllBuffs<GameEngine_Pet.Skill.ChanceToAOEAttack>())
				{
					if (r.Active())
					{
						normalTargets = r.RetriveTarget();
						pet.CurrentNormalAttack.x = r.CalcVU(r.v, r.u, pet.CurrentNormalAttack.x.Value);
						break;
					}
				}

				// Each target is logged by serial ID, gets its PetAttack result stored under
				// AttackOnTarget, and records the attacker in whoAttackMe. AOE is true when
				// AttackOnTarget holds more than one entry.
				if (normalTargets.Count > 0)
				{
					pet.DestroyedRune = (SecretFloat)0f;
					foreach (var normalTarget in normalTargets)
					{
						if (this.targetLog != null)
						{
							this.targetLog.Add(new JSONData(normalTarget.PetData.SerialId));
						}

						pet.AttackOnTarget[normalTarget] = this.PetAttack(pet,
							normalTarget, pet.CurrentNormalAttack);
						normalTarget.whoAttackMe.AddUnqiue(pet);
					}

					pet.AOE = (pet.AttackOnTarget.Count > 1);
					pet.SkipAttackHit();
					// The marker is switched on only when the first targeted pet is also the first
					// target of this attack.
					if (this.targetedPets.Count > 0 &&
					    this.targetedPets[0].GetInstanceID() == normalTargets[0].GetInstanceID())
					{
						normalTargets[0].targetMarker.On();
					}

					this.waitAttackNormal = false;
				}
				else
				{
					// With no target, "none" is logged and the pet's round and damage container
					// are reset before it is marked finished.
					this.targetLog.Add(new JSONData("none"));
					this.resetPetRound(pet);
					this.resetPetDmgContainer(pet);
					pet.AttackFinished = true;
				}
			}
		}

		pet.PerpareAttack = false;
		
		// Any chase buff with hitAgain keeps the pet's round and damage container from being reset
		// here.
		bool hasChase = false;
		foreach (var buff in pet.GetAllBuffs<GameEngine_Pet.Skill.BuffChaseAttack>())
		{
			hasChase |= buff.hitAgain;
		}

		if (!hasChase)
		{
			resetPetRound(pet);
			resetPetDmgContainer(pet);
		}
		
		// Recursion: while CurrentNormalAttack stays non-null, the method clears the damage
		// container with true and attacks again. The status branches above set it to null, which
		// ends the recursion.
		if (pet.CurrentNormalAttack != null)
		{
			resetPetDmgContainer(pet, true);
			AttackTurnNormalNoWait(pet);
		}
	}
}
