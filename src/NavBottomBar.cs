using UnityEngine;

/// <summary>The bottom bar: the tab icons (the tutorial's finger copies them over the tabs).</summary>
public class NavBottomBar : NavTweenSlide
{
	public UISprite iconMain;
	public UISprite iconTeam;
	public UISprite iconSummon;
	public UISprite iconShop;
	public UISprite iconGuild;
	public UISprite iconFriend;
}
