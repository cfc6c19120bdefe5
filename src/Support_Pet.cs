/*
 * UI widgets for the pet restrictions of a stage. PetRestrictionDescription pairs an icon with a
 * text label and passes each restriction to PetRestrictionIcon. The icon maps the restriction type
 * to a clan or color sprite plus a buff, debuff or block marker. PetRestrictionLabel formats
 * numeric stat and cooldown modifiers and shows one of its two labels at a time.
 */
using UnityEngine;

public class PetRestrictionDescription : MonoBehaviour
{
	public PetRestrictionIcon icon;
	public UILabel label;

	void Start()
	{
	}

	void Update()
	{
	}

	public void setRestriction(GameEngine_Battle.PetRestriction restriction)
	{
		icon.setRestriction(restriction);
		label.text = restriction.ToString();
	}

	public void setTeamRestriction(string petId)
	{
		icon.setTeamRestriction();

		GameEngine_Pet.CharacterConfigData petInfo = GameEngine_Pet.PetConfigDataHelper.toPetConfig(petId);
		// The {0} placeholder in the localized template is replaced with the required pet's name.
		label.text = Localization.Get("forceUsePet").Replace("{0}", petInfo.Name);
	}
}

public class PetRestrictionIcon : MonoBehaviour
{
	public UISprite typeIcon;
	public UISprite extraIcon;

	public void setRestriction(GameEngine_Battle.PetRestriction restriction)
	{
		gameObject.SetActive(true);

		// Clan kinds read restriction.value as a clan id, while color kinds cast it to BlockType.
		// A positive param counts as a debuff; zero or negative counts as a buff.
		switch (GameEngine_Battle.PetRestrictionHelper.getRestrictionType(restriction))
		{
			case GameEngine_Battle.PetRestrictionType.ClanStatModify:
			case GameEngine_Battle.PetRestrictionType.ClanCDModify:
				typeIcon.spriteName = Utility.getClanSpriteRoundedName(restriction.value);
				extraIcon.spriteName = restriction.param > 0 ? "StageList_Debuff" : "StageList_Buff";
				break;
			case GameEngine_Battle.PetRestrictionType.ColorStatModify:
			case GameEngine_Battle.PetRestrictionType.ColorCDMOdify:
				typeIcon.spriteName = Utility.getPropertySpriteName((BlockType) restriction.value);
				extraIcon.spriteName = restriction.param > 0 ? "StageList_Debuff" : "StageList_Buff";
				break;
			case GameEngine_Battle.PetRestrictionType.ClanDisable:
				typeIcon.spriteName = Utility.getClanSpriteRoundedName(restriction.value);
				extraIcon.spriteName = "StageList_Block";
				break;
			case GameEngine_Battle.PetRestrictionType.ColorDisable:
				typeIcon.spriteName = Utility.getPropertySpriteName((BlockType) restriction.value);
				extraIcon.spriteName = "StageList_Block";
				break;
			default:
				// Any other restriction type hides the icon and blanks both sprites.
				gameObject.SetActive(false);
				extraIcon.spriteName = string.Empty;
				typeIcon.spriteName = string.Empty;
				break;
		}
	}

	public void disableTween()
	{
		typeIcon.GetComponent<TweenAlpha>().enabled = false;
		extraIcon.GetComponent<TweenAlpha>().enabled = false;
	}

	public void setTeamRestriction()
	{
		typeIcon.spriteName = "StageList_LimitedPetID";
		extraIcon.spriteName = "StageList_LimitedPetID";
	}
}


public class PetRestrictionLabel : MonoBehaviour
{
	public UILabel textLabelWithDebuff;
	public UILabel fullTextLable;

	void Awake()
	{
	}

	void Start()
	{
	}

	public void setStatModify(int value)
	{
		textLabelWithDebuff.gameObject.SetActive(true);
		fullTextLable.gameObject.SetActive(false);

		// A positive value shows in red as a reduction, so 15 becomes "-15%". Any other value
		// shows in green with a plus sign.
		if (value > 0)
		{
			textLabelWithDebuff.color = Color.red;
			textLabelWithDebuff.text = string.Format("-{0}%", value);
		}
		else
		{
			textLabelWithDebuff.color = Color.green;
			textLabelWithDebuff.text = string.Format("+{0}%", value);
		}
	}

	public void setCDModify(int value)
	{
		textLabelWithDebuff.gameObject.SetActive(false);
		fullTextLable.gameObject.SetActive(true);

		// Here a positive value means a longer cooldown, so 2 becomes "CD +2" in red.
		if (value > 0)
		{
			fullTextLable.color = Color.red;
			fullTextLable.text = string.Format("{0} +{1}", "CD", value);
		}
		else
		{
			fullTextLable.color = Color.green;
			fullTextLable.text = string.Format("{0} -{1}", "CD", value);
		}
	}
}
