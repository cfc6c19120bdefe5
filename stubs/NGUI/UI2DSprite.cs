// Stand-in for NGUI's UI2DSprite: a widget that draws a Unity Sprite; it keeps the sprite it was given.
using UnityEngine;

public class UI2DSprite : UIBasicSprite
{
	[SerializeField] Sprite mSprite;

	public Sprite sprite2D
	{
		get { return mSprite; }
		set { mSprite = value; }
	}
}
