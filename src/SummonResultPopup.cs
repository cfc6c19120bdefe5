using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;

/// <summary>The summary popup after a draw: the rewards of the draw's answer and what it cost.</summary>
public class SummonResultPopup : PopupPageContainer
{
    public UILabel costLabel;
    public GachaBoxPopup rewardList;

    public List<RewardData> Rewards { get; private set; }

    public void SetupSummonResult(JSONNode node)
    {
        Rewards = new List<RewardData>();
        foreach (JSONNode r in node["rewards"].AsArray) Rewards.Add(new RewardData(r));
        JSONNode cost = node["cost"][0];
        costLabel.text = cost == null || cost["value"].AsInt == 0 ? Localization.Get("free") : "x" + cost["value"].AsInt;
    }
}
