using System.Collections.Generic;

namespace GameEngine_Pet.Skill
{
    /// <summary>Lets its holder take the listed block types too.</summary>
    public class BuffExtraAccept : StatusLimit
    {
        public List<BlockType> accepts = new List<BlockType>();
        public string runeDesc;
        public void SetAccept(List<BlockType> list) { accepts = new List<BlockType>(list); }
    }
}
