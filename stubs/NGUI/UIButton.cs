// Stand-in for NGUI's UIButton: a tinted button that runs its onClick delegates on the OnClick message when
// enabled, and keeps the name of its normal sprite. Enabled means the behaviour is enabled and its collider
// (when the object has one) is on.
using System.Collections.Generic;
using UnityEngine;

public class UIButton : UIButtonColor
{
	// The button whose onClick is running.
	public static UIButton current;

	public List<EventDelegate> onClick = new List<EventDelegate>();

	// Objects that go with the button (its pressed-look decorations); the button only keeps the list.
	public GameObject[] onWhenPress;

	[SerializeField] bool mIsEnabled = true;
	[System.NonSerialized] UISprite mSprite;
	string mNormalSprite;

	public override bool isEnabled
	{
		get
		{
			if (!enabled) return false;
			Collider col = NGUITools.Find<Collider>(gameObject);
			return col != null ? col.enabled : mIsEnabled;
		}
		set
		{
			if (isEnabled == value) return;
			Collider col = NGUITools.Find<Collider>(gameObject);
			if (col != null) col.enabled = value;
			mIsEnabled = value;
			SetState(value ? State.Normal : State.Disabled, false);
		}
	}

	// The sprite shown in the normal state: the target sprite's name when the button starts.
	public string normalSprite
	{
		get { if (!mInitDone) OnInit(); return mNormalSprite; }
		set
		{
			if (!mInitDone) OnInit();
			mNormalSprite = value;
			if (mSprite != null && mState == State.Normal) mSprite.spriteName = value;
		}
	}

	protected override void OnInit()
	{
		base.OnInit();
		mSprite = mWidget as UISprite;
		if (mSprite != null) mNormalSprite = mSprite.spriteName;
	}

	protected virtual void OnEnable()
	{
		if (mInitDone) SetState(isEnabled ? State.Normal : State.Disabled, true);
	}

	protected virtual void OnClick()
	{
		if (current != null || !isEnabled) return;
		current = this;
		try { EventDelegate.Execute(onClick); }
		finally { current = null; }
	}
}
