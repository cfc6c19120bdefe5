/// <summary>A tab of a catalog menu: its id and the sprite it shows.</summary>
public class CatalogData
{
    public int CatID;
    public string SpriteName = string.Empty;
}
