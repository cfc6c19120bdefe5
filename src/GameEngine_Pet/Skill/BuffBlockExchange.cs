using System;
using System.Collections.Generic;

namespace GameEngine_Pet.Skill
{
    /// <summary>
    /// Exchanges howMany blocks of rune blockFrom on the board into rune blockTo when its timing
    /// comes (when: Battle, once as it is added; Round, at each round end while it lasts), as
    /// SAC30's automatic exchange does.
    /// </summary>
    public class BuffBlockExchange : StatusLimit
    {
        public SkillConditionUnit when = SkillConditionUnit.Round;
        public int howMany;
        public int blockFrom;
        public int blockTo;

        protected void Exchange()
        {
            if (howMany > 0 && Active() && !isEnd) Exchange(core, pet, blockFrom, blockTo, able => howMany);
        }

        /// <summary>
        /// The exchange of SAC30's automatic branch, for pet: count(how many blocks of rune from there are) of them
        /// turn into rune to; blocks already of the new rune do not count.
        /// </summary>
        internal static void Exchange(CoreGameSystem core, Pet pet, int from, int to, Func<int, int> count)
        {
            if (core == null || pet == null) return;
            BlockType type = core.SC_RuneSR(to);
            if (type == BlockType.NONE) return;
            List<Block> able = core.SC_RunesInBoard(from, true);
            able.RemoveAll(b => b._type == (int)type);
            int n = count(able.Count);
            if (n > 0) core.SC_RuneSwapAuto(pet, able, n, type);
        }

        public override void OnAdd()
        {
            if (when == SkillConditionUnit.Battle) Exchange();
        }

        public override void WhenRoundEnd()
        {
            if (when == SkillConditionUnit.Round) Exchange();
            base.WhenRoundEnd();
        }

        public class Buff19 : BuffBlockExchange { }
        public class Round : BuffBlockExchange { }
    }
}
