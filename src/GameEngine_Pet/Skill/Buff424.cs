namespace GameEngine_Pet.Skill
{
    /// <summary>The buff of skill code 424: when its side falls (PvP), it revives the side once.</summary>
    public class Buff424 : StatusLimit
    {
        /// <summary>Revives its side at revivePercent of max HP once (a fraction: 0.5 is half).</summary>
        public float revivePercent;
        bool used;

        /// <summary>Whether it still has its revive; the battle uses it on a true answer, so a second call is false.</summary>
        public virtual bool HasRevive()
        {
            if (used || !Active() || isEnd) return false;
            used = true;
            return true;
        }
    }
}
