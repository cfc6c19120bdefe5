namespace GameEngine_Pet.Skill
{
    /// <summary>The buff of skill code 131 (its effect is written with the skills).</summary>
    public class Buff131 : StatusLimit
    {
    }
}
