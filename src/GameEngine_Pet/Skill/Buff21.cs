using System.Collections.Generic;

namespace GameEngine_Pet.Skill
{
    /// <summary>The chase attack of skill code 21.</summary>
    public class Buff21 : BuffChaseAttack
    {
    }
}
