namespace GameEngine_Pet.Skill
{
    /// <summary>The buff of skill code 96 (its effect is written with the skills).</summary>
    public class Buff96 : StatusLimit
    {
    }
}
