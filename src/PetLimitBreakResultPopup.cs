using GameEngine_Pet;

/// <summary>The star-up result: the pet's star before and after.</summary>
public class PetLimitBreakResultPopup : PopupPageContainer
{
    public UILabel starLabel;

    public void setUpTargetPetInfo(PetSerializedData_v2 before, PetSerializedData_v2 after)
    {
        starLabel.text = before.starData.ID + " > " + after.starData.ID;
    }
}
