namespace GameEngine_Pet.Skill
{
    /// <summary>The buff of skill code 807 (its effect is written with the skills).</summary>
    public class Buff807 : StatusLimit
    {
    }
}
