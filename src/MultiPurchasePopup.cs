using System;
using UnityEngine;

/// <summary>
/// The amount dialog of a purchase: the reward, the amount chosen (1 up to the most the purchase
/// may take) and the sum to pay, red while the player holds less. Confirm closes it and hands the
/// amount on.
/// </summary>
public class MultiPurchasePopup : PopupPageContainer
{
	public UILabel nameLabel;
	public UILabel amountLabel;
	public UILabel sumLabel;
	public GameObject plusButton;
	public GameObject minusButton;
	public GameObject confirmButton;

	public RewardType costType;
	public int price;
	public RewardData reward;
	public int maxAmount;
	public int amount = 1;

	Action<int> onConfirm;

	public void Setup(RewardType costType, int price, RewardData reward, int maxAmount, int amount, Action<int> onConfirm, Action onClose)
	{
		this.costType = costType;
		this.price = price;
		this.reward = reward;
		this.maxAmount = Math.Max(1, maxAmount);
		this.amount = Mathf.Clamp(amount, 1, this.maxAmount);
		this.onConfirm = onConfirm;
		if (onClose != null) onCloseDelegate = () => onClose();
		nameLabel.text = Converter.GetAssetName(reward.RewardType, reward.AssetId) + " x" + reward.Value;
		UIEventListener.Get(plusButton).onClick = (go) => ChangeAmount(1);
		UIEventListener.Get(minusButton).onClick = (go) => ChangeAmount(-1);
		UIEventListener.Get(confirmButton).onClick = (go) => Confirm();
		RefreshSum();
	}

	public void ChangeAmount(int delta)
	{
		amount = Mathf.Clamp(amount + delta, 1, maxAmount);
		RefreshSum();
	}

	/// <summary>Shows the amount and the sum, the sum red while the player holds less than it.</summary>
	public void RefreshSum()
	{
		int sum = price * amount;
		amountLabel.text = amount + "/" + maxAmount;
		sumLabel.text = Converter.ColorString(sum.ToString(), Utility.PlayerCurrency(costType) >= sum ? EColor.WHITE : EColor.LIGHT_RED);
	}

	public void Confirm()
	{
		int chosen = amount;
		Action<int> confirmed = onConfirm;
		OnClose();
		if (confirmed != null) confirmed(chosen);
	}
}
