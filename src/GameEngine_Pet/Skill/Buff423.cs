namespace GameEngine_Pet.Skill
{
    /// <summary>The buff of skill code 423: while it lasts, a skill cannot remove its holder's buffs (code 6 shows "immune").</summary>
    public class Buff423 : StatusLimit
    {
        /// <summary>True while it blocks a skill from removing its holder's buffs.</summary>
        public virtual bool skillActive() { return Active() && !isEnd; }
    }
}
