using SimpleJSON;

/// <summary>
/// A guild building ({"level", "addition", "addition_per_lv"}): Addition is the percent it adds to
/// its stat, which grows by _additionPerLv each level above the first.
/// </summary>
public class GuildBuildingItem
{
    public int Level;
    public SecretFloat Addition;
    public float _additionPerLv;

    public GuildBuildingItem() { }

    public GuildBuildingItem(JSONNode node)
    {
        Level = node["level"].AsInt;
        Addition = node["addition"].AsFloat;
        _additionPerLv = node["addition_per_lv"].AsFloat;
    }

    /// <summary>A copy of the building's setting (to give another guild's levels to).</summary>
    public GuildBuildingItem(GuildBuildingItem other)
    {
        Level = other.Level;
        Addition = other.Addition;
        _additionPerLv = other._additionPerLv;
    }

    /// <summary>Reads the guild's level of the building ({"level"} or {"lv"}).</summary>
    public void UpdateMeta(JSONNode node)
    {
        Level = node["level"] != null ? node["level"].AsInt : node["lv"].AsInt;
    }
}
