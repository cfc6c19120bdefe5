using System;
using System.Collections;
using System.Linq;
using SimpleJSON;
using UnityEngine;

/// <summary>
/// An exchange row: what it costs (held/needed), what it gives, how often it was made, and the
/// exchange button (enabled while it can be made and the items are there). A tap asks the server
/// to exchange, then hands the answer, the rewards and whether it worked to ClaimLevelRewardCallback.
/// </summary>
public class ExchangeItemElement : MonoBehaviour
{
	public enum StatusType
	{
		Normal = 0,
		Claimed = 1
	}

	public UILabel m_Cost;
	public UILabel m_Count;
	public UIGrid m_RewardGrid;
	public UIButtonModule m_BtnModule;
	public Action<JSONNode, RewardData[], bool> ClaimLevelRewardCallback;
	public ExchangeItemData data;

	public void SetupQuestCell(ExchangeItemData itemData)
	{
		data = itemData;
		RewardIconController.FillGrid(m_RewardGrid, data.RewardList);
		EventDelegate.Set(m_BtnModule.Btn.onClick, OnClick_Exchange);
		MinorUpdateCell();
	}

	/// <summary>Refreshes the counts and the button (after any exchange changed what the player holds).</summary>
	public void MinorUpdateCell()
	{
		if (data == null) return;
		m_Cost.text = string.Join(" ", data.CostList.Select(c => data.Owned(c) + "/" + c.Value).ToArray());
		m_Count.text = data.Limit > 0 ? data.BoughtCount + "/" + data.Limit : data.BoughtCount.ToString();
		m_BtnModule.Btn.isEnabled = data.CanBuy() && !data.IsClaimed() && data.IsEnoughExchangeItems();
	}

	public void OnClick_Exchange()
	{
		Utility.showLoadingIndicator(false, 0.5f);
		Hashtable param = new Hashtable { { "event_id", data.Owner.ExchangeSettings.EventId }, { "setting_id", data.SettingId } };
		APIRequest.APICall(APIPath.ExchangeItem, NetworkHandler.HTTP_METHOD_POST, param,
			(json) =>
			{
				data.Owner.SetRecord(json["user_record"]);
				data.Owner.SetOwned(json["owned"]);
				RewardData[] rewards = json["reward_list"].AsArray.Childs.Select(x => new RewardData(x)).ToArray();
				if (ClaimLevelRewardCallback != null) ClaimLevelRewardCallback(json, rewards, true);
			},
			() => Utility.hideHalfLoadingIndicator());
	}
}
