using System.Collections.Generic;

namespace GameEngine_Pet.Skill
{
    /// <summary>Turns a normal attack into one on RetriveTarget, rescaled by CalcVU.</summary>
    public class ChanceToAOEAttack : StatusLimit
    {
        public float v;
        public int u;
        public virtual List<Pet> RetriveTarget() { return new List<Pet>(); }
        public virtual float CalcVU(float v, int u, float damage) { return damage; }
    }
}
