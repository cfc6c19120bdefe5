using System.Collections;
using GameEngine_Pet;
using SimpleJSON;

/// <summary>
/// The pet quality-up popup: the items and coins the next quality step costs; a quality-up asks the
/// server, and onQualityUp gets the pet's new row.
/// </summary>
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
        // each material by the name of its item's kind (the step lists only the item's id)
        System.Collections.Generic.List<string> lines = pet.QualityData.MaterialList.ConvertAll(i =>
        {
            ItemData kind;
            return (ServerSettingManager.SharedManager.dict_AllItemBaseInfo.TryGetValue(i.Item_id, out kind) ? kind.ItemName : i.ItemName) + " x" + i.ItemQTY;
        });
        costLabel.text = string.Join("\n", lines.ToArray());
    }

    /// <summary>The next quality step: refused here when an item of its cost is short, else asked of the server.</summary>
    public void OnClick_QualityUp()
    {
        PlayerData me = MainGameController.RunningGame.playerInfo;
        foreach (ItemData need in Pet.QualityData.MaterialList)
        {
            ItemData held;
            if (!me.itemDict.TryGetValue(need.Item_id, out held) || held.ItemQTY < need.ItemQTY)
            {
                PopupAlert.ShowAlertMessage(Localization.Get("item_not_enough"), 2f, "eb3b1e", 10002, false);
                return;
            }
        }
        Hashtable param = new Hashtable();
        param.Add("pet_serial_id", Pet.SerialId);
        param.Add("quality", Pet.QualityData.Id);
        Utility.showLoadingIndicator(false, 0.5f);
        APIRequest.APICall(APIPath.PetQualityUp, NetworkHandler.HTTP_METHOD_POST, param, (json) =>
        {
            Utility.hideHalfLoadingIndicator();
            JSONNode row = json["pet"]["pet_serial"];
            Pet.setupData(row);
            setupPetData(Pet);
            if (onQualityUp != null) onQualityUp(row, true);
            // the detail under the popup shows the pet's new level and stats
            if (parent != null) parent.setupPetData(true);
        }, () => Utility.hideHalfLoadingIndicator());
    }

    public void tutorialCheck() { }
}
