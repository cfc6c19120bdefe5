using UnityEngine;

namespace GameEngine_Pet.Skill
{
    /// <summary>The buff of skill code 142 ("공격력에 비례해 yy% 회복"): after each attack of its holder, it heals v percent of its attack (u: else points).</summary>
    public class Buff142 : StatusLimit
    {
        public float v;
        public int u = Unit.PERCENT;

        public override void AfterAttack(Pet attacker, bool isSkill)
        {
            HealByAttack(this, attacker, v, u);
        }

        /// <summary>Heals the buff's holder, when it is the attacker, by v percent of its attack (or v points).</summary>
        public static void HealByAttack(StatusLimit b, Pet attacker, float v, int u)
        {
            Pet p = b.pet;
            if (p == null || b.core == null || attacker != p || !b.Active() || b.isEnd || !p.IsAlive()) return;
            float heal = Mathf.Floor(u == Unit.PERCENT ? p.GetAttack() * v / 100f : v);
            if (heal <= 0f) return;
            if (p.IsEnemy) b.core.healOnPet(heal, p, true, true);
            else b.core.healOnPlayer(heal, p);
        }
    }
}
