namespace GameEngine_Battle
{
    /// <summary>The kind of a battle as the server names it (the "type" of a battle).</summary>
    public enum BattleType
    {
        Story = 0,
        Event = 1,
        PVP = 2,
        Coop = 3,
        PVPTower = 4,
        DeathMatch = 5,
        Guide = 6,
    }
}
