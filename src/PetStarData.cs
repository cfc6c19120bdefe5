/// <summary>A pet's star step; ID -1 is a kind held only as fragments (not summoned yet).</summary>
public class PetStarData
{
    public int ID = -1;

    public PetStarData() { }

    public PetStarData(int id) { ID = id; }
}
