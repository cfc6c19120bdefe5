// Stand-in for NGUI's UIPopupList: a drop-down choice of items, each with its data; it holds the chosen
// item (value) and its data, and runs onChange on each change. A click moves to the next item, as picking
// from the opened list would.
using System.Collections.Generic;
using UnityEngine;

public class UIPopupList : MonoBehaviour
{
	// The list whose onChange is running.
	static public UIPopupList current;

	public List<string> items = new List<string>();
	public List<object> itemData = new List<object>();
	public List<EventDelegate> onChange = new List<EventDelegate>();

	[SerializeField] string mSelectedItem;

	public string value
	{
		get { return mSelectedItem; }
		set
		{
			if (mSelectedItem == value) return;
			mSelectedItem = value;
			if (current == null)
			{
				current = this;
				try { EventDelegate.Execute(onChange); }
				finally { current = null; }
			}
		}
	}

	// The data of the chosen item.
	public object data
	{
		get
		{
			int i = items.IndexOf(mSelectedItem);
			return i >= 0 && i < itemData.Count ? itemData[i] : null;
		}
	}

	public void AddItem(string text, object data)
	{
		items.Add(text);
		itemData.Add(data);
	}

	void OnClick()
	{
		if (!enabled || items.Count == 0) return;
		value = items[(items.IndexOf(mSelectedItem) + 1) % items.Count];
	}
}
