using System.Collections.Generic;

namespace GameEngine_Pet.Skill
{
    /// <summary>Charges damage (onlyMe: its holder's only).</summary>
    public class BuffDamageCharger : StatusLimit
    {
        public bool onlyMe;
    }
}
