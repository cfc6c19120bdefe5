using SimpleJSON;

/// <summary>
/// A glyph (rune) the player owns: {"serial", "setting_id", "level", "star", "shape", "grade",
/// "name", "is_pvp", "hp", "attack", "recovery", "speed"}; info is its setting's shape and grade.
/// </summary>
public class UserGlyph : IStructWithKey
{
    public class Setting
    {
        public int shape;
        public int glyphGrade;
        public string name = string.Empty;
    }

    public string serial = string.Empty;
    public string setting_id = string.Empty;
    public int level;
    public int star;
    public Setting info = new Setting();
    /// <summary>Equipped in the pet's PvP set (else its PvE set); what it adds in battle.</summary>
    public bool isPvp;
    public float hp, attack, recovery, speed;

    public UserGlyph(JSONNode node)
    {
        serial = node["serial"].Value;
        setting_id = node["setting_id"].Value;
        level = node["level"].AsInt;
        star = node["star"].AsInt;
        info.shape = node["shape"].AsInt;
        info.glyphGrade = node["grade"].AsInt;
        info.name = Localization.Get(node["name"].Value);
        isPvp = node["is_pvp"].AsBool;
        hp = node["hp"].AsFloat;
        attack = node["attack"].AsFloat;
        recovery = node["recovery"].AsFloat;
        speed = node["speed"].AsFloat;
    }

    public string GenKey() { return serial; }
}
