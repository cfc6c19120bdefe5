using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Where the downloaded asset files are: Remapping reads the download folder (under the data
/// folder's Assets) into a table of file name to path, which Path answers from.
/// </summary>
public class BundleManager
{
	static BundleManager instance;

	readonly Dictionary<string, string> files = new Dictionary<string, string>();

	public static BundleManager GetInstance()
	{
		if (instance == null) instance = new BundleManager();
		return instance;
	}

	public int Count { get { return files.Count; } }

	/// <summary>Reads the downloaded files again.</summary>
	public void Remapping()
	{
		files.Clear();
		string root = Path.Combine(Application.persistentDataPath, "Assets");
		if (!Directory.Exists(root)) return;
		foreach (string file in Directory.GetFiles(root, "*", SearchOption.AllDirectories))
			files[Path.GetFileName(file)] = file;
	}

	/// <summary>The path of a downloaded file by name (null when it is not there).</summary>
	public string PathOf(string fileName)
	{
		string path;
		return files.TryGetValue(fileName, out path) ? path : null;
	}
}
