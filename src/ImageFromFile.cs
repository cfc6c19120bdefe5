using System.IO;
using UnityEngine;

/// <summary>
/// Loads its texture from a file of the downloaded assets (filePath, under
/// Config.PersistentAssetsDirectory); a missing file leaves the texture blank.
/// Unload lets the image go (and destroying it does too while destoryUnload is on).
/// </summary>
public class ImageFromFile : MonoBehaviour
{
    public string filePath = string.Empty;
    public UITexture texture;
    public bool destoryUnload = true;
    /// <summary>True while an image is loaded.</summary>
    public bool Loaded { get; private set; }
    /// <summary>The image loaded from the file (null when the file was not there, or after Unload).</summary>
    public Texture2D tex { get; private set; }

    public void LoadTex()
    {
        LoadTex(filePath);
    }

    public void LoadTex(string path)
    {
        filePath = path ?? string.Empty;
        UITexture target = texture != null ? texture : GetComponent<UITexture>();
        string full = Path.Combine(Config.PersistentAssetsDirectory, filePath.TrimStart('/'));
        Texture2D image = new Texture2D(2, 2);
        bool found = File.Exists(full);
        if (found) image.LoadImage(File.ReadAllBytes(full));
        tex = found ? image : null;
        if (target != null) target.mainTexture = image;
        Loaded = true;
    }

    public void Unload()
    {
        UITexture target = texture != null ? texture : GetComponent<UITexture>();
        if (target != null) target.mainTexture = null;
        tex = null;
        Loaded = false;
    }

    void OnDestroy()
    {
        if (destoryUnload) Unload();
    }
}
