// Stand-in for NGUI's NGUITools: adding a missing component and adding a widget under an object, plus the
// small lookups the other NGUI stand-ins share (a component on an object without a placeholder adding one,
// widget bounds, pivot offsets).
using System.Collections.Generic;
using UnityEngine;

static public class NGUITools
{
	static public T AddMissingComponent<T>(this GameObject go) where T : Component
	{
		T comp = Find<T>(go);
		if (comp == null) comp = go.AddComponent<T>();
		return comp;
	}

	// A new child of go holding a widget of type T, drawn above the widgets already under go's panel.
	static public T AddWidget<T>(GameObject go) where T : UIWidget { return AddWidget<T>(go, CalculateNextDepth(go)); }

	static public T AddWidget<T>(GameObject go, int depth) where T : UIWidget
	{
		GameObject child = new GameObject(typeof(T).Name);
		child.layer = go.layer;
		child.transform.SetParent(go.transform, false);
		T widget = child.AddComponent<T>();
		widget.depth = depth;
		return widget;
	}

	// One more than the highest widget depth under go.
	static internal int CalculateNextDepth(GameObject go)
	{
		int depth = -1;
		foreach (UIWidget w in go.GetComponentsInChildren<UIWidget>(true))
			if (w.depth > depth) depth = w.depth;
		return depth + 1;
	}

	// The first component of type T on go itself (a placeholder object adds none).
	static internal T Find<T>(GameObject go) where T : class
	{
		if (go == null) return null;
		T[] all = go.GetComponents<T>();
		return all.Length > 0 ? all[0] : null;
	}

	// The first T on go or, failing that, in its children.
	static internal T FindHereOrBelow<T>(GameObject go) where T : class
	{
		T found = Find<T>(go);
		if (found != null || go == null) return found;
		T[] all = go.GetComponentsInChildren<T>(true);
		return all.Length > 0 ? all[0] : null;
	}

	// The first T on go or on one of its parents.
	static internal T FindInParents<T>(GameObject go) where T : class
	{
		for (Transform t = go == null ? null : go.transform; t != null; t = t.parent)
		{
			T found = Find<T>(t.gameObject);
			if (found != null) return found;
		}
		return null;
	}

	static internal bool GetActive(Behaviour b) { return b != null && b.enabled && b.gameObject.activeInHierarchy; }

	// Where the pivot sits in a rectangle: x from 0 (left) to 1 (right), y from 0 (bottom) to 1 (top).
	static internal Vector2 PivotOffset(UIWidget.Pivot pivot)
	{
		float x = 0.5f, y = 0.5f;
		switch (pivot)
		{
			case UIWidget.Pivot.TopLeft: case UIWidget.Pivot.Left: case UIWidget.Pivot.BottomLeft: x = 0f; break;
			case UIWidget.Pivot.TopRight: case UIWidget.Pivot.Right: case UIWidget.Pivot.BottomRight: x = 1f; break;
		}
		switch (pivot)
		{
			case UIWidget.Pivot.TopLeft: case UIWidget.Pivot.Top: case UIWidget.Pivot.TopRight: y = 1f; break;
			case UIWidget.Pivot.BottomLeft: case UIWidget.Pivot.Bottom: case UIWidget.Pivot.BottomRight: y = 0f; break;
		}
		return new Vector2(x, y);
	}

	// The rectangle (min and max corners) that the active widgets under child cover, in root's local space.
	// False when there are none.
	static internal bool WidgetBounds(Transform root, Transform child, out Vector2 min, out Vector2 max)
	{
		min = max = Vector2.zero;
		bool any = false;
		foreach (UIWidget w in child.GetComponentsInChildren<UIWidget>())
		{
			if (!w.enabled) continue;
			Vector2 po = PivotOffset(w.pivot);
			Vector2 lo = new Vector2(-po.x * w.width, -po.y * w.height);
			Vector2 hi = new Vector2(lo.x + w.width, lo.y + w.height);
			Vector3 a = ToLocal(root, w.transform, new Vector3(lo.x, lo.y, 0f));
			Vector3 b = ToLocal(root, w.transform, new Vector3(hi.x, hi.y, 0f));
			Vector2 wmin = new Vector2(Mathf.Min(a.x, b.x), Mathf.Min(a.y, b.y));
			Vector2 wmax = new Vector2(Mathf.Max(a.x, b.x), Mathf.Max(a.y, b.y));
			if (!any) { min = wmin; max = wmax; any = true; }
			else
			{
				min = Vector2.Min(min, wmin);
				max = Vector2.Max(max, wmax);
			}
		}
		return any;
	}

	// A point in t's local space expressed in root's local space (root must be t or one of its parents).
	static Vector3 ToLocal(Transform root, Transform t, Vector3 p)
	{
		for (; t != null && t != root; t = t.parent)
			p = t.localPosition + Vector3.Scale(t.localScale, p);
		return p;
	}
}
