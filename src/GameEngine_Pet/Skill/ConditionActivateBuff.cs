using System.Collections.Generic;

namespace GameEngine_Pet.Skill
{
    /// <summary>Turns itself on or off by a condition on the attack target.</summary>
    public class ConditionActivateBuff : StatusLimit
    {
        public virtual void CheckCondition(Pet target) { }
    }
}
