namespace GameEngine_Pet.Skill
{
    /// <summary>The buff of skill code 132 (its effect is written with the skills).</summary>
    public class Buff132 : StatusLimit
    {
    }
}
