namespace GameEngine_Pet.Skill
{
    /// <summary>The buff of skill code 808 (its effect is written with the skills).</summary>
    public class Buff808 : StatusLimit
    {
    }
}
