using System.Collections.Generic;

namespace GameEngine_Pet.Skill
{
    /// <summary>Moves one ability into another (Transfer once, Stacked each round).</summary>
    public class TransAbility : StatusLimit
    {
        public BuffAbility.Which from;
        public BuffAbility.Which to;
        public class Transfer : TransAbility { }
        public class Stacked : TransAbility { }
    }
}
