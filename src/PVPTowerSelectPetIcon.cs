using System;
using GameEngine_Pet;
using UnityEngine;

/// <summary>A slot of the tower's member pool: a pet with its energy left, or empty; a tap edits the pool.</summary>
public class PVPTowerSelectPetIcon : MonoBehaviour
{
	public PetIconController_v2 petIcon;
	public GameObject emptyMark;
	public UILabel energyLabel;

	public PetSerializedData_v2 Pet { get; private set; }
	Action onClick;

	void Awake()
	{
		UIEventListener.Get(gameObject).onClick = go => { if (onClick != null) onClick(); };
	}

	public void Setup(PetSerializedData_v2 pet, Action onClick)
	{
		Pet = pet;
		this.onClick = onClick;
		petIcon.gameObject.SetActive(pet != null);
		emptyMark.SetActive(pet == null);
		energyLabel.gameObject.SetActive(pet != null);
		if (pet == null) return;
		petIcon.setupIcon(pet, PetIconController_v2.Mode.PetDetailIcon, false, true, false);
		energyLabel.text = PVPTowerManager.instance.GetTargetPetActionPoint(pet.SerialId) + "/" + PVPTowerManager.instance.petMaxActionPoint;
	}
}
