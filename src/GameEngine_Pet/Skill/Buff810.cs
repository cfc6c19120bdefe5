namespace GameEngine_Pet.Skill
{
    /// <summary>The buff of skill code 810 (its effect is written with the skills).</summary>
    public class Buff810 : StatusLimit
    {
    }
}
