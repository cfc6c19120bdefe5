namespace GameEngine_Pet.Skill
{
    /// <summary>The buff of skill code 67 (its effect is written with the skills).</summary>
    public class Buff67 : StatusLimit
    {
        public int v1;
        public int u1;
        public int v2;
        public int u2;
        public int limit;
        public int times;
    }
}
