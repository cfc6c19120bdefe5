namespace GameEngine_Pet.Skill
{
    /// <summary>The buff of skill code 704 (its effect is written with the skills).</summary>
    public class Buff704 : StatusLimit
    {
    }
}
