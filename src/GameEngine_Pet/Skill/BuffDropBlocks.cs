using System.Collections.Generic;

namespace GameEngine_Pet.Skill
{
    /// <summary>Changes the blocks that drop: changeFrom becomes changeTo (Basic always, Chance by percent).</summary>
    public class BuffDropBlocks : StatusLimit
    {
        public int changeFrom;
        public int changeTo;
        public float percent;
        public class Basic : BuffDropBlocks { }
        public class Chance : BuffDropBlocks { }
    }
}
