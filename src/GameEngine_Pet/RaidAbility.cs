namespace GameEngine_Pet
{
    /// <summary>A guild raid buff: it adds percent of an ability to pets of clanId (0: any clan).</summary>
    public class RaidAbility
    {
        public float percent;
        public int clanId;

        public float GetAddon(float value, int clan)
        {
            return clanId == 0 || clanId == clan ? value * percent / 100f : 0f;
        }

        public class Attack : RaidAbility { }
        public class RHP : RaidAbility { }
    }
}
