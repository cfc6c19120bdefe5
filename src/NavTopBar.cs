using UnityEngine;

/// <summary>
/// The top bar: the player's name and level, refreshed from the player's data.
/// </summary>
public class NavTopBar : NavTweenSlide
{
	public UILabel playerName;
	public UILabel playerLevel;
	/// <summary>While set, the bar's buttons (the settings button) do nothing.</summary>
	public bool disableClick;
	/// <summary>Set when an expedition raised the level; the next refresh tells it.</summary>
	public bool expeditonLevelUp;

	void OnEnable()
	{
		Refresh();
	}

	/// <summary>Writes the player's data into the bar.</summary>
	public void Refresh()
	{
		PlayerData me = MainGameController.RunningGame.playerInfo;
		if (me == null) return;
		if (playerName != null) playerName.text = me.PlayerName;
		if (playerLevel != null) playerLevel.text = me.Level.ToString();
		expeditonLevelUp = false;
	}
}
