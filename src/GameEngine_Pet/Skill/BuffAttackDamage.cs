namespace GameEngine_Pet.Skill
{
    /// <summary>
    /// Changes the damage its holder deals by v (u: 1 percent of the damage, else points). p limits
    /// it to targets of one element, c to one clan (0: any).
    /// </summary>
    public class BuffAttackDamage : StatusLimit
    {
        public float v;
        public int u = Unit.PERCENT;
        public SecretInt p;
        public SecretInt c;

        protected virtual bool Covers(bool isSkill) { return true; }

        /// <summary>The (unsigned) change to oriDamage against target.</summary>
        public virtual float GetAttack(Pet target, float oriDamage, bool isSkill)
        {
            if (!Active() || !Covers(isSkill)) return 0f;
            if ((int)p > 0 && target != null && (int)target.GetProperty() != (int)p) return 0f;
            if ((int)c > 0 && target != null && (target.GetClan() == null || target.GetClan().ID != (int)c)) return 0f;
            return u == Unit.PERCENT ? oriDamage * v / 100f : v;
        }

        public class Up : BuffAttackDamage { public Up() { isPositive = true; } }
        public class Down : BuffAttackDamage { public Down() { isNegative = true; } }
        public class NormalUp : Up { protected override bool Covers(bool isSkill) { return !isSkill; } }
        public class SkillUp : Up { protected override bool Covers(bool isSkill) { return isSkill; } }
    }
}
