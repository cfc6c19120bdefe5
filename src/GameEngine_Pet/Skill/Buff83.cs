namespace GameEngine_Pet.Skill
{
    /// <summary>The buff of skill code 83 (its effect is written with the skills).</summary>
    public class Buff83 : StatusLimit
    {
    }
}
