using System.Collections.Generic;

namespace GameEngine_Pet.Skill
{
    /// <summary>Block types that skills may not exchange.</summary>
    public class BuffBlockReject : StatusLimit
    {
        public virtual List<BlockType> RejectsExchange(bool exchange) { return new List<BlockType>(); }
    }
}
