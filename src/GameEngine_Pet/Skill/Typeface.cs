namespace GameEngine_Pet.Skill
{
    /// <summary>An element filter of a skill; Normal means any element.</summary>
    public static class Typeface
    {
        public const int Normal = 0;
    }
}
