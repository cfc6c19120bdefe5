namespace GameEngine_Pet.Skill
{
    /// <summary>The buff of skill code 86 (its effect is written with the skills).</summary>
    public class Buff86 : StatusLimit
    {
    }
}
