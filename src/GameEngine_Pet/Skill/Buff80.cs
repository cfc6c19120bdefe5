namespace GameEngine_Pet.Skill
{
    /// <summary>The buff of skill code 80 (its effect is written with the skills).</summary>
    public class Buff80 : StatusLimit
    {
    }
}
