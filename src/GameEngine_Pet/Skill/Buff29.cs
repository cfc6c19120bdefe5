namespace GameEngine_Pet.Skill
{
    /// <summary>The buff of skill code 29 (its effect is written with the skills).</summary>
    public class Buff29 : StatusLimit
    {
        public int extra;
    }
}
