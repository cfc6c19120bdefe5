/*
 * Computes a bonus on damage taken, optionally limited to attackers of one clan. Up and Down
 * differ only in the flag they set.
 */
namespace GameEngine_Pet.Skill
{
    /// <summary>Like BuffSelfDamage, for attacks from pets of one clan (clanOnly; null: any).</summary>
    public class BuffSelfDamageFromClan : StatusLimit
    {
        public float v;
        public int u = Unit.PERCENT;
        public PetClan clanOnly;

        public virtual float GetAttack(float oriDamage, PetClan attackerClan, bool isSkill)
        {
            if (!Active()) return 0f;
            if (clanOnly != null && (attackerClan == null || attackerClan.ID != clanOnly.ID)) return 0f;
            // Example: v = 20 in percent on 150 damage gives 30; in any other unit, v itself is
            // returned.
            return u == Unit.PERCENT ? oriDamage * v / 100f : v;
        }

        public class Up : BuffSelfDamageFromClan { public Up() { isNegative = true; } }
        public class Down : BuffSelfDamageFromClan { public Down() { isPositive = true; } }
    }
}
