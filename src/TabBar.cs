using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A row of tab buttons; a tap on one selects it and calls OnTabBarSelected with its index.
/// With no buttons set up (a blank placeholder) it makes three, named "Tab0".."Tab2".
/// </summary>
public class TabBar : MonoBehaviour
{
    /// <summary>One tab: its button and its title.</summary>
    [Serializable]
    public class TabBtn
    {
        public UIButton Button;
        public UILabel TitleLabel;

        /// <summary>A component of the tab's button object.</summary>
        public T GetComponent<T>() where T : Component
        {
            return Button != null ? Button.GetComponent<T>() : null;
        }
    }

    public List<TabBtn> TabBtns = new List<TabBtn>();
    /// <summary>The tab selected when the bar starts (when a listener is set by then).</summary>
    public int defaultClickIndex;
    public Action<int> OnTabBarSelected;
    public int SelectedIndex { get; private set; }

    void Awake()
    {
        if (TabBtns.Count == 0)
            for (int i = 0; i < 3; i++) TabBtns.Add(MakeTab(i));
        for (int i = 0; i < TabBtns.Count; i++)
        {
            TabBtn tab = TabBtns[i];
            if (tab.Button != null) EventDelegate.Set(tab.Button.onClick, () => ButtonDidClick(tab));
        }
    }

    void Start()
    {
        if (OnTabBarSelected != null && defaultClickIndex >= 0 && defaultClickIndex < TabBtns.Count) ButtonDidClick(TabBtns[defaultClickIndex]);
    }

    TabBtn MakeTab(int index)
    {
        GameObject go = new GameObject("Tab" + index);
        go.transform.parent = transform;
        TabBtn tab = new TabBtn { Button = go.AddComponent<UIButton>() };
        GameObject label = new GameObject("Title");
        label.transform.parent = go.transform;
        tab.TitleLabel = label.AddComponent<UILabel>();
        return tab;
    }

    /// <summary>Selects the tab (its button shows disabled, the others enabled) and tells the listener.</summary>
    public void ButtonDidClick(TabBtn tab)
    {
        int index = TabBtns.IndexOf(tab);
        if (index < 0) return;
        SelectedIndex = index;
        for (int i = 0; i < TabBtns.Count; i++)
            if (TabBtns[i].Button != null) TabBtns[i].Button.isEnabled = i != index;
        if (OnTabBarSelected != null) OnTabBarSelected(index);
    }
}
