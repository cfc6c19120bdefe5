/*
 * Draws the PVP tower map. testShow lays out background panels, one room icon per opponent wave in
 * a zigzag going up, and three road dots between each pair of neighbouring rooms. It then scrolls
 * the view to the player's current level. The nav bar's left button is turned into a paid restart,
 * shown only while this page's title bar is in. The restart cost comes from a server table indexed
 * by how many resets the player has already used.
 */
using System;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

public class PVPTowerPage : PageControllerBase
{

    // 對戰icons
    public UIGrid sactionGrid;
    public GameObject iconGroup;
    public UITexture background;

    // scrollview相關
    public UIScrollView scrollView;
    public UIScrollBar scrollBar;

    //　igmp for tower icon 
    public UITexture[] towerBG;
    public UITexture[] towerHardBG;
    public PVPTowerRoomIcon iconPrefab;
    public UISprite roadDock;

    /// <summary>
    /// Each background panel covers this many room icons.
    /// </summary>
    int iconPerMap = 5;
    /// <summary>
    /// Room x positions repeat every four icons: left, middle, right, middle.
    /// </summary>
    public int[] iconPositionXs = { -220, 0, 220, 0 };
    /// <summary>
    /// Vertical distance between neighbouring rooms, in local units.
    /// </summary>
    int heightPerIcon = 120;

    // Shop
    public PVPTowerShopPage pvpTowerShopPrefab;

    // MatInst
    public ImageFromFile BG = null;

    /// <summary>
    /// enemySize should match battleList.Count, since the icons are indexed 0 to enemySize - 1 and
    /// the scroll position is worked out from battleList.
    /// </summary>
    public void testShow(int enemySize)
    {
        NavBar.shardedNavBar.navTitleBar.leftBtn.btnLabel.text = Localization.Get("PVPTower_Restart");
        NavBar.shardedNavBar.navTitleBar.leftBtn.onClick.RemoveAllListeners();
        NavBar.shardedNavBar.navTitleBar.leftBtn.onClick.AddListener(ResetTowerBattle);
        
        Title = Localization.Get("PVPTower_Title_" + ((int)PVPTowerManager.instance.difficulty));

        UITexture[] SelectedBGAry = towerBG;
        if (PVPTowerManager.instance.difficulty == PVPTowerDifficulty.Hard)
        {
            SelectedBGAry = towerHardBG;
        }

        // At least two panels, else one per five rooms rounded up: 12 rooms give ceil(2.4) = 3
        // panels, and 3 rooms give 1, which is raised to 2.
        int BGsize = Mathf.Max(2, Mathf.CeilToInt((float)enemySize / (float)iconPerMap));
        for (int i = 0; i < BGsize; i++) {
			// Panels cycle through the chosen texture array, so an array of 2 used for 3 panels
			// gives indexes 0, 1, 0.
			UITexture t_BG = UITexture.Instantiate(SelectedBGAry[i % SelectedBGAry.Length], sactionGrid.transform) as UITexture;
        }

        int maxX = iconPositionXs.Length;
        PVPTowerRoomIcon[] icons = new PVPTowerRoomIcon[enemySize];

        for (int i = 0; i < enemySize; i++)
        {
            // Icon i uses x = iconPositionXs[i % 4], so icon 5 takes -220 and sits at the left
            // again.
            int curX = iconPositionXs[i % maxX];

            PVPTowerRoomIcon t_icon = UITexture.Instantiate(iconPrefab, iconGroup.transform) as PVPTowerRoomIcon;

            // Rooms climb from y = -235 by 120 each: icon 0 is at -235 and icon 4 at 245.
            t_icon.transform.localPosition = new Vector3(curX,
                -235 + i * heightPerIcon);

            t_icon.index = i;
            t_icon.SetupIcon();
            icons[i] = t_icon;
        }


        for (int i = 0; i < icons.Length; i++)
        {
            // The last room has no next room, so no road is drawn after it.
            if ((i + 1) >= icons.Length)
            {
                continue;
            }

            for (int p = 1; p < 4; p++)
            {
                UISprite road = UnityEngine.Object.Instantiate(roadDock, iconGroup.transform) as UISprite;
                // The dots sit at 25%, 50% and 75% of the way to the next room, moved 70 units
                // down.
                road.transform.localPosition = Vector3.Lerp(icons[i].transform.localPosition, icons[i + 1].transform.localPosition, 0.25f * p) + new Vector3(0, -70);
            }
        }

        // Mathf.Lerp clamps its fraction to 0..1, so level 0 gives 1 and the last level gives 0;
        // with 11 waves and currentLevel 5, 5 / 10 gives 0.5.
        float maxValue = Mathf.Lerp(1, 0, (float)PVPTowerManager.instance.currentLevel / (float)(PVPTowerManager.instance.battleList.Count - 1));
        StartCoroutine(this.setScrollbar(maxValue));
    }

    public IEnumerator setScrollbar(float value)
    {
        // Waits for the end of the frame so the scroll bar is set after the layout built in
        // testShow.
        yield return new WaitForEndOfFrame();
        yield return Utility.Timer(0.5f, t =>
        {
            this.scrollBar.value = value;
        });
    }

    public void SetEenermies()
    {

    }

    public override void didAppear()
    {
        NavBar.shardedNavBar.navBackButton.Visible(true, true);

        // When a page restore targets this page the restore is ended here; when it targets the
        // shop, the shop is opened on top.
        if (MainGameController.RunningGame.RestorePageAction.PageId == RestorePageId.PVP_Tower)
        {
            MainGameController.RunningGame.RestorePageActionEnd();
        }
        else if (MainGameController.RunningGame.RestorePageAction.PageId == RestorePageId.PVP_Tower_Shop)
        {
            SwitchToShopPage();
        }
    }

    public override IEnumerator willAppear()
    {
        if (BG != null)
        {
            BG.Unload();
            switch (PVPTowerManager.instance.difficulty)
            {
                case PVPTowerDifficulty.Normal:
                    BG.LoadTex("/menu/main_bg.png");
                    break;
                case PVPTowerDifficulty.Hard:
                    BG.LoadTex("/menu/summon_top_bg.jpg");
                    break;
            }
        }

        return base.willAppear();
    }

    public override void pageSignature()
    {
        signature = PageSignature.PVPTower;
    }

    public override void TitleBarBeforeIn()
    {
        base.TitleBarBeforeIn();

        NavTitleBar nav = NavBar.shardedNavBar.navTitleBar;

        NavBar.shardedNavBar.setupTitleBarMode(NavBar.TtileBarUIMode.RightBtn, null, Localization.Get("ruleDescription"), true);
        nav.rightBtn.onClick.RemoveAllListeners();
        nav.rightBtn.onClick.AddListener(PVPTowerManager.instance.ShowGamePlay);

        // SORT BTN
        nav.sortBtn.button.gameObject.SetActive(false);
    }

    public override void TitleBarAfterIn()
    {
        base.TitleBarAfterIn();

        // Restart
        NavBar.shardedNavBar.navTitleBar.leftBtn.button.gameObject.SetActive(true);
    }

    public override void TitleBarAfterOut()
    {
        base.TitleBarAfterOut();
        // The restart button is hidden again when this page's title bar leaves.
        NavBar.shardedNavBar.navTitleBar.leftBtn.button.gameObject.SetActive(false);
    }

    public override void didDisappear()
    {
        base.didDisappear();
    }

    private void OnDestory()
    {
        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// 和 Awake 不同，Start 在類別實體化之後才會被呼叫。
    /// </summary>
    public override void Start()
    {
        base.Start();
        startupTitleUIMode = NavBar.TtileBarUIMode._0HiddenAllFunButton;
    }

    /// <summary>
    /// 當物件是由後面一層被喚醒時會被呼叫。
    /// </summary>
    public override void WillBeBack()
    {
        base.WillBeBack();
        NavBar.shardedNavBar.ShowChatButton(true, true);
        NavTitleBar nav = NavBar.shardedNavBar.navTitleBar;
        // SORT BTN
        nav.sortBtn.button.gameObject.SetActive(false);
    }

    public void ResetTowerBattle()
    {
        // Restarts are allowed only while resetCount is below the length of the cost table; once
        // it reaches the length, a max-reached alert appears instead.
        if (PVPTowerManager.instance.resetCount < ServerSettingManager.sharedSettingManager.pvpTowerResetCost.Length)
        {
            int t_cost = 0;
            string msg = Converter.ColorString(Localization.Get("PVPTower_Reset_msg1"),EColor.LIGHT_RED);

            // The message changes once the player has passed the first level.
            if (PVPTowerManager.instance.currentLevel > 0)
            {
                msg = Converter.ColorString(Localization.Get("PVPTower_Reset_msg2"), EColor.LIGHT_RED);
            }

            if (PVPTowerManager.instance.resetCount < ServerSettingManager.sharedSettingManager.pvpTowerResetCost.Length)
            {
                // The cost is the table entry for resets already used: with costs {0, 50, 100} and
                // resetCount 1 the dialog shows 50 gems.
                t_cost = ServerSettingManager.sharedSettingManager.pvpTowerResetCost[PVPTowerManager.instance.resetCount];
            }
            else
            {
                t_cost = ServerSettingManager.sharedSettingManager.pvpTowerResetCost[ServerSettingManager.sharedSettingManager.pvpTowerResetCost.Length - 1];
            }

            Utility.ShowConfirmPurchaseDialog(Localization.Get("PVPTower_Free_Restart"), msg, RewardType.Gem, t_cost, string.Empty, delegate ()
            {
                // The cost is read from the table again when the player confirms, using resetCount
                // at that moment.
                PVPTowerManager.instance.ResetTowerBattle(ServerSettingManager.sharedSettingManager.pvpTowerResetCost[PVPTowerManager.instance.resetCount]);
            });
        }
        else
        {
            PopupAlert.ShowAlertMessage(Localization.Get("PVPTower_ResetMax"), 2f, "FF2B00FF");
        }
    }

    public void SwitchToShopPage()
    {
        StartCoroutine(WaitShopPageSetup());
    }

    private IEnumerator WaitShopPageSetup()
    {
        PVPTowerShopPage shopPageObj = UnityEngine.Object.Instantiate<PVPTowerShopPage>(this.pvpTowerShopPrefab);
        // The shop page is pushed only after its SetupPage coroutine completes.
        yield return StartCoroutine(shopPageObj.SetupPage());
        MainGameController.RunningGame.pageManager.PushNewNavPageLayer(shopPageObj, null, true);

        yield return null;
    }
}
