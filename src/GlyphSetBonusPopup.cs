using System.Collections.Generic;
using GameEngine_Pet;

/// <summary>The popup of a pet's glyph set skills at every set level (PvE or PvP).</summary>
public class GlyphSetBonusPopup : PopupPageContainer
{
    public UILabel bonusLabel;

    public void Setup(PetSerializedData_v2 pet, bool pvp)
    {
        List<string> lines = GlyphHelper.ListOfEffectSumDesc(pet, pvp, true);
        bonusLabel.text = string.Join("\n", lines.ToArray());
    }
}
