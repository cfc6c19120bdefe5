/*
 * Popup showing the manager's season reward list in a pooled scroll; Start creates the pool and
 * fills it, and OnCellUpdate draws each reward row.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class DeathMatchRewardPage : PopupPageContainer
{
    public UIScrollModule rewardScroll;

    /// <summary>
    /// Each data item must be a DataSeasonReward.
    /// </summary>
    private void OnCellUpdate(GameObject go, object data)
    {
        var rewardEle = go.GetComponent<PvPSeasonRewardEle>();
        rewardEle.SetupCellData((DataSeasonReward)data, true);
    }

    protected override void Start()
    {
        base.Start();
        StartCoroutine(rewardScroll.initPool(6, OnCellUpdate, 1, 2));
        SetRewardPageDetail();
    }

    public void SetRewardPageDetail()
    {
        var playerList = new List<object>();
        playerList = DeathMatchManager.instance.seasonRewardList.Cast<object>().ToList();

        rewardScroll.SetDataList(playerList);
    }
}
