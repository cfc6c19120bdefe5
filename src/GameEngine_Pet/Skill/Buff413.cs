namespace GameEngine_Pet.Skill
{
    /// <summary>The buff of skill code 413 (its effect is written with the skills).</summary>
    public class Buff413 : StatusLimit
    {
        /// <summary>How much of a reflected damage it takes away.</summary>
        public virtual float AnyReduce(int reflect) { return 0f; }
    }
}
