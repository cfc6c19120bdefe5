namespace GameEngine_Pet.Skill
{
    /// <summary>A clan filter of a skill; Normal means any clan.</summary>
    public static class Clan
    {
        public const int Normal = 0;
    }
}
