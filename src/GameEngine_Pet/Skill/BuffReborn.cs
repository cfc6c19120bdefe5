using System.Collections.Generic;

namespace GameEngine_Pet.Skill
{
    /// <summary>Revives its side when it falls: ShouldReborn says so, GetHeal gives the HP share.</summary>
    public class BuffReborn : StatusLimit
    {
        public virtual bool ShouldReborn() { return false; }
        public virtual float GetHeal() { return 0f; }
    }
}
