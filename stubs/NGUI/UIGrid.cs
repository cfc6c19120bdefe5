// Stand-in for NGUI's UIGrid: lays its children out in cells of cellWidth x cellHeight, maxPerLine to a
// line (0: one line), sorted as asked, around its pivot; Reposition does it now, repositionNow on the
// next Update.
using System.Collections.Generic;
using UnityEngine;

public class UIGrid : UIWidgetContainer
{
	public enum Arrangement
	{
		Horizontal,
		Vertical,
	}

	public enum Sorting
	{
		None,
		Alphabetic,
		Horizontal,
		Vertical,
	}

	public delegate void OnReposition();

	public Arrangement arrangement = Arrangement.Horizontal;
	public Sorting sorting = Sorting.None;
	public UIWidget.Pivot pivot = UIWidget.Pivot.TopLeft;
	public int maxPerLine = 0;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public OnReposition onReposition;

	// The children that take a cell, in the grid's order.
	public List<Transform> GetChildList() { return SortedChildren((int)sorting); }

	public override void Reposition()
	{
		mReposition = false;
		List<Transform> list = GetChildList();

		int lines = 0, cells = 0;
		for (int i = 0; i < list.Count; i++)
		{
			int cell = maxPerLine > 0 ? i % maxPerLine : i;
			int line = maxPerLine > 0 ? i / maxPerLine : 0;
			cells = Mathf.Max(cells, cell);
			lines = Mathf.Max(lines, line);
			float z = list[i].localPosition.z;
			list[i].localPosition = arrangement == Arrangement.Horizontal
				? new Vector3(cellWidth * cell, -cellHeight * line, z)
				: new Vector3(cellWidth * line, -cellHeight * cell, z);
		}

		// Shift the block so the pivot is where the grid's origin is.
		if (list.Count > 0 && pivot != UIWidget.Pivot.TopLeft)
		{
			float right = cellWidth * (arrangement == Arrangement.Horizontal ? cells : lines);
			float bottom = -cellHeight * (arrangement == Arrangement.Horizontal ? lines : cells);
			Vector2 po = NGUITools.PivotOffset(pivot);
			Vector3 shift = new Vector3(Mathf.Lerp(0f, right, po.x), Mathf.Lerp(bottom, 0f, po.y), 0f);
			foreach (Transform t in list) t.localPosition -= shift;
		}

		if (onReposition != null) onReposition();
	}
}
