namespace GameEngine_Pet.Skill
{
    /// <summary>The buff of skill code 423 (its effect is written with the skills).</summary>
    public class Buff423 : StatusLimit
    {
        /// <summary>True while it blocks a skill from removing its holder's buffs.</summary>
        public virtual bool skillActive() { return false; }
    }
}
