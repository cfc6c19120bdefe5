namespace GameEngine_Pet.Skill
{
    /// <summary>The buff of skill code 813 (its effect is written with the skills).</summary>
    public class Buff813 : StatusLimit
    {
    }
}
