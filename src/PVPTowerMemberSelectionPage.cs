/*
 * Shows the pet pool for a PVP tower run and lets the player edit it or start the run. Each icon
 * slot opens the pool editor through the shared tower manager. OnEnterGame first checks the pool
 * size against the server minimum, then asks the manager to start the tower. Only after that
 * request succeeds does it build and push the tower map page.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GameEngine_Pet;
using UnityEngine;

public class PVPTowerMemberSelectionPage : PageControllerBase {

    public PVPTowerSelectPetIcon[] icons;
    public PVPTowerPage pvpTower;
    public PVPTowerShopPage pvpTowerShopPrefab;
    public ImageFromFile BG = null;


    /// <summary>
    /// btn開始戰鬥
    /// </summary>
    public void OnBattleBtnSelected()
    {

    }

    #region 打開編輯戰隊
    /// <summary>
    /// Shows and hides the loading indicator in the same call, around the synchronous page push.
    /// </summary>
    public void OpenTeamEdit()
    {
        Utility.showLoadingIndicator();
        PVPTowerManager.instance.SwtichToSelectPetPoolPage();
        Utility.hideHalfLoadingIndicator();
    } 
    #endregion

    public void OnEnterGame()
    {
        // Below pvpTowerPetPoolMinCount pets, a red alert names the minimum and no request is
        // sent.
        if (PVPTowerManager.instance.playerPetPool.Count < ServerSettingManager.SharedManager.pvpTowerPetPoolMinCount)
        {
            string _tmp = Localization.Format("popup_pvp_tower_pet_pool_not_enough", 
                ServerSettingManager.SharedManager.pvpTowerPetPoolMinCount.ToString());
            PopupAlert.ShowAlertMessage(_tmp, 2f, "ff0000");
            return;
        }
        
        // The map page is built only after InitTowerAPICall has refreshed battleList, so testShow
        // sees the new wave count; its back button goes to the main page.
        PVPTowerManager.instance.InitTowerAPICall(() => {
            PVPTowerPage m_page = Instantiate<PVPTowerPage>(pvpTower);
            m_page.testShow(PVPTowerManager.instance.battleList.Count);

            MainGameController.RunningGame.pageManager.PushNewNavPageLayer(m_page, null, true);
            m_page.backButtonHandler = delegate () { MainSceneController.Instance.OnClick_PageMain(); };
        });

    }

    public override void didAppear()
    {
        // With an empty pool the icons are left untouched. Otherwise pets fill the slots in the
        // dictionary's enumeration order, and any extra slots get null; every slot opens team edit
        // when clicked.
        if (PVPTowerManager.instance.playerPetPool.Count > 0)
        {
            PetSerializedData_v2[] petIcons = PVPTowerManager.instance.playerPetPool.Values.ToArray();

            for (int i = 0; i < icons.Length; i++)
            {
                if (i < petIcons.Length)
                    this.icons[i].Setup(petIcons[i], () => {
                        OpenTeamEdit();
                    });
                else
                    this.icons[i].Setup(null, () => {
                        OpenTeamEdit();
                    });
            }
        }

        NavBar.shardedNavBar.navBackButton.Visible(true, true);
    }

    public override System.Collections.IEnumerator willAppear()
    {
        if (BG != null)
        {
            BG.Unload();
            // Only Normal and Hard load a texture; any other difficulty leaves the background
            // unloaded.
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
        signature = PageSignature.PVPTowerMemberEdit;
    }

    public override void TitleBarBeforeIn()
    {

        Title = Localization.Get("PVPTower_memberSelection");
        base.TitleBarBeforeIn();

        NavTitleBar nav = NavBar.shardedNavBar.navTitleBar;

        NavBar.shardedNavBar.setupTitleBarMode(NavBar.TtileBarUIMode.RightBtn, null, Localization.Get("ruleDescription"),true);
        // Old listeners are removed first so that showing the page again doesn't stack several
        // rule-popup handlers.
        nav.rightBtn.onClick.RemoveAllListeners();
        nav.rightBtn.onClick.AddListener(PVPTowerManager.instance.ShowGamePlay);

        // 敵方LEFT BTN
        nav.leftBtn.button.gameObject.SetActive(false);

        // SORT BTN
        nav.sortBtn.button.gameObject.SetActive(false);
    }

    public override void didDisappear()
    {
        base.didDisappear();
    }

    private void OnDestory()
    {
        Resources.UnloadUnusedAssets();
    }

    public override void Start()
    {
        base.Start();
        startupTitleUIMode = NavBar.TtileBarUIMode._0HiddenAllFunButton;
    }

    public override void WillBeBack()
    {
        base.WillBeBack();
        NavBar.shardedNavBar.ShowChatButton(true, true);
        NavTitleBar nav = NavBar.shardedNavBar.navTitleBar;
        // SORT BTN
        nav.sortBtn.button.gameObject.SetActive(false);
    }

    public void SwitchToShopPage()
    {
        StartCoroutine(WaitShopPageSetup());
    }

    private IEnumerator WaitShopPageSetup()
    {
        PVPTowerShopPage shopPageObj = UnityEngine.Object.Instantiate<PVPTowerShopPage>(this.pvpTowerShopPrefab);
        // The shop page is pushed only after its SetupPage coroutine has finished.
        yield return StartCoroutine(shopPageObj.SetupPage());
        MainGameController.RunningGame.pageManager.PushNewNavPageLayer(shopPageObj, null, true);

        yield return null;
    }
}
