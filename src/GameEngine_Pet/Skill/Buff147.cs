namespace GameEngine_Pet.Skill
{
    /// <summary>The buff of skill code 147 (its effect is written with the skills).</summary>
    public class Buff147 : StatusLimit
    {
    }
}
