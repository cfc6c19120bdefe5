using System.Collections;
using System.IO;
using UnityEngine;

/// <summary>
/// Loads a banner or background image into its texture: a path of the downloaded assets (under
/// Config.PersistentAssetsDirectory) or a web address. The texture keeps its image when the file is
/// missing or the load fails.
/// </summary>
public class ImageLoader : MonoBehaviour
{
	public UITexture texture;
	/// <summary>The path of the last image asked for.</summary>
	public string path;

	public void LoadImage(string path)
	{
		this.path = path;
		string url = path;
		if (!path.StartsWith("http://") && !path.StartsWith("https://"))
		{
			string file = Path.Combine(Config.PersistentAssetsDirectory, path);
			if (!File.Exists(file)) return;
			url = "file://" + file;
		}
		if (gameObject.activeInHierarchy) StartCoroutine(Load(path, url));
	}

	IEnumerator Load(string asked, string url)
	{
		WWW www = new WWW(url);
		yield return www;
		// a later LoadImage wins over one still on its way
		if (asked == path && string.IsNullOrEmpty(www.error) && texture != null)
			texture.mainTexture = www.texture;
	}
}
