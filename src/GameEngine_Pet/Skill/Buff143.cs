namespace GameEngine_Pet.Skill
{
    /// <summary>The buff of skill code 143 (its effect is written with the skills).</summary>
    public class Buff143 : StatusLimit
    {
    }
}
