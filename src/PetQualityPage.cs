using GameEngine_Pet;
using SimpleJSON;

/// <summary>The pet quality-up popup: the items and coins the next quality step costs; onQualityUp gets the pet's new row when it changed.</summary>
public class PetQualityPage : PopupPageContainer
{
    public delegate void ClosePetQualityPageDelegate(JSONNode petNode, bool hadUpdate);
    public ClosePetQualityPageDelegate onQualityUp;
    public PetDetailPage_v2 parent;
    public UILabel costLabel;

    public PetSerializedData_v2 Pet { get; private set; }
    /// <summary>The pet the page shows (as Pet).</summary>
    public PetSerializedData_v2 PetData { get { return Pet; } }

    /// <summary>The quality page on screen (null when none is).</summary>
    public static PetQualityPage instance;

    protected override void Awake() { base.Awake(); instance = this; }

    public void setupPetData(PetSerializedData_v2 pet)
    {
        Pet = pet;
        System.Collections.Generic.List<string> lines = pet.QualityData.MaterialList.ConvertAll(i => i.ItemName + " x" + i.ItemQTY);
        costLabel.text = string.Join("\n", lines.ToArray());
    }

    public void tutorialCheck() { }
}
