namespace GameEngine_Pet.Skill
{
    /// <summary>The unit of a skill value (the same numbers as SkillConditionUnit): points, percent or times.</summary>
    public static class Unit
    {
        public const int NONE = 0;
        public const int PERCENT = 1;
        public const int TIME = 2;
    }
}
