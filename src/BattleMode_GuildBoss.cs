using System.Collections.Generic;

/// <summary>A guild boss battle: the raid's buffs add to the player's pets.</summary>
public class BattleMode_GuildBoss : BattleMode_LinkGame
{
    public List<GameEngine_Pet.RaidAbility> raidBuffs = new List<GameEngine_Pet.RaidAbility>();

    public List<T> GetRaidBuffs<T>() where T : GameEngine_Pet.RaidAbility
    {
        var list = new List<T>();
        foreach (var b in raidBuffs) if (b is T) list.Add((T)b);
        return list;
    }
}
