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
}
