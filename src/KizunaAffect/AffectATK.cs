namespace KizunaAffect
{
    /// <summary>A bond effect on a pet's ATK.</summary>
    public class AffectATK
    {
        /// <summary>What the bond adds to baseValue: value percent of it (percent), else value itself.</summary>
        public static float GetAffect(int baseValue, float value, bool percent)
        {
            return percent ? baseValue * value / 100f : value;
        }
    }
}
