// Stand-in for NGUI's UISlider: a progress bar that the player sets (its value, 0 to 1, is what it holds). A finger
// pressed on it or dragged along it moves the value to the point touched (UICamera.lastEventPosition): how far along
// its foreground widget the point lies, from the widget's start (0) to its end (1); onChange runs as it changes.
using UnityEngine;

public class UISlider : UIProgressBar
{
	void OnPress(bool isPressed) { TakeTouch(); }

	void OnDrag(Vector2 delta) { TakeTouch(); }

	void TakeTouch()
	{
		if (mFG == null) return;
		Vector3 local = mFG.transform.InverseTransformPoint(UICamera.lastEventPosition);
		value = local.x / mFG.width + mFG.pivotOffset.x;
	}
}
