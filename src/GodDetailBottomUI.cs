/*
 * Fills the bottom panel of a god detail page from a GodBaseInfo. Set first decides whether to
 * rebuild the god icon, comparing the incoming id and star id with the cached godId and godstar.
 * It then fills level, attack, HP, recovery and the star-soul bar, using placeholders when the god
 * has no serialized data. Star sprites are shown or hidden against the server's god_star_limit.
 */
using UnityEngine;



public class GodDetailBottomUI : DetailBottomUI{
	public GodDetailPage_v2 detail;
	/// <summary>
	/// Star id of the icon last built; an incoming god with a different star id triggers a rebuild.
	/// </summary>
	public int godstar;

	[Header("- UI -")]
	public UIWidget iconPlace;
	public UILabel lvCur;
	public UILabel lvMax;
	public UILabel fragment;
	public UIProgressBar fragBar;
	public UILabel atk;
	public UILabel hp;
	public UILabel rhp;
	public UISprite[] stars;
	public UIGrid starsGrid;

	/// <summary>
	/// Id of the god whose icon is shown; empty until the first Set.
	/// </summary>
	public string godId = string.Empty;

	public void Set(GameEngine_Pet.GodBaseInfo god)
	{
		// Icon is rebuilt when the god changes or has no serialized data; for the same god with
		// data, only a star change rebuilds it.
		if(!god.pet_id.Equals(godId) || god.SerialGodData == null)
		{
			godId = god.pet_id;
			if(god.SerialGodData != null)
			{
				godstar = god.SerialGodData.starData.Id;
			}
			
			// Children of iconPlace are cleared before a new icon from detail.prefabIcon is
			// attached and reset.
			Utility.DestroyChildren(iconPlace.transform);
			GameObject gm = GameObject.Instantiate(detail.prefabIcon) as GameObject;
			gm.transform.parent = iconPlace.transform;
			gm.transform.Reset();
			GodIcon icon = gm.GetComponent<GodIcon>();
			icon.SetGodIcon(god);
			icon.SetDepth(20);
		}else if(god.SerialGodData.starData.Id != godstar){
			godId = god.pet_id;
			if(god.SerialGodData != null)
			{
				godstar = god.SerialGodData.starData.Id;
			}
			
			Utility.DestroyChildren(iconPlace.transform);
			GameObject gm = GameObject.Instantiate(detail.prefabIcon) as GameObject;
			gm.transform.parent = iconPlace.transform;
			gm.transform.Reset();
			GodIcon icon = gm.GetComponent<GodIcon>();
			icon.SetGodIcon(god);
			icon.SetDepth(20);
		}


		int maxStar = ServerSettingManager.SharedManager.god_star_limit;

		GameEngine_Pet.GodSerializedData sgod = god.SerialGodData;
		if(sgod == null)
		{
			lvCur.text = "???";
			lvMax.text = "???";
			atk.text = "???";
			hp.text = "???";
			rhp.text = "???";
			fragment.text = "- / -";
			fragBar.value = 0;
			
			for(int i = 0; i < stars.Length; i++)
			{
				// Stars with index up to maxStar are shown; here each gets the off sprite, since i
				// is never below zero.
				stars[i].gameObject.SetActive((i <= maxStar));
				stars[i].spriteName = (i < 0) ? "Star" : "Star_Off";

			}
			starsGrid.repositionNow = true;
			// The star-soul target comes from the rarity settings entry keyed -1.
			int max = ServerSettingManager.SharedManager.dict_AllPetRaritySettings[god.rarity][-1].PetGodSpiritNeeded;
			
			fragment.text = string.Format("{0} / {1}", god.starSoul, max);
			fragBar.value = Mathf.Clamp01((float)god.starSoul / (float)max);
		}else{

			GodStarData starData = sgod.starData;
			int star = starData.Id;
			
			lvCur.text = sgod.currentLv.ToString();
			lvMax.text = sgod.maxLv.ToString();
			atk.text = sgod.Attack.ToString();
			hp.text = sgod.FullHP.ToString();
			rhp.text = sgod.RecoveryHP.ToString();

			// At or above the limit, the bar is full and a localized tip replaces the count.
			if(star >= maxStar)
			{
				fragment.text = Localization.Get("pet_starmax_tips");
				fragBar.value = 1;
			}else{
				int max = ServerSettingManager.SharedManager.dict_AllPetRaritySettings[god.rarity][star].PetGodSpiritNeeded;
				
				if(starData.Id == -1)
				{
					max = ServerSettingManager.SharedManager.dict_AllPetRaritySettings[god.rarity][starData.Id].PetGodSpiritNeeded;
				}
				
				fragment.text = string.Format("{0} / {1}", sgod.starSoul, max);
				// Example: 30 soul with 60 needed gives 0.5; Clamp01 caps any overflow at 1.
				fragBar.value = Mathf.Clamp01((float)sgod.starSoul / (float)max);
			}
			
			for(int i = 0; i < stars.Length; i++)
			{
				stars[i].gameObject.SetActive((i <= maxStar));
				// Example: star 2 lights indices 0 to 2 and turns the rest off.
				stars[i].spriteName = (i > star) ? "Star_Off" : "Star";
			}
			starsGrid.repositionNow = true;
		}
	}
}
