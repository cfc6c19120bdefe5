namespace GameEngine_Pet.Skill
{
    /// <summary>The buff of skill code 75: two pets' elements swapped, each buff linked to the other's.</summary>
    public class Buff75 : StatusLimit
    {
        public Buff75 other;
    }
}
