using System;
using System.Collections.Generic;

namespace GameEngine_Pet.Skill
{
    /// <summary>
    /// A buff or debuff on a pet. The battle calls its hooks at each step (attack flow, each
    /// attack, moves, rounds, heals, deaths); the base hooks do nothing and return no change, and
    /// each buff overrides the ones its effect needs.
    /// </summary>
    public class Status_Buff
    {
        /// <summary>The pet holding the buff, and the battle it lives in.</summary>
        public Pet pet;
        public CoreGameSystem core;
        /// <summary>The pet whose skill made it.</summary>
        public Pet buffCaster;
        public int affectId;

        public bool isPositive;
        public bool isNegative;
        /// <summary>Made by a passive skill (kept until the battle ends).</summary>
        public bool isPassive;
        /// <summary>Made by a skill's effect.</summary>
        public bool isEffect;
        /// <summary>Made by a glyph (shows the passive effect when it acts).</summary>
        public bool isGlyphEffect;
        public bool readyDisplayed;
        /// <summary>The move and round it was added in do not count toward its timing.</summary>
        public bool FirstMove;
        public bool FirstRound;
        public bool active = true;

        public virtual void Setup(CoreGameSystem core, Pet pet, bool isPassive)
        {
            this.core = core;
            this.pet = pet;
            this.isPassive = isPassive;
        }

        /// <summary>Moves left; 1 for a buff without timing.</summary>
        public virtual int GetRemain() { return 1; }
        public virtual bool Active() { return active; }
        public virtual void ActiveBuff(bool on) { active = on; }
        public virtual bool IsEnded() { return false; }

        public virtual void OnAdd() { }
        public virtual void BeforeRemove() { }
        public virtual void CheckOver() { }

        public virtual void BeforeAttackFlow() { }
        public virtual void AfterAttackFlow() { }
        public virtual void AfterAttackEnd() { }
        public virtual void BeforePetAction(Pet who) { }
        public virtual void AfterPetAction(Pet who) { }
        public virtual void AfterSkill() { }
        public virtual void WhenMoveStart() { }
        public virtual void WhenMoveEnd() { }
        public virtual void WhenRoundEnd() { }
        public virtual void SomeoneDead(Pet who) { }
        public virtual void AfterHeal(Pet who, int heal) { }

        /// <summary>Before damage lands: returns the change to the damage (added to it).</summary>
        public virtual int BeforeAttack(Pet attacker, Pet victim, int damage, bool isSkill) { return 0; }
        /// <summary>After damage landed on a victim: returns damage to reflect to the attacker.</summary>
        public virtual int AfterAttack(Pet attacker, Pet victim, int damage, bool isSkill) { return 0; }
        public virtual void AfterAttack(Pet attacker, bool isSkill) { }
        public virtual void AfterCriticalDamage(Pet attacker, Pet victim, int damage, float multiplier, bool isSkill) { }
        public virtual void AfterCriticaled(Pet attacker, Pet victim, int damage, float multiplier, bool isSkill) { }
        public virtual void AfterBlocked(Pet attacker, Pet victim, int damage, float multiplier, bool isSkill) { }
        public virtual void AfterBlockDamage(Pet attacker, Pet victim, int damage, float multiplier, bool isSkill) { }
        public virtual void BeforeReflect(Pet who, ref int reflect) { }
        public virtual void AfterReflect(Pet who, int reflect) { }
    }
}
