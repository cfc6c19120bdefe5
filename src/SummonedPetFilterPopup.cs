using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The pet list's sort and filter popup: element and clan filters (a pet shows when both its
/// element and its clan are ticked) and the sort order. Its buttons are "Filter_" + filter (ticks
/// it on or off) and "Sort_" + sort (puts that sort first); closing it hands both lists back.
/// </summary>
public class SummonedPetFilterPopup : PopupPageContainer
{
    public enum FilterEnum
    {
        fire = 1,
        water = 2,
        wind = 3,
        thunder = 4,
        nihility = 5,
        god = 11,
        nature = 12,
        human = 13,
        machine = 14,
        unknown = 15,
    }

    public enum SortingEnum
    {
        CreateTime = 0,
        Rarity = 1,
        Level = 2,
        Star = 3,
        Attack = 4,
        HP = 5,
        Recovery = 6,
        Property = 7,
    }

    public Action<List<FilterEnum>, List<SortingEnum>> OnSortingFilterColsed;

    List<FilterEnum> filters = new List<FilterEnum>();
    List<SortingEnum> sorts = new List<SortingEnum>();
    readonly Dictionary<FilterEnum, UIToggle> filterToggles = new Dictionary<FilterEnum, UIToggle>();

    public List<FilterEnum> Filters { get { return filters; } }
    public List<SortingEnum> Sorts { get { return sorts; } }

    /// <summary>The sort's name as the title bar shows it.</summary>
    public static string StringBySortingEnum(SortingEnum sort)
    {
        return Localization.Get("sort_" + sort);
    }

    /// <summary>The element filter of a pet's element (a BlockType colour).</summary>
    public static FilterEnum FilterOfProperty(int property)
    {
        return property >= 1 && property <= 5 ? (FilterEnum)property : FilterEnum.nihility;
    }

    /// <summary>The clan filter of a pet's clan (clans 11..14; any other clan is "unknown").</summary>
    public static FilterEnum FilterOfClan(int clanId)
    {
        return clanId >= 11 && clanId <= 14 ? (FilterEnum)clanId : FilterEnum.unknown;
    }

    /// <summary>Shows the page's current filters and sorts and makes the buttons for them.</summary>
    public void importSortFilterData(List<FilterEnum> filterList, List<SortingEnum> sortList)
    {
        filters = new List<FilterEnum>(filterList);
        sorts = new List<SortingEnum>(sortList);
        Transform root = transform;
        foreach (FilterEnum f in Enum.GetValues(typeof(FilterEnum)))
        {
            FilterEnum filter = f;
            GameObject go = new GameObject("Filter_" + filter);
            go.transform.parent = root;
            UIToggle toggle = go.AddComponent<UIToggle>();
            toggle.value = filters.Contains(filter);
            filterToggles[filter] = toggle;
            UIEventListener.Get(go).onClick = (g) => ToggleFilter(filter);
        }
        foreach (SortingEnum s in Enum.GetValues(typeof(SortingEnum)))
        {
            SortingEnum sort = s;
            GameObject go = new GameObject("Sort_" + sort);
            go.transform.parent = root;
            UIEventListener.Get(go).onClick = (g) => SortFirst(sort);
        }
    }

    public void ToggleFilter(FilterEnum filter)
    {
        if (filters.Contains(filter)) filters.Remove(filter);
        else filters.Add(filter);
        UIToggle toggle;
        if (filterToggles.TryGetValue(filter, out toggle)) toggle.value = filters.Contains(filter);
    }

    public void SortFirst(SortingEnum sort)
    {
        sorts.Remove(sort);
        sorts.Insert(0, sort);
    }

    public override void OnClose()
    {
        if (sorts.Count == 0) sorts.Add(SortingEnum.CreateTime);
        Action<List<FilterEnum>, List<SortingEnum>> done = OnSortingFilterColsed;
        OnSortingFilterColsed = null;
        if (done != null) done(filters, sorts);
        base.OnClose();
    }
}
