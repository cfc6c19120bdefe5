namespace GameEngine_Pet.Skill
{
    /// <summary>The buff of skill code 79 (its effect is written with the skills).</summary>
    public class Buff79 : StatusLimit
    {
    }
}
