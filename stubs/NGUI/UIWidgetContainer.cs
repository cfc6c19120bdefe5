// Stand-in for NGUI's UIWidgetContainer, the base of its layouts (UIGrid, UITable): Reposition lays the children
// out at once, repositionNow at the next Update; the children that take a place come in the layout's sorting.
using System.Collections.Generic;
using UnityEngine;

public abstract class UIWidgetContainer : MonoBehaviour
{
	public bool hideInactive = true;

	protected bool mReposition = false;

	public bool repositionNow
	{
		set
		{
			if (!value) return;
			mReposition = true;
			enabled = true;
		}
	}

	void Start() { Reposition(); }

	void Update()
	{
		if (mReposition) Reposition();
	}

	public abstract void Reposition();

	// The children that take a place, sorted as the layout's Sorting (None, Alphabetic, Horizontal, Vertical) says;
	// a stable sort, so equal children keep their sibling order.
	protected List<Transform> SortedChildren(int sorting)
	{
		List<Transform> list = new List<Transform>();
		foreach (Transform t in transform)
			if (!hideInactive || t.gameObject.activeSelf) list.Add(t);
		System.Comparison<Transform> cmp = null;
		switch (sorting)
		{
			case 1: cmp = (a, b) => string.CompareOrdinal(a.name, b.name); break;
			case 2: cmp = (a, b) => a.localPosition.x.CompareTo(b.localPosition.x); break;
			case 3: cmp = (a, b) => b.localPosition.y.CompareTo(a.localPosition.y); break;
		}
		if (cmp != null)
		{
			List<Transform> order = new List<Transform>(list);
			list.Sort((a, b) => { int c = cmp(a, b); return c != 0 ? c : order.IndexOf(a).CompareTo(order.IndexOf(b)); });
		}
		return list;
	}
}
