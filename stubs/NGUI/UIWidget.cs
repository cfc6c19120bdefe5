// Stand-in for NGUI's UIWidget: a rectangle on screen that keeps its colour, alpha, size, depth and pivot.
using UnityEngine;

public class UIWidget : UIRect
{
	public enum Pivot
	{
		TopLeft,
		Top,
		TopRight,
		Left,
		Center,
		Right,
		BottomLeft,
		Bottom,
		BottomRight,
	}

	public enum AspectRatioSource
	{
		Free,
		BasedOnWidth,
		BasedOnHeight,
	}

	[SerializeField] protected Color mColor = Color.white;
	[SerializeField] protected Pivot mPivot = Pivot.Center;
	[SerializeField] protected int mWidth = 100;
	[SerializeField] protected int mHeight = 100;
	[SerializeField] protected int mDepth = 0;

	public AspectRatioSource keepAspectRatio = AspectRatioSource.Free;

	public Color color
	{
		get { return mColor; }
		set { mColor = value; }
	}

	public override float alpha
	{
		get { return mColor.a; }
		set { Color c = mColor; c.a = value; mColor = c; }
	}

	public int width
	{
		get { return mWidth; }
		set { mWidth = Mathf.Max(2, value); }
	}

	public int height
	{
		get { return mHeight; }
		set { mHeight = Mathf.Max(2, value); }
	}

	public int depth
	{
		get { return mDepth; }
		set { mDepth = value; }
	}

	public Pivot pivot
	{
		get { return mPivot; }
		set { mPivot = value; }
	}

	public Vector2 localSize { get { return new Vector2(mWidth, mHeight); } }

	// Where the pivot sits in the widget: x from its left (0) to its right (1), y from its bottom (0) to its top (1).
	public Vector2 pivotOffset { get { return new Vector2((int)mPivot % 3 * 0.5f, 1f - (int)mPivot / 3 * 0.5f); } }

	public void SetDimensions(int w, int h)
	{
		mWidth = Mathf.Max(2, w);
		mHeight = Mathf.Max(2, h);
	}

	// Nothing is cached per parent, so a change of parent needs no work.
	public void ParentHasChanged() { }

	// Puts the widget on whole-unit positions.
	public virtual void MakePixelPerfect()
	{
		Vector3 p = transform.localPosition;
		transform.localPosition = new Vector3(Mathf.Round(p.x), Mathf.Round(p.y), Mathf.Round(p.z));
	}
}
