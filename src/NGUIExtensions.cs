using System.Collections;
using UnityEngine;

/// <summary>The game's helpers on transforms and NGUI scroll views, called from every screen.</summary>
public static class NGUIExtensions
{
	/// <summary>Puts the transform at its parent's origin, unrotated, at scale one.</summary>
	public static void Reset(this Transform t)
	{
		t.localPosition = Vector3.zero;
		t.localRotation = Quaternion.identity;
		t.localScale = Vector3.one;
	}

	/// <summary>Lays the scroll view's grids and tables out again and scrolls back to the start.</summary>
	public static void ResetScrollView(this UIScrollView view)
	{
		foreach (UIGrid grid in view.GetComponentsInChildren<UIGrid>()) grid.Reposition();
		foreach (UITable table in view.GetComponentsInChildren<UITable>()) table.Reposition();
		view.ResetPosition();
	}

	/// <summary>ResetScrollView after a frame (when content changed this frame has its size).</summary>
	public static IEnumerator reset(this UIScrollView view)
	{
		yield return null;
		if (view != null) view.ResetScrollView();
	}

	/// <summary>Centers the next child of the centred grid (the one before it when forward is false), wrapping around.</summary>
	public static void ScrollToNext(this UIScrollView view, bool forward)
	{
		UICenterOnChild center = view.GetComponentInChildren<UICenterOnChild>();
		if (center == null) return;
		Transform parent = center.transform;
		int count = parent.childCount;
		if (count == 0) return;
		int at = -1;
		for (int i = 0; i < count; i++)
			if (center.centeredObject != null && parent.GetChild(i).gameObject == center.centeredObject) at = i;
		int next = at < 0 ? 0 : (at + (forward ? 1 : count - 1)) % count;
		center.CenterOn(parent.GetChild(next));
	}
}
