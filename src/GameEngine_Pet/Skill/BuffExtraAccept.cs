using System.Collections.Generic;

namespace GameEngine_Pet.Skill
{
    /// <summary>
    /// Lets its holder take the listed block types too (SAC20, "rune_accept2"): a link of one of
    /// them counts for the holder's attack as its own element's does.
    /// </summary>
    public class BuffExtraAccept : StatusLimit
    {
        public List<BlockType> accepts = new List<BlockType>();
        public string runeDesc;
        public void SetAccept(List<BlockType> list) { accepts = new List<BlockType>(list); }

        /// <summary>Whether pet takes destroyed blocks of type: its element, or one its active BuffExtraAccept lists.</summary>
        public static bool Takes(Pet pet, BlockType type)
        {
            return pet.GetProperty() == type || pet.GetAllBuffs<BuffExtraAccept>().Exists(b => b.Active() && !b.isEnd && b.accepts.Contains(type));
        }
    }
}
