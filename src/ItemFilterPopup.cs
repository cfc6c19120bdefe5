/*
 * Holds copies of the shop's filter and sort lists while the popup is open. One clickable object
 * per filter kind toggles that kind in the list. OnClose hands both lists to the callback once.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>The shops' goods filter popup: kinds of goods to show ("Filter_" + kind toggles one); closing it hands the lists back.</summary>
public class ItemFilterPopup : PopupPageContainer
{
    public enum FilterEnum { Fragment, Item, Material, Glyph }
    public enum SortingEnum { Default, Price }

    public Action<List<FilterEnum>, List<SortingEnum>> OnSortingFilterColsed;

    List<FilterEnum> filters = new List<FilterEnum>();
    List<SortingEnum> sorts = new List<SortingEnum>();

    public void importSortFilterData(List<FilterEnum> filterList, List<SortingEnum> sortList)
    {
        // The lists are copied so that toggles leave the caller's own lists unchanged.
        filters = new List<FilterEnum>(filterList);
        sorts = new List<SortingEnum>(sortList);
        foreach (FilterEnum f in Enum.GetValues(typeof(FilterEnum)))
        {
            // A local copy so that each click handler captures its own kind.
            FilterEnum filter = f;
            GameObject go = new GameObject("Filter_" + filter);
            go.transform.parent = transform;
            UIEventListener.Get(go).onClick = (g) => { if (!filters.Remove(filter)) filters.Add(filter); };
        }
    }

    public override void OnClose()
    {
        Action<List<FilterEnum>, List<SortingEnum>> done = OnSortingFilterColsed;
        // Cleared before the call so that a second close reports nothing.
        OnSortingFilterColsed = null;
        if (done != null) done(filters, sorts);
        base.OnClose();
    }
}
