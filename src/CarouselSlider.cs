using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A slider of banner images (paths of the downloaded assets): one ImageFromFile child a banner,
/// turning to the next every few seconds while AutoPlay and its add-ons are on.
/// </summary>
public class CarouselSlider : MonoBehaviour
{
    public bool AutoPlay;
    public int TextureHeight;
    public int TextureWidth;
    public float ScrollForce;
    public float Interval = 4f;

    readonly List<ImageFromFile> banners = new List<ImageFromFile>();
    bool addonsActive;
    float nextTurn;

    public int CurrentIndex { get; private set; }
    public int BannerCount { get { return banners.Count; } }

    /// <summary>Replaces the banners with the given images.</summary>
    public void SetSliderContent(List<string> images)
    {
        DestoryBanner();
        for (int i = 0; i < images.Count; i++)
        {
            GameObject go = new GameObject("Banner" + i);
            go.transform.parent = transform;
            go.AddComponent<UITexture>();
            ImageFromFile loader = go.AddComponent<ImageFromFile>();
            loader.LoadTex(images[i]);
            go.SetActive(i == 0);
            banners.Add(loader);
        }
        CurrentIndex = 0;
    }

    /// <summary>Turns the auto play and dragging on or off.</summary>
    public void ActivateAddons(bool active)
    {
        addonsActive = active;
        nextTurn = Time.time + Interval;
    }

    void Update()
    {
        if (!AutoPlay || !addonsActive || banners.Count < 2 || Time.time < nextTurn) return;
        nextTurn = Time.time + Interval;
        banners[CurrentIndex].gameObject.SetActive(false);
        CurrentIndex = (CurrentIndex + 1) % banners.Count;
        banners[CurrentIndex].gameObject.SetActive(true);
    }

    public void DestoryBanner()
    {
        foreach (ImageFromFile b in banners) if (b != null) Destroy(b.gameObject);
        banners.Clear();
    }

    public void ClearTextureBuffer()
    {
        foreach (ImageFromFile b in banners) if (b != null) b.Unload();
    }
}
