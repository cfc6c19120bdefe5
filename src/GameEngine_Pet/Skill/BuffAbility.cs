namespace GameEngine_Pet.Skill
{
    /// <summary>Raises (Up) or lowers (Down) one ability of its holder by v (u: 1 percent, else points).</summary>
    public class BuffAbility : StatusLimit
    {
        public enum Which
        {
            Attack = 1,
            HP = 2,
            Recovery = 3,
        }

        public Which whichAbility = Which.Attack;
        public float v;
        public int u;

        /// <summary>The change this buff makes to the given base value of its ability.</summary>
        public virtual float GetAddon(Which which, float baseValue)
        {
            if (which != whichAbility || !Active()) return 0f;
            return u == Unit.PERCENT ? baseValue * v / 100f : v;
        }

        /// <summary>
        /// Grows by its amount every everyV of everyU (moves, rounds or waves) passed: none at first,
        /// once after the first interval, twice after the second...; of another unit it gives its
        /// amount once.
        /// </summary>
        public class Every : BuffAbility
        {
            public int everyV;
            public SkillConditionUnit everyU;
            int passed;
            int steps;

            void Pass(SkillConditionUnit which)
            {
                if (which != everyU || !Active() || isEnd) return;
                if (++passed < (everyV < 1 ? 1 : everyV)) return;
                passed = 0;
                steps++;
            }

            public override float GetAddon(Which which, float baseValue)
            {
                bool counted = everyU == SkillConditionUnit.Move || everyU == SkillConditionUnit.Round || everyU == SkillConditionUnit.Wave;
                return base.GetAddon(which, baseValue) * (counted ? steps : 1);
            }

            public override void WhenRoundEnd() { Pass(SkillConditionUnit.Round); base.WhenRoundEnd(); }
            protected override void MovePassed() { Pass(SkillConditionUnit.Move); base.MovePassed(); }
            public override void WhenWaveEnd() { Pass(SkillConditionUnit.Wave); base.WhenWaveEnd(); }
        }

        public class Up : BuffAbility { public Up() { isPositive = true; } }

        public class Down : BuffAbility
        {
            public Down() { isNegative = true; }
            public override float GetAddon(Which which, float baseValue) { return -base.GetAddon(which, baseValue); }
        }
    }
}
