// Stand-in for NGUI's UIProgressBar: a value from 0 to 1 (in numberOfSteps steps when more than one) shown
// by its foreground sprite's fill; onChange runs once at its start (its first value) and when the value changes.
using System.Collections.Generic;
using UnityEngine;

public class UIProgressBar : MonoBehaviour
{
	// The bar whose onChange is running.
	static public UIProgressBar current;

	public int numberOfSteps = 0;
	public List<EventDelegate> onChange = new List<EventDelegate>();

	[SerializeField] protected UIWidget mFG;
	[SerializeField] protected float mValue = 1f;

	public UIWidget foregroundWidget { get { return mFG; } set { mFG = value; ForceUpdate(); } }

	public float value
	{
		get
		{
			if (numberOfSteps > 1) return Mathf.Round(mValue * (numberOfSteps - 1)) / (numberOfSteps - 1);
			return mValue;
		}
		set { Set(value, true); }
	}

	// As NGUI's: the listeners learn the first value once.
	protected void Start()
	{
		Notify();
		ForceUpdate();
	}

	protected void Set(float input, bool notify)
	{
		float v = Mathf.Clamp01(input);
		if (mValue == v) return;
		float before = value;
		mValue = v;
		ForceUpdate();
		if (notify && before != value) Notify();
	}

	void Notify()
	{
		if (current != null) return;
		current = this;
		try { EventDelegate.Execute(onChange); }
		finally { current = null; }
	}

	// Shows the value on the foreground.
	public virtual void ForceUpdate()
	{
		UIBasicSprite sprite = mFG as UIBasicSprite;
		if (sprite != null) sprite.fillAmount = value;
	}
}
