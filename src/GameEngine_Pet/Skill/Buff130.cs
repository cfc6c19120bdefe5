namespace GameEngine_Pet.Skill
{
    /// <summary>The buff of skill code 130 (its effect is written with the skills).</summary>
    public class Buff130 : StatusLimit
    {
    }
}
