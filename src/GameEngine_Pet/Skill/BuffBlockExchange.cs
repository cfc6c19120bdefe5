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

        /// <summary>The exchange of SAC30's automatic branch: blocks already of the new rune do not count.</summary>
        protected void Exchange()
        {
            if (core == null || pet == null || howMany <= 0 || !Active() || isEnd) return;
            BlockType to = core.SC_RuneSR(blockTo);
            if (to == BlockType.NONE) return;
            List<Block> able = core.SC_RunesInBoard(blockFrom, true);
            able.RemoveAll(b => b._type == (int)to);
            core.SC_RuneSwapAuto(pet, able, howMany, to);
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
