// Stand-in for NGUI's UITable: lays its children out in rows of `columns` (0: one row), each cell as large as
// the widgets of its child, going down (or up) from its origin with `padding` around each cell.
using System.Collections.Generic;
using UnityEngine;

public class UITable : UIWidgetContainer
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
	public Vector2 padding = Vector2.zero;

	public List<Transform> GetChildList() { return SortedChildren((int)sorting); }

	public override void Reposition()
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
