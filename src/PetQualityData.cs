using System.Collections.Generic;

/// <summary>A pet's quality step and the items the next step costs (ServerSetingDefaultValue.PetQualityDataMapping).</summary>
public class PetQualityData
{
    public int Id;
    public List<ItemData> MaterialList = new List<ItemData>();

    public PetQualityData() { }

    public PetQualityData(int id) { Id = id; }

    /// <summary>A copy with its own list of materials.</summary>
    public PetQualityData Clone()
    {
        PetQualityData copy = new PetQualityData(Id);
        copy.MaterialList.AddRange(MaterialList);
        return copy;
    }

    /// <summary>The listed step of this id, or a step of just that id with no materials.</summary>
    public static PetQualityData Get(int id)
    {
        PetQualityData data;
        if (ServerSetingDefaultValue.PetQualityDataMapping.TryGetValue(id, out data)) return data;
        return new PetQualityData(id);
    }
}
