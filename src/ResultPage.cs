using System;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

/// <summary>The result page after a battle: win or loss, the stage, the rewards and gains, and the way on.</summary>
public class ResultPage : MonoBehaviour
{
    public UILabel StageNumberLabel;
    public UILabel StageNameLabel;
    public bool IsWin;
    public Dictionary<string, int> NewCompletedMissionIds = new Dictionary<string, int>();
    public List<RewardData> rewards = new List<RewardData>();
    public List<RewardData> pvptowerCardRewards;
    public List<int> pvptowerCardCost;
    public int addEventPoint;
    public string stageID;
    public int addPVPTowerPoint;
    public float AddPVPScoreValue;
    public int AddRankingValue;
    public int AddHonorValue;
    public int AddExpValue;
    public int AddPetExpValue;
    public int AddCoinValue;
    public int AddCoinExtra;
    public JSONNode UserRankUpNode;
    public bool triggerShop;
    public Action OnConfirmed;
    public Action OnRetry;

    public UILabel ResultLabel;
    public UILabel GainLabel;
    public UIGrid RewardGrid;
    public UIButton confirmButton;
    public UIButton retryButton;
    /// <summary>A tower win's card draw (its rewards face down, each draw at its price).</summary>
    public PVPTowerCardController towerCards;

    /// <summary>The buttons are wired as the page is made, so a tap as soon as it shows reaches the handlers the caller sets.</summary>
    void Awake()
    {
        if (confirmButton != null) EventDelegate.Add(confirmButton.onClick, OnConfirmTapped);
        if (retryButton != null) EventDelegate.Add(retryButton.onClick, OnRetryTapped);
    }

    /// <summary>Shows the outcome, the gains and the rewards the battle's caller set, and a tower win's card draw.</summary>
    void Start()
    {
        if (ResultLabel != null) ResultLabel.text = Localization.Get(IsWin ? "battle_win" : "battle_lose");
        if (GainLabel != null)
        {
            var parts = new List<string>();
            if (AddExpValue != 0) parts.Add("exp +" + AddExpValue);
            if (AddCoinValue + AddCoinExtra != 0) parts.Add("coin +" + (AddCoinValue + AddCoinExtra));
            if (AddHonorValue != 0) parts.Add("honor +" + AddHonorValue);
            if (AddPVPScoreValue != 0) parts.Add("score " + (AddPVPScoreValue > 0 ? "+" : "") + AddPVPScoreValue);
            if (addPVPTowerPoint != 0) parts.Add("tower +" + addPVPTowerPoint);
            if (addEventPoint != 0) parts.Add("event +" + addEventPoint);
            GainLabel.text = string.Join("  ", parts.ToArray());
        }
        if (RewardGrid != null)
        {
            for (int i = 0; i < rewards.Count; i++)
            {
                var go = new GameObject("Reward" + i);
                go.transform.parent = RewardGrid.transform;
                go.AddComponent<UILabel>().text = rewards[i].RewardType + " " + rewards[i].AssetId + " x" + rewards[i].Value;
            }
            RewardGrid.Reposition();
        }
        if (retryButton != null) retryButton.gameObject.SetActive(OnRetry != null);
        bool cards = pvptowerCardRewards != null && pvptowerCardRewards.Count > 0;
        if (towerCards != null) towerCards.gameObject.SetActive(cards);
        if (cards) towerCards.Setup(pvptowerCardRewards, pvptowerCardCost);
    }

    public void OnConfirmTapped() { if (OnConfirmed != null) OnConfirmed(); }
    public void OnRetryTapped() { if (OnRetry != null) OnRetry(); }
}
