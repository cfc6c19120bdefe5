using System.Collections.Generic;
using UnityEngine;

namespace GameEngine_Pet.Skill
{
    /// <summary>
    /// Positive buffs. Most of the nested ones are immunities (Burn, Poison, Silence, Paralysis,
    /// Darkness, Sleep, Taunt, Restrict stand for immunity to that ailment); Death keeps its side
    /// from dying; the shields and NoDamage reduce damage taken (IDamageReduce).
    /// </summary>
    public class BuffPositive : StatusLimit
    {
        public BuffPositive() { isPositive = true; }

        /// <summary>Damage taken is lowered by what ReduceDamage returns.</summary>
        public interface IDamageReduce
        {
            int ReduceDamage(Pet attacker, Pet victim, int damage, int attackType, bool isSkill);
        }

        public class Burn : BuffPositive { }
        public class Poison : BuffPositive { }
        public class Silence : BuffPositive { }
        public class Paralysis : BuffPositive { }
        public class Darkness : BuffPositive { }
        public class Sleep : BuffPositive { }
        public class Taunt : BuffPositive { }
        public class Restrict : BuffPositive { }
        public class NoDamageReduce : BuffPositive { }
        public class PoisonReduce : BuffPositive { }
        public class BurnReduce : BuffPositive { }

        /// <summary>
        /// Undying: a lethal hit on its holder (on its side, for the player's shared HP) leaves 1 HP.
        /// </summary>
        public class Death : BuffPositive
        {
            public bool couldNotRemoveBySkill;

            public bool IsUndead()
            {
                return Active() && !isEnd;
            }

            public virtual bool IsUndead(Pet sender, Pet target, int damage, bool isSkill)
            {
                return IsUndead();
            }

            /// <summary>Cuts a lethal damage down to hp - 1.</summary>
            public virtual void ReduceDamage(int hp, ref int damage)
            {
                if (damage >= hp) damage = Mathf.Max(0, hp - 1);
            }
        }

        /// <summary>Heals its holder every `every` of `unit` by v (u: 1 percent of max HP, else points).</summary>
        public class KeepHeal : BuffPositive
        {
            public float v;
            public int u;
            public int every = 1;
            public SkillConditionUnit unit = SkillConditionUnit.Round;
            int passed;

            public float GetHeal()
            {
                return Mathf.Floor(u == Unit.PERCENT ? pet.GetMaxHP(true) * v / 100f : v);
            }

            void Tick(SkillConditionUnit which)
            {
                if (which != unit || pet == null || core == null || !Active() || isEnd || !pet.IsAlive()) return;
                if (++passed < Mathf.Max(1, every)) return;
                passed = 0;
                if (pet.IsPlayer) core.healOnPlayer(GetHeal(), pet);
                else core.healOnPet(GetHeal(), pet, true, true);
            }

            public override void WhenRoundEnd() { Tick(SkillConditionUnit.Round); base.WhenRoundEnd(); }
            protected override void MovePassed() { Tick(SkillConditionUnit.Move); base.MovePassed(); }
        }

        /// <summary>Heals the attacker by percent of the damage it deals.</summary>
        public class Vampire : BuffPositive
        {
            public float percent;
            public float vampire;

            public virtual bool CouldVampire(Pet attacker, Pet victim)
            {
                return Active() && victim != null && attacker != null && victim.IsPlayer != attacker.IsPlayer;
            }

            public void AbsorbHeal(Pet victim, float damage)
            {
                vampire += damage * percent;
            }

            public void Reset()
            {
                vampire = 0;
            }
        }

        /// <summary>Shields: the damage they take off a hit.</summary>
        public class BuffShield : BuffPositive, IDamageReduce
        {
            public virtual int ReduceDamage(Pet attacker, Pet victim, int damage, int attackType, bool isSkill)
            {
                return 0;
            }

            /// <summary>Absorbs hits while its side's combo is at least combo.</summary>
            public class Combo : BuffShield
            {
                public int combo;

                public override int ReduceDamage(Pet attacker, Pet victim, int damage, int attackType, bool isSkill)
                {
                    return Active() && core != null && core.Mode != null && (int)core.Mode.combo >= combo ? damage : 0;
                }
            }

            /// <summary>Takes the whole of a hit made with its rune (the attack's block type).</summary>
            public class Rune : BuffShield
            {
                public BlockType rune;

                public override int ReduceDamage(Pet attacker, Pet victim, int damage, int attackType, bool isSkill)
                {
                    return Active() && !isEnd && rune != BlockType.NONE && attackType == (int)rune ? damage : 0;
                }
            }

            /// <summary>A rune shield that holds even against an attack that lets no debuff through (the battle tests it before Rune).</summary>
            public class RunePlus : Rune { }

            /// <summary>Stores up to storage damage, and takes it off the hits until used up.</summary>
            public class Store : BuffShield
            {
                public int storage;

                public virtual int ReduceShieldStorage(Pet attacker, Pet victim, int damage, int attackType, bool isSkill)
                {
                    int taken = Mathf.Min(storage, damage);
                    storage -= taken;
                    if (storage <= 0) isEnd = true;
                    return taken;
                }
            }
        }

        /// <summary>Takes no damage: from both kinds of attack, from normal attacks only, or from skills only.</summary>
        public class NoDamage : BuffPositive, IDamageReduce
        {
            protected virtual bool Covers(bool isSkill) { return true; }

            public int ReduceDamage(Pet attacker, Pet victim, int damage, int attackType, bool isSkill)
            {
                return Active() && Covers(isSkill) ? damage : 0;
            }

            public class Both : NoDamage { }
            public class NormalOnly : NoDamage { protected override bool Covers(bool isSkill) { return !isSkill; } }
            public class SkillOnly : NoDamage { protected override bool Covers(bool isSkill) { return isSkill; } }
        }
    }
}
