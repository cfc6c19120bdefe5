using GameEngine_Pet;

/// <summary>The stats popup after a growth step: attack, hp and recovery before and after.</summary>
public class PetQualityUpSuccessPage : PopupPageContainer
{
    public UILabel atkLabel;
    public UILabel hpLabel;
    public UILabel rhpLabel;

    public void setupPetData(PetSerializedData_v2 pet, int beforeAtk, int beforeHp, int beforeRecover, bool isStarUp)
    {
        atkLabel.text = beforeAtk + " > " + (int)pet.Attack;
        hpLabel.text = beforeHp + " > " + (int)pet.FullHP;
        rhpLabel.text = beforeRecover + " > " + (int)pet.RecoveryHP;
    }
}
