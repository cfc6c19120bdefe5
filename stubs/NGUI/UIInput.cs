// Stand-in for NGUI's UIInput: a text field. It holds its value, shows it on its label (or the default
// text when empty), runs onChange when the value changes and onSubmit when it is submitted.
using System.Collections.Generic;
using UnityEngine;

public class UIInput : MonoBehaviour
{
	// The input whose onChange or onSubmit is running.
	static public UIInput current;

	public List<EventDelegate> onSubmit = new List<EventDelegate>();
	public List<EventDelegate> onChange = new List<EventDelegate>();

	[SerializeField] UILabel mLabel;
	[SerializeField] protected string mValue = "";
	protected string mDefaultText = "";
	bool mDoInit = true;

	// The label that shows the text: the first one on or under the input (one is made when there is none).
	public UILabel label
	{
		get
		{
			if (mLabel == null)
			{
				mLabel = NGUITools.FindHereOrBelow<UILabel>(gameObject);
				if (mLabel == null) mLabel = NGUITools.AddWidget<UILabel>(gameObject);
			}
			return mLabel;
		}
		set { mLabel = value; }
	}

	// The text shown while the value is empty: the label's text when the input starts.
	public string defaultText
	{
		get { if (mDoInit) Init(); return mDefaultText; }
		set
		{
			if (mDoInit) Init();
			mDefaultText = value ?? "";
			UpdateLabel();
		}
	}

	public string value
	{
		get { if (mDoInit) Init(); return mValue; }
		set
		{
			if (mDoInit) Init();
			string v = value ?? "";
			if (v == mValue) return;
			mValue = v;
			UpdateLabel();
			Run(onChange);
		}
	}

	void Init()
	{
		mDoInit = false;
		mDefaultText = label.text;
	}

	void Start()
	{
		if (mDoInit) Init();
		UpdateLabel();
	}

	// Runs the onSubmit delegates.
	public void Submit()
	{
		if (!NGUITools.GetActive(this)) return;
		Run(onSubmit);
	}

	void Run(List<EventDelegate> list)
	{
		UIInput before = current;
		current = this;
		try { EventDelegate.Execute(list); }
		finally { current = before; }
	}

	public void UpdateLabel()
	{
		if (mDoInit) Init();
		label.text = string.IsNullOrEmpty(mValue) ? mDefaultText : mValue;
	}
}
