namespace GameEngine_Pet.Skill
{
    /// <summary>The buff of skill code 143 ("공격력에 비례해 zz% 회복"): as code 142, after each attack of its holder it heals v percent of its attack.</summary>
    public class Buff143 : StatusLimit
    {
        public float v;
        public int u = Unit.PERCENT;

        public override void AfterAttack(Pet attacker, bool isSkill)
        {
            Buff142.HealByAttack(this, attacker, v, u);
        }
    }
}
