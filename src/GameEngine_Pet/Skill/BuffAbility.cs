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

        public class Up : BuffAbility { public Up() { isPositive = true; } }

        public class Down : BuffAbility
        {
            public Down() { isNegative = true; }
            public override float GetAddon(Which which, float baseValue) { return -base.GetAddon(which, baseValue); }
        }
    }
}
