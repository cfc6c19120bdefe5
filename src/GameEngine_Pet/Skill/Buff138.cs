namespace GameEngine_Pet.Skill
{
    /// <summary>The buff of skill code 138 (its effect is written with the skills).</summary>
    public class Buff138 : StatusLimit
    {
    }
}
