namespace GameEngine_Pet.Skill
{
    /// <summary>The buff of skill code 84 (its effect is written with the skills).</summary>
    public class Buff84 : StatusLimit
    {
    }
}
