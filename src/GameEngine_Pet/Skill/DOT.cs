using UnityEngine;

namespace GameEngine_Pet.Skill
{
    /// <summary>
    /// Damage over time (Burn, Poison) dealt by sender from its ability: each round end its holder
    /// loses v2 (u2: 1 percent of the sender's ability, else points), the player's side from its
    /// shared HP; a PoisonReduce or BurnReduce on the holder halves it.
    /// </summary>
    public class DOT : StatusLimit
    {
        public Pet sender;
        public BuffAbility.Which whichAbility = BuffAbility.Which.Attack;
        public float v2;
        public int u2;
        public DOT() { isNegative = true; }

        /// <summary>The damage of one tick.</summary>
        public virtual float GetDamage()
        {
            float amount = v2;
            if (u2 == Unit.PERCENT)
            {
                float b = sender == null ? 0f : whichAbility == BuffAbility.Which.HP ? sender.GetMaxHP(true)
                    : whichAbility == BuffAbility.Which.Recovery ? sender.GetRHP() : sender.GetAttack();
                amount = b * v2 / 100f;
            }
            bool reduced = this is Poison ? pet.AnyBuff<BuffPositive.PoisonReduce>() : pet.AnyBuff<BuffPositive.BurnReduce>();
            return Mathf.Floor(reduced ? amount / 2f : amount);
        }

        public override void WhenRoundEnd()
        {
            if (pet != null && core != null && Active() && !isEnd && pet.IsAlive())
            {
                float d = GetDamage();
                if (d > 0)
                {
                    if (pet.IsPlayer) core.damageOnPlayer(d);
                    else pet.setHP(Mathf.Max(0f, pet.GetHP() - d));
                }
            }
            base.WhenRoundEnd();
        }

        public class Burn : DOT { }
        public class Poison : DOT { }
    }
}
