using System.Collections.Generic;

namespace GameEngine_Pet.Skill
{
    /// <summary>Changes its holder's element (Replace: to property).</summary>
    public class StatusPetProperty : StatusLimit
    {
        public BlockType property;
        public class Replace : StatusPetProperty { }
    }
}
