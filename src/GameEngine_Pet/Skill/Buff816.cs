namespace GameEngine_Pet.Skill
{
    /// <summary>The buff of skill code 816 (its effect is written with the skills).</summary>
    public class Buff816 : StatusLimit
    {
    }
}
