using System.Collections.Generic;
using SimpleJSON;

/// <summary>
/// A bond between pets: when the player has summoned every pet it names, each pet of it gets its
/// battle effects ({"pets": [pet_id..], "effects": [{"affect": "atk"|"hp"|"rhp"|"all", "value": percent}]}).
/// </summary>
public class Kizuna
{
    /// <summary>One effect of a bond on a pet's stats: affect is a KizunaAffect kind, value its percent.</summary>
    public class Battle
    {
        public object affect;
        public float value;
    }

    public List<string> pets = new List<string>();
    public List<Battle> effects = new List<Battle>();

    public Kizuna(JSONNode node)
    {
        foreach (JSONNode p in node["pets"].AsArray) pets.Add(p.Value);
        foreach (JSONNode e in node["effects"].AsArray)
            effects.Add(new Battle { affect = AffectOf(e["affect"].Value), value = e["value"].AsFloat });
    }

    static object AffectOf(string name)
    {
        switch (name)
        {
            case "atk": return new KizunaAffect.AffectATK();
            case "hp": return new KizunaAffect.AffectHP();
            case "rhp": return new KizunaAffect.AffectRHP();
            default: return new KizunaAffect.Affect3Wei();
        }
    }
}
