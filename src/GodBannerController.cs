using UnityEngine;
using GameEngine_Pet;

/// <summary>A god's banner in the god lists: its picture, name, level and stars (or fragments); a tap calls onClick.</summary>
public class GodBannerController : MonoBehaviour
{
    public enum DisplayMode
    {
        Normal,
        Selection,
        SpiritExchange,
    }

    public delegate void BannerClickedDelegate(GodBannerController banner);
    public BannerClickedDelegate onClick;

    public ImageFromFile godLoader;
    public UILabel nameLabel;
    public UILabel levelLabel;
    public UILabel starLabel;

    public CharacterBaseInfo_v2 GodData { get; private set; }
    public DisplayMode Mode { get; private set; }

    /// <summary>Shows the god; loadImage off leaves its picture unloaded.</summary>
    public void importGodData(CharacterBaseInfo_v2 god, DisplayMode mode, bool loadImage = true)
    {
        GodData = god;
        Mode = mode;
        gameObject.name = "GodBanner_" + god.pet_id;
        nameLabel.text = god.Name;
        GodSerializedData owned = god.SerialGodData;
        bool summoned = owned != null && owned.starData.Id >= 0;
        levelLabel.text = summoned && mode != DisplayMode.SpiritExchange ? "Lv." + owned.currentLv : god.starSoul.ToString();
        starLabel.text = summoned ? owned.starData.Id.ToString() : string.Empty;
        if (loadImage) godLoader.LoadTex(string.Format("/gods/God{0}/God{0}_Banner.png", god.pet_id));
    }

    void OnClick()
    {
        if (onClick != null) onClick(this);
    }
}
