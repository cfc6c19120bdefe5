namespace GameEngine_Pet.Skill
{
    /// <summary>The buff of skill code 154 (its effect is written with the skills).</summary>
    public class Buff154 : StatusLimit
    {
    }
}
