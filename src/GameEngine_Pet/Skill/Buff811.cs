namespace GameEngine_Pet.Skill
{
    /// <summary>The buff of skill code 811 (its effect is written with the skills).</summary>
    public class Buff811 : StatusLimit
    {
        public SecretInt deadAttack;
    }
}
