using System.Collections;
using UnityEngine;

/// <summary>
/// A part of the navigation bar that slides between an on-screen and an off-screen position
/// (posA in, posB out); the nav bar's parts (top, bottom and title bars, back and chat buttons)
/// are shown and hidden through it.
/// </summary>
public class NavTweenSlide : MonoBehaviour
{
	public Vector3 posUpIn;
	public Vector3 posUpOut;
	public Vector3 posDnIn;
	public Vector3 posDnOut;
	/// <summary>The on-screen position.</summary>
	public Vector3 posA;
	/// <summary>The off-screen position.</summary>
	public Vector3 posB;
	public float slideDuration = 0.2f;
	public bool isOnScreenBottom;

	bool shown = true;

	/// <summary>True while the part is on screen (or sliding in).</summary>
	public bool isShown { get { return shown; } }

	/// <summary>Chooses the docking positions (top or bottom of the screen).</summary>
	public virtual void SetDock(bool onBottom = false)
	{
		isOnScreenBottom = onBottom;
		posA = onBottom ? posDnIn : posUpIn;
		posB = onBottom ? posDnOut : posUpOut;
	}

	/// <summary>Shows or hides the part: slides it in or out when animated, else puts it there at once.</summary>
	public virtual void Visible(bool show = true, bool animated = true)
	{
		shown = show;
		if (show) gameObject.SetActive(true);
		if (animated && gameObject.activeInHierarchy)
		{
			StartCoroutine(show ? MoveIn() : MoveOut());
		}
		else
		{
			transform.localPosition = show ? posA : posB;
			if (!show) gameObject.SetActive(false);
		}
	}

	/// <summary>Slides onto the screen.</summary>
	public IEnumerator MoveIn()
	{
		shown = true;
		gameObject.SetActive(true);
		TweenPosition.Begin(gameObject, slideDuration, posA);
		yield return new WaitForSeconds(slideDuration);
	}

	/// <summary>Slides off the screen, then leaves it inactive.</summary>
	public IEnumerator MoveOut()
	{
		shown = false;
		TweenPosition.Begin(gameObject, slideDuration, posB);
		yield return new WaitForSeconds(slideDuration);
		if (!shown) gameObject.SetActive(false);
	}
}
