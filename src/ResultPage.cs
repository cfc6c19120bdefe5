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

    public void OnConfirmTapped() { if (OnConfirmed != null) OnConfirmed(); }
    public void OnRetryTapped() { if (OnRetry != null) OnRetry(); }
}
