/*
 * Lazily created singleton that keeps one status per event id. The map is filled in bulk by
 * SetOnlineDuration and updated for a single event when a claim result arrives in
 * OnGetCliamReward. ClaimOnlineReward only sends the request through the chat socket. The reward
 * popup, the player's gem, AP and coin totals and the stored step all change only when the result
 * callback runs, and that callback then refreshes the top bar and the main page's reward buttons.
 */
using System.Collections.Generic;
using System.Linq;

public class OnlineRewardManager
{
	private static OnlineRewardManager _instance;

	private Dictionary<string, OnlineEventStatus> eventStatusMap = new Dictionary<string, OnlineEventStatus>();

	public static OnlineRewardManager instance
	{
		get
		{
			if (OnlineRewardManager._instance == null)
			{
				OnlineRewardManager._instance = new OnlineRewardManager();
			}
			return OnlineRewardManager._instance;
		}
	}

	public void ClaimOnlineReward(string eventId, int step)
	{
		ChatSocket.Instance.ClaimOnlineBonus(eventId, step);
	}

	public void OnGetCliamReward(string eventId, int step, RewardData[] rewardList)
	{
		Utility.ShowRewardListPopup(rewardList, false, RewardType.NONE, 0, string.Empty);
		foreach (RewardData reward in rewardList)
		{
			if (reward.RewardType == RewardType.Gem)
			{
				MainGameController.RunningGame.playerInfo.GemsAmount += reward.Value;
			}
			if (reward.RewardType == RewardType.AP)
			{
				MainGameController.RunningGame.playerInfo.APAmount += reward.Value;
			}
			if (reward.RewardType == RewardType.Coin)
			{
				MainGameController.RunningGame.playerInfo.CoinsAmount += reward.Value;
			}
		}
		this.eventStatusMap[eventId] = new OnlineEventStatus(eventId, step);
		NavBar.shardedNavBar.navTopBar.Refresh();
		MainPageController.instance.UpdateOnlineRewardBtns();
	}

	public void SetOnlineDuration(OnlineEventStatus[] eventStatus)
	{
		// Replaces the whole map; ToDictionary throws if two statuses share an event id.
		this.eventStatusMap = eventStatus.ToDictionary((OnlineEventStatus x) => x.eventId);
		MainPageController.instance.UpdateOnlineRewardBtns();
	}

	public OnlineEventStatus GetEventStatus(string eventId)
	{
		// Unknown ids get a fresh status built from the id alone, which is not stored in the map.
		OnlineEventStatus result = new OnlineEventStatus(eventId);
		if (this.eventStatusMap.ContainsKey(eventId))
		{
			return this.eventStatusMap[eventId];
		}
		return result;
	}
}
