using System.Collections.Generic;
using System.IO;
using System.Collections;
using UnityEngine;

/// <summary>
/// The loading screen between scenes, kept across scene loads. Its download gets the assets the
/// login left for later.
/// </summary>
public partial class SceneLoading : MonoBehaviour
{
    static SceneLoading instance;

    public static SceneLoading Instance
    {
        get
        {
            if (instance == null)
            {
                GameObject go = Instantiate(Resources.Load("Prefabs/SceneLoading") as GameObject);
                go.name = "SceneLoading";
                DontDestroyOnLoad(go);
                instance = go.GetComponent<SceneLoading>();
                go.SetActive(false);
            }
            return instance;
        }
    }

    public static SceneLoading Show()
    {
        Instance.gameObject.SetActive(true);
        return Instance;
    }

    public static void Close()
    {
        if (instance != null) instance.gameObject.SetActive(false);
    }

    /// <summary>Downloads and unpacks the assets not got yet.</summary>
    public IEnumerator CheckDownload()
    {
        AssetsDownloader downloader = gameObject.GetComponent<AssetsDownloader>();
        if (downloader == null) downloader = gameObject.AddComponent<AssetsDownloader>();
        yield return StartCoroutine(downloader.CheckDownload(false));
        if (downloader.dlPaths.Count == 0) yield break;
        downloader.downloading = true;
        yield return StartCoroutine(downloader.StartDowload());
        downloader.downloading = false;
        yield return StartCoroutine(downloader.UnZip());
    }

	/// <summary>
	/// The pets whose big picture was downloaded (Assets/pets/PetID/PetID_Big.png), by pet id, with
	/// their names.
	/// </summary>
	public static Dictionary<string, string> WhichPetsExist()
	{
		Dictionary<string, string> pets = new Dictionary<string, string>();
		string root = Path.Combine(Application.persistentDataPath, "Assets", "pets");
		if (!Directory.Exists(root)) return pets;
		List<string> dirs = new List<string>(Directory.GetDirectories(root));
		dirs.Sort(System.StringComparer.Ordinal);
		foreach (string dir in dirs)
		{
			string folder = Path.GetFileName(dir);
			if (!folder.StartsWith("Pet")) continue;
			string id = folder.Substring(3);
			if (File.Exists(Path.Combine(dir, folder + "_Big.png")))
				pets[id] = Localization.Get("pet_name_" + id);
		}
		return pets;
	}

	/// <summary>The loading screen is up.</summary>
	public static bool isShowLoading
	{
		get { return instance != null && instance.gameObject.activeSelf; }
	}

	/// <summary>The loading screen, fully black, before a scene switch (the tutorial's first battle).</summary>
	public static SceneLoading ShowFullBlack()
	{
		SceneLoading loading = Show();
		UIWidget widget = loading.GetComponent<UIWidget>();
		if (widget != null) widget.color = UnityEngine.Color.black;
		return loading;
	}
}
