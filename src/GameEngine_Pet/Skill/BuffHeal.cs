using System.Collections.Generic;
using UnityEngine;

namespace GameEngine_Pet.Skill
{
    /// <summary>Changes the heals its holder gets by v (u: 1 percent of the heal, else points): Up more, Down less.</summary>
    public class BuffHeal : BuffHealAffect
    {
        protected virtual int Sign { get { return 1; } }

        public override int BeforeHeal(Pet who, int heal)
        {
            if (!Active() || isEnd) return 0;
            int change = Mathf.FloorToInt(u == Unit.PERCENT ? heal * v / 100f : v);
            return Sign * Mathf.Min(change, Sign < 0 ? heal : int.MaxValue);
        }

        public class Up : BuffHeal { public Up() { isPositive = true; } }
        public class Down : BuffHeal { public Down() { isNegative = true; } protected override int Sign { get { return -1; } } }
    }
}
