using System.Collections.Generic;

namespace GameEngine_Pet.Skill
{
    /// <summary>Damage over time (Burn, Poison) dealt by sender from its ability.</summary>
    public class DOT : StatusLimit
    {
        public Pet sender;
        public BuffAbility.Which whichAbility = BuffAbility.Which.Attack;
        public float v2;
        public int u2;
        public DOT() { isNegative = true; }
        public class Burn : DOT { }
        public class Poison : DOT { }
    }
}
