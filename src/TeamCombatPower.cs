using System.Collections.Generic;
using GameEngine_Pet;

/// <summary>
/// A team's combat numbers: the attack of its pets of each element (Property1..5 for red, blue,
/// green, yellow, dark), its hp and recovery (pets and gods), speed (the pets' average) and battle
/// power (what the members' ability adds up to).
/// </summary>
public class TeamCombatPower
{
    public float Property1, Property2, Property3, Property4, Property5;
    public float HP;
    public float RHP;
    public float Speed;
    public float BattlePower;

    public static TeamCombatPower Zero { get { return new TeamCombatPower(); } }

    public static TeamCombatPower Of(PlayerBattleTeam team)
    {
        TeamCombatPower c = new TeamCombatPower();
        if (team == null) return c;
        int pets = 0;
        foreach (PetSerializedData_v2 pet in team.PetList)
        {
            if (pet == null) continue;
            pets++;
            switch (pet.Property)
            {
                case BlockType.COLOR_RED: c.Property1 += pet.Attack; break;
                case BlockType.COLOR_BLUE: c.Property2 += pet.Attack; break;
                case BlockType.COLOR_GREEN: c.Property3 += pet.Attack; break;
                case BlockType.COLOR_YELLOW: c.Property4 += pet.Attack; break;
                case BlockType.COLOR_DARK: c.Property5 += pet.Attack; break;
            }
            c.HP += pet.FullHP;
            c.RHP += pet.RecoveryHP;
            c.Speed += pet.Speed;
            c.BattlePower += pet.ability;
        }
        if (pets > 0) c.Speed /= pets;
        foreach (GodSerializedData god in team.GodList)
        {
            if (god == null) continue;
            c.HP += god.FullHP;
            c.RHP += god.RecoveryHP;
            c.BattlePower += god.ability;
        }
        return c;
    }
}
