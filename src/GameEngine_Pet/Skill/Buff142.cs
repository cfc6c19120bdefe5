namespace GameEngine_Pet.Skill
{
    /// <summary>The buff of skill code 142 (its effect is written with the skills).</summary>
    public class Buff142 : StatusLimit
    {
    }
}
