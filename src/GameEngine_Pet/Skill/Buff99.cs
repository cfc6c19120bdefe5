namespace GameEngine_Pet.Skill
{
    /// <summary>The buff of skill code 99 (its effect is written with the skills).</summary>
    public class Buff99 : StatusLimit
    {
    }
}
