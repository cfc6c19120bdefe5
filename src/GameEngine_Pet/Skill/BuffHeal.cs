using System.Collections.Generic;

namespace GameEngine_Pet.Skill
{
    /// <summary>Changes the heals its holder gets by v (Up more, Down less).</summary>
    public class BuffHeal : StatusLimit
    {
        public float v;
        public int u;
        public class Up : BuffHeal { public Up() { isPositive = true; } }
        public class Down : BuffHeal { public Down() { isNegative = true; } }
    }
}
