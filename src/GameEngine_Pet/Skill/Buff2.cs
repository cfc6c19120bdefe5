namespace GameEngine_Pet.Skill
{
    /// <summary>The buff of skill code 2 (its effect is written with the skills).</summary>
    public class Buff2 : StatusLimit
    {
        public BuffAbility.Which whichAbility = BuffAbility.Which.Attack;
        public float v;
        public int u;
        public int everyV;
        public SkillConditionUnit everyU;
    }
}
