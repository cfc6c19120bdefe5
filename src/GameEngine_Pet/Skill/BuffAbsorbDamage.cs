using System.Collections.Generic;

namespace GameEngine_Pet.Skill
{
    /// <summary>Absorbs absorbPercent of the damage taken.</summary>
    public class BuffAbsorbDamage : StatusLimit
    {
        public float absorbPercent;
    }
}
