using System.Collections.Generic;
using UnityEngine;

namespace GameEngine_Pet.Skill
{
    /// <summary>Absorbs absorbPercent percent of each hit its holder takes (status 129): a damage reducer.</summary>
    public class BuffAbsorbDamage : StatusLimit, BuffPositive.IDamageReduce
    {
        public float absorbPercent;

        public BuffAbsorbDamage() { isPositive = true; }

        public virtual int ReduceDamage(Pet attacker, Pet victim, int damage, int attackType, bool isSkill)
        {
            return Active() && !isEnd ? Mathf.FloorToInt(damage * absorbPercent / 100f) : 0;
        }
    }
}
