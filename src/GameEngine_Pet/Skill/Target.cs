namespace GameEngine_Pet.Skill
{
    /// <summary>How a skill picks among the pets of the side it looks at.</summary>
    public static class Target
    {
        public const int FIRST_ONE = 1;
        public const int ALL = 2;
        public const int RANDOM_TWO = 3;
        public const int RANDOM_THREE = 4;
        public const int SELF = 5;
        public const int RANDOM_ONE = 7;
        public const int BEFORE_THREE = 8;
        public const int BEFORE_FOUR = 9;
    }
}
