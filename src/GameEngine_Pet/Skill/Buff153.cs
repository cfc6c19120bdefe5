namespace GameEngine_Pet.Skill
{
    /// <summary>The buff of skill code 153 (its effect is written with the skills).</summary>
    public class Buff153 : StatusLimit
    {
    }
}
