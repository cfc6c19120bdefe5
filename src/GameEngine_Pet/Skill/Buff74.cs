namespace GameEngine_Pet.Skill
{
    /// <summary>The buff of skill code 74 (its effect is written with the skills).</summary>
    public class Buff74 : StatusLimit
    {
    }
}
