namespace GameEngine_Pet.Skill
{
    /// <summary>The buff of skill code 92 (its effect is written with the skills).</summary>
    public class Buff92 : StatusLimit
    {
    }
}
