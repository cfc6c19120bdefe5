using System.Collections.Generic;

namespace GameEngine_Pet.Skill
{
    /// <summary>Exchanges howMany blocks blockFrom into blockTo when its timing comes.</summary>
    public class BuffBlockExchange : StatusLimit
    {
        public SkillConditionUnit when = SkillConditionUnit.Round;
        public int howMany;
        public int blockFrom;
        public int blockTo;
        public class Buff19 : BuffBlockExchange { }
        public class Round : BuffBlockExchange { }
    }
}
