using UnityEngine;

/// <summary>A glyph's cell in the item backpack: its icon, level and star; a tap calls onClick.</summary>
public class GlyphIcon : MonoBehaviour
{
    public delegate void GlyphClickedDelegate(GlyphIcon icon);
    public GlyphClickedDelegate onClick;

    public UISprite IconSprite;
    public UILabel LevelLabel;

    public UserGlyph glyph { get; private set; }

    public void Setup(UserGlyph data)
    {
        glyph = data;
        gameObject.name = "Glyph_" + data.serial;
        IconSprite.spriteName = "glyph_" + data.setting_id;
        LevelLabel.text = "Lv." + data.level;
    }

    void OnClick()
    {
        if (onClick != null) onClick(this);
    }
}
