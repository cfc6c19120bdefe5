/*
 * Shows a pet's glyph set skill and summed glyph effects for either PVE or PVP mode. Setup stores
 * the pet data, loads its glyph setting and caches both effect text lists. SetSkillInfo and
 * SetGlyphEffect then render from the current mode. SwitchGlyphType flips the mode and re-renders,
 * so Setup must run before it or ShowSkillPopup, which read the stored data.
 */
using UnityEngine;
using System.Collections.Generic;

public class PetDetailGlyphEffect : MonoBehaviour 
{

	public enum GlyphTypeMode { PVE = 0, PVP = 1, }

	public UILabel noneLabel;

	public UILabel skillNameLabel;

	public UILabel skillLevelLabel;

	public UIButton skillPageButton;

	public UILabel glyphEffectLabel;

	public UIScrollBar glyphEffectScrollBar;

	public UILabel typeLabel;

	public UIButton swapButton;

	private GameEngine_Pet.PetSerializedData_v2 petData;

	private PetGlyphSetting petGlyphSetting;
	
	private List<string> pveEffectText;

	private List<string> pvpEffectText;
	
	private string effectText;

	/// <summary>
	/// Outside battle, Setup does not reset this, so a later Setup after switching still renders
	/// PVP.
	/// </summary>
	private GlyphTypeMode mode = GlyphTypeMode.PVE;

	public void activeSwapBtn(bool active)
	{
		if(swapButton != null)
		{
			swapButton.gameObject.SetActive(active);
		}
	}

	public void Setup(GameEngine_Pet.PetSerializedData_v2 petData , bool inBattle = false)
	{
		this.petData = petData;
		petGlyphSetting = InfoManagerOf<PetGlyphSetting>.instance.Get(petData.pet_id);
		
		// The second argument selects the PVP list when true; both lists are cached so switching
		// modes only rebuilds the text.
		pveEffectText = GlyphHelper.ListOfEffectSumDesc(petData, false, false);
		pvpEffectText = GlyphHelper.ListOfEffectSumDesc(petData, true, false);
		
		// In battle only PVE is shown and the skill page button is hidden; the swap button is left
		// untouched here.
		if(inBattle)
		{
			mode = GlyphTypeMode.PVE;
			SetSkillInfo();
			SetGlyphEffect();
			if(skillPageButton != null)
			{
				skillPageButton.gameObject.SetActive(false);
			}
		}
		else
		{
			activeSwapBtn(true);
			SetSkillInfo();
			SetGlyphEffect();
		}
	}
	
	public void ShowSkillPopup()
	{
		GameObject pop = CommonMethod.ShowPopUpPage(Resources.Load("Prefabs/Glyph/GlyphSetSkillPopup") as GameObject);
		GlyphSetBonusPopup popup = pop.GetComponent<GlyphSetBonusPopup>();
		if(popup != null)
		{
			// Tells the popup whether PVP mode is current, so it shows that mode's set skills.
			popup.Setup(petData , mode == GlyphTypeMode.PVP);
		}
	}

	public void SwitchGlyphType()
	{
		if(mode == GlyphTypeMode.PVE)
		{
			mode = GlyphTypeMode.PVP;
		}
		else
		{	
			mode = GlyphTypeMode.PVE;
		}
		SetSkillInfo();
		SetGlyphEffect();
	}
	
	void SetGlyphEffect()
	{
		if(mode == GlyphTypeMode.PVE)
		{
			effectText = string.Empty;
			
			// Each entry gets a "-" prefix and entries are joined by newlines, e.g. ["A","B"]
			// gives "-A\n-B"; an empty list clears the label and shows noneLabel instead.
			if(pveEffectText.Count > 0)
			{
				noneLabel.gameObject.SetActive(false);
				effectText += "-" + pveEffectText[0];
				for(int i = 1 ; i < pveEffectText.Count ; i ++)
				{
					effectText = effectText + "\n" + "-" + pveEffectText[i];
				}
				glyphEffectLabel.text = effectText;
				// Scrolls back to the start, because the new text replaces whatever was scrolled
				// before.
				glyphEffectScrollBar.value = 0;
			}
			else
			{
				glyphEffectLabel.text = string.Empty;
				noneLabel.gameObject.SetActive(true);
			}
		}
		else if(mode == GlyphTypeMode.PVP)
		{
			effectText = string.Empty;
			
			if(pvpEffectText.Count > 0)
			{
				noneLabel.gameObject.SetActive(false);
				effectText += "-" + pvpEffectText[0];
				for(int i = 1 ; i < pvpEffectText.Count ; i ++)
				{
					effectText = effectText + "\n" + "-" + pvpEffectText[i];
				}
				glyphEffectLabel.text = effectText;
				glyphEffectScrollBar.value = 0;
			}
			else
			{
				glyphEffectLabel.text = string.Empty;
				noneLabel.gameObject.SetActive(true);
			}
		}
	}
	
	void SetSkillInfo()
	{
		if(mode == GlyphTypeMode.PVE)
		{
			if(typeLabel != null)
			{
				// The label names the other mode: the "pvp" text in PVE mode and the PVE tab text
				// in PVP mode.
				typeLabel.text = Localization.Get("pvp");
			}
			// The set level is a 1-based index into the skill array: level 2 reads pve_skills[1].
			// Level 0, or a level above the array length, shows dashes.
			if(petData.pve_glyph_set_lv > 0 && petGlyphSetting.pve_skills.Length >= petData.pve_glyph_set_lv)
			{
				// A null result from the skill file also falls back to dashes below.
				SimpleJSON.JSONNode json = GameEngine_Pet.PetSerializedData_v2.SkillFromFile(petGlyphSetting.pve_skills[petData.pve_glyph_set_lv - 1] , 0);
				if(json != null)
				{
					GameEngine_Pet.Skill.SkillInfo_v2 skill = new GameEngine_Pet.Skill.SkillInfo_v2(json);
					skillNameLabel.text = skill.Name;
					skillLevelLabel.text = Localization.Format("GlyphEffect_Lv" , petData.pve_glyph_set_lv);
				}
				else
				{
					skillNameLabel.text = "－－－－－";
					skillLevelLabel.text = "－－";
				}
			}
			else
			{
				skillNameLabel.text = "－－－－－";
				skillLevelLabel.text = "－－";
			}
			if(skillPageButton != null)
			{
				// The skill page button is shown only when this mode has at least one set skill.
				skillPageButton.gameObject.SetActive((petGlyphSetting.pve_skills.Length == 0) ? false : true);
			}
		}
		else if(mode == GlyphTypeMode.PVP)
		{
			if(typeLabel != null)
			{
				typeLabel.text = Localization.Get("Glyph_PVE_Tab");
			}
			if(petData.pvp_glyph_set_lv > 0 && petGlyphSetting.pvp_skills.Length >= petData.pvp_glyph_set_lv)
			{
				SimpleJSON.JSONNode json = GameEngine_Pet.PetSerializedData_v2.SkillFromFile(petGlyphSetting.pvp_skills[petData.pvp_glyph_set_lv - 1] , 0);
				if(json != null)
				{
					GameEngine_Pet.Skill.SkillInfo_v2 skill = new GameEngine_Pet.Skill.SkillInfo_v2(json);
					skillNameLabel.text = skill.Name;
					skillLevelLabel.text = Localization.Format("GlyphEffect_Lv" , petData.pvp_glyph_set_lv);
				}
				else
				{
					skillNameLabel.text = "－－－－－";
					skillLevelLabel.text = "－－";
				}
			}
			else
			{
				skillNameLabel.text = "－－－－－";
				skillLevelLabel.text = "－－";
			}
			if(skillPageButton != null)
			{
				skillPageButton.gameObject.SetActive((petGlyphSetting.pvp_skills.Length == 0) ? false : true);
			}
		}
	}
}
