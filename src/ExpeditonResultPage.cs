using System;
using System.Collections.Generic;
using System.Text;
using SimpleJSON;
using UnityEngine;

/// <summary>
/// The claimed expedition's result: the battle, the experience and coins won in all, the other
/// rewards, and the rank up when the experience brought one (UserRankUpNode, the server's
/// "user_add_exp": {"level", ...}). Its confirm button runs OnConfirmed.
/// </summary>
public class ExpeditonResultPage : MonoBehaviour
{
	public UILabel StageNumberLabel;
	public UILabel StageNameLabel;
	public UILabel ExpLabel;
	public UILabel CoinLabel;
	public UILabel RewardLabel;
	public UILabel RankUpLabel;
	public GameObject ConfirmButton;

	public List<RewardData> rewards = new List<RewardData>();
	public int oldLevel;
	public int oldAP;
	public int oldCurrentAP;
	public int oldFD;
	public int AddExpValue;
	public int AddCoinValue;
	public JSONNode UserRankUpNode;
	public Action OnConfirmed;

	void Start()
	{
		ExpLabel.text = "+" + AddExpValue;
		CoinLabel.text = "+" + AddCoinValue;
		StringBuilder text = new StringBuilder();
		foreach (RewardData r in rewards) text.AppendLine(r.RewardType + " " + r.AssetId + " x" + r.Value);
		RewardLabel.text = text.ToString();
		int newLevel = UserRankUpNode != null && UserRankUpNode["level"] != null ? UserRankUpNode["level"].AsInt : oldLevel;
		RankUpLabel.gameObject.SetActive(newLevel > oldLevel);
		RankUpLabel.text = oldLevel + " > " + newLevel;
		UIEventListener.Get(ConfirmButton).onClick = g => OnConfirm();
	}

	public void OnConfirm()
	{
		if (OnConfirmed != null) OnConfirmed();
	}
}
