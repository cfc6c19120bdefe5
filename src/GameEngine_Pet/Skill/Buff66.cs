namespace GameEngine_Pet.Skill
{
    /// <summary>
    /// The buff of skill code 66 ("공격력 % 증가"; status 112): its holder's attack grows by percent
    /// of its base every everyV of everyU passed (status 112: every round).
    /// </summary>
    public class Buff66 : BuffAbility.Every
    {
        public Buff66() { whichAbility = Which.Attack; u = Unit.PERCENT; }

        /// <summary>The growth of each step: percent of its base attack (its v).</summary>
        public float percent { get { return v; } set { v = value; } }
    }
}
