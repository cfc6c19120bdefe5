/*
 * A positive buff registered as a damage reducer; its virtual ReduceDamage here always returns 0.
 */
using System.Collections.Generic;

namespace GameEngine_Pet.Skill
{
    /// <summary>Dodges hits (a damage reducer).</summary>
    public class BuffDodge : BuffPositive, BuffPositive.IDamageReduce
    {
        public virtual int ReduceDamage(Pet attacker, Pet victim, int damage, int attackType, bool isSkill) { return 0; }
    }
}
