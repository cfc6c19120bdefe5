namespace GameEngine_Pet.Skill
{
    /// <summary>The buff of skill code 77 (its effect is written with the skills).</summary>
    public class Buff77 : StatusLimit
    {
    }
}
