using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;

/// <summary>
/// The "you got" popup of a box, a claim or a package: one reward icon each (named "Reward" + index)
/// in its grid. SetRewards answers the kind of the first reward (NONE for none).
/// </summary>
public class GachaBoxPopup : PopupPageContainer
{
    public UIGrid rewardGrid;
    public GameObject rewardIconPrefab;

    readonly List<RewardData> rewards = new List<RewardData>();
    public List<RewardData> Rewards { get { return rewards; } }

    public void InitPage()
    {
        rewards.Clear();
        if (rewardGrid != null) Utility.DestroyChildren(rewardGrid.transform);
        if (TitleLabel != null) TitleLabel.text = Localization.Get("popup_reward_title");
    }

    /// <summary>Shows the rewards of response[key].</summary>
    public RewardType SetRewards(JSONNode response, string key, bool sound = true)
    {
        List<RewardData> list = new List<RewardData>();
        foreach (JSONNode r in response[key].AsArray) list.Add(new RewardData(r));
        return SetRewards(list, sound);
    }

    public RewardType SetRewards(List<RewardData> list, bool sound = true)
    {
        foreach (RewardData r in list)
        {
            GameObject go = rewardIconPrefab != null ? (GameObject)Instantiate(rewardIconPrefab) : new GameObject();
            go.name = "Reward" + rewards.Count;
            go.transform.parent = rewardGrid != null ? rewardGrid.transform : transform;
            go.transform.localScale = Vector3.one;
            go.GetComponent<RewardIconController>().SetupRewardData(r);
            rewards.Add(r);
        }
        if (rewardGrid != null) rewardGrid.Reposition();
        return rewards.Count > 0 ? rewards[0].RewardType : RewardType.NONE;
    }
}
