using SimpleJSON;

/// <summary>A pet's glyph set skills: the skill of each set level, for PvE and PvP ({"pet_id", "pve_skills", "pvp_skills"}).</summary>
public class PetGlyphSetting : IStructWithKey
{
    public string pet_id = string.Empty;
    public string[] pve_skills = new string[0];
    public string[] pvp_skills = new string[0];

    public PetGlyphSetting(JSONNode node)
    {
        pet_id = node["pet_id"].Value;
        pve_skills = Ids(node["pve_skills"]);
        pvp_skills = Ids(node["pvp_skills"]);
    }

    static string[] Ids(JSONNode list)
    {
        JSONArray a = list.AsArray;
        string[] ids = new string[a.Count];
        for (int i = 0; i < a.Count; i++) ids[i] = a[i].Value;
        return ids;
    }

    public string GenKey() { return pet_id; }
}
