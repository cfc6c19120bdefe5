/*
 * Fills a pet detail panel from one pet record. Set shows level and stats raised by guild building
 * percentages and active kizuna bonuses. It shows star-soul progress toward the next star, or
 * toward fusion when the pet has no valid serialized data. It lights stars up to the current star
 * ID and rebuilds a stripped-down icon from the page's prefab. Set stores the pet that
 * ShowPetAllSkillLevel later reads, so it must run first.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class PetDetailInfo : MonoBehaviour
{
	public PetDetailPage_v2 detail;
	public UIWidget pet;
	public UIWidget icon;
	public UILabel levelCur;
	public UILabel levelMax;
	
	public UISprite raceIcon;
	public UILabel raceLabel;
	public UILabel atk;
	public UILabel hp;
	public UILabel rhp;

	public UIGrid starsGrid;
	public List<UISprite> stars;
	
	public UILabel fragmentCount;
	public UIProgressBar fragmentBar;
	
	public UIButton btnStarUp;
	
	private GameEngine_Pet.CharacterBaseInfo_v2 _pet;
	
	public void Set(GameEngine_Pet.CharacterBaseInfo_v2 pet)
	{
		GameEngine_Pet.PetSerializedData_v2 serialPet = pet.SerialPetData;
		_pet = pet;
		
		// A pet counts as present only with serialized data and a non-negative star ID; otherwise
		// the stats show placeholders.
		bool petNotNull = serialPet != null && serialPet.starData.ID >= 0;
		
		int petStarLimit = ServerSettingManager.SharedManager.pet_star_limit;
		
		PetStarData starData = null;
		
		bool canUp = false;
		
		if(petNotNull)
		{
			//SerialPetData can't be null when petNotNull is true
			
			levelCur.text = serialPet.currentLv.ToString();
			levelMax.text = serialPet.maxLv.ToString();

			// Each base is truncated to int, and every bonus is computed from that truncated base,
			// so bonuses add up rather than compound; e.g. Attack 120.7 becomes 120, and a
			// building Addition of 10 adds 12.
			float atk = (int)serialPet.Attack;
			float hp  = (int)serialPet.FullHP;
			float rhp = (int)serialPet.RecoveryHP;
			
			// Only building keys "3", "4" and "5" change a stat; any other key is ignored.
			foreach(KeyValuePair<string, GuildBuildingItem> buildingInfo in ServerSettingManager.SharedManager.dict_GuildBuildingsInfo)
			{
				switch(buildingInfo.Key)
				{
				case "3"://HP
					hp += (int)serialPet.FullHP * (float)buildingInfo.Value.Addition / 100.0f;
					break;
				case "4"://RHP
					rhp += (int)serialPet.RecoveryHP * (float)buildingInfo.Value.Addition / 100.0f;
					break;
				case "5"://ATK
					atk += (int)serialPet.Attack * (float)buildingInfo.Value.Addition / 100.0f;
					break;
				}
			}

			if (KizunaManager.Opened && KizunaManager.Has(serialPet.pet_id))
			{
				foreach (Kizuna.Battle kizuna in KizunaManager.GetActive(serialPet.pet_id))
				{
					if (kizuna.affect is KizunaAffect.AffectATK)
					{
						atk += KizunaAffect.AffectATK.GetAffect((int)serialPet.Attack, kizuna.value, true);
					}
					else if (kizuna.affect is KizunaAffect.AffectHP)
					{
						hp += KizunaAffect.AffectHP.GetAffect((int)serialPet.FullHP, kizuna.value, true);
					}
					else if (kizuna.affect is KizunaAffect.AffectRHP)
					{
						rhp += KizunaAffect.AffectRHP.GetAffect((int)serialPet.RecoveryHP, kizuna.value, true);
					}
					else if (kizuna.affect is KizunaAffect.Affect3Wei)
					{
						// Affect3Wei raises all three stats, each from its own base value.
						hp += KizunaAffect.Affect3Wei.GetAffect((int)serialPet.FullHP, kizuna.value, true);
						atk += KizunaAffect.Affect3Wei.GetAffect((int)serialPet.Attack, kizuna.value, true);
						rhp += KizunaAffect.Affect3Wei.GetAffect((int)serialPet.RecoveryHP, kizuna.value, true);
					}
				}
			}
			
			// Fractional bonus totals are floored only here, for display.
			this.atk.text = Mathf.FloorToInt(atk).ToString();
			this.hp.text = Mathf.FloorToInt(hp).ToString();
			this.rhp.text = Mathf.FloorToInt(rhp).ToString();

			starData = serialPet.starData;
			// A star ID at or above the server limit counts as maxed: the bar is full and star-up
			// is not offered.
			if(starData.ID >= petStarLimit)
			{//Star Max
				fragmentCount.text = Localization.Get("pet_starmax_tips");
				fragmentBar.value = 1.0f;
				canUp = false;
			}
			else
			{
				// Settings indexed by rarity, then by the current star ID, give the souls needed
				// for the next star.
				int starSoulNeeded = ServerSettingManager.SharedManager.dict_AllPetRaritySettings[pet.rarity][starData.ID].PetSpiritNeeded;//fragments
				// During a multi-draw, both the owned count and the added fragments display as 0.
				int starSoulOwned = !detail.isMultiDraw ? pet.starSoul : 0 ;
				int fragments = !detail.isMultiDraw ? detail._addedFragments : 0; 
				
				string s = string.Format("{0}/{1}", starSoulOwned, starSoulNeeded);
				if(fragments > 0)
				{
					// Appends a colored "(+n)" suffix using NGUI color markup.
					s += string.Format("(+[AEFF00]{0}[-])", fragments);
				}
				
				fragmentCount.text = s;
				// Clamp01 caps the bar at full; e.g. 30 owned of 20 needed gives 1.
				fragmentBar.value = Mathf.Clamp01((float)starSoulOwned/(float)starSoulNeeded);
				
				canUp = true;
			}
		}
		else
		{
			levelCur.text = "??";
			levelMax.text = "??";
			
			atk.text = "???";
			hp.text = "???";
			rhp.text = "???";

			// Star-ID key -1 holds the souls needed for fusion.
			int starSoulNeeded = ServerSettingManager.SharedManager.dict_AllPetRaritySettings[pet.rarity][-1].PetSpiritNeeded;//fusion fragments
			int starSoulOwned = pet.starSoul;
			
			string s = string.Format("{0}/{1}", starSoulOwned, starSoulNeeded);
			
			fragmentCount.text = s;
			fragmentBar.value = Mathf.Clamp01((float)starSoulOwned/(float)starSoulNeeded);
		}

		{
			// Uses the first clan entry, passing PetClan.Get(0) as the fallback argument.
			GameEngine_Pet.PetClan clan = pet.ClanList.At(0, GameEngine_Pet.PetClan.Get(0));
			raceIcon.spriteName = Utility.getClanSpriteName(clan.ID);
			raceLabel.text = clan.Clan;
		}
		
		for(int i = 0; i < stars.Count; i++)
		{
			UISprite star = stars[i];
			if(star == null)
				continue;
			
			// Shows petStarLimit + 1 stars, for star IDs 0 through the limit; e.g. a limit of 5
			// shows six. Star i is lit when i ≤ the star ID, so ID 2 lights stars 0 to 2.
			star.gameObject.SetActive(i < petStarLimit + 1);
			star.spriteName = starData == null ? "Star_Off" : (i > starData.ID ? "Star_Off" : "Star");
		}
		
		starsGrid.Reposition();
		starsGrid.repositionNow = true;
		
		// The star-up button appears only for a present, non-maxed pet whose SerialId is in the
		// player's PetList.
		btnStarUp.gameObject.SetActive(petNotNull && canUp != false && MainGameController.RunningGame.playerInfo.PetList.ContainsKey(pet.SerialPetData.SerialId));
		
		// Clears the previous icon first so that repeated Set calls don't stack icons.
		Utility.DestroyChildren(icon.transform);
		GameObject panelLockedIcon = UnityEngine.Object.Instantiate(detail.prefabIcon) as GameObject;
		panelLockedIcon.transform.parent = icon.transform;
		panelLockedIcon.transform.Reset();
		PetIconController_v2 petIconController = panelLockedIcon.GetComponent<PetIconController_v2>();
		petIconController.setupIcon(pet);
		petIconController.rarity.gameObject.SetActive(false);
		petIconController._isInUseLabel.gameObject.SetActive(false);
		petIconController.promptRoot.gameObject.SetActive(false);
		petIconController.lb_level.gameObject.SetActive(false);
		foreach(var star in petIconController.starList)
		{
			star.gameObject.SetActive(false);
		}
		// Raises the icon's render order by 20.
		Utility.AddRenderOrder(panelLockedIcon, 20);
	}
	
	public void OnClick_StarUp()
	{
	}
	
	public void ShowPetAllSkillLevel()
	{
		GameObject skillPage_resource = (Resources.Load("Prefabs/common/SkillDetailPopup") as GameObject);
		GameObject skillPage       = CommonMethod.ShowPopUpPage(skillPage_resource);
		// Reads the pet stored by the last Set call.
		skillPage.GetComponent<SkillDetailPopupPage>().SetPetData(_pet.SerialPetData);
	}
	
	public void ShowStarUpInstruction()
	{
		Utility.ShowScrollAlertMessageBox(Localization.Get("limitBreak"), Localization.Get("limitBreakInstruction"),Localization.Get("cancel"), null, NGUIText.Alignment.Left, false);
	}
}
