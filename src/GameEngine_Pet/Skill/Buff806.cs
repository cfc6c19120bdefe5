namespace GameEngine_Pet.Skill
{
    /// <summary>The buff of skill code 806 (its effect is written with the skills).</summary>
    public class Buff806 : StatusLimit
    {
    }
}
