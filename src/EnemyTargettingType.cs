/// <summary>
/// How an attacker picks its target among the other side: Tiger (enemies' pick: the front pet
/// with the lowest HP share) or Normal (the pets the player has targeted, else the front one).
/// </summary>
public enum EnemyTargettingType
{
    Tiger = 0,
    Normal = 1,
}
