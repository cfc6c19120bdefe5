namespace GameEngine_Pet.Skill
{
    /// <summary>The buff of skill code 94 (its effect is written with the skills).</summary>
    public class Buff94 : StatusLimit
    {
    }
}
