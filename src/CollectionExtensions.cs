using System;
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

	/// <summary>Adds each item that the list does not hold yet.</summary>
	public static void AddUnqiue<T>(this List<T> list, IEnumerable<T> items)
	{
		if (items == null) return;
		foreach (T item in items)
			if (!list.Contains(item)) list.Add(item);
	}

	/// <summary>Adds the source's items from the first up to index last (last + 1 items, fewer when the source is shorter).</summary>
	public static void AddRange<T>(this List<T> list, IList<T> source, int last)
	{
		for (int i = 0; i <= last && i < source.Count; i++) list.Add(source[i]);
	}

	/// <summary>The first count items (all of them when the list is shorter), as a new list.</summary>
	public static List<T> GetRange<T>(this List<T> list, int count)
	{
		if (count < 0) count = 0;
		return list.GetRange(0, count < list.Count ? count : list.Count);
	}

	/// <summary>The first item, or def when there is none.</summary>
	public static T First<T>(this IEnumerable<T> items, T def)
	{
		foreach (T item in items) return item;
		return def;
	}

	/// <summary>The value of the key, or def when the dictionary lacks it.</summary>
	public static V TryGet<K, V>(this IDictionary<K, V> dict, K key, V def)
	{
		V value;
		return key != null && dict.TryGetValue(key, out value) ? value : def;
	}

	/// <summary>The first key, or fallback when the dictionary is empty.</summary>
	public static K FirstKey<K, V>(this IDictionary<K, V> dict, K fallback)
	{
		foreach (K key in dict.Keys) return key;
		return fallback;
	}

	/// <summary>The entry at index, or fallback when the list is shorter.</summary>
	public static T At<T>(this IList<T> list, int index, T fallback)
	{
		return list != null && index >= 0 && index < list.Count ? list[index] : fallback;
	}

	/// <summary>Unix seconds of the time (a MinValue time: 0).</summary>
	public static long ConvertToTimestamp(this DateTime time)
	{
		if (time == DateTime.MinValue) return 0;
		return (long)(time.ToUniversalTime() - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
	}

	/// <summary>The component of the child (or grandchild...) of that name, found also while inactive; null when none.</summary>
	public static T FindHiddenComponent<T>(this UnityEngine.Transform t, string name) where T : UnityEngine.Component
	{
		foreach (T c in t.GetComponentsInChildren<T>(true))
			if (c.gameObject.name == name) return c;
		return null;
	}

	/// <summary>The value of the first pair (in the dictionary's order) that matches; the default value when none does.</summary>
	public static V FindValue<K, V>(this IDictionary<K, V> dict, Func<KeyValuePair<K, V>, bool> match)
	{
		foreach (KeyValuePair<K, V> p in dict) if (match(p)) return p.Value;
		return default(V);
	}
}
