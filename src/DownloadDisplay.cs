using System.Collections;
using UnityEngine;

/// <summary>
/// Shows the asset download's progress (files got of all, and the file on its way), then the
/// unpacking (zip groups done of zip). Tells the server each quarter of the download once (the
/// login tells it the start).
/// </summary>
public partial class DownloadDisplay : MonoBehaviour
{
    public UILabel label;
    public UIProgressBar bar;
    public UIProgressBar barFile;

    /// <summary>Zip groups to unpack, and done.</summary>
    public int zip;
    public int unzipped;

    float logged = 0f;

    public void Show(bool show = true)
    {
        enabled = show;
        gameObject.SetActive(show);
    }

    void Update()
    {
        AssetsDownloader d = AssetsDownloader.current;
        if (d == null) return;
        if (d.downloading && d.needDownload > 0 && d.downloaded < d.needDownload)
        {
            label.text = string.Format("{0} {1}/{2}", Localization.Get("downloading"), Mathf.Min(d.downloaded + 1, d.needDownload), d.needDownload);
            bar.value = d.percent;
            barFile.value = d.percentFile;
            float quarter = Mathf.Floor(d.percent * 4f) * 25f;
            if (quarter > logged && quarter < 100f) ClientLog(quarter);
        }
        else if (zip > 0)
        {
            label.text = string.Format("{0} {1}/{2}", Localization.Get("unzipping"), Mathf.Min(unzipped, zip), zip);
            bar.value = (float)unzipped / zip;
        }
    }

    /// <summary>Tells the server how far the download got (each percent once).</summary>
    public void ClientLog(float percent)
    {
        if (percent <= logged) return;
        logged = percent;
        Hashtable param = new Hashtable();
        param["e"] = "dl_assets";
        param["percent"] = percent.ToString("0");
#pragma warning disable CS0612
        APIRequest.APICall(APIPath.ClientLog, NetworkHandler.HTTP_METHOD_GET, param, null, null);
#pragma warning restore CS0612
    }
}
