using System.Collections.Generic;

/// <summary>
/// One table per kind of setting (glyphs, global rewards...), keyed by each setting's GenKey (the
/// settings are IStructWithKey). The settings load fills it with Set; Get answers the default value
/// for a key it does not hold.
/// </summary>
public class InfoManagerOf<T>
{
	static InfoManagerOf<T> _instance;

	public static InfoManagerOf<T> instance
	{
		get
		{
			if (_instance == null) _instance = new InfoManagerOf<T>();
			return _instance;
		}
	}

	public Dictionary<string, T> InfoMap = new Dictionary<string, T>();

	public T Get(string key)
	{
		T info;
		if (key != null && InfoMap.TryGetValue(key, out info)) return info;
		return default(T);
	}

	/// <summary>Replaces the table with the given settings, each under its GenKey (T is an IStructWithKey).</summary>
	public void Set(IEnumerable<T> infos)
	{
		InfoMap.Clear();
		foreach (T info in infos) InfoMap[((IStructWithKey)info).GenKey()] = info;
	}
}
