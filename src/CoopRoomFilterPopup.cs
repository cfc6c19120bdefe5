using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The co-op lobby's filter popup: a toggle for story and event rooms and one for each story
/// chapter; on closing it hands the filters on to OnSortingFilterColsed.
/// </summary>
public class CoopRoomFilterPopup : PopupPageContainer
{
	public enum FilterEnum
	{
		Story,
		Event,
		Chapter1,
		Chapter2,
		Chapter3,
		Chapter4,
		Chapter5,
		Chapter6,
		Chapter7,
		Chapter8,
		Chapter9
	}

	public enum SortingEnum
	{
		None
	}

	public delegate void SortingFilterClosed(List<FilterEnum> filterList, List<SortingEnum> sortList);
	public SortingFilterClosed OnSortingFilterColsed;

	[SerializeField] UIGrid filterGrid;

	/// <summary>The toggle of each filter (named after it: "Filter_Chapter1", ...).</summary>
	public readonly Dictionary<FilterEnum, UIToggle> toggles = new Dictionary<FilterEnum, UIToggle>();

	List<SortingEnum> sortList = new List<SortingEnum>();

	/// <summary>Shows the filters that are on.</summary>
	public void importSortFilterData(List<FilterEnum> filterList, List<SortingEnum> sortList)
	{
		this.sortList = sortList ?? new List<SortingEnum>();
		foreach (FilterEnum f in System.Enum.GetValues(typeof(FilterEnum)))
		{
			UIToggle toggle;
			if (!toggles.TryGetValue(f, out toggle))
			{
				GameObject go = new GameObject("Filter_" + f);
				go.transform.SetParent(filterGrid.transform, false);
				toggles[f] = toggle = go.AddComponent<UIToggle>();
			}
			toggle.value = filterList != null && filterList.Contains(f);
		}
		filterGrid.Reposition();
	}

	/// <summary>The filters whose toggle is on.</summary>
	public List<FilterEnum> Selected()
	{
		List<FilterEnum> list = new List<FilterEnum>();
		foreach (KeyValuePair<FilterEnum, UIToggle> pair in toggles)
			if (pair.Value.value) list.Add(pair.Key);
		return list;
	}

	public override void OnClose()
	{
		SortingFilterClosed closed = OnSortingFilterColsed;
		OnSortingFilterColsed = null;
		List<FilterEnum> selected = Selected();
		base.OnClose();
		if (closed != null) closed(selected, sortList);
	}
}
