using System.Collections.Generic;

namespace GameEngine_Pet.Skill
{
    /// <summary>Hides its holder from the battle; AllMemberDie brings it back when the rest of its side fell.</summary>
    public class BuffHidden : StatusLimit
    {
        public virtual void AllMemberDie() { }
    }
}
