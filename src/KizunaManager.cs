using System.Collections.Generic;
using GameEngine_Pet;
using SimpleJSON;

/// <summary>
/// The bonds of the pet setting: they open at player level Config.kizunaOpenRank; a bond is active
/// once the player has summoned every pet in it.
/// </summary>
public static class KizunaManager
{
    static readonly List<Kizuna> bonds = new List<Kizuna>();

    public static void Set(JSONNode list)
    {
        bonds.Clear();
        if (list == null) return;
        foreach (JSONNode k in list.AsArray) bonds.Add(new Kizuna(k));
    }

    public static bool Opened
    {
        get { return MainGameController.RunningGame.playerInfo.Level >= Config.kizunaOpenRank; }
    }

    /// <summary>True when the pet is in some bond.</summary>
    public static bool Has(string petId)
    {
        return bonds.Exists(b => b.pets.Contains(petId));
    }

    /// <summary>The effects of the pet's active bonds.</summary>
    public static List<Kizuna.Battle> GetActive(string petId)
    {
        List<Kizuna.Battle> active = new List<Kizuna.Battle>();
        foreach (Kizuna b in bonds)
            if (b.pets.Contains(petId) && b.pets.TrueForAll(Summoned)) active.AddRange(b.effects);
        return active;
    }

    /// <summary>
    /// The effects of another player's bonds of the pet: data lists the pet ids that player has
    /// summoned (a bond is active when all its pets are among them).
    /// </summary>
    public static List<Kizuna.Battle> GetActive(string petId, JSONNode data)
    {
        List<Kizuna.Battle> active = new List<Kizuna.Battle>();
        if (data == null) return active;
        HashSet<string> owned = new HashSet<string>();
        foreach (JSONNode p in data.AsArray) owned.Add(p.Value);
        foreach (Kizuna b in bonds)
            if (b.pets.Contains(petId) && b.pets.TrueForAll(owned.Contains)) active.AddRange(b.effects);
        return active;
    }

    static bool Summoned(string petId)
    {
        CharacterBaseInfo_v2 kind;
        return ServerSettingManager.SharedManager.dict_AllPetBaseInfo.TryGetValue(petId, out kind)
            && kind.SerialPetData != null && kind.SerialPetData.starData.ID >= 0;
    }
}
