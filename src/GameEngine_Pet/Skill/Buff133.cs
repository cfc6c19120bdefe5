namespace GameEngine_Pet.Skill
{
    /// <summary>The buff of skill code 133 (its effect is written with the skills).</summary>
    public class Buff133 : StatusLimit
    {
    }
}
