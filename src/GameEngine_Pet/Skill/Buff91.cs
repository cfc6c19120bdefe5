namespace GameEngine_Pet.Skill
{
    /// <summary>The buff of skill code 91 (its effect is written with the skills).</summary>
    public class Buff91 : StatusLimit
    {
    }
}
