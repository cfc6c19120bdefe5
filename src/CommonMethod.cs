using UnityEngine;

/// <summary>Page helpers the screens share.</summary>
public static partial class CommonMethod
{
    /// <summary>Opens a popup page: a copy of the prefab on top of the UI root (or at the top when there is none).</summary>
    public static GameObject ShowPopUpPage(GameObject prefab)
    {
        GameObject root = GameObject.Find("UI Root");
        GameObject page = Object.Instantiate(prefab);
        page.name = prefab.name;
        if (root != null) page.transform.SetParent(root.transform, false);
        page.SetActive(true);
        return page;
    }
}
