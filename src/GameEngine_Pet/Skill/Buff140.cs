namespace GameEngine_Pet.Skill
{
    /// <summary>The buff of skill code 140 (its effect is written with the skills).</summary>
    public class Buff140 : StatusLimit
    {
    }
}
