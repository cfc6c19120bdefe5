using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The draw result screen: one SummonResultIcon a reward (named "Result" + index) in its grid;
/// "SummonResultClose" ends it: it runs the finish callback and goes away, and the page under it
/// gets its nav bar back. isTicket marks a draw made from the item backpack with a ticket.
/// </summary>
public class SummonResultController : MonoBehaviour
{
    public UIGrid resultGrid;
    public GameObject resultIconPrefab;
    public GameObject closeButton;
    public bool isTicket;

    Action onFinish;
    readonly List<SummonResultIcon> icons = new List<SummonResultIcon>();

    public int MachineID { get; private set; }
    public List<SummonResultIcon> Icons { get { return icons; } }

    public void SetResultDetail(int machineId, List<RewardData> rewards, Action finished)
    {
        MachineID = machineId;
        onFinish = finished;
        gameObject.name = "SummonResult";
        foreach (RewardData r in rewards)
        {
            GameObject go = resultIconPrefab != null ? (GameObject)Instantiate(resultIconPrefab) : new GameObject();
            go.name = "Result" + icons.Count;
            go.transform.parent = resultGrid != null ? resultGrid.transform : transform;
            go.transform.localScale = Vector3.one;
            SummonResultIcon icon = go.GetComponent<SummonResultIcon>();
            icon.SetResultData(r);
            icons.Add(icon);
        }
        if (resultGrid != null) resultGrid.Reposition();
        if (closeButton == null) { closeButton = new GameObject(); closeButton.transform.parent = transform; }
        closeButton.name = "SummonResultClose";
        UIEventListener.Get(closeButton).onClick = (g) => Finish();
    }

    public void Finish()
    {
        Action done = onFinish;
        onFinish = null;
        Destroy(gameObject);
        if (MainSceneController.Instance != null) MainSceneController.Instance.blockBackButton = false;
        // the page under the result gets its bars back in its normal mode (the draw set it full screen)
        PagesManager pm = MainGameController.RunningGame.pageManager;
        if (pm != null && pm._currentDisplayConetentLayer != null && NavBar.shardedNavBar != null)
        {
            pm._currentDisplayConetentLayer.startupUIMode = NavBar.NavBarMode._0Normal;
            NavBar.shardedNavBar.SetUIMode(NavBar.NavBarMode._0Normal, false);
            NavBar.shardedNavBar.navTitleBar.Visible(true, false);
        }
        if (done != null) done();
    }
}
