using System;
using UnityEngine;

/// <summary>
/// The tutorial's guide text: one dialog over the screen with a line of text; a tap on it runs the
/// step's next action (which shows the next line or dismisses it).
/// </summary>
public class GuideDialog : MonoBehaviour
{
	static GuideDialog current;

	public UILabel textLabel;
	public GuideDialogPosition position;
	Action onNext;

	/// <summary>The dialog on screen (null when none shows).</summary>
	public static GuideDialog Current { get { return current; } }
	public static bool IsShowing { get { return current != null; } }

	/// <summary>Shows the text at the position; a tap on the dialog runs onNext.</summary>
	public static GuideDialog ShowGuideText(string text, GuideDialogPosition position, Action onNext)
	{
		if (current == null)
		{
			GameObject go = new GameObject("GuideDialog");
			GameObject root = GameObject.Find("UI Root");
			if (root != null) go.transform.SetParent(root.transform, false);
			current = go.AddComponent<GuideDialog>();
			current.textLabel = go.AddComponent<UILabel>();
			go.AddComponent<BoxCollider>();
		}
		current.gameObject.SetActive(true);
		current.textLabel.text = text;
		current.position = position;
		current.transform.localPosition = new Vector3(0f, position == GuideDialogPosition.Top ? 300f : position == GuideDialogPosition.Bottom ? -300f : 0f, 0f);
		current.onNext = onNext;
		return current;
	}

	/// <summary>Takes the dialog away.</summary>
	public static void DismissGuideText()
	{
		if (current != null)
		{
			current.onNext = null;
			Destroy(current.gameObject);
			current = null;
		}
	}

	void OnClick()
	{
		Action next = onNext;
		onNext = null;
		if (next != null) next();
	}

	void OnDestroy()
	{
		if (current == this) current = null;
	}
}
