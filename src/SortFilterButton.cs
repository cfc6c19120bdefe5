using System;
using UnityEngine;

/// <summary>
/// The sort/filter button of the title bar: opens the sort/filter popup of the page on screen and
/// hands it to the page (openSortFilter).
/// </summary>
public class SortFilterButton : MonoBehaviour
{
	public GameObject popupPrefab;
	public Action<PopupPageContainer> openSortFilter;

	public void OnClick()
	{
		if (popupPrefab == null) return;
		GameObject go = CommonMethod.ShowPopUpPage(popupPrefab, true);
		PopupPageContainer popup = go.GetComponent<PopupPageContainer>();
		if (openSortFilter != null) openSortFilter(popup);
	}
}
