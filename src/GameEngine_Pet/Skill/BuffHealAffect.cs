using System.Collections.Generic;

namespace GameEngine_Pet.Skill
{
    /// <summary>Adds to a heal its holder gets: BeforeHeal returns the extra.</summary>
    public class BuffHealAffect : StatusLimit
    {
        public float v;
        public int u;
        public virtual int BeforeHeal(Pet who, int heal) { return 0; }
    }
}
