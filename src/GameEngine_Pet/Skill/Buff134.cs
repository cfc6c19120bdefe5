namespace GameEngine_Pet.Skill
{
    /// <summary>The buff of skill code 134 (its effect is written with the skills).</summary>
    public class Buff134 : StatusLimit
    {
    }
}
