namespace GameEngine_Pet.Skill
{
    /// <summary>The buff of skill code 814 (its effect is written with the skills).</summary>
    public class Buff814 : StatusLimit
    {
    }
}
