// Stand-in for NGUI's UIPanel: the area that draws the widgets under it; it keeps its alpha, depth, sorting
// order and clipping region (a centre and size, moved by a clip offset when a scroll view scrolls). A panel
// that does not clip covers the screen.
using UnityEngine;

public class UIPanel : UIRect
{
	public delegate void OnClippingMoved(UIPanel panel);

	// Called each time the clip offset changes.
	public OnClippingMoved onClipMove;

	[SerializeField] float mAlpha = 1f;
	[SerializeField] int mDepth = 0;
	[SerializeField] int mSortingOrder = 0;
	// Centre x, y and size z (width), w (height) of the clipping region; no size: no clipping.
	[SerializeField] Vector4 mClipRange = Vector4.zero;
	[SerializeField] Vector2 mClipOffset = Vector2.zero;
	[SerializeField] Vector2 mClipSoftness = new Vector2(4f, 4f);

	public override float alpha
	{
		get { return mAlpha; }
		set { mAlpha = Mathf.Clamp01(value); }
	}

	public int depth { get { return mDepth; } set { mDepth = value; } }
	public int sortingOrder { get { return mSortingOrder; } set { mSortingOrder = value; } }

	public Vector2 clipOffset
	{
		get { return mClipOffset; }
		set
		{
			if (mClipOffset == value) return;
			mClipOffset = value;
			if (onClipMove != null) onClipMove(this);
		}
	}

	public Vector2 clipSoftness { get { return mClipSoftness; } set { mClipSoftness = value; } }

	// The clipping region moved by the clip offset.
	public Vector4 finalClipRegion
	{
		get
		{
			Vector2 size = viewSize;
			return new Vector4(mClipRange.x + mClipOffset.x, mClipRange.y + mClipOffset.y, size.x, size.y);
		}
	}

	public float width { get { return viewSize.x; } }
	public float height { get { return viewSize.y; } }

	Vector2 viewSize
	{
		get
		{
			if (mClipRange.z > 0f || mClipRange.w > 0f) return new Vector2(mClipRange.z, mClipRange.w);
			return new Vector2(Screen.width, Screen.height);
		}
	}

	// Redraws the panel's widgets; nothing is drawn here, so there is nothing to rebuild.
	public void Refresh() { }

	// Clips to a region of this centre and size.
	public void SetRect(float x, float y, float width, float height)
	{
		mClipRange = new Vector4(x, y, Mathf.Max(2f, width), Mathf.Max(2f, height));
	}
}
