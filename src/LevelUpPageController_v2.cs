using System.Collections;
using GameEngine_Pet;
using SimpleJSON;

/// <summary>
/// The pet level-up popup: shows the pet's level and what the next level costs; each level-up asks
/// the server, and onLevelUpFinished gets the pet's new row.
/// </summary>
public class LevelUpPageController_v2 : PopupPageContainer
{
    public delegate void ClosePetLevelUpPageDelegate(JSONNode petNode, bool hadUpdate);
    public ClosePetLevelUpPageDelegate onLevelUpFinished;
    public PetDetailPage_v2 parent;
    public UILabel levelLabel;
    public UILabel costLabel;

    public PetSerializedData_v2 Pet { get; private set; }

    /// <summary>Coins the next level costs (100 a level the pet has).</summary>
    public int Cost { get { return 100 * Pet.currentLv; } }

    public void setUpTargetPetInfo(PetSerializedData_v2 pet)
    {
        Pet = pet;
        levelLabel.text = pet.currentLv + " / " + pet.maxLv;
        costLabel.text = Cost.ToString();
    }

    /// <summary>One level up: refused here at the level cap or with too few coins, else asked of the server.</summary>
    public void OnClick_LevelUp()
    {
        if (Pet.currentLv >= Pet.maxLv)
        {
            PopupAlert.ShowAlertMessage(Localization.Get("pet_levelmax_alert"), 2f, "eb3b1e", 10002, false);
            return;
        }
        if (MainGameController.RunningGame.playerInfo.CoinsAmount < Cost)
        {
            PopupAlert.ShowAlertMessage(Localization.Get("coin_not_enough"), 2f, "eb3b1e", 10002, false);
            return;
        }
        Hashtable param = new Hashtable();
        param.Add("pet_serial_id", Pet.SerialId);
        param.Add("level", Pet.currentLv);
        Utility.showLoadingIndicator(false, 0.5f);
        APIRequest.APICall(APIPath.PetLevelUp, NetworkHandler.HTTP_METHOD_POST, param, (json) =>
        {
            Utility.hideHalfLoadingIndicator();
            JSONNode row = json["pet"]["pet_serial"];
            Pet.setupData(row);
            setUpTargetPetInfo(Pet);
            if (onLevelUpFinished != null) onLevelUpFinished(row, true);
            // the detail under the popup shows the pet's new level and stats
            if (parent != null) parent.setupPetData(true);
        }, () => Utility.hideHalfLoadingIndicator());
    }

    public void tutorialCheck() { }
}
