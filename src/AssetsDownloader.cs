using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Security.Cryptography;
using SimpleJSON;
using UnityEngine;

/// <summary>
/// Downloads the assets the server lists into the persistent Assets folder. "asset.json" beside
/// it records the md5 of each file got, so only new or changed files are fetched; a zip is
/// unpacked into the folder and then deleted.
/// </summary>
public partial class AssetsDownloader : MonoBehaviour
{
    public class DL
    {
        public string filename;
        public string url;
        public long size;
        public string md5;
    }

    /// <summary>The downloader at work (the download displays show its progress).</summary>
    public static AssetsDownloader current;

    public const long WarningSize = 50L * 1024 * 1024;

    public List<DL> dlPaths = new List<DL>();
    /// <summary>The files got in this run.</summary>
    public Dictionary<string, DL> runtimeDict = new Dictionary<string, DL>();
    public bool hasError;
    public bool downloading;
    public int needDownload;
    public int downloaded;
    public int finalAssetVersion;
    /// <summary>Share of all files got, and of the file on its way.</summary>
    public float percent;
    public float percentFile;

    static string ManifestPath { get { return Application.persistentDataPath + "/asset.json"; } }

    static JSONNode Manifest()
    {
        JSONNode node = File.Exists(ManifestPath) ? JSON.Parse(File.ReadAllText(ManifestPath)) : null;
        return node != null && node.AsObject != null ? node : new JSONClass();
    }

    /// <summary>Asks the server for the asset list and keeps in dlPaths what is not here yet (only the landing files when landingOnly).</summary>
    public IEnumerator CheckDownload(bool landingOnly)
    {
        current = this;
        dlPaths.Clear();
        bool wait = true;
        Hashtable param = new Hashtable();
        param["lang"] = Config.Language;
        param["version"] = Config.CurrentSetting[ConfigKey.kAssetVersion].AsInt;
        APIRequest.APICall(APIPath.AssetList, NetworkHandler.HTTP_METHOD_GET, param, (json) =>
        {
            finalAssetVersion = json["version"].AsInt;
            JSONNode manifest = Manifest();
            foreach (JSONNode f in json["files"].Childs)
            {
                if (landingOnly && !f["landing"].AsBool) continue;
                if (manifest[f["filename"].Value].Value == f["md5"].Value) continue;
                dlPaths.Add(new DL { filename = f["filename"].Value, url = f["url"].Value, size = f["size"].AsLong, md5 = f["md5"].Value });
            }
            wait = false;
        }, () =>
        {
            hasError = true;
            wait = false;
        });
        while (wait)
        {
            yield return null;
        }
    }

    /// <summary>A download over WarningSize asks first (it may be long); the player's OK goes on.</summary>
    public IEnumerator ShowDownloadWarning()
    {
        long size = 0;
        foreach (DL dl in dlPaths) size += dl.size;
        if (size <= WarningSize)
            yield break;
        Utility.ShowAlertMessageBox(Localization.Get("notice"), string.Format(Localization.Get("downloadWarning"), size / 1048576f));
        while (Utility.lastAlert != null)
        {
            yield return null;
        }
    }

    /// <summary>Downloads what is left in dlPaths; a file got leaves the list.</summary>
    public IEnumerator StartDowload()
    {
        current = this;
        List<DL> list = dlPaths.FindAll(dl => !runtimeDict.ContainsKey(dl.filename));
        needDownload = list.Count;
        downloaded = 0;
        if (Config.dlMulti > 1) yield return StartCoroutine(MultiDownload(list, false));
        else yield return StartCoroutine(SingleDownload(list, false));
        dlPaths.RemoveAll(dl => runtimeDict.ContainsKey(dl.filename));
    }

    /// <summary>Downloads the files one after the other; a silent download tells no failure.</summary>
    public IEnumerator SingleDownload(List<DL> list, bool silent)
    {
        foreach (DL dl in list)
        {
            WWW www = new WWW(dl.url);
            while (!www.isDone)
            {
                Progress(www.progress);
                yield return null;
            }
            if (!Save(dl, www, silent)) yield break;
            Progress(0f);
        }
    }

    /// <summary>Downloads the files dlMulti at a time.</summary>
    public IEnumerator MultiDownload(List<DL> list, bool silent)
    {
        for (int i = 0; i < list.Count; i += Config.dlMulti)
        {
            List<DL> batch = list.GetRange(i, Math.Min(Config.dlMulti, list.Count - i));
            List<WWW> wwws = batch.ConvertAll(dl => new WWW(dl.url));
            while (!wwws.TrueForAll(w => w.isDone))
            {
                Progress(wwws.FindAll(w => w.isDone).Count / (float)wwws.Count);
                yield return null;
            }
            for (int j = 0; j < batch.Count; j++)
            {
                if (!Save(batch[j], wwws[j], silent)) yield break;
            }
        }
    }

    void Progress(float file)
    {
        percentFile = file;
        percent = needDownload > 0 ? Mathf.Clamp01((downloaded + file) / needDownload) : 1f;
    }

    bool Save(DL dl, WWW www, bool silent)
    {
        string error = www.error;
        if (string.IsNullOrEmpty(error) && !string.IsNullOrEmpty(dl.md5) && Md5(www.bytes) != dl.md5) error = "md5 mismatch";
        if (!string.IsNullOrEmpty(error))
        {
            Debug.LogWarning("Download of " + dl.filename + " failed: " + error);
            hasError = true;
            if (!silent) Utility.ShowAlertMessageBox(Localization.Get("notice"), Localization.Get("downloadFailed"));
            return false;
        }
        Directory.CreateDirectory(Config.PersistentAssetsDirectory);
        File.WriteAllBytes(Path.Combine(Config.PersistentAssetsDirectory, dl.filename), www.bytes);
        JSONNode manifest = Manifest();
        manifest[dl.filename] = dl.md5;
        File.WriteAllText(ManifestPath, manifest.ToString());
        runtimeDict[dl.filename] = dl;
        downloaded++;
        return true;
    }

    static string Md5(byte[] bytes)
    {
        using (MD5 md5 = MD5.Create())
        {
            return BitConverter.ToString(md5.ComputeHash(bytes)).Replace("-", "").ToLowerInvariant();
        }
    }

    /// <summary>Unpacks every zip in the Assets folder (a frame per group of Config.dlZipGroup), counting the groups on the display.</summary>
    public IEnumerator UnZip(DownloadDisplay display = null)
    {
        if (!Directory.Exists(Config.PersistentAssetsDirectory)) yield break;
        string[] zips = Directory.GetFiles(Config.PersistentAssetsDirectory, "*.zip", SearchOption.TopDirectoryOnly);
        int group = Config.dlZipGroup > 0 ? Config.dlZipGroup : 1;
        for (int i = 0; i < zips.Length; i++)
        {
            ZipFile.ExtractToDirectory(zips[i], Config.PersistentAssetsDirectory, true);
            File.Delete(zips[i]);
            if ((i + 1) % group == 0 || i == zips.Length - 1)
            {
                if (display != null) display.unzipped++;
                yield return null;
            }
        }
    }
}
