using SimpleJSON;

/// <summary>The setting of one glyph (a rune a pet wears): its id, its name and its icon.</summary>
public class GlyphInfo : IStructWithKey
{
	public string id = string.Empty;
	public string name = string.Empty;
	public string iconPath = string.Empty;

	public GlyphInfo() { }

	/// <summary>Reads {"id", "name", "icon_path"} (the name is a localization key).</summary>
	public GlyphInfo(JSONNode node)
	{
		id = node["id"].Value;
		name = Localization.Get(node["name"].Value);
		iconPath = node["icon_path"].Value;
	}

	public string GenKey() { return id; }
}
