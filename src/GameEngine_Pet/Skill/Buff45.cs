namespace GameEngine_Pet.Skill
{
    /// <summary>The buff of skill code 45 (its effect is written with the skills).</summary>
    public class Buff45 : StatusLimit
    {
    }
}
