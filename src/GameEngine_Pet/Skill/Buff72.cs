namespace GameEngine_Pet.Skill
{
    /// <summary>The buff of skill code 72 (its effect is written with the skills).</summary>
    public class Buff72 : StatusLimit
    {
    }
}
