using System.Collections.Generic;

namespace GameEngine_Pet.Skill
{
    /// <summary>Lets its holder hit again after an attack (hitAgain) for chaseDamage of the last one.</summary>
    public class BuffChaseAttack : StatusLimit
    {
        public bool hitAgain;
        public float chaseDamage;
        public SecretInt hitTimes;
        public virtual float GetChaseDamage(float lastDamage) { return 0f; }
    }
}
