namespace GameEngine_Pet.Skill
{
    /// <summary>The buff of skill code 85 (its effect is written with the skills).</summary>
    public class Buff85 : StatusLimit
    {
    }
}
