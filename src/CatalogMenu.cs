using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The row of catalog tabs (one per CatalogData, named "Cat" + id); a tap on one calls OnCatChanged
/// with its id. Filling the list selects its first tab.
/// </summary>
public class CatalogMenu : MonoBehaviour
{
    public UIScrollView m_ScrollView;
    public UICenterOnChild m_CenterOnChild;
    public UIGrid m_Grid;
    public Action<int> OnCatChanged;

    readonly List<GameObject> tabs = new List<GameObject>();
    public int SelectedID { get; private set; }

    public void SetCatagoryList(List<CatalogData> list)
    {
        foreach (GameObject t in tabs) Destroy(t);
        tabs.Clear();
        Transform parent = m_Grid != null ? m_Grid.transform : transform;
        foreach (CatalogData data in list)
        {
            GameObject go = new GameObject("Cat" + data.CatID);
            go.transform.parent = parent;
            UISprite sprite = go.AddComponent<UISprite>();
            sprite.spriteName = data.SpriteName;
            int id = data.CatID;
            UIButton button = go.AddComponent<UIButton>();
            EventDelegate.Set(button.onClick, () => Select(id));
            tabs.Add(go);
        }
        if (m_Grid != null) m_Grid.Reposition();
        if (list.Count > 0) Select(list[0].CatID);
    }

    public List<GameObject> Tabs { get { return tabs; } }

    void Select(int id)
    {
        SelectedID = id;
        if (OnCatChanged != null) OnCatChanged(id);
    }

    /// <summary>Fits the scroll view's panel to the tabs.</summary>
    public void ResetSliderSize()
    {
        if (m_ScrollView != null) m_ScrollView.ResetPosition();
    }
}
