namespace GameEngine_Pet.Skill
{
    /// <summary>The buff of skill code 87 (its effect is written with the skills).</summary>
    public class Buff87 : StatusLimit
    {
    }
}
