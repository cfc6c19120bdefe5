// Stand-in for NGUI's UIScrollView: scrolls the content under its panel by moving its own object and moving
// the panel's clip offset back by as much, so the clipped view stays put while the content slides. Press and
// drag messages (OnPress, OnDrag) scroll it along its movement and run the drag notifications; once content that
// moved rests (not held, no spring gliding it), onStoppedMoving runs, as NGUI's does when its movement dies down.
using UnityEngine;

public class UIScrollView : MonoBehaviour
{
	public enum Movement
	{
		Horizontal,
		Vertical,
		Unrestricted,
		Custom,
	}

	public delegate void OnDragNotification();

	public Movement movement = Movement.Horizontal;
	public bool restrictWithinPanel = true;

	public OnDragNotification onDragStarted;
	public OnDragNotification onDragFinished;
	public OnDragNotification onMomentumMove;
	public OnDragNotification onStoppedMoving;

	[SerializeField] UIProgressBar mHorizontalScrollBar;
	[SerializeField] UIProgressBar mVerticalScrollBar;
	UIPanel mPanel;
	bool mStartKept = false;
	Vector3 mStartPosition;
	Vector2 mStartOffset;
	bool mPressed = false;
	bool mDragStarted = false;
	bool mMoved = false;

	// The panel on the scroll view's object (added when missing, as the scroll view needs one).
	public UIPanel panel
	{
		get
		{
			if (mPanel == null)
			{
				mPanel = NGUITools.Find<UIPanel>(gameObject);
				if (mPanel == null) mPanel = gameObject.AddComponent<UIPanel>();
			}
			return mPanel;
		}
	}

	// The bar that shows the horizontal scroll position (made under the scroll view when it has none).
	public UIProgressBar horizontalScrollBar
	{
		get
		{
			if (mHorizontalScrollBar == null)
			{
				GameObject go = new GameObject("Horizontal Scroll Bar");
				go.transform.SetParent(transform, false);
				mHorizontalScrollBar = go.AddComponent<UIScrollBar>();
			}
			return mHorizontalScrollBar;
		}
		set { mHorizontalScrollBar = value; }
	}

	// The bar that shows the vertical scroll position (made under the scroll view when it has none).
	public UIProgressBar verticalScrollBar
	{
		get
		{
			if (mVerticalScrollBar == null)
			{
				GameObject go = new GameObject("Vertical Scroll Bar");
				go.transform.SetParent(transform, false);
				mVerticalScrollBar = go.AddComponent<UIScrollBar>();
			}
			return mVerticalScrollBar;
		}
		set { mVerticalScrollBar = value; }
	}

	void Awake() { KeepStart(); }

	void KeepStart()
	{
		if (mStartKept) return;
		mStartKept = true;
		mStartPosition = transform.localPosition;
		mStartOffset = panel.clipOffset;
	}

	// Moves the content by `relative` (in the scroll view's parent space).
	public void MoveRelative(Vector3 relative)
	{
		KeepStart();
		transform.localPosition += relative;
		Vector2 co = panel.clipOffset;
		panel.clipOffset = new Vector2(co.x - relative.x, co.y - relative.y);
		mMoved = true;
	}

	// Moves the content by a distance given in world space.
	public void MoveAbsolute(Vector3 absolute)
	{
		Vector3 a = transform.InverseTransformPoint(absolute);
		Vector3 b = transform.InverseTransformPoint(Vector3.zero);
		MoveRelative(a - b);
	}

	// Stops a spring that is moving the content.
	public void DisableSpring()
	{
		SpringPanel sp = NGUITools.Find<SpringPanel>(gameObject);
		if (sp != null) sp.enabled = false;
	}

	// Scrolls back to where the content started.
	public void ResetPosition()
	{
		KeepStart();
		DisableSpring();
		Vector3 p = transform.localPosition;
		MoveRelative(new Vector3(mStartPosition.x - p.x, mStartPosition.y - p.y, 0f));
		panel.clipOffset = mStartOffset;
		if (mHorizontalScrollBar != null) mHorizontalScrollBar.value = 0f;
	}

	// Starts or ends a drag.
	public void Press(bool pressed)
	{
		if (!enabled) return;
		mPressed = pressed;
		if (pressed)
		{
			DisableSpring();
			mDragStarted = false;
		}
		else if (mDragStarted)
		{
			mDragStarted = false;
			if (onDragFinished != null) onDragFinished();
		}
	}

	void LateUpdate()
	{
		if (!mMoved || mPressed) return;
		SpringPanel sp = NGUITools.Find<SpringPanel>(gameObject);
		if (sp != null && sp.enabled) return;
		mMoved = false;
		if (onStoppedMoving != null) onStoppedMoving();
	}

	// Drags the content by `delta`, along the directions it may move in.
	public void Drag(Vector2 delta)
	{
		if (!enabled || !mPressed) return;
		if (!mDragStarted)
		{
			mDragStarted = true;
			if (onDragStarted != null) onDragStarted();
		}
		Vector3 move;
		switch (movement)
		{
			case Movement.Horizontal: move = new Vector3(delta.x, 0f, 0f); break;
			case Movement.Vertical: move = new Vector3(0f, delta.y, 0f); break;
			default: move = new Vector3(delta.x, delta.y, 0f); break;
		}
		MoveRelative(move);
	}

	void OnPress(bool pressed) { Press(pressed); }
	void OnDrag(Vector2 delta) { Drag(delta); }
}
