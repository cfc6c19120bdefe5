namespace GameEngine_Pet.Skill
{
    /// <summary>The buff of skill code 66 (its effect is written with the skills).</summary>
    public class Buff66 : StatusLimit
    {
        public float percent;
        public int everyV;
        public SkillConditionUnit everyU;
    }
}
