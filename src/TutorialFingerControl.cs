using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The tutorial's finger (the page manager's TutorialControl): it points at a widget until that
/// widget is tapped, then runs the step's callback. A forced step (TutorialMode.Forcibly) covers
/// the screen with the mask and holds the back key (TutorialManager.DoingTutorial) meanwhile.
/// </summary>
public class TutorialFingerControl : MonoBehaviour
{
	/// <summary>The cover over the screen during a forced step.</summary>
	public GameObject mask;

	GameObject finger;
	UIWidget target;
	UIWidget otherTarget;
	EventDelegate.Callback onTap;
	bool keepAfterTap;
	Vector3 fingerScale = Vector3.one;

	/// <summary>The finger's scale (a negative Y points it down, at the bottom bar).</summary>
	public Vector3 FingerScale
	{
		get { return fingerScale; }
		set
		{
			fingerScale = value;
			if (finger != null) finger.transform.localScale = value;
		}
	}

	/// <summary>The widget the finger points at; null when no finger shows.</summary>
	public UIWidget Target { get { return finger != null ? target : null; } }

	/// <summary>The finger object (null when none shows).</summary>
	public GameObject Finger { get { return finger; } }

	void Awake()
	{
		if (mask == null)
		{
			mask = new GameObject("TutorialMask");
			mask.transform.SetParent(transform, false);
		}
		mask.SetActive(false);
	}

	/// <summary>
	/// Puts the finger on the target (beside it, under the target's parent). A tap on the target
	/// (or on otherTarget, a UIWidget) runs onTap; the finger then goes away unless keepAfterTap, which
	/// leaves it until Hide. otherTarget may instead be a List of GameObject: those stay usable above the mask.
	/// </summary>
	public void ShowFingerOnTarget(UIWidget target, TutorialManager.TutorialMode mode = TutorialManager.TutorialMode.Forcibly,
		EventDelegate.Callback onTap = null, bool keepAfterTap = false, object otherTarget = null)
	{
		Hide();
		if (target == null) return;
		this.target = target;
		this.otherTarget = otherTarget as UIWidget;
		allowedObjects = otherTarget as List<GameObject> ?? new List<GameObject>();
		this.onTap = onTap;
		this.keepAfterTap = keepAfterTap;
		fingerScale = Vector3.one;

		finger = new GameObject("TutorialFinger");
		finger.transform.SetParent(target.transform.parent != null ? target.transform.parent : target.transform, false);
		finger.transform.localPosition = target.transform.localPosition;
		UISprite sprite = finger.AddComponent<UISprite>();
		sprite.spriteName = "Tutorial_Finger";
		sprite.depth = target.depth + 10;

		Watch(target);
		Watch(this.otherTarget);

		bool forced = mode == TutorialManager.TutorialMode.Forcibly;
		mask.SetActive(forced);
		TutorialManager.DoingTutorial = forced;
	}

	/// <summary>The objects that stay usable above the mask during the step (besides the target).</summary>
	public List<GameObject> allowedObjects = new List<GameObject>();

	void Watch(UIWidget widget)
	{
		if (widget == null) return;
		TutorialTapWatcher w = widget.GetComponent<TutorialTapWatcher>();
		if (w == null) w = widget.gameObject.AddComponent<TutorialTapWatcher>();
		w.control = this;
	}

	void Unwatch(UIWidget widget)
	{
		if (widget == null) return;
		TutorialTapWatcher w = widget.GetComponent<TutorialTapWatcher>();
		if (w != null && w.control == this) Destroy(w);
	}

	/// <summary>The target was tapped.</summary>
	public void TargetTapped()
	{
		EventDelegate.Callback callback = onTap;
		onTap = null;
		if (!keepAfterTap) Hide();
		else
		{
			mask.SetActive(false);
			TutorialManager.DoingTutorial = false;
		}
		if (callback != null) callback();
	}

	/// <summary>Takes the finger (and the mask) away.</summary>
	public void Hide()
	{
		Unwatch(target);
		Unwatch(otherTarget);
		if (finger != null) Destroy(finger);
		finger = null;
		target = null;
		otherTarget = null;
		onTap = null;
		if (mask != null) mask.SetActive(false);
		TutorialManager.DoingTutorial = false;
	}
}
