/*
 * Runs rune-swap skills on the puzzle board and builds status effects from numeric buff ids for
 * CoreGameSystem. SC_RuneSwap puts the game into the swap state, marks the candidate blocks as
 * selectable and shows a tip with the remaining count and target block; for bots or auto battle it
 * also starts SC_RuneSwapSim to make the picks. SC_RuneSwapAuto picks the blocks itself and hands
 * them to a coroutine that replaces them and returns the game to playing. All picks come from
 * arithmetic on Mode.moveTotal, the count and the list size, so the same inputs always give the
 * same picks. The swap paths share swapCount, swapTips, swapToBlockType, isSwapBlock and
 * coSwapSim; BuffFromID maps an id, value and unit to a StatusLimit, which SAC10 and SAC11 then
 * time.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using GameEngine_Pet;
using GameEngine_Pet.Skill;
using System.Linq;

public partial class CoreGameSystem : MonoBehaviour 
{
	/// <summary>
	/// Takes up to count blocks out of the caller's able list, then purifies one per second,
	/// lowering swapCount and updating the tip and coop each time. It reads swapTips, so the tip
	/// must already exist. At the end it clears isSwapBlock and coSwapSim.
	/// </summary>
	public IEnumerator SC_RuneRemoveNegativeSim(Pet pet, List<Block> able, int count, int blockType1, int blockType2)
	{
		List<Block> pl = new List<Block>();
		for (int i = 0; i < count; i++)
		{
			if (able.Count <= 0)
			{
				break;
			}
			// The offset is fixed for the whole loop, so only the shrinking list changes the
			// index: with moveTotal 10, count 2 and five blocks, 24 % 5 = 4, then 24 % 4 = 0.
			int index = ((int)this.Mode.moveTotal + count * 7) % able.Count;
			pl.Add(able[index]);
			able.RemoveAt(index);
		}
		WaitForSeconds delay = new WaitForSeconds(1f);
		// If able ran out before count picks, this loop stops at the number actually picked rather
		// than at count.
		for (int j = 0; j < count && pl.Count > 0; j++)
		{
			yield return delay;
			purifyBlock(pl[0], true, blockType1, blockType2);
			swapCount--;
			swapTips.GetComponent<SwapTip>().LimitCount = swapCount;
			Coop_SkillSwap(swapCount);
			pl.RemoveAt(0);
		}
		// One more second passes after the last purify before the flags are cleared.
		yield return delay;
		isSwapBlock = false;
		coSwapSim = null;
	}
	/// <summary>
	/// Returns true when swap mode was entered and false when there are no candidates or
	/// isAllEnemyDead(true) holds. In coop it first records whether this client owns the casting
	/// pet.
	/// </summary>
	public bool SC_RuneSwap(Pet pet, List<Block> able, int count, BlockType type)
	{
		if (this.IsCoopBattle)
		{
			coopIsMySwap = (coopOwnedPet.Contains(pet.PetData.SerialId));
		}
		if (pet.kizunaOpen)
		{
			// The kizuna boost is computed from the base count and added to it; the cast truncates
			// any fraction.
			count += (int)KizunaAffect.AffectSkill.GetBoost<KizunaAffect.AffectSkill.SwapBlockCount>(pet, count);
		}
		if (able.Count > 0 && !isAllEnemyDead(true))
		{
			changeGameState(GameState.GAME_SWAP_BLOCK);
			foreach (Block block in able)
			{
				// Only the blocks in able are made selectable, and each one shows its editing
				// indicator.
				block.CanSelect = true;
				block.EditingIndicator.gameObject.SetActive(true);
			}
			selectedBlockMode = BlockAvailableMode.SwapOnly;
			displayAvailableBlocks();
			swapCount = count;
			swapToBlockType = type;
			// The tip prefab is loaded from Resources, parented under _drawAfter, and placed at a
			// fixed local offset.
			this.swapTips = UnityEngine.Object.Instantiate<GameObject>(Resources.Load("Prefabs/PuzzleGame/UI/NGUI Pro/SwapTip") as GameObject);
			this.swapTips.transform.parent = this._drawAfter.transform;
			this.swapTips.transform.localScale = Vector3.one;
			this.swapTips.transform.localPosition = new Vector3(0f, 165f, 0f);
			this.swapTips.GetComponent<SwapTip>().LimitCount = this.swapCount;
			GameObject obj;
			// Here, type values below 200 build a colour block for the preview and all others
			// build a special block.
			if ((int)this.swapToBlockType < 200)
			{
				obj = this.pushNewColorBlock((int)this.swapToBlockType, true);
			}
			else
			{
				obj = this.pushNewSpecialBlockObjectForType(this.swapToBlockType, BlockItemGroup.SBG_UNKNOWN, true);
			}
			obj.transform.parent = this.swapTips.transform;
			obj.transform.localScale = Vector3.one;
			obj.transform.localPosition = new Vector3(-40f, 35f, 0f);
			obj.GetComponent<UISprite>().depth = 100;
			obj.GetComponent<UISprite>().color = Color.white;
			// The preview copy has its Block component turned off, so only its sprite is shown
			// inside the tip.
			Block component = obj.GetComponent<Block>();
			if (component != null)
			{
				component.enabled = false;
			}
			this._skillOnBoard = true;
			if (this.IsCoopBattle)
			{
				// In coop the picks are simulated only when this client is host and the pet's slot
				// is a bot, or when auto battle is on and this client owns the pet; otherwise the
				// player picks by hand. The handle kept in coSwapSim is cleared by the simulation
				// when it ends.
				if ((this.isHost && this.coopIsBot[pet.listIndex]) || (this.isAutoBattleMode && this.coopOwnedPet.Contains(pet.PetData.SerialId)))
				{
					this.coSwapSim = base.StartCoroutine(this.SC_RuneSwapSim(pet, able, count, type));
				}
			}
			else if (this.isAutoBattleMode)
			{
				this.coSwapSim = base.StartCoroutine(this.SC_RuneSwapSim(pet, able, count, type));
			}
			return true;
		}
		return false;
	}
	/// <summary>
	/// Returns false for an empty list, for BlockType.NONE, or for DEATH_BLOCK in an Easter round.
	/// Otherwise it picks blocks, starts the replace coroutine, and returns whether at least one
	/// block was picked.
	/// </summary>
	public bool SC_RuneSwapAuto(Pet pet, List<Block> able, int count, BlockType type, bool shouldWait = true)
	{
		if (able.Count > 0 && type != BlockType.NONE)
		{
			if (type == BlockType.DEATH_BLOCK && this.Mode.isEasterRound)
			{
				return false;
			}
			if (pet.kizunaOpen)
			{
				count += (int)KizunaAffect.AffectSkill.GetBoost<KizunaAffect.AffectSkill.SwapBlockCount>(pet, count);
			}
			// Worked example: moveTotal 3, count 2 and ten blocks give a seed of 6 + 54 + 2 = 62.
			int index = (int)this.Mode.moveTotal * 2 + count * 27 + able.Count / 5;
			List<Block> list = new List<Block>();
			for (int i = 0; i < count; i++)
			{
				if (able.Count <= 0)
				{
					break;
				}
				// The index carries over between picks: from the seed 62, the first pick is 62 %
				// 10 = 2, then 2 + 3 + 17 = 22 and 22 % 9 = 4.
				index += list.Count * 3 + i * 17;
				index %= able.Count;
				list.Add(able[index]);
				able.RemoveAt(index);
			}
			this.swapToBlockType = type;
			if (list.Count > 0)
			{
				// In a coop battle the state changes only after switchToSingle is set.
				if (!this.IsCoopBattle || this.switchToSingle)
				{
					changeGameState(GameState.GAME_SWAP_BLOCK);
				}
				// This calls the private coroutine overload, which takes the picked list instead
				// of able and count.
				base.StartCoroutine(this.SC_RuneSwapAuto(pet, list, this.swapToBlockType, shouldWait));
			}
			return list.Count > 0;
		}
		return false;
	}
	/// <summary>
	/// Optionally waits, replaces every picked block except those of a rejected type, optionally
	/// waits again, and then returns the game to playing unless something else now controls the
	/// state.
	/// </summary>
	private IEnumerator SC_RuneSwapAuto(Pet pet, List<Block> list, BlockType type, bool shouldWait = true)
	{
		var wait = new WaitForSeconds(0.5f);
		if (shouldWait)
		{
			yield return wait;
		}
		List<int> rejects = new List<int>();
		// rejects holds, as ints, each block type that any BuffBlockReject buff refuses to
		// exchange; a picked block whose _type is in it stays unchanged.
		var buffs = this.GetAllBuffs<BuffBlockReject>(true, true, true, true, true, true);
		foreach (BuffBlockReject buff in buffs)
		{
			foreach (BlockType item in buff.RejectsExchange(true))
			{
				rejects.AddUnqiue<int>((int)item);
			}
		}
		for (int j = 0; j < list.Count; j++)
		{
			Block block = list[j];
			if (block != null && !rejects.Contains(block._type))
			{
				// In this coroutine only types above 200 become special blocks, so 200 itself is
				// built as a colour block.
				if ((int)type > 200)
				{
					this.replaceWithBlock(this.pushNewSpecialBlockObjectForType(type, BlockItemGroup.SBG_UNKNOWN, false), block, true, 0f, false);
				}
				else
				{
					this.replaceWithBlock(this.pushNewColorBlock((int)type, false), block, true, 0f, false);
				}
			}
		}
		if (shouldWait)
		{
			yield return wait;
		}
		// If the game has ended or the state has moved to GAME_WORKING, the coroutine stops here
		// and leaves isSwapBlock set.
		if (this._gameEnd || this._gameState == GameState.GAME_WORKING)
		{
			yield break;
		}
		this.isSwapBlock = false;
		// In a coop battle not yet switched to single, isSwapBlock is cleared but the game state
		// is left alone.
		if (this.IsCoopBattle && !this.switchToSingle)
		{
			yield break;
		}
		// Returns to play, checks whether any move is left, and then refreshes the block
		// highlighting.
		changeGameState(GameState.GAME_PLAYING);
		this.CheckNoMoreMove(false);
		this.displayAvailableBlocks();
		yield break;
	}
	/// <summary>
	/// Picks from able with the same formula as SC_RuneRemoveNegativeSim, so the same move total,
	/// count and list give the same blocks.
	/// </summary>
	private IEnumerator SC_RuneSwapSim(Pet pet, List<Block> able, int count, BlockType type)
	{
		List<Block> list = new List<Block>();
		for (int i = 0; i < count; i++)
		{
			if (able.Count <= 0)
			{
				break;
			}
			int index = ((int)this.Mode.moveTotal + count * 7) % able.Count;
			list.Add(able[index]);
			able.RemoveAt(index);
		}
		WaitForSeconds delay = new WaitForSeconds(1f);
		// The coroutine waits one second before each replacement and once after the last, so it
		// runs one second per picked block plus one. Each step lowers swapCount, refreshes the tip
		// and sends the new count to coop.
		for (int j = 0; j < count && list.Count > 0; j++)
		{
			yield return delay;
			// Uses the swapToBlockType field rather than the type parameter; SC_RuneSwap sets that
			// field before it starts this coroutine.
			this.replaceWithNewBlockType(this.swapToBlockType, list[0], true, 0f, true);
			this.swapCount--;
			this.swapTips.GetComponent<SwapTip>().LimitCount = this.swapCount;
			this.Coop_SkillSwap(this.swapCount);
			list.RemoveAt(0);
		}
		yield return delay;
		this.isSwapBlock = false;
		this.coSwapSim = null;
		yield break;
	}
	/// <summary>
	/// Finds targets from the first faction and first characteristic in pp, so both lists need at
	/// least one entry.
	/// </summary>
	protected List<Pet> SAC2(Pet pet, EffectProperty_v2 pp)
	{
		int factionID = pp.AffectFactions[0].ID;
		int characterID = pp.AffectCharacteristics[0].ID;
		return SC_FindTargets(pet, factionID, characterID, 0, 0, true, false, false, false);
	}

	/// <summary>
	/// Entry 0 of the values and units sets the interval (everyV is floored) and entry 1 sets the
	/// amount. The target argument is not read.
	/// </summary>
	protected Buff2 SAC2(Pet pet, EffectProperty_v2 pp, Pet target)
	{
		Buff2 buff = new Buff2
		{
			whichAbility = (GameEngine_Pet.Skill.BuffAbility.Which)pp.AffectAbilityValues[0].ID,
			v = pp.AffectValues[1].Value,
			u = pp.AffectUnits[1].ID,
			everyV = Mathf.FloorToInt(pp.AffectValues[0].Value),
			everyU = (SkillConditionUnit)pp.AffectUnits[0].ID,
			isEffect = true
		}; 
		return buff;
	}

	protected List<Pet> SAC6(Pet pet, EffectProperty_v2 pp)
	{
		int factionID = pp.AffectFactions[0].ID;
		int characterID = pp.AffectCharacteristics[0].ID;
		return SC_FindTargets(pet, factionID, characterID, 0, 0, true, false, false, false);
	}

	/// <summary>
	/// Adds the floored value to the target's skill cooldown and shows it as text: 2 shows as "+2",
	/// while 0 and -1 show without a plus sign.
	/// </summary>
	protected void SAC6(CoreGameSystem core, Pet pet, EffectProperty_v2 pp, Pet target)
	{
		int num = Mathf.FloorToInt(pp.AffectValues[0].Value);
		target.IncSkillCD(num, true);
		core.displayBuffText(Localization.Format("buff_cd_add", new object[]
		{
			(num <= 0) ? num.ToString() : ("+" + num)
		}), target, 0f);
	}

	/// <summary>
	/// Reads by index with defaults: entry 2 gives the timing (1 turn, unit 4), entry 0 the buff id
	/// (0), and entry 1 the value (0) and unit (1). It returns null when BuffFromID gives no buff.
	/// </summary>
	protected GameEngine_Pet.Skill.StatusLimit SAC10(Pet pet, EffectProperty_v2 pp, Pet target)
	{
		int maxActiveTurn = (int)PP_WhereV(pp, 2, 1f);
		int maxActiveUnit = PP_WhereU(pp, 2, 4);
		int id = PP_WhereS(pp, 0, 0);
		float v = PP_WhereV(pp, 1, 0f);
		int u = PP_WhereU(pp, 1, 1);
		StatusLimit buff = CoreGameSystem.BuffFromID(pet, target, id, v, u);
		if (buff != null)
		{
			buff.SetTiming(maxActiveTurn, maxActiveUnit);
			buff.affectId = id;
			buff.isEffect = true;
		}
		return buff;
	}

	/// <summary>
	/// Builds the status for id b with value v and unit u. When no case matches, or a case leaves
	/// the result null, it falls back to the three-argument BuffFromID. Any non-null result gets
	/// buffCaster and affectId set.
	/// </summary>
	public static StatusLimit BuffFromID(Pet pet, Pet target, int b, float v, int u)
	{
		StatusLimit statusLimit = null;
		switch (b)
		{
		case 1:
			// An immune target gets a message, and the result stays null, so the fallback overload
			// still runs for this id.
			if (target.negativeImmune.Burning)
			{
				pet.core.displayBuffText(Localization.Get("buff_no_burn"), target, 0f);
				break;
			}
			GameEngine_Pet.Skill.DOT.Burn burn = new GameEngine_Pet.Skill.DOT.Burn
			{
				sender = pet,
				whichAbility = GameEngine_Pet.Skill.BuffAbility.Which.Attack,
				v2 = v,
				u2 = u
			};
			// The burn starts with a fixed SetTiming(1, 11); SAC10 later replaces this timing with
			// its own.
			burn.SetTiming(1, 11);
			statusLimit = burn;
			break;
		case 3:
			if (target.negativeImmune.Poisoned)
			{
				pet.core.displayBuffText(Localization.Get("buff_no_poison"), target, 0f);
				break;
			}
			GameEngine_Pet.Skill.DOT.Poison poison = new GameEngine_Pet.Skill.DOT.Poison
			{
				sender = pet,
				whichAbility = GameEngine_Pet.Skill.BuffAbility.Which.Attack,
				v2 = v,
				u2 = u
			};
			poison.SetTiming(1, 11);
			statusLimit = poison;
			break;
		case 9:
			// With kizuna open, the attack-up boost is added to v before the buff is built.
			if (pet.kizunaOpen)
			{
				v += KizunaAffect.AffectSkill.GetBoost<KizunaAffect.AffectSkill.AttackUp>(pet, v);
			}
			statusLimit = new GameEngine_Pet.Skill.BuffAbility.Up
			{
				v = v,
				u = u
			};
			break;
		case 10:
			statusLimit = new GameEngine_Pet.Skill.BuffPositive.KeepHeal
			{
				v = v,
				u = u,
				every = 1,
				unit = SkillConditionUnit.Round
			};
			break;
		case 11:
			statusLimit = new GameEngine_Pet.Skill.BuffAttackDamage.Up
			{
				v = v,
				u = u
			};
			break;
		// All these ids build the same damage-down buff; 12 and 13 have no colour limit, and the
		// other ids are paired by colour below.
		case 12:
		case 13:
		case 23:
		case 24:
		case 25:
		case 26:
		case 27:
		case 28:
		case 29:
		case 30:
		case 57:
		case 72:
			if (pet.kizunaOpen)
			{
				v += KizunaAffect.AffectSkill.GetBoost<KizunaAffect.AffectSkill.DefenceAttack>(pet, v);
			}
			statusLimit = new GameEngine_Pet.Skill.BuffSelfDamage.Down
			{
				v = v,
				u = u
			};
			if (b == 24 || b == 28)
			{
				(statusLimit as GameEngine_Pet.Skill.BuffSelfDamage.Down).typeOnly = BlockType.COLOR_RED;
			}
			else if (b == 25 || b == 29)
			{
				(statusLimit as GameEngine_Pet.Skill.BuffSelfDamage.Down).typeOnly = BlockType.COLOR_BLUE;
			}
			else if (b == 23 || b == 27)
			{
				(statusLimit as GameEngine_Pet.Skill.BuffSelfDamage.Down).typeOnly = BlockType.COLOR_GREEN;
			}
			else if (b == 26 || b == 30)
			{
				(statusLimit as GameEngine_Pet.Skill.BuffSelfDamage.Down).typeOnly = BlockType.COLOR_YELLOW;
			}
			else if (b == 57 || b == 72)
			{
				(statusLimit as GameEngine_Pet.Skill.BuffSelfDamage.Down).typeOnly = BlockType.COLOR_DARK;
			}
			break;
		case 14:
			statusLimit = new Buff14
			{
				v = v
			};
			break;
		// 15 and 37 give an unrestricted damage-up, while 38 to 41 and 58 each limit it to one
		// colour.
		case 15:
		case 37:
		case 38:
		case 39:
		case 40:
		case 41:
		case 58:
			statusLimit = new GameEngine_Pet.Skill.BuffSelfDamage.Up
			{
				v = v,
				u = u
			};
			if (b == 38)
			{
				(statusLimit as GameEngine_Pet.Skill.BuffSelfDamage.Up).typeOnly = BlockType.COLOR_RED;
			}
			else if (b == 39)
			{
				(statusLimit as GameEngine_Pet.Skill.BuffSelfDamage.Up).typeOnly = BlockType.COLOR_BLUE;
			}
			else if (b == 40)
			{
				(statusLimit as GameEngine_Pet.Skill.BuffSelfDamage.Up).typeOnly = BlockType.COLOR_GREEN;
			}
			else if (b == 41)
			{
				(statusLimit as GameEngine_Pet.Skill.BuffSelfDamage.Up).typeOnly = BlockType.COLOR_YELLOW;
			}
			else if (b == 58)
			{
				(statusLimit as GameEngine_Pet.Skill.BuffSelfDamage.Up).typeOnly = BlockType.COLOR_DARK;
			}
			break;
		// Ids 33/45 through 36/48 set p from 1 to 4, and ids 70/73 set p to 5.
		case 33:
		case 45:
			statusLimit = new GameEngine_Pet.Skill.BuffAttackDamage.Up
			{
				p = (SecretInt)1,
				v = v,
				u = u
			};
			break;
		case 34:
		case 46:
			statusLimit = new GameEngine_Pet.Skill.BuffAttackDamage.Up
			{
				p = (SecretInt)2,
				v = v,
				u = u
			};
			break;
		case 35:
		case 47:
			statusLimit = new GameEngine_Pet.Skill.BuffAttackDamage.Up
			{
				p = (SecretInt)3,
				v = v,
				u = u
			};
			break;
		case 36:
		case 48:
			statusLimit = new GameEngine_Pet.Skill.BuffAttackDamage.Up
			{
				p = (SecretInt)4,
				v = v,
				u = u
			};
			break;
		case 42:
			statusLimit = new GameEngine_Pet.Skill.BuffAbility.Down
			{
				v = v,
				u = u
			};
			break;
		case 43:
			statusLimit = new GameEngine_Pet.Skill.BuffAttackDamage.Down
			{
				v = v,
				u = u
			};
			break;
		case 44:
			statusLimit = new GameEngine_Pet.Skill.BuffHeal.Up
			{
				v = v,
				u = u
			};
			break;
		// Ids 59 to 63 build the down variant with p from 1 to 5.
		case 59:
			statusLimit = new GameEngine_Pet.Skill.BuffAttackDamage.Down
			{
				p = (SecretInt)1,
				v = v,
				u = u
			};
			break;
		case 60:
			statusLimit = new GameEngine_Pet.Skill.BuffAttackDamage.Down
			{
				p = (SecretInt)2,
				v = v,
				u = u
			};
			break;
		case 61:
			statusLimit = new GameEngine_Pet.Skill.BuffAttackDamage.Down
			{
				p = (SecretInt)3,
				v = v,
				u = u
			};
			break;
		case 62:
			statusLimit = new GameEngine_Pet.Skill.BuffAttackDamage.Down
			{
				p = (SecretInt)4,
				v = v,
				u = u
			};
			break;
		case 63:
			statusLimit = new GameEngine_Pet.Skill.BuffAttackDamage.Down
			{
				p = (SecretInt)5,
				v = v,
				u = u
			};
			break;
		case 70:
		case 73:
			statusLimit = new GameEngine_Pet.Skill.BuffAttackDamage.Up
			{
				p = (SecretInt)5,
				v = v,
				u = u
			};
			break;
		case 85:
			// Only a positive v gives a vampire buff, with the percent stored as a fraction: 25
			// becomes 0.25. Otherwise the fallback overload is tried.
			if (v > 0f)
			{
				statusLimit = new GameEngine_Pet.Skill.BuffPositive.Vampire
				{
					percent = v / 100f
				};
			}
			break;
		case 96:
			statusLimit = new GameEngine_Pet.Skill.BuffHeal.Down
			{
				v = v,
				u = u
			};
			break;
		case 98:
		case 99:
		case 100:
		case 101:
			statusLimit = new GameEngine_Pet.Skill.BuffSelfDamageFromClan.Down
			{
				v = v,
				u = u
			};
			// Ids 98 to 101 map to clans 1 to 4 in order; 102 to 105 do the same for the up
			// variant.
			if (b == 98)
			{
				(statusLimit as GameEngine_Pet.Skill.BuffSelfDamageFromClan.Down).clanOnly = PetClan.Get(1);
			}
			else if (b == 99)
			{
				(statusLimit as GameEngine_Pet.Skill.BuffSelfDamageFromClan.Down).clanOnly = PetClan.Get(2);
			}
			else if (b == 100)
			{
				(statusLimit as GameEngine_Pet.Skill.BuffSelfDamageFromClan.Down).clanOnly = PetClan.Get(3);
			}
			else if (b == 101)
			{
				(statusLimit as GameEngine_Pet.Skill.BuffSelfDamageFromClan.Down).clanOnly = PetClan.Get(4);
			}
			break;
		case 102:
		case 103:
		case 104:
		case 105:
			statusLimit = new GameEngine_Pet.Skill.BuffSelfDamageFromClan.Up
			{
				v = v,
				u = u
			};
			if (b == 102)
			{
				(statusLimit as GameEngine_Pet.Skill.BuffSelfDamageFromClan.Up).clanOnly = PetClan.Get(1);
			}
			else if (b == 103)
			{
				(statusLimit as GameEngine_Pet.Skill.BuffSelfDamageFromClan.Up).clanOnly = PetClan.Get(2);
			}
			else if (b == 104)
			{
				(statusLimit as GameEngine_Pet.Skill.BuffSelfDamageFromClan.Up).clanOnly = PetClan.Get(3);
			}
			else if (b == 105)
			{
				(statusLimit as GameEngine_Pet.Skill.BuffSelfDamageFromClan.Up).clanOnly = PetClan.Get(4);
			}
			break;
		case 106:
			// 106 limits the damage-down to skill damage and 107 limits it to normal damage.
			statusLimit = new GameEngine_Pet.Skill.BuffSelfDamage.Down
			{
				v = v,
				u = u,
				affectNormal = false,
				affectSkill = true
			};
			break;
		case 107:
			statusLimit = new GameEngine_Pet.Skill.BuffSelfDamage.Down
			{
				v = v,
				u = u,
				affectNormal = true,
				affectSkill = false
			};
			break;
		case 108:
			statusLimit = new GameEngine_Pet.Skill.BuffDamageReflect.SkillReflect
			{
				v = v,
				u = u
			};
			break;
		case 109:
			statusLimit = new GameEngine_Pet.Skill.BuffDamageReflect.NormalReflect
			{
				v = v,
				u = u
			};
			break;
		case 111:
			statusLimit = new GameEngine_Pet.Skill.BuffNegative.Penalty
			{
				lost = v
			};
			break;
		case 112:
			statusLimit = new Buff66
			{
				percent = v,
				everyV = 1,
				everyU = SkillConditionUnit.Round
			};
			break;
		case 113:
			statusLimit = new GameEngine_Pet.Skill.BuffDamageReflect.RuneReflect
			{
				v = v,
				u = u
			};
			break;
		case 116:
			statusLimit = new GameEngine_Pet.Skill.BuffAbility.Up
			{
				whichAbility = GameEngine_Pet.Skill.BuffAbility.Which.Recovery,
				v = v,
				u = u
			};
			break;
		case 117:
			// Ids 117 to 120 set c from 1 to 4 instead of p.
			statusLimit = new GameEngine_Pet.Skill.BuffAttackDamage.Up
			{
				c = (SecretInt)1,
				v = v,
				u = u
			};
			break;
		case 118:
			statusLimit = new GameEngine_Pet.Skill.BuffAttackDamage.Up
			{
				c = (SecretInt)2,
				v = v,
				u = u
			};
			break;
		case 119:
			statusLimit = new GameEngine_Pet.Skill.BuffAttackDamage.Up
			{
				c = (SecretInt)3,
				v = v,
				u = u
			};
			break;
		case 120:
			statusLimit = new GameEngine_Pet.Skill.BuffAttackDamage.Up
			{
				c = (SecretInt)4,
				v = v,
				u = u
			};
			break;
		case 121:
			statusLimit = new BloodCost
			{
				damageValue = Mathf.FloorToInt(v)
			};
			break;
		case 122:
			statusLimit = new BuffStealth();
			break;
		case 123:
			// The floored v and the unit u fill both value-unit pairs.
			statusLimit = new Buff67
			{
				v1 = Mathf.FloorToInt(v),
				u1 = u,
				v2 = Mathf.FloorToInt(v),
				u2 = u,
				limit = 5000,
				times = 2
			};
			break;
		case 128:
			statusLimit = new Buff140();
			break;
		case 129:
			statusLimit = new BuffAbsorbDamage
			{
				absorbPercent = v
			};
			break;
		case 130:
			statusLimit = new GameEngine_Pet.Skill.BuffAttackDamage.NormalUp
			{
				v = v,
				u = u
			};
			break;
		case 131:
			statusLimit = new GameEngine_Pet.Skill.BuffAttackDamage.SkillUp
			{
				v = v,
				u = u
			};
			break;
		case 132:
			statusLimit = new BuffHealAffect
			{
				v = v,
				u = u
			};
			break;
		case 133:
			// Builds the same burn as id 1, but without the burning-immunity check.
			GameEngine_Pet.Skill.DOT.Burn skillBurn = new GameEngine_Pet.Skill.DOT.Burn
			{
				sender = pet,
				whichAbility = GameEngine_Pet.Skill.BuffAbility.Which.Attack,
				v2 = v,
				u2 = u
			};
			skillBurn.SetTiming(1, 11);
			statusLimit = skillBurn;
			break;
		case 134:
			// Ids 134 to 138 each set one colour as targetProperty.
			statusLimit = new BuffDamageDownFromOtherProperty
			{
				targetProperty = BlockType.COLOR_RED,
				v = v,
				u = u
			};
			break;
		case 135:
			statusLimit = new BuffDamageDownFromOtherProperty
			{
				targetProperty = BlockType.COLOR_BLUE,
				v = v,
				u = u
			};
			break;
		case 136:
			statusLimit = new BuffDamageDownFromOtherProperty
			{
				targetProperty = BlockType.COLOR_GREEN,
				v = v,
				u = u
			};
			break;
		case 137:
			statusLimit = new BuffDamageDownFromOtherProperty
			{
				targetProperty = BlockType.COLOR_YELLOW,
				v = v,
				u = u
			};
			break;
		case 138:
			statusLimit = new BuffDamageDownFromOtherProperty
			{
				targetProperty = BlockType.COLOR_DARK,
				v = v,
				u = u
			};
			break;
		}
		// Unmatched ids and cases that left no buff are handed to the overload that takes no value
		// or unit.
		if (statusLimit == null)
		{
			statusLimit = BuffFromID(pet, target, b);
		}
		if (statusLimit != null)
		{
			statusLimit.buffCaster = pet;
			statusLimit.affectId = b;
		}
		return statusLimit;
	}

	/// <summary>
	/// Like SAC2, but the first entry in AffectPropertys also narrows the targets.
	/// </summary>
	protected List<Pet> SAC11(Pet pet, EffectProperty_v2 pp)
	{
		int factionID = pp.AffectFactions[0].ID;
		int characterID = pp.AffectCharacteristics[0].ID;
		int propertyID = pp.AffectPropertys[0].ID;
		return SC_FindTargets(pet, factionID, characterID, propertyID, 0, true, false, false, false);
	}

	/// <summary>
	/// The timing comes from value and unit entry 1, and the buff id from AffectBuffs[0]. The id
	/// goes to the three-argument BuffFromID, so no value or unit is passed.
	/// </summary>
	protected Status_Buff SAC11(Pet pet, EffectProperty_v2 pp, Pet target)
	{
		int maxActiveTurn = Mathf.FloorToInt(pp.AffectValues[1].Value);
		int maxActiveUnit = pp.AffectUnits[1].ID;
		int num = pp.AffectBuffs[0].ID;
		StatusLimit statusLimit = CoreGameSystem.BuffFromID(pet, target, num);
		if (statusLimit != null)
		{
			statusLimit.SetTiming(maxActiveTurn, maxActiveUnit);
			statusLimit.affectId = num;
			statusLimit.isEffect = true;
		}
		return statusLimit;
	}
}
