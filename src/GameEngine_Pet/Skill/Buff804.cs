namespace GameEngine_Pet.Skill
{
    /// <summary>The buff of skill code 804 (its effect is written with the skills).</summary>
    public class Buff804 : StatusLimit
    {
    }
}
