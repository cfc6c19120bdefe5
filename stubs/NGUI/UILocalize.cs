// Stand-in for NGUI's UILocalize: keeps a label showing the text of its key (formatted with its arguments) in
// the chosen language, again each time the language changes; Set puts one on a label.
using System.Collections.Generic;
using UnityEngine;

public class UILocalize : MonoBehaviour
{
	static readonly List<UILocalize> active = new List<UILocalize>();

	// The key of the text; the label's own text when left empty.
	public string key;

	object[] mArgs;
	bool mStarted = false;

	void OnEnable()
	{
		if (!active.Contains(this)) active.Add(this);
		if (mStarted) OnLocalize();
	}

	void OnDisable() { active.Remove(this); }

	void Start()
	{
		mStarted = true;
		OnLocalize();
	}

	void OnLocalize()
	{
		UILabel label = NGUITools.Find<UILabel>(gameObject);
		if (label == null) return;
		if (string.IsNullOrEmpty(key)) key = label.text;
		if (string.IsNullOrEmpty(key)) return;
		label.text = mArgs != null && mArgs.Length > 0 ? Localization.Format(key, mArgs) : Localization.Get(key);
	}

	static internal void RelocalizeAll()
	{
		foreach (UILocalize loc in active.ToArray())
			if (loc != null) loc.OnLocalize();
	}

	// Shows the text of key (formatted with args) on the label, and keeps it so when the language changes.
	static public void Set(UILabel label, string key, params object[] args)
	{
		if (label == null) return;
		UILocalize loc = label.gameObject.AddMissingComponent<UILocalize>();
		loc.key = key;
		loc.mArgs = args;
		loc.OnLocalize();
	}
}
