using GameEngine_Pet;
using SimpleJSON;

/// <summary>The pet level-up popup: shows the pet's level; onLevelUpFinished gets the pet's new row when it changed.</summary>
public class LevelUpPageController_v2 : PopupPageContainer
{
    public delegate void ClosePetLevelUpPageDelegate(JSONNode petNode, bool hadUpdate);
    public ClosePetLevelUpPageDelegate onLevelUpFinished;
    public PetDetailPage_v2 parent;
    public UILabel levelLabel;

    public PetSerializedData_v2 Pet { get; private set; }

    public void setUpTargetPetInfo(PetSerializedData_v2 pet)
    {
        Pet = pet;
        levelLabel.text = pet.currentLv + " / " + pet.maxLv;
    }

    public void tutorialCheck() { }
}
