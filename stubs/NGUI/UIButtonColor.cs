// Stand-in for NGUI's UIButtonColor: tints a target widget by the button's state (normal, hover, pressed,
// disabled), fading to the state's colour with a TweenColor; a press message sets the pressed state.
using UnityEngine;

public class UIButtonColor : MonoBehaviour
{
	public enum State
	{
		Normal,
		Hover,
		Pressed,
		Disabled,
	}

	// The object whose widget is tinted; the button's own object when not set.
	public GameObject tweenTarget;
	public Color hover = new Color(225f / 255f, 200f / 255f, 150f / 255f, 1f);
	public Color pressed = new Color(183f / 255f, 163f / 255f, 123f / 255f, 1f);
	public Color disabledColor = Color.grey;
	public float duration = 0.2f;

	protected Color mDefaultColor = Color.white;
	protected bool mInitDone = false;
	protected State mState = State.Normal;
	protected UIWidget mWidget;

	public State state
	{
		get { return mState; }
		set { SetState(value, false); }
	}

	// The colour of the normal state: the target widget's colour when the button starts.
	public Color defaultColor
	{
		get { if (!mInitDone) OnInit(); return mDefaultColor; }
		set
		{
			if (!mInitDone) OnInit();
			mDefaultColor = value;
			if (mState == State.Normal) UpdateColor(true);
		}
	}

	public virtual bool isEnabled
	{
		get { return enabled; }
		set { enabled = value; }
	}

	protected virtual void Awake()
	{
		if (!mInitDone) OnInit();
	}

	protected virtual void OnInit()
	{
		mInitDone = true;
		if (tweenTarget == null) tweenTarget = gameObject;
		mWidget = NGUITools.Find<UIWidget>(tweenTarget);
		if (mWidget != null) mDefaultColor = mWidget.color;
	}

	public virtual void SetState(State state, bool instant)
	{
		if (!mInitDone) OnInit();
		mState = state;
		UpdateColor(instant);
	}

	public void UpdateColor(bool instant)
	{
		if (!mInitDone) OnInit();
		if (tweenTarget == null) return;
		Color c = ColorOf(mState);
		if (instant || duration <= 0f)
		{
			TweenColor tc = NGUITools.Find<TweenColor>(tweenTarget);
			if (tc != null)
			{
				tc.from = tc.to = c;
				tc.enabled = false;
			}
			if (mWidget != null) mWidget.color = c;
		}
		else TweenColor.Begin(tweenTarget, duration, c);
	}

	Color ColorOf(State s)
	{
		switch (s)
		{
			case State.Hover: return hover;
			case State.Pressed: return pressed;
			case State.Disabled: return disabledColor;
			default: return mDefaultColor;
		}
	}

	protected virtual void OnPress(bool isPressed)
	{
		if (!isEnabled) return;
		SetState(isPressed ? State.Pressed : State.Normal, false);
	}

	protected virtual void OnHover(bool isOver)
	{
		if (!isEnabled) return;
		SetState(isOver ? State.Hover : State.Normal, false);
	}
}
