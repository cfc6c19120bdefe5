using System.Collections.Generic;

namespace KizunaAffect
{
    /// <summary>
    /// A bond (kizuna) effect that boosts one kind of skill value of a pet whose bond is open by
    /// percent. GetBoost adds up the pet's boosts of one kind for a value.
    /// </summary>
    public class AffectSkill
    {
        public float percent;

        public class SwapBlockCount : AffectSkill { }
        public class AttackUp : AffectSkill { }
        public class DefenceAttack : AffectSkill { }
        public class DamageLimit : AffectSkill { }
        public class Heal : AffectSkill { }

        /// <summary>The extra the pet's open bond adds to value, from its boosts of kind T.</summary>
        public static float GetBoost<T>(Pet pet, float value) where T : AffectSkill
        {
            float sum = 0f;
            if (pet == null || !pet.kizunaOpen || pet.kizunaAffects == null) return 0f;
            foreach (AffectSkill a in pet.kizunaAffects)
                if (a is T) sum += value * a.percent / 100f;
            return sum;
        }
    }
}
