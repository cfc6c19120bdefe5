// Stand-in for Unity's AssetBundle: bundles are built art that this program cannot read. LoadFromFile of a
// missing file is null (as in Unity); a bundle that is there answers each asset with a blank placeholder, as
// Resources does.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public class AssetBundleRequest : AsyncOperation
	{
		public Object asset { get; internal set; }
		public Object[] allAssets { get { return asset == null ? new Object[0] : new[] { asset }; } }
	}

	public class AssetBundle : Object
	{
		readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

		public AssetBundle() { }

		public Object mainAsset { get { return LoadAsset(name ?? "main", typeof(GameObject)); } }
		public bool isStreamedSceneAssetBundle { get { return false; } }

		public static AssetBundle LoadFromFile(string path) { return LoadFromFile(path, 0u, 0UL); }
		public static AssetBundle LoadFromFile(string path, uint crc) { return LoadFromFile(path, crc, 0UL); }
		/// <summary>
		/// The crc and offset are ignored here. Unity checks the CRC and reads the bundle from the
		/// given offset. Any existing file, whatever it holds, yields a bundle.
		/// </summary>
		public static AssetBundle LoadFromFile(string path, uint crc, ulong offset)
		{
			if (string.IsNullOrEmpty(path) || !File.Exists(path)) return null;
			AssetBundle b = new AssetBundle();
			b.name = Path.GetFileName(path);
			return b;
		}

		// Bytes that are no Unity bundle give null.
		public static AssetBundle LoadFromMemory(byte[] binary)
		{
			if (binary == null || binary.Length < 7) return null;
			string sig = System.Text.Encoding.ASCII.GetString(binary, 0, 7);
			if (sig != "UnityFS" && sig != "UnityWe" && sig != "UnityRa") return null;
			AssetBundle b = new AssetBundle();
			b.name = "memory";
			return b;
		}

		/// <summary>
		/// This is always true here, even for names the bundle never held. Unity answers true only
		/// for assets the bundle actually contains.
		/// </summary>
		public bool Contains(string name) { return true; }

		public Object LoadAsset(string name) { return LoadAsset(name, typeof(Object)); }
		public T LoadAsset<T>(string name) where T : Object { return (T)LoadAsset(name, typeof(T)); }
		public Object LoadAsset(string name, Type type)
		{
			string key = name + "|" + type.FullName;
			Object o;
			if (assets.TryGetValue(key, out o) && o != null) return o;
			string shortName = Path.GetFileNameWithoutExtension(name ?? "");
			if (type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
			{
				string prefabKey = name + "|" + typeof(GameObject).FullName;
				Object prefab;
				if (!assets.TryGetValue(prefabKey, out prefab) || prefab == null)
				{
					prefab = Placeholders.Prefab(shortName);
					assets[prefabKey] = prefab;
				}
				o = type == typeof(Object) || type == typeof(GameObject) ? prefab : ((GameObject)prefab).GetComponent(type);
			}
			else o = Placeholders.Asset(type, shortName);
			if (o != null) assets[key] = o;
			return o;
		}

		public AssetBundleRequest LoadAssetAsync(string name) { return LoadAssetAsync(name, typeof(Object)); }
		public AssetBundleRequest LoadAssetAsync<T>(string name) { return LoadAssetAsync(name, typeof(T)); }
		/// <summary>
		/// The request is already finished when returned. In Unity, an async load completes on a
		/// later frame.
		/// </summary>
		public AssetBundleRequest LoadAssetAsync(string name, Type type)
		{
			AssetBundleRequest r = new AssetBundleRequest { asset = LoadAsset(name, type) };
			r.Finish();
			return r;
		}

		public void Unload(bool unloadAllLoadedObjects)
		{
			if (unloadAllLoadedObjects) foreach (Object o in assets.Values) if (o is GameObject) DestroyImmediate(o);
			assets.Clear();
			destroyed = true;
		}
	}
}
