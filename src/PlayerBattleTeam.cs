using System.Collections.Generic;
using SimpleJSON;
using GameEngine_Pet;

/// <summary>The player's team for a battle: its pets and gods, given by serial (looked up among
/// the owned ones) or in full.</summary>
public partial class PlayerBattleTeam
{
    public List<PetSerializedData_v2> PetList = new List<PetSerializedData_v2>();
    public List<GodSerializedData> GodList = new List<GodSerializedData>();

    public PlayerBattleTeam() { }

    public PlayerBattleTeam(JSONNode pets, JSONNode gods, Dictionary<string, PetSerializedData_v2> ownedPets, Dictionary<string, GodSerializedData> ownedGods)
    {
        UpdateTeam(pets, gods, ownedPets, ownedGods);
    }

    /// <summary>A whole team as the server sends another player's: {"pet_serial": [pets], "pet_god_serial": [gods]}.</summary>
    public PlayerBattleTeam(JSONNode node) : this(node["pet_serial"], node["pet_god_serial"], null, null) { }

    /// <summary>Sets the team's pets and gods anew (serials looked up among the owned ones, or whole ones).</summary>
    public void UpdateTeam(JSONNode pets, JSONNode gods, Dictionary<string, PetSerializedData_v2> ownedPets, Dictionary<string, GodSerializedData> ownedGods)
    {
        PetList.Clear();
        GodList.Clear();
        foreach (JSONNode p in pets.AsArray)
        {
            PetSerializedData_v2 data;
            if (ownedPets != null && ownedPets.TryGetValue(p.Value, out data)) PetList.Add(data);
            else if (p["pet_id"] != null) PetList.Add(new PetSerializedData_v2(p));
        }
        foreach (JSONNode g in gods.AsArray)
        {
            GodSerializedData data;
            if (ownedGods != null && ownedGods.TryGetValue(g.Value, out data)) GodList.Add(data);
            else if (g["pet_id"] != null) GodList.Add(new GodSerializedData(g));
        }
    }
}
