using UnityEngine;

/// <summary>An exchange button: its caption, and the icon and amount of what an exchange costs.</summary>
public class BtnExchange : UIButtonModule
{
	public UISprite CostIcon;
	public UILabel CostLabel;
	RewardType iconType = RewardType.NONE;
	int exchangeCost;

	public RewardType IconType
	{
		get { return iconType; }
		set
		{
			iconType = value;
			if (CostIcon != null) CostIcon.spriteName = "Icon_" + value;
		}
	}

	public int ExchangeCost
	{
		get { return exchangeCost; }
		set
		{
			exchangeCost = value;
			if (CostLabel != null) CostLabel.text = value.ToString();
		}
	}
}
