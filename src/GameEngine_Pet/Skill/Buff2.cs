namespace GameEngine_Pet.Skill
{
    /// <summary>
    /// The buff of skill code 2: its holder's ability (whichAbility) grows by v (u: 1 percent of its
    /// base, else points) every everyV of everyU passed (BuffAbility.Every). It lasts the battle
    /// unless timed.
    /// </summary>
    public class Buff2 : BuffAbility.Every
    {
    }
}
