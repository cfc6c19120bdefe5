namespace GameEngine_Pet.Skill
{
    /// <summary>The buff of skill code 812 (its effect is written with the skills).</summary>
    public class Buff812 : StatusLimit
    {
        public SecretInt each;
    }
}
