namespace GameEngine_Pet.Skill
{
    /// <summary>The buff of skill code 81 (its effect is written with the skills).</summary>
    public class Buff81 : StatusLimit
    {
    }
}
