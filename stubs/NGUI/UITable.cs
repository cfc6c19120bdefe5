// Stand-in for NGUI's UITable: lays its children out in rows of `columns` (0: one row), each cell as large as
// the widgets of its child, going down (or up) from its origin with `padding` around each cell.
using System.Collections.Generic;
using UnityEngine;

public class UITable : MonoBehaviour
{
	public enum Direction
	{
		Down,
		Up,
	}

	public enum Sorting
	{
		None,
		Alphabetic,
		Horizontal,
		Vertical,
	}

	public int columns = 0;
	public Direction direction = Direction.Down;
	public Sorting sorting = Sorting.None;
	public bool hideInactive = true;
	public Vector2 padding = Vector2.zero;

	bool mReposition = false;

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

	public List<Transform> GetChildList()
	{
		List<Transform> list = new List<Transform>();
		foreach (Transform t in transform)
			if (!hideInactive || t.gameObject.activeSelf) list.Add(t);
		System.Comparison<Transform> cmp = null;
		switch (sorting)
		{
			case Sorting.Alphabetic: cmp = (a, b) => string.CompareOrdinal(a.name, b.name); break;
			case Sorting.Horizontal: cmp = (a, b) => a.localPosition.x.CompareTo(b.localPosition.x); break;
			case Sorting.Vertical: cmp = (a, b) => b.localPosition.y.CompareTo(a.localPosition.y); break;
		}
		if (cmp != null)
		{
			List<Transform> order = new List<Transform>(list);
			list.Sort((a, b) => { int c = cmp(a, b); return c != 0 ? c : order.IndexOf(a).CompareTo(order.IndexOf(b)); });
		}
		return list;
	}

	public void Reposition()
	{
		mReposition = false;
		List<Transform> list = GetChildList();
		int cols = columns > 0 ? columns : Mathf.Max(1, list.Count);
		int rows = list.Count == 0 ? 0 : (list.Count + cols - 1) / cols;

		Vector2[] mins = new Vector2[list.Count], maxs = new Vector2[list.Count];
		float[] colWidth = new float[cols];
		float[] rowHeight = new float[rows];
		for (int i = 0; i < list.Count; i++)
		{
			if (!NGUITools.WidgetBounds(list[i], list[i], out mins[i], out maxs[i])) mins[i] = maxs[i] = Vector2.zero;
			colWidth[i % cols] = Mathf.Max(colWidth[i % cols], maxs[i].x - mins[i].x);
			rowHeight[i / cols] = Mathf.Max(rowHeight[i / cols], maxs[i].y - mins[i].y);
		}

		float x = 0f, y = 0f;
		for (int i = 0; i < list.Count; i++)
		{
			int col = i % cols, row = i / cols;
			if (col == 0)
			{
				x = 0f;
				if (row > 0) y += rowHeight[row - 1] + padding.y * 2f;
			}
			float z = list[i].localPosition.z;
			float px = x + padding.x - mins[i].x;
			float py = direction == Direction.Down ? -y - padding.y - maxs[i].y : y + padding.y - mins[i].y;
			list[i].localPosition = new Vector3(px, py, z);
			x += colWidth[col] + padding.x * 2f;
		}
	}
}
