/*
 * Middle detail panel holding four sprites; its Set method has an empty body.
 */
using UnityEngine;


public class GodDetailMiddleUI : DetailMiddleUI {
	public GodDetailPage_v2 detail;

	[Header("- UI -")]
	public UISprite rare;
	public UISprite zoom;
	public UISprite book;
	public UISprite voice;

	public void Set(GameEngine_Pet.GodBaseInfo god)
	{

	}
}
