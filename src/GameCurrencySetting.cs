using SimpleJSON;

/// <summary>A currency of an event (the carnival's points and the like): its id, name and icon file.</summary>
public class GameCurrencySetting
{
	public string id;
	public string name;
	/// <summary>The icon's file under the downloaded assets (AssetsManager.CreateSpriteFromDocumentPath).</summary>
	public string iconPath;

	public GameCurrencySetting(JSONNode node)
	{
		id = node["id"].Value;
		name = node["name"].Value;
		iconPath = node["icon_path"].Value;
	}
}
