/// <summary>The detail page's arena skill box: the same box as the stage skill box, holding the arena skills.</summary>
public class PetDetailPvpSkill : PetDetailPveSkill
{
}
