using System.Collections.Generic;

/// <summary>Extension methods on the collections the game uses.</summary>
public static partial class CollectionExtensions
{
    /// <summary>The first key in the dictionary's order; the default key when it is empty.</summary>
    public static K FirstKey<K, V>(this IDictionary<K, V> dict)
    {
        foreach (KeyValuePair<K, V> p in dict) return p.Key;
        return default(K);
    }

    /// <summary>The last key in the dictionary's order; the default key when it is empty.</summary>
    public static K LastKey<K, V>(this IDictionary<K, V> dict)
    {
        K last = default(K);
        foreach (KeyValuePair<K, V> p in dict) last = p.Key;
        return last;
    }

    /// <summary>Adds the item unless the list holds it already.</summary>
    public static void AddUnqiue<T>(this List<T> list, T item)
    {
        if (!list.Contains(item)) list.Add(item);
    }
}
