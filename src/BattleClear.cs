/*
 * Raises OnClearAnimationEnd from OnAnimationEnd so other code can react when the clear animation
 * finishes; nothing happens if no handler is set.
 */
using UnityEngine;
using Spine;
using Spine.Unity;

public class BattleClear : MonoBehaviour {
	public delegate void OnClearAnimationEndDelegate();

	public OnClearAnimationEndDelegate OnClearAnimationEnd;

	public void OnAnimationEnd()
	{
		if(null != OnClearAnimationEnd)
		{
			OnClearAnimationEnd();
		}
	}


}
