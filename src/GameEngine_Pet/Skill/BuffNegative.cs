namespace GameEngine_Pet.Skill
{
    /// <summary>Ailments: each sets the matching flag of the pet's negative status.</summary>
    public class BuffNegative : StatusLimit
    {
        public BuffNegative() { isNegative = true; }

        public class Silence : BuffNegative { }
        public class Darkness : BuffNegative { }
        public class Gravity : BuffNegative { }
        public class Paralysis : BuffNegative { }
        public class Taunt : BuffNegative { }
        public class Sleep : BuffNegative { }
        public class Corruption : BuffNegative { }

        /// <summary>Frozen: cannot act. Listed as a damage reducer (reduces nothing by itself).</summary>
        public class IceSeal : BuffNegative, BuffPositive.IDamageReduce
        {
            public virtual int ReduceDamage(Pet attacker, Pet victim, int damage, int attackType, bool isSkill) { return 0; }
        }

        /// <summary>A and B cannot act while it lasts.</summary>
        public class Restrict : BuffNegative
        {
            public Pet A;
            public Pet B;
        }

        public class Penalty : BuffNegative
        {
            public float lost;
        }
    }
}
