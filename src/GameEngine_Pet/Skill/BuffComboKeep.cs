using System.Collections.Generic;

namespace GameEngine_Pet.Skill
{
    /// <summary>Keeps the combo count past the end of a move when CouldKeep says so.</summary>
    public class BuffComboKeep : StatusLimit
    {
        public virtual bool CouldKeep() { return false; }
    }
}
