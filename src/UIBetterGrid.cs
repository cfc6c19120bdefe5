using System.Collections.Generic;
using UnityEngine;

/// <summary>A grid of pooled cells: AllCells are its active children, itemSize the cell height.</summary>
public class UIBetterGrid : MonoBehaviour
{
    public float itemSize = 100f;

    /// <summary>The list whose cells these are (set by UIScrollModule._listGrid).</summary>
    public UIScrollModule module;

    /// <summary>Fills every cell from the list's data again.</summary>
    public void UpdateAllItems()
    {
        if (module != null) module.RefreshDisplayData();
    }

    public List<Transform> AllCells
    {
        get
        {
            List<Transform> cells = new List<Transform>();
            for (int i = 0; i < transform.childCount; i++)
            {
                Transform t = transform.GetChild(i);
                if (t.gameObject.activeSelf) cells.Add(t);
            }
            return cells;
        }
    }
}
