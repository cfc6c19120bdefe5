using System.Collections.Generic;

namespace GameEngine_Pet.Skill
{
    /// <summary>Hides its holder (status 122) from the targeting of the other side while it lasts (SC_FindTargets).</summary>
    public class BuffStealth : StatusLimit
    {
        /// <summary>Whether pet holds an active stealth.</summary>
        public static bool Hides(Pet pet)
        {
            return pet.GetAllBuffs<BuffStealth>().Exists(b => b.Active() && !b.isEnd);
        }
    }
}
