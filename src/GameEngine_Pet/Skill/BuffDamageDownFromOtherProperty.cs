using System.Collections.Generic;

namespace GameEngine_Pet.Skill
{
    /// <summary>Lowers damage taken from attacks of targetProperty.</summary>
    public class BuffDamageDownFromOtherProperty : StatusLimit
    {
        public BlockType targetProperty;
        public float v;
        public int u;
    }
}
