namespace GameEngine_Pet.Skill
{
    /// <summary>The buff of skill code 82 (its effect is written with the skills).</summary>
    public class Buff82 : StatusLimit
    {
    }
}
