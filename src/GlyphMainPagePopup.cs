using System;
using GameEngine_Pet;

/// <summary>The pet's glyph popup: its glyph set levels; updatePetDetail runs when it closes so the detail page redraws.</summary>
public class GlyphMainPagePopup : PopupPageContainer
{
    public UILabel setLabel;
    public Action updatePetDetail;

    public PetSerializedData_v2 Pet { get; private set; }

    public void SetUpPetData(PetSerializedData_v2 pet)
    {
        Pet = pet;
        if (pet != null) setLabel.text = "PvE " + pet.pve_glyph_set_lv + " / PvP " + pet.pvp_glyph_set_lv;
    }

    public override void OnClose()
    {
        if (updatePetDetail != null) updatePetDetail();
        base.OnClose();
    }
}
