namespace GameEngine_Pet.Skill
{
    /// <summary>The buff of skill code 95 (its effect is written with the skills).</summary>
    public class Buff95 : StatusLimit
    {
    }
}
