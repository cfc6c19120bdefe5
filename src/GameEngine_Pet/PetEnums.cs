/*
 * Pet collection sources and rarity tiers, both starting at 1. Rarity runs from N 1 to SSR_Plus 5,
 * and Event at 999 is above every tier.
 */
namespace GameEngine_Pet
{
    public enum CollectType
    {
        Summon = 1,
        Event = 2,
    }

    public enum Rarity
    {
        N = 1,
        R = 2,
        SR = 3,
        SSR = 4,
        SSR_Plus = 5,
        Event = 999,
    }
}
