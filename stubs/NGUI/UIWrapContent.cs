// Stand-in for NGUI's UIWrapContent: keeps a few children of a scroll view in a row (or column) itemSize
// apart and, as the view scrolls, moves a child that left one end of the row to the other end, telling
// onInitializeItem which item (realIndex) it now shows.
using System.Collections.Generic;
using UnityEngine;

public class UIWrapContent : MonoBehaviour
{
	public delegate void OnInitializeItem(GameObject go, int wrapIndex, int realIndex);

	public int itemSize = 100;
	public OnInitializeItem onInitializeItem;

	List<Transform> mChildren = new List<Transform>();
	UIPanel mPanel;
	bool mHorizontal = true;

	void Start()
	{
		SortBasedOnScrollMovement();
		WrapContent();
	}

	void OnClipMove(UIPanel panel) { WrapContent(); }

	bool Hook()
	{
		UIScrollView sv = NGUITools.FindInParents<UIScrollView>(gameObject);
		if (sv == null) return false;
		mHorizontal = sv.movement != UIScrollView.Movement.Vertical;
		if (mPanel != null && mPanel != sv.panel) mPanel.onClipMove -= OnClipMove;
		mPanel = sv.panel;
		mPanel.onClipMove -= OnClipMove;
		mPanel.onClipMove += OnClipMove;
		return true;
	}

	// Puts the children in order of their names, itemSize apart.
	public void SortAlphabetically()
	{
		Collect();
		mChildren.Sort((a, b) => string.CompareOrdinal(a.name, b.name));
		ResetChildPositions();
	}

	// Puts the children in order along the scroll direction, itemSize apart.
	public void SortBasedOnScrollMovement()
	{
		Collect();
		if (mHorizontal) mChildren.Sort((a, b) => a.localPosition.x.CompareTo(b.localPosition.x));
		else mChildren.Sort((a, b) => b.localPosition.y.CompareTo(a.localPosition.y));
		ResetChildPositions();
	}

	void Collect()
	{
		Hook();
		mChildren.Clear();
		foreach (Transform t in transform) mChildren.Add(t);
	}

	void ResetChildPositions()
	{
		for (int i = 0; i < mChildren.Count; i++)
		{
			Transform t = mChildren[i];
			t.localPosition = mHorizontal ? new Vector3(i * itemSize, 0f, 0f) : new Vector3(0f, -i * itemSize, 0f);
			UpdateItem(t, i);
		}
	}

	// Moves children that are more than half the row away from the middle of the view to the other end.
	public void WrapContent()
	{
		if (!Hook() || mChildren.Count == 0) return;
		float extents = itemSize * mChildren.Count * 0.5f;
		Vector4 clip = mPanel.finalClipRegion;
		Vector3 centre = transform.InverseTransformPoint(mPanel.transform.TransformPoint(new Vector3(clip.x, clip.y, 0f)));

		for (int i = 0; i < mChildren.Count; i++)
		{
			Transform t = mChildren[i];
			if (t == null) continue;
			Vector3 p = t.localPosition;
			float distance = mHorizontal ? p.x - centre.x : p.y - centre.y;
			float step = itemSize * mChildren.Count;
			float moved = 0f;
			if (distance < -extents) moved = step;
			else if (distance > extents) moved = -step;
			if (moved == 0f) continue;

			t.localPosition = mHorizontal ? new Vector3(p.x + moved, p.y, p.z) : new Vector3(p.x, p.y + moved, p.z);
			UpdateItem(t, i);
		}
	}

	int RealIndex(Vector3 p)
	{
		return mHorizontal ? Mathf.RoundToInt(p.x / itemSize) : Mathf.RoundToInt(-p.y / itemSize);
	}

	void UpdateItem(Transform item, int index)
	{
		if (onInitializeItem != null) onInitializeItem(item.gameObject, index, RealIndex(item.localPosition));
	}
}
