using System.Collections.Generic;

namespace GameEngine_Pet.Skill
{
    /// <summary>Hides its holder from targeting.</summary>
    public class BuffStealth : StatusLimit
    {
    }
}
