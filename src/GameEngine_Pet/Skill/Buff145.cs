namespace GameEngine_Pet.Skill
{
    /// <summary>The buff of skill code 145 (its effect is written with the skills).</summary>
    public class Buff145 : StatusLimit
    {
    }
}
