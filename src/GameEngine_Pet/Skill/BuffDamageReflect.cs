using System.Collections.Generic;

namespace GameEngine_Pet.Skill
{
    /// <summary>Reflects part of the damage its holder takes (skill, normal or rune attacks).</summary>
    public class BuffDamageReflect : StatusLimit
    {
        public float v;
        public int u;
        public class SkillReflect : BuffDamageReflect { }
        public class NormalReflect : BuffDamageReflect { }
        public class RuneReflect : BuffDamageReflect { }
    }
}
