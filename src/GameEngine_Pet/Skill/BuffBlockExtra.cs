/*
 * Data only: two SecretInt values, the block and extra block types, and a percent on top of
 * StatusLimit.
 */
using System.Collections.Generic;

namespace GameEngine_Pet.Skill
{
    /// <summary>Destroying block adds extra at percent.</summary>
    public class BuffBlockExtra : StatusLimit
    {
        public SecretInt r1;
        public SecretInt r2;
        public BlockType block;
        public BlockType extra;
        public float percent;
    }
}
