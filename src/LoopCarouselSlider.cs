using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A horizontal carousel of cells in a scroll view, one cell per data item, laid out cellWidth apart
/// from x = 0. The cell nearest the view's centre is the centred one; the
/// positions wrap, so scrolling past the last cell centres the first again.
/// </summary>
public class LoopCarouselSlider : MonoBehaviour
{
	public UIScrollView scrollView;
	/// <summary>The cell prefab, copied once per data item under the scroll view.</summary>
	public GameObject cellPrefab;
	public float cellWidth = 568f;
	/// <summary>How far a drag's speed carries the carousel on.</summary>
	public float ScrollForce = 0.001f;

	public List<object> dataList = new List<object>();
	public List<GameObject> cells = new List<GameObject>();
	public int centerIndex;

	Action<GameObject, object> updateCell;

	/// <summary>Puts the scroll view back at the position (the first cell centred when x is 0).</summary>
	public void ReSet(Vector3 position)
	{
		scrollView.transform.localPosition = position;
		centerIndex = 0;
	}

	/// <summary>Builds a cell for each data item (removing the cells of an earlier setup); updateCell fills each.</summary>
	public void Setup(List<object> dataList, Action<GameObject, object> updateCell)
	{
		foreach (GameObject old in cells) Destroy(old);
		cells.Clear();
		this.dataList = dataList;
		this.updateCell = updateCell;
		for (int i = 0; i < dataList.Count; i++)
		{
			GameObject cell = (GameObject)Instantiate(cellPrefab);
			cell.name = "Cell_" + i;
			cell.transform.SetParent(scrollView.transform, false);
			cell.transform.localPosition = new Vector3(i * cellWidth, 0, 0);
			cell.SetActive(true);
			cells.Add(cell);
			updateCell(cell, dataList[i]);
		}
	}

	/// <summary>Finds the cell at the view's centre from the scroll position and makes it the centred one.</summary>
	public void OnCenterUpdate()
	{
		if (cells.Count == 0) return;
		float offset = -scrollView.transform.localPosition.x / cellWidth;
		int index = Mathf.RoundToInt(offset) % cells.Count;
		centerIndex = index < 0 ? index + cells.Count : index;
	}
}
