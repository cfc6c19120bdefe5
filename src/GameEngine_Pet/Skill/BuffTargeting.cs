using System.Collections.Generic;

namespace GameEngine_Pet.Skill
{
    /// <summary>
    /// Forces the target of its holder's attacks (SAC12: normal attacks; SAC13: skills too) onto the
    /// pets its filters f, m, p, c find (as SC_FindTargets, seen from the holder; SC_ForcedTargets).
    /// </summary>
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
