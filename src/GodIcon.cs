using UnityEngine;
using GameEngine_Pet;

/// <summary>A god's icon: its sprite, element frame, stars and level.</summary>
public class GodIcon : MonoBehaviour
{
    public UISprite IconSprite;
    public UISprite FrameSprite;
    public UILabel LevelLabel;
    public UILabel StarLabel;

    public CharacterBaseInfo_v2 God { get; private set; }

    /// <summary>Shows the god; showLevel off hides its level and star, a fragments god shows its fragments count.</summary>
    public void SetGodIcon(CharacterBaseInfo_v2 god, bool showLevel = true, int amount = 1, bool showStar = true)
    {
        God = god;
        IconSprite.spriteName = "god_" + god.pet_id;
        if (god.PropertyList.Count > 0) FrameSprite.spriteName = Utility.getPropertySpriteName((BlockType)god.PropertyList[0].ID);
        GodSerializedData owned = god.SerialGodData;
        LevelLabel.gameObject.SetActive(showLevel && owned != null);
        StarLabel.gameObject.SetActive(showStar && owned != null);
        if (owned != null)
        {
            LevelLabel.text = "Lv." + owned.currentLv;
            StarLabel.text = owned.starData.Id.ToString();
        }
    }

    public void SetDepth(int depth)
    {
        FrameSprite.depth = depth;
        IconSprite.depth = depth + 1;
        LevelLabel.depth = depth + 2;
        StarLabel.depth = depth + 2;
    }
}
