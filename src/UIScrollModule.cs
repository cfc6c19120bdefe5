using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A pooled list: initPool makes the cells (copies of elementPrefab under grid), SetDataList fills
/// one cell per data entry through the update callback (growing the pool when the list is longer),
/// hides the cells left over and lays the grid out.
/// </summary>
public class UIScrollModule : MonoBehaviour
{
    public GameObject elementPrefab;
    public UIGrid grid;
    public List<GameObject> elementPool;

    Action<GameObject, object> updateCell;
    /// <summary>The data the cells show.</summary>
    public List<object> dataList = new List<object>();

    /// <summary>The cell prefab (as elementPrefab).</summary>
    public GameObject ElementPrefab { get { return elementPrefab; } set { elementPrefab = value; } }

    [SerializeField] UIPanel mScrollViewPanel;
    [SerializeField] UIScrollView mScrollView;

    /// <summary>The panel that clips the list (the module's own when none is set).</summary>
    public UIPanel scrollViewPanel
    {
        get { if (mScrollViewPanel == null) mScrollViewPanel = NGUITools.AddMissingComponent<UIPanel>(gameObject); return mScrollViewPanel; }
        set { mScrollViewPanel = value; }
    }

    /// <summary>The scroll view of the list (the module's own when none is set).</summary>
    public UIScrollView _scrollView
    {
        get { if (mScrollView == null) mScrollView = NGUITools.AddMissingComponent<UIScrollView>(gameObject); return mScrollView; }
        set { mScrollView = value; }
    }

    /// <summary>The grid's cell layout (its cell size; UpdateAllItems fills the cells again).</summary>
    public UIBetterGrid _listGrid
    {
        get
        {
            UIBetterGrid g = NGUITools.AddMissingComponent<UIBetterGrid>(grid != null ? grid.gameObject : gameObject);
            g.module = this;
            return g;
        }
    }

    /// <summary>Empties the list: no data, every cell hidden.</summary>
    public void ClearGrid()
    {
        SetDataList(new List<object>());
    }

    public List<object> DataList { get { return dataList; } }

    /// <summary>Makes count cells; columns and rows of the visible window are kept for the layout only.</summary>
    public IEnumerator initPool(int count, Action<GameObject, object> update, int columns = 1, int rows = 1)
    {
        updateCell = update;
        if (elementPool == null) elementPool = new List<GameObject>();
        while (elementPool.Count < count) AddCell();
        yield return null;
    }

    GameObject AddCell()
    {
        Transform parent = grid != null ? grid.transform : transform;
        GameObject cell = elementPrefab != null ? (GameObject)Instantiate(elementPrefab) : new GameObject();
        cell.name = "Cell" + elementPool.Count;
        cell.transform.parent = parent;
        cell.transform.localScale = Vector3.one;
        cell.SetActive(false);
        elementPool.Add(cell);
        return cell;
    }

    public void SetDataList(List<object> list)
    {
        dataList = new List<object>(list);
        RefreshDisplayData();
    }

    public void RefreshDataList(List<object> list)
    {
        SetDataList(list);
    }

    /// <summary>Fills the cells from the data again.</summary>
    public void RefreshDisplayData()
    {
        if (elementPool == null) elementPool = new List<GameObject>();
        while (elementPool.Count < dataList.Count) AddCell();
        for (int i = 0; i < elementPool.Count; i++)
        {
            GameObject cell = elementPool[i];
            bool used = i < dataList.Count;
            cell.SetActive(used);
            if (used && updateCell != null) updateCell(cell, dataList[i]);
        }
        if (grid != null) grid.Reposition();
    }
}
