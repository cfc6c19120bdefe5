using System.Collections.Generic;
using UnityEngine;

namespace GameEngine_Pet.Skill
{
    /// <summary>
    /// Lowers the damage its holder takes from attackers of element targetProperty (statuses 134 to
    /// 138) by v (u: 1 percent of the hit, else points); the battle takes it off as a damage reducer.
    /// </summary>
    public class BuffDamageDownFromOtherProperty : StatusLimit, BuffPositive.IDamageReduce
    {
        public BlockType targetProperty;
        public float v;
        public int u;

        public BuffDamageDownFromOtherProperty() { isPositive = true; }

        public virtual int ReduceDamage(Pet attacker, Pet victim, int damage, int attackType, bool isSkill)
        {
            if (attacker == null || attacker.GetProperty() != targetProperty || !Active() || isEnd) return 0;
            return Mathf.FloorToInt(u == Unit.PERCENT ? damage * v / 100f : v);
        }
    }
}
