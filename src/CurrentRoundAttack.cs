using System.Collections.Generic;

/// <summary>
/// An attack of this round: x its damage, y its kind (0 normal, 1 skill, 3 pure: no shields
/// count), z its element (a BlockType) and z2 a second element it may hit with (-1: none); who it
/// hit, and which buffs may change it.
/// </summary>
public class CurrentRoundAttack
{
    public SecretFloat x;
    public SecretFloat y;
    public SecretFloat z;
    public SecretFloat z2 = -1f;
    public bool isSkillAttack;
    public bool couldSelfBuff = true;
    public bool couldSelfDeBuff = true;
    public bool couldTargetBuff = true;
    public bool couldTargetDeBuff = true;
    public List<Pet> targets = new List<Pet>();

    public CurrentRoundAttack Copy()
    {
        var c = (CurrentRoundAttack)MemberwiseClone();
        c.targets = new List<Pet>(targets);
        return c;
    }
}
