// Stand-in for NGUI's UITexture: a widget that draws a whole texture; it keeps the texture it was given.
using UnityEngine;

public class UITexture : UIBasicSprite
{
	[SerializeField] Texture mTexture;

	public Texture mainTexture
	{
		get { return mTexture; }
		set { mTexture = value; }
	}
}
