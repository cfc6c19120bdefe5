namespace GameEngine_Pet.Skill
{
    /// <summary>The buff of skill code 809 (its effect is written with the skills).</summary>
    public class Buff809 : StatusLimit
    {
    }
}
