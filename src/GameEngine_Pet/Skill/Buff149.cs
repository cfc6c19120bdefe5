namespace GameEngine_Pet.Skill
{
    /// <summary>The buff of skill code 149 (its effect is written with the skills).</summary>
    public class Buff149 : StatusLimit
    {
    }
}
