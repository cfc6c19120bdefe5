namespace GameEngine_Pet.Skill
{
    /// <summary>The buff of skill code 424 (its effect is written with the skills).</summary>
    public class Buff424 : StatusLimit
    {
        /// <summary>Revives its side at revivePercent of max HP once.</summary>
        public float revivePercent;
        public virtual bool HasRevive() { return false; }
    }
}
