/// <summary>A god's star step; Id -1 is a god held only as fragments.</summary>
public class GodStarData
{
    public int Id = -1;

    public GodStarData() { }

    public GodStarData(int id) { Id = id; }
}
