namespace GameEngine_Pet.Skill
{
    /// <summary>The buff of skill code 155 (its effect is written with the skills).</summary>
    public class Buff155 : StatusLimit
    {
    }
}
