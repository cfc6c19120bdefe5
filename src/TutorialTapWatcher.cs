using System;
using UnityEngine;

/// <summary>Tells the tutorial's finger that its target was tapped (NGUI's OnClick message).</summary>
public class TutorialTapWatcher : MonoBehaviour
{
	[NonSerialized]
	public TutorialFingerControl control;

	void OnClick()
	{
		if (control != null) control.TargetTapped();
	}
}
