namespace GameEngine_Pet.Skill
{
    /// <summary>The buff of skill code 88 (its effect is written with the skills).</summary>
    public class Buff88 : StatusLimit
    {
    }
}
