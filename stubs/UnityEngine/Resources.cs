// Stand-in for Unity's Resources: a TextAsset is the file of that path shipped in a "Resources" folder beside
// the program (null when there is none); anything else is a blank placeholder of the asked type, the same one
// for the same path (a prefab is a placeholder GameObject that adds the component asked of it).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class Resources
	{
		static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();
		static readonly string[] textExtensions = { ".txt", ".json", ".csv", ".bytes", ".xml", ".html", ".htm", ".yaml", ".fnt" };

		static string FindFile(string path)
		{
			string dir = Path.Combine(AppContext.BaseDirectory, "Resources");
			string full = Path.Combine(dir, path);
			string folder = Path.GetDirectoryName(full);
			if (!Directory.Exists(folder)) return null;
			string stem = Path.GetFileName(full);
			foreach (string f in Directory.GetFiles(folder))
				if (Path.GetFileNameWithoutExtension(f) == stem && Array.IndexOf(textExtensions, Path.GetExtension(f).ToLowerInvariant()) >= 0)
					return f;
			return null;
		}

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

		public static Object Load(string path, Type systemTypeInstance)
		{
			if (path == null) return null;
			string key = path + "|" + systemTypeInstance.FullName;
			Object o;
			if (loaded.TryGetValue(key, out o) && o != null) return o;
			string name = Path.GetFileName(path);
			string file = FindFile(path);
			if (systemTypeInstance == typeof(TextAsset) || (systemTypeInstance == typeof(Object) && file != null))
			{
				if (file == null) return null;
				o = new TextAsset(File.ReadAllBytes(file));
				o.name = name;
			}
			else if (systemTypeInstance == typeof(Object) || systemTypeInstance == typeof(GameObject) || typeof(Component).IsAssignableFrom(systemTypeInstance))
			{
				Object prefab;
				string prefabKey = path + "|" + typeof(GameObject).FullName;
				if (!loaded.TryGetValue(prefabKey, out prefab) || prefab == null)
				{
					prefab = Placeholders.Prefab(name);
					loaded[prefabKey] = prefab;
				}
				o = systemTypeInstance == typeof(Object) || systemTypeInstance == typeof(GameObject) ? prefab : ((GameObject)prefab).GetComponent(systemTypeInstance);
			}
			else o = Placeholders.Asset(systemTypeInstance, name);
			if (o != null) loaded[key] = o;
			return o;
		}

		public static AsyncOperation UnloadUnusedAssets()
		{
			AsyncOperation op = new AsyncOperation();
			op.Finish();
			return op;
		}
	}
}
