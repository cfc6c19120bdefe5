using SimpleJSON;
using UnityEngine;

/// <summary>The popup of the player's progression (VIP) levels: the level reached and the points toward the next.</summary>
public class ProgressionDetailPopupPage : PopupPageContainer
{
	public UILabel levelLabel;
	public UILabel pointLabel;
	public UISprite progressBar;

	public int level;
	public int points;
	public int nextLevelPoints;

	/// <summary>Shows the record of the server ({"level","points","next_level_points"}).</summary>
	public void SetData(JSONNode record)
	{
		level = record["level"].AsInt;
		points = record["points"].AsInt;
		nextLevelPoints = record["next_level_points"].AsInt;
		if (levelLabel != null) levelLabel.text = level.ToString();
		if (pointLabel != null) pointLabel.text = nextLevelPoints > 0 ? points + "/" + nextLevelPoints : Localization.Get("max");
		if (progressBar != null) progressBar.fillAmount = nextLevelPoints > 0 ? Mathf.Clamp01((float)points / nextLevelPoints) : 1f;
	}
}
