using System.Collections;
using UnityEngine;

/// <summary>
/// A card of the tower's card draw: face down it hides a reward; a tap draws it (the controller's
/// next price, paid in gems, the server picks the reward), flips it face up and lets the controller
/// shuffle what the others hide.
/// </summary>
public class CardReward : MonoBehaviour
{
	public delegate void UpdateCardControllerDelegate(CardReward card, RewardData reward);
	public delegate void ShuffleRewardDelegate();
	public delegate void CardAnimationDelegate();

	public UpdateCardControllerDelegate updateCardController;
	public ShuffleRewardDelegate shuffleReward;
	public CardAnimationDelegate cardAnimationEnd;

	public RewardIconController rewardIcon;
	public GameObject cardBack;
	public float flipTime = 0.3f;

	public bool choosed;
	public bool inAnimation;
	public bool faceUp;
	public int cardIndex;
	public RewardData reward;

	PVPTowerCardController controller;
	bool drawing;

	public void SetupData(int index, RewardData reward, PVPTowerCardController controller)
	{
		cardIndex = index;
		name = "Card" + index;
		this.controller = controller;
		RefreshReward(reward);
		ShowFace(false);
	}

	public void RefreshReward(RewardData reward)
	{
		this.reward = reward;
		rewardIcon.SetupRewardData(reward);
	}

	/// <summary>Turns the card face up (open) or down, over flipTime; cardAnimationEnd runs after.</summary>
	public void RotateCard(bool open)
	{
		StartCoroutine(Flip(open));
	}

	IEnumerator Flip(bool open)
	{
		inAnimation = true;
		yield return new WaitForSeconds(flipTime);
		ShowFace(open);
		inAnimation = false;
		if (cardAnimationEnd != null) cardAnimationEnd();
	}

	void ShowFace(bool up)
	{
		faceUp = up;
		cardBack.SetActive(!up);
		rewardIcon.gameObject.SetActive(up);
	}

	public void OnClick()
	{
		if (choosed || inAnimation || drawing || controller == null) return;
		int cost = controller.GetOpenCost();
		PlayerData player = MainGameController.RunningGame.playerInfo;
		if (cost > 0 && !player.HasEnoughAsset(RewardType.Gem, string.Empty, cost))
		{
			Utility.ShowGemNotEnoughDialog();
			return;
		}
		drawing = true;
		PVPTowerManager.instance.DrawCardReward(cost, controller.openCount + 1, drawn =>
		{
			// the answer's "gems" (applied by APIRequester) already took the price
			drawing = false;
			choosed = true;
			RefreshReward(drawn);
			RotateCard(true);
			if (updateCardController != null) updateCardController(this, drawn);
		}, () => drawing = false, (count, drew) =>
		{
			drawing = false;
			controller.RefreshNotSyncData(count, drew);
		});
	}
}
