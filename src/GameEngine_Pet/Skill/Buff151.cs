namespace GameEngine_Pet.Skill
{
    /// <summary>The buff of skill code 151 (its effect is written with the skills).</summary>
    public class Buff151 : StatusLimit
    {
    }
}
