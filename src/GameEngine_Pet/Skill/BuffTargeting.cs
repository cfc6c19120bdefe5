using System.Collections.Generic;

namespace GameEngine_Pet.Skill
{
    /// <summary>Forces the target of its holder's attacks (filters f, m, p, c as SC_FindTargets).</summary>
    public class BuffTargeting : StatusLimit
    {
        public int f;
        public int m;
        public int p;
        public int c;
        public bool withNormal;
        public bool withSkill;
        public class ForceTargetBuff : BuffTargeting { }
    }
}
