/*
 * Card-flip reward picker. Setup spawns one card per reward and wires the cards' callbacks back to
 * this controller. Each time a card is chosen, its reward is removed and the rest are reshuffled
 * across the remaining cards. The labels show the next pick number and its cost from costList.
 * inAnimation blocks preview flips until every card reports that its animation has finished.
 */
using System.Collections.Generic;
using UnityEngine;

public class PVPTowerCardController : MonoBehaviour
{
	public UILabel cardCountLabel;

	public UILabel costLabel;

	public UIGrid cardGrid;

	public GameObject confirmButton;

	public CardReward cardPrefab;

	public int openCount;

	private bool inAnimation;

	private int maxCount;

	private List<RewardData> rewardList = new List<RewardData>();

	private List<CardReward> cardList = new List<CardReward>();

	private List<int> costList = new List<int>();

	private bool isOpen = true;

	/// <summary>
	/// The lists are kept by reference, and costList needs one entry per possible pick, since
	/// UpdateLabel indexes it by openCount.
	/// </summary>
	public void Setup(List<RewardData> rewardList, List<int> costList)
	{
		this.rewardList = rewardList;
		this.costList = costList;
		this.maxCount = rewardList.Count;
		for (int i = 0; i < rewardList.Count; i++)
		{
			CardReward cardReward = UnityEngine.Object.Instantiate(this.cardPrefab) as CardReward;
			cardReward.transform.parent = this.cardGrid.transform;
			cardReward.transform.localPosition = new Vector3(0f, 0f, -10f);
			cardReward.transform.localScale = Vector3.one;
			cardReward.updateCardController = new CardReward.UpdateCardControllerDelegate(this.CardChoosed);
			cardReward.shuffleReward = new CardReward.ShuffleRewardDelegate(this.ShuffleReward);
			cardReward.cardAnimationEnd = new CardReward.CardAnimationDelegate(this.ShuffleAnimationEnd);
			cardReward.SetupData(i, rewardList[i], this);
			this.cardList.Add(cardReward);
		}
		this.cardGrid.Reposition();
		this.UpdateLabel();
	}

	public void CardPreView()
	{
		if (this.inAnimation)
		{
			return;
		}
		this.inAnimation = true;
		for (int i = 0; i < this.cardList.Count; i++)
		{
			if (!this.cardList[i].choosed)
			{
				this.cardList[i].RotateCard(this.isOpen);
			}
		}
		this.isOpen = !this.isOpen;
	}

	private void CardChoosed(CardReward card, RewardData reward)
	{
		this.openCount++;
		this.UpdateLabel();
		// Only the first reward equal in type, asset id and value is removed, so duplicates drop
		// one at a time.
		this.cardList.Remove(card);
		RewardData rewardData = reward;
		for (int i = 0; i < this.rewardList.Count; i++)
		{
			RewardData rewardData2 = this.rewardList[i];
			if (rewardData2.RewardType == reward.RewardType && rewardData2.AssetId == reward.AssetId && rewardData2.Value == reward.Value)
			{
				rewardData = rewardData2;
				break;
			}
		}
		this.rewardList.Remove(rewardData);
		this.ShuffleReward();
		if (!this.confirmButton.activeSelf)
		{
			this.confirmButton.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Fisher–Yates swap over the first cardList.Count slots; Random.Range on ints excludes its
	/// upper bound, and rewardList must hold at least as many entries as there are cards.
	/// </summary>
	public void ShuffleReward()
	{
		for (int i = 0; i < this.cardList.Count; i++)
		{
			RewardData value = this.rewardList[i];
			int index = UnityEngine.Random.Range(i, this.rewardList.Count);
			this.rewardList[i] = this.rewardList[index];
			this.rewardList[index] = value;
			this.cardList[i].RefreshReward(this.rewardList[i]);
		}
	}

	private void ShuffleAnimationEnd()
	{
		this.inAnimation = false;
		for (int i = 0; i < this.cardList.Count; i++)
		{
			// Stays true while any card still reports an animation.
			this.inAnimation |= this.cardList[i].inAnimation;
		}
	}

	private void UpdateLabel()
	{
		if (this.openCount >= this.maxCount)
		{
			this.cardCountLabel.gameObject.SetActive(false);
			this.costLabel.gameObject.SetActive(false);
		}
		else
		{
			this.cardCountLabel.text = Localization.Format("CardReward_Cost", this.openCount + 1);
			// A cost of zero or less shows the free text instead of a number.
			this.costLabel.text = ((this.costList[this.openCount] <= 0) ? Localization.Get("CardReward_Free") : this.costList[this.openCount].ToString());
		}
	}

	public int GetOpenCost()
	{
		return this.costList[this.openCount];
	}

	/// <summary>
	/// Labels are not refreshed here, so the shown pick number and cost keep the previous count.
	/// </summary>
	public void RefreshNotSyncData(int newCount, List<RewardData> newRewardList)
	{
		this.openCount = newCount;
		this.rewardList = newRewardList;
		this.ShuffleReward();
	}
}
