namespace GameEngine_Pet.Skill
{
    /// <summary>The buff of skill code 162 (its effect is written with the skills).</summary>
    public class Buff162 : StatusLimit
    {
    }
}
