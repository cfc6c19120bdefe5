namespace GameEngine_Pet.Skill
{
    /// <summary>The buff of skill code 159 (its effect is written with the skills).</summary>
    public class Buff159 : StatusLimit
    {
    }
}
