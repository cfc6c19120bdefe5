/*
 * Fades the mask in and out over half a second each, showing the credits scroll view between the
 * two fades; ClosePage runs the same sequence again, this time hiding the view and destroying the
 * page.
 */
using UnityEngine;
using System.Collections;

public class CreditPage : MonoBehaviour
{
	public GameObject mask;
	public UIScrollView scrollView;
	private bool isDestory = false;
	public void Awake()
	{
		StartCoroutine(MasEffect());
	}

	public IEnumerator MasEffect()
	{
		WaitForSeconds waitSeconed= new WaitForSeconds(0.5f);

		TweenAlpha.Begin(mask, 0.5f, 1);

		yield return waitSeconed;
		scrollView.gameObject.SetActive(!isDestory);

		TweenAlpha.Begin(mask, 0.5f, 0);

		yield return waitSeconed;
		MaskFadeOutCallBack ();
	}

	public void ClosePage()
	{
		// This flag has to be set before the coroutine restarts, so that the view is hidden while
		// the mask is opaque and the final callback destroys the page.
		isDestory = true;
		mask.SetActive (true);
		StartCoroutine (MasEffect ());
	}

	public void MaskFadeOutCallBack()
	{
		if (isDestory) {
			Destroy (this.gameObject);
		} else {
			mask.gameObject.SetActive (false);
		}
	}
}
