using System.Collections.Generic;

namespace GameEngine_Pet.Skill
{
    /// <summary>Costs its holder damageValue HP.</summary>
    public class BloodCost : StatusLimit
    {
        public int damageValue;
    }
}
