namespace GameEngine_Pet.Skill
{
    /// <summary>The buff of skill code 14 (its effect is written with the skills).</summary>
    public class Buff14 : StatusLimit
    {
        public float v;
    }
}
