namespace GameEngine_Pet.Skill
{
    /// <summary>The buff of skill code 805 (its effect is written with the skills).</summary>
    public class Buff805 : StatusLimit
    {
    }
}
