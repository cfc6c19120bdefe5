using System.Collections.Generic;
using UnityEngine;

/// <summary>The atlases kept loaded across scenes; a language change unloads them (their art changes).</summary>
public partial class KeepAtlas
{
    static KeepAtlas instance;

    public static KeepAtlas GetInstance()
    {
        return instance ?? (instance = new KeepAtlas());
    }

    readonly Dictionary<string, Object> kept = new Dictionary<string, Object>();

    public void UnloadAll()
    {
        kept.Clear();
        Resources.UnloadUnusedAssets();
    }
}
