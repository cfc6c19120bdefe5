namespace GameEngine_Pet.Skill
{
    /// <summary>The buff of skill code 93 (its effect is written with the skills).</summary>
    public class Buff93 : StatusLimit
    {
    }
}
