// Stand-in for NGUI's UICenterOnChild: springs the scroll view above it so that one of this object's children
// sits in the middle of the view, and tells onCenter which one.
using UnityEngine;

public class UICenterOnChild : MonoBehaviour
{
	public delegate void OnCenterCallback(GameObject centeredObject);

	public float springStrength = 8f;
	public OnCenterCallback onCenter;

	GameObject mCenteredObject;

	public GameObject centeredObject { get { return mCenteredObject; } }

	// Centres on the nearest child at the start, unless told where to centre already.
	void Start()
	{
		if (mCenteredObject == null) Recenter();
	}

	// Centres on the child nearest to the middle of the view.
	public void Recenter()
	{
		UIScrollView sv = NGUITools.FindInParents<UIScrollView>(gameObject);
		if (sv == null) return;
		Transform best = null;
		float bestDistance = float.MaxValue;
		foreach (Transform child in transform)
		{
			if (!child.gameObject.activeInHierarchy) continue;
			float d = Offset(sv, child).sqrMagnitude;
			if (d < bestDistance) { bestDistance = d; best = child; }
		}
		if (best != null) CenterOn(sv, best);
	}

	public void CenterOn(Transform target)
	{
		UIScrollView sv = NGUITools.FindInParents<UIScrollView>(gameObject);
		if (sv != null && target != null) CenterOn(sv, target);
	}

	// How far the target is from the middle of the view, in the scroll view's space, along its movement.
	static Vector3 Offset(UIScrollView sv, Transform target)
	{
		UIPanel panel = sv.panel;
		Vector4 clip = panel.finalClipRegion;
		Vector3 p = sv.transform.InverseTransformPoint(target.position);
		Vector3 offset = new Vector3(p.x - clip.x, p.y - clip.y, 0f);
		if (sv.movement == UIScrollView.Movement.Horizontal) offset.y = 0f;
		else if (sv.movement == UIScrollView.Movement.Vertical) offset.x = 0f;
		return offset;
	}

	void CenterOn(UIScrollView sv, Transform target)
	{
		Vector3 offset = Offset(sv, target);
		mCenteredObject = target.gameObject;
		sv.DisableSpring();
		SpringPanel.Begin(sv.gameObject, sv.transform.localPosition - offset, springStrength);
		if (onCenter != null) onCenter(mCenteredObject);
	}
}
