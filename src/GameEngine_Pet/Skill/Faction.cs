namespace GameEngine_Pet.Skill
{
    /// <summary>Which side a skill looks at, seen from its caster: its team, the other team, both, or itself.</summary>
    public static class Faction
    {
        public const int THEIR = 1;
        public const int ENEMY = 2;
        public const int BOTH = 3;
        public const int OWN = 5;
    }
}
