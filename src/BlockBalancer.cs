using System.Collections.Generic;
using GameEngine_Pet.Skill;

/// <summary>
/// Picks the blocks that drop: one of the four colours from the battle's random table (drop
/// buffs may change it), and now and then a heal block (more often when the player is low).
/// </summary>
public class BlockBalancer
{
    /// <summary>Percent chance of a heal block per drop, times healExtraChance.</summary>
    public const float HealChance = 3f;
    readonly RandomTable random;
    public float healExtraChance = 1f;
    public int dropHeal;

    public BlockBalancer(RandomTable random)
    {
        this.random = random;
    }

    public bool ShouldHeal()
    {
        return random.NextSuccess(RandomTable.RT_KEY_PUSHBLOCK + "Heal", 100, HealChance * healExtraChance);
    }

    /// <summary>The colour index (0 red .. 3 yellow) of the next block, after the drop buffs.</summary>
    public int NextBase(List<BuffDropBlocks> buffs)
    {
        int item = random.Next(4, RandomTable.RT_KEY_PUSHBLOCK);
        if (buffs != null)
            foreach (var b in buffs)
            {
                if (b.changeFrom != item + 1) continue;
                if (b is BuffDropBlocks.Chance && !random.NextSuccess(RandomTable.RT_KEY_PUSHBLOCK + "Buff", 100, b.percent)) continue;
                item = b.changeTo - 1;
            }
        return item;
    }
}
