/*
 * Shows a banner for a timed event. Once per whole second it rewrites the timer label, based on
 * server time, as a countdown to the start, a countdown to the end, or an ended message. Presses
 * and releases go to optional callbacks. MoveOut slides and fades the banner away with its
 * collider off. A click opens the page for data.system, first showing the blocker tip and
 * returning when that system is in the blocked-guide dictionary.
 */
using System;
using System.Collections;
using Newtonsoft.Json;
using UnityEngine;

public class EventMarquee : MonoBehaviour
{
    public BattleBannerSetting data;
    public ImageFromFile loader;
    public UITexture image;
    public UILabel timer;
    public BoxCollider box;
    public Action onPress;
    public Action onRelease;
    /// <summary>
    /// Last whole second seen by Update, used to throttle label refreshes.
    /// </summary>
    private int time;

    void Update()
    {
        // Truncation makes the refresh happen about once per second: times 3.2 and 3.9 both give
        // 3, so only the first of those frames updates.
        var curTime = (int)Time.time;
        if (curTime != time)
        {
            time = curTime;
            UpdateTimer();
        }
    }

    public void UpdateTimer()
    {
        // Nothing is written until data is assigned.
        if (data != null)
        {
            var curTime = (long)GameTime.ServerUnixForCountDown;
            // Before the start, a countdown to the start is shown; after the end, the ended text
            // is shown. Otherwise, including the exact start and end seconds, a countdown to the
            // end is shown, each time value wrapped in a colour tag closed by [-].
            if(curTime < data.event_start_time)
            {
                timer.text = string.Format("{0}[04FE00]{1}[-]", Localization.Get("battleBeforeStartTime"), Utility.TimeString(data.event_start_time, curTime));
            }
            else if (curTime > data.event_end_time)
            {
                timer.text = Localization.Get("battleEnd");
            }
            else
            {
                timer.text = string.Format("{0}[FF3C3C]{1}[-]", Localization.Get("battleBeforeEndTime"), Utility.TimeString(data.event_end_time, curTime));
            }
        }
    }

    public void OnPress()
    {
        // The null checks make both callbacks optional.
        if (onPress != null)
            onPress();
    }

    public void OnRelease()
    {
        if (onRelease != null)
            onRelease();
    }

    public void MoveOut()
    {
        // The collider is disabled so the banner takes no clicks while it leaves.
        image.depth = 11;
        box.enabled = false;
        StartCoroutine(cOut());
    }

    IEnumerator cOut()
    {
        var from = Vector3.zero;
        var dist = Vector3.right * 300;
        // Position moves from the origin toward 300 units right by t. Alpha is 1.2 minus t,
        // clamped, so it stays opaque until t passes 0.2; for example, t of 0.5 gives an alpha of
        // 0.7.
        return Utility.Timer(0.35f, t =>
        {
            transform.localPosition = Vector3.Lerp(from, dist, t);
            image.alpha = Mathf.Clamp01(1.2f - t);
        }
        );
    }

    public void OnClick_Marquee()
    {
        var mainSceneController = MainSceneController.Instance;
        var blockSysGuideList = MainGameController.RunningGame.dict_blockSysGuide;

        Debug.Log(this.GetInstanceID());

        switch (data.system)
        {
            case GameSystem.ClockTower:
                if (blockSysGuideList.ContainsKey(GameSystemBlocker.BlockedSystemType.ClockTower))
                {
                    PopupAlert.ShowAlertMessage(blockSysGuideList[GameSystemBlocker.BlockedSystemType.ClockTower].Tips, 2, "eb3b1e");
                    return;
                }

                if (mainSceneController)
                {
                    var btn = mainSceneController._controllerContainer.transform;
                    GA.View("ClockTower_View");
                    // A second block check, computed from player info, guards creating and pushing
                    // the clock tower page anchored on the controller container.
                    if (!GameSystemBlocker.checkSystemIsBlock(MainGameController.RunningGame.playerInfo).ContainsKey(GameSystemBlocker.BlockedSystemType.ClockTower))
                    {
                        var go = Instantiate(MainPageController.instance.prefabClockTower);
                        var page=go.GetComponent<ClockTowerChapter>();
                        MainGameController.RunningGame.pageManager.PushNewNavPageLayer(page, btn);
                    }
                }

                break;

            case GameSystem.Summon:
                if (blockSysGuideList.ContainsKey(GameSystemBlocker.BlockedSystemType.Summon))
                {
                    PopupAlert.ShowAlertMessage(blockSysGuideList[GameSystemBlocker.BlockedSystemType.Summon].Tips, 2, "eb3b1e");
                    return;
                }
                mainSceneController.OnClick_PageSummon();

                break;

            case GameSystem.Mall:
                if (blockSysGuideList.ContainsKey(GameSystemBlocker.BlockedSystemType.Shop))
                {
                    PopupAlert.ShowAlertMessage(blockSysGuideList[GameSystemBlocker.BlockedSystemType.Shop].Tips, 2, "eb3b1e");
                    return;
                }

                // Value 1 opens the shop and then its gem tab, and value 2 pushes a package list
                // page built from the shop's prefab; other values do nothing.
                switch (data.subSystemId)
                {
                    case 1:
                        mainSceneController.OnClick_PageShop();
                        mainSceneController.pageShop.GetComponent<ShopController>().GemShopOnClick();
                        break;
                    case 2:
                        var packageObject = Instantiate(mainSceneController.pageShop.GetComponent<ShopController>().packageListPagePrefab);
                        var packageList = packageObject.GetComponent<PackageListPage>();
                        MainGameController.RunningGame.pageManager.PushNewNavPageLayer(packageList, null);
                        break;
                }
                break;

            // This case has no blocker check; it loads the welfare page from Resources and
            // refreshes the event ids before pushing it.
            case GameSystem.GameEvent:
                SoundManger.PlaySound(SoundManger.SoundEffectType.btn_nonFooter);
                var go1 = Instantiate(Resources.Load("Prefabs/Pages UI/Welfare/WelfarePage") as GameObject);
                var page1 = go1.GetComponent<WelfarePage>();
                // The page is pushed only when the loaded prefab has a WelfarePage component.
                if (page1 != null)
                {
                    MainGameController.UpdateTopupEventID();
                    MainGameController.UpdateSpendingEventID();
                    MainGameController.UpdateSingleConsumerEventID();
                    MainGameController.RunningGame.pageManager.PushNewNavPageLayer(page1, this.transform);
                    GA.View("Welfare_View");
                }
                break;

            case GameSystem.GUILD:
                if (blockSysGuideList.ContainsKey(GameSystemBlocker.BlockedSystemType.Guild))
                {
                    PopupAlert.ShowAlertMessage(blockSysGuideList[GameSystemBlocker.BlockedSystemType.Guild].Tips, 2, "eb3b1e");
                    return;
                }

                mainSceneController.OnClick_PageGuild(false);

                break;
        }
    }
}
