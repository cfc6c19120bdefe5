/*
 * Drives the shop hub page, which holds two panels side by side in one container: a shop menu at x
 * = 0 and a gem shop at x = -640. atShopMenu records which panel is showing, and MoveToGemShop and
 * MoveToShopMenu slide between them with the AreaMoveTo coroutine while nav bar input is blocked.
 * Each time the page appears, willAppear fetches the player's package record and waits for it
 * before it builds the package carousel and the subscription banners. The click handlers open the
 * guild, PvP, package and store pages by instantiating a prefab and pushing it as a new nav layer;
 * the guild and PvP buttons first check the same unlock conditions that UpdateButtonTweenColor
 * uses to gray them out.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;

public class ShopController : PageControllerBase
{
    /// <summary>
    /// Set in Awake to the most recently awakened instance, so other code can reach the page
    /// without a reference.
    /// </summary>
    public static ShopController instance;

    [SerializeField]
    protected CarouselSlider m_CarouselSlide;
    [SerializeField]
    protected UIGrid m_Grid;
    [SerializeField]
    protected List<GemShopElement> m_ShopElements;
    public LoopCarouselSlider carouselSlide;
    public GameObject contentContainer;
    public GameObject addonBanner;
    public UIGrid monthlyGrid;
    public UIGrid shopButtonGrid;
    public UIButton guildShopButton;
    public UIButton pvpShopButton;
    public UIButton storeButton;
    public GemShopPage gemShop;
    public UITexture carouselSliderBg;
    public SubscribeBanner[] subscribeBanner;
    public GameObject guildShopPrefab;
    public GameObject pvpMainPanelPrefab;
    public GameObject packageListPagePrefab;
    public GameObject storePagePrefab;
    public GameObject storeRefreshNotice;
    /// <summary>
    /// When this is true as the page comes back, WillBeBack rebuilds the package carousel and
    /// clears it; didAppear also clears it.
    /// </summary>
    public bool bannerHadUpdate;
    public PackageDetailPopup packagePopup;
    /// <summary>
    /// True while the shop menu panel is showing and false while the gem shop panel is showing; the
    /// back button, the slide direction and the nav back button all depend on it.
    /// </summary>
    public bool atShopMenu = true;
    /// <summary>
    /// Holds the running slide coroutine, and AreaMoveTo sets it back to null once the slide has
    /// finished.
    /// </summary>
    public Coroutine coSwap;

    public override void pageSignature()
    {
        this.signature = PageSignature.GemShopController;
    }

    void UpdateBundleCellFunction(GameObject go, object data)
    {
        GemShopElement shopCell = go.GetComponent<GemShopElement>();
        shopCell.SetupEleData((GemShopBundleData)data);
    }

    public override void Awake()
    {
        instance = this;
        base.Awake();


        // With no store settings from the server the store button is destroyed; ShowStoreNotice
        // later sees the destroyed button as null and returns early.
        if (storeButton != null && ServerSettingManager.SharedManager.dict_StoreSetting.Count == 0)
        {
            Destroy(storeButton.gameObject);
        }
    }


    // Use this for initialization
    public override void Start()
    {
        base.Start();
        title = Localization.Get("gemShop");
        carouselSlide.ScrollForce = 0.0005f;

        gemShop.Setup();

        addonBanner.SetActive(ServerSettingManager.SharedManager.showAddonBanner);
    }

    public override IEnumerator willAppear()
    {
        // Routes the back button through MoveToShopMenu, so the back button first closes a popup,
        // then leaves the gem shop, and only then leaves the page.
        backButtonHandler = MoveToShopMenu;

        // Resets the content container to the shop menu panel (x = 0) at a fixed height each time
        // the page appears.
        contentContainer.transform.localPosition = new Vector3(0, -247, 0);

        List<BannerData> test = new List<BannerData>();

        UpdateButtonTweenColor();

        ShowStoreNotice();

        Utility.showLoadingIndicator();
        // The request callbacks only clear this flag, and the loop below yields one frame at a
        // time until one of them runs. Success and failure both end the wait, so the page goes on
        // building even when the record request fails.
        bool wait = true;
        var apiRequest = new APIRequest(APIPath.GetUserPackageRecord, NetworkHandler.HTTP_METHOD_GET);
        APIRequester.Instance.SendAPIRequestWithResponse(apiRequest
            , (JSONNode json) =>
            {
                MainGameController.GetUserPackageRecordCallBack(json);
                wait = false;
            }
            , (WWW www, APIError apiError) =>
                {
                    wait = false;
                }
        );
        while (wait)
        {
            yield return null;
        }
        Utility.hideHalfLoadingIndicator();

        // Runs after the package record callback, so the carousel is built from the record that
        // was just fetched.
        SetPackageBanner();

        // Banner slot i shows subscription id i + 1. For example, with three slots and settings
        // only for ids 1 and 3, the second slot's parent object is hidden, and
        // monthlyGrid.Reposition then closes the gap.
        for (int i = 0; i < subscribeBanner.Length; i++)
        {
            if (ServerSettingManager.SharedManager.dict_MallSubscribeSetting.ContainsKey(i + 1))
            {
                subscribeBanner[i].Setup(i + 1);
            }
            else
            {
                subscribeBanner[i].transform.parent.gameObject.SetActive(false);
            }
        }

        monthlyGrid.Reposition();

        // The base appear step runs only after the banners are set up; the button grid is
        // repositioned afterwards.
        yield return StartCoroutine(base.willAppear());

        shopButtonGrid.Reposition();
        GA.View("Shop_View");
    }

    /// <summary>
    /// Grays out the guild and PvP shop buttons when they are locked. It also sets each
    /// TweenColor's from and to to the sprite's new color, so hover or press tweens don't bring
    /// back a different color.
    /// </summary>
    public void UpdateButtonTweenColor()
    {
        Color gray = new Color(0.5f, 0.5f, 0.5f, 1f);
        // The guild button is white only when no guild lock exists and the player has guild data.
        guildShopButton.GetComponent<UISprite>().color = MainSceneController.Instance.lockGuild == null && MainGameController.RunningGame.playerInfo.guildData != null ? Color.white : gray;
        // The PvP test matches PvPShopOnClick: no PVP blocker, battle "1016" complete, the
        // PVPBattle1 tutorial step done, and an ELO score above 0.1.
        pvpShopButton.GetComponent<UISprite>().color = (MainPageController.instance.PVPBlocker == null && MainGameController.RunningGame.playerInfo.IsCompleteBattle("1016") && TutorialManager.CurrentTutorial.GetTutorialStep(TutorialStepID.PVPBattle1).AsBool() && MainGameController.RunningGame.playerInfo.PvPInfo.ELOScore > 0.1) ? Color.white : gray;
        TweenColor tw = guildShopButton.GetComponent<TweenColor>();
        if (tw != null)
            tw.to = tw.from = guildShopButton.GetComponent<UISprite>().color;
        tw = pvpShopButton.GetComponent<TweenColor>();
        if (tw != null)
            tw.to = tw.from = pvpShopButton.GetComponent<UISprite>().color;
    }

    /// <summary>
    /// Rebuilds the package carousel from the packages that can currently be bought, sorted by
    /// SortPackage. It is called on appear, when the page comes back after bannerHadUpdate was set,
    /// and by each banner through the callback passed in UpdatePackageBanner.
    /// </summary>
    public void SetPackageBanner()
    {
        List<object> result = new List<object>();
        foreach (MallPackageSetting package in MainGameController.GetCanBuyPackage())
            result.Add(package);
        result.Sort(SortPackage);
        // With zero or one package the slider background is white; with two or more it turns near
        // black.
        carouselSliderBg.color = (result.Count <= 1) ? Color.white : new Color(0.1f, 0.1f, 0.1f, 1);
        // Puts the scroll view back at x = 0 and keeps its current y before the new cells are
        // filled in.
        carouselSlide.ReSet(new Vector3(0, carouselSlide.scrollView.transform.localPosition.y, 0));
        carouselSlide.Setup(result, UpdatePackageBanner);
        carouselSlide.OnCenterUpdate();
    }

    /// <summary>
    /// Comparison for List.Sort: packages whose remaining time is not TimeSpan.MaxValue come first,
    /// soonest expiry first, and the rest follow in id order. For example, packages left with 2 h,
    /// MaxValue and 5 h end up ordered 2 h, 5 h, MaxValue.
    /// </summary>
    public int SortPackage(object x, object y)
    {
        System.TimeSpan xTime = ((MallPackageSetting)x).GetRemainTime(false);
        System.TimeSpan yTime = ((MallPackageSetting)y).GetRemainTime(false);


        if(xTime != System.TimeSpan.MaxValue && yTime != System.TimeSpan.MaxValue)
            return xTime.CompareTo(yTime);
        // When only x has a real remaining time, x sorts before y; the next check is the mirror
        // case.
        if (xTime != System.TimeSpan.MaxValue)
            return -1;
        if (yTime != System.TimeSpan.MaxValue)
            return 1;
        // When neither package has a real remaining time, the id comparison gives them a stable
        // order.
        return ((MallPackageSetting)x).id.CompareTo(((MallPackageSetting)y).id);
    }

    public void UpdatePackageBanner(GameObject go, object data)
    {
        PackageBanner pb = go.GetComponent<PackageBanner>();
        // Passes SetPackageBanner as the banner's callback, so a banner can have the whole
        // carousel rebuilt.
        pb.Setup((MallPackageSetting)data, SetPackageBanner, true);
    }

    public override void willDisappear(bool isPageIn = false, PageControllerBase nextPage = null)
    {
        // Hides the nav back button as the page leaves, since only the gem shop panel shows it.
        NavBar.shardedNavBar.navBackButton.Visible(false, true);
        base.willDisappear(isPageIn, nextPage);
    }
    public override void didDisappear()
    {
        if (!atShopMenu)
        {
            atShopMenu = true;
        }
        base.didDisappear();
    }

    public override void didAppear()
    {
        base.didAppear();
        bannerHadUpdate = false;
        // If the page returns while the gem shop panel is still showing, the nav back button is
        // shown again.
        if (!atShopMenu)
        {
            NavBar.shardedNavBar.navBackButton.Visible(true, true);
        }
        NavBar.shardedNavBar.navChatButton.Visible(true, true);
    }

    /// <summary>
    /// Back handling, in order: close an open package popup; else slide from the gem shop back to
    /// the menu; else go to the main page.
    /// </summary>
    public void MoveToShopMenu()
    {
        if (packagePopup != null)
            packagePopup.OnClose();
        else
        {
            if (!atShopMenu)
            {
                atShopMenu = true;
                coSwap = StartCoroutine(AreaMoveTo(-640, 0, -1));
                NavBar.shardedNavBar.navBackButton.Visible(false, true);
            }
            else
                MainSceneController.Instance.OnClick_PageMain();
        }
    }
    public void MoveToGemShop()
    {
        // Does nothing if the gem shop is already showing, so a repeated tap doesn't start a
        // second slide.
        if (!atShopMenu)
            return;
        atShopMenu = false;
        coSwap = StartCoroutine(AreaMoveTo(0, -640, 1));
        NavBar.shardedNavBar.navBackButton.Visible(true, true);
        // The nav back button is forced on so the player can return to the menu panel.
        MainGameController.RunningGame.pageManager.ForceSetBackButton();
        GA.View("GemShop_View");
    }

    /// <summary>
    /// Slides the content container from x = from to x = to over 0.3 seconds of game time. which =
    /// -1 marks a return to the menu and resets the gem shop's scroll bar after the slide.
    /// </summary>
    IEnumerator AreaMoveTo(float from, float to, int which)
    {
        // The nav bar blocker stays on until the last frame of the slide, so taps can't start
        // another page change in the middle of it.
        NavBar.shardedNavBar.EnableBlocker();

        WaitForEndOfFrame eof = new WaitForEndOfFrame();
        SoundManger.PlaySound(SoundManger.SoundEffectType.btn_changeTeam);
        // Resumes from where the container already is. For example, if a slide from 0 to -640
        // starts at x = -320, then p = 0.5 and tm = 0.15 s, so only 0.15 s of motion remains. If
        // the container is already at the target, p is 1 and the loop doesn't run.
        float p = Mathf.InverseLerp(from, to, contentContainer.transform.localPosition.x);

        float tm = Mathf.Clamp01(Mathf.Lerp(0, 0.3f, p));
        float last = Time.time;

        while (p.CompareTo(1) < 0)
        {
            yield return eof;

            // Adds the real frame time to tm, then maps it back to a 0 to 1 progress value over
            // the 0.3 s span.
            tm += Time.time - last;
            last = Time.time;
            p = Mathf.Clamp01(Mathf.InverseLerp(0, 0.3f, tm));

            float x = Mathf.Lerp(from, to, p);
            contentContainer.transform.localPosition = new Vector3(x, contentContainer.transform.localPosition.y, 0);
        }
        // Snaps exactly onto the target, in case the last interpolation step left the container
        // slightly off.
        contentContainer.transform.localPosition = new Vector3(to, contentContainer.transform.localPosition.y, 0);
        yield return eof;

        if (which == 1)
        {
        }
        else if (which == -1)
        {
            // After sliding back to the menu, the gem shop's vertical scroll bar is set back to 0
            // for the next visit.
            gemShop.shopCellGroup.scrollModule._scrollView.verticalScrollBar.value = 0;
        }
        yield return eof;
        coSwap = null;

        NavBar.shardedNavBar.DisableBlocker();
    }

    /// <summary>
    /// Runs when a pushed page is popped back to this one. It refreshes the lock colors, rebuilds
    /// the carousel only if bannerHadUpdate is set, and refreshes the store notice.
    /// </summary>
    public override void WillBeBack()
    {
        base.WillBeBack();
        UpdateButtonTweenColor();
        if (bannerHadUpdate)
        {
            SetPackageBanner();
            bannerHadUpdate = false;
        }
        ShowStoreNotice();
    }

    public void SetupShopData(JSONNode node)
    {
    }

    void ShowStoreNotice()
    {
        // After Awake destroyed the store button, the reference compares equal to null, so the
        // notice is left alone.
        if (storeButton == null)
            return;
        storeRefreshNotice.SetActive(Utility.CheckStoreRefreshed());
    }

    public void OnBtnPrevillageClicked()
    {
        PopupAlert.ShowAlertMessage(Localization.Get("functionInactivate"), 2f, "FFFFFFFF", 10002, false);
    }

    public void GemShopOnClick()
    {
        SoundManger.PlaySound(SoundManger.SoundEffectType.btn_nonFooter);
        MoveToGemShop();
    }

    public void PackageShopOnClick()
    {
        SoundManger.PlaySound(SoundManger.SoundEffectType.btn_nonFooter);
        GameObject gameObj = GameObject.Instantiate(packageListPagePrefab) as GameObject;
        PackageListPage packageListPage = gameObj.GetComponent<PackageListPage>();
        // Other pages are pushed under this page's parent, while the PvP page goes under the
        // scene's controller container.
        MainGameController.RunningGame.pageManager.PushNewNavPageLayer(packageListPage, gameObject.transform.parent);
        GA.View("PackShop_View");
    }

    public void GuildShopOnClick()
    {
        SoundManger.PlaySound(SoundManger.SoundEffectType.btn_nonFooter);
        if (MainSceneController.Instance.lockGuild != null || MainGameController.RunningGame.playerInfo.guildData == null)
        {
            // A guild lock's own tip takes priority; the generic no-guild text is shown only when
            // there is no lock.
            string tips = MainSceneController.Instance.lockGuild == null ? Localization.Get("noGuild") : MainSceneController.Instance.lockGuild.Tips;
            PopupAlert.ShowAlertMessage(tips, 2f, "eb3b1e", 10002, false);
        }
        else
        {
            GameObject gameObj = GameObject.Instantiate(guildShopPrefab) as GameObject;
            GuildShopNavPage guildShopPage = gameObj.GetComponent<GuildShopNavPage>();
            GA.View("GuildShop_View");
            MainGameController.RunningGame.pageManager.PushNewNavPageLayer(guildShopPage, gameObject.transform.parent);

        }
    }

    public void PvPShopOnClick()
    {
        SoundManger.PlaySound(SoundManger.SoundEffectType.btn_nonFooter);

        // The unlock test has the same three terms as UpdateButtonTweenColor. The ELO score is
        // checked separately so that a failure can show its own message.
        var checkUnlockPVP = MainPageController.instance.PVPBlocker == null 
            && MainGameController.RunningGame.playerInfo.IsCompleteBattle("1016") 
            && TutorialManager.CurrentTutorial.GetTutorialStep(TutorialStepID.PVPBattle1).AsBool();

        if (!checkUnlockPVP)
        {
            string unlock = Localization.Get("unlock_require_22");
            PopupAlert.ShowAlertMessage(unlock, 2f, "eb3b1e", 10002, false);
        }
        else if(MainGameController.RunningGame.playerInfo.PvPInfo.ELOScore <= 0.1)
        {
            PopupAlert.ShowAlertMessage(Localization.Get("pvp_shop_block"), 2f, "eb3b1e", 10002, false);
        }
        else
        {
            // If the controller container is missing, nothing happens, and no request or loading
            // indicator is started.
            var gameObj = MainSceneController.Instance._controllerContainer;

            if (gameObj != null)
            {
                Utility.showLoadingIndicator(false, 0.5f);
                // PVP_Init must succeed before the PvP page is created; on failure only the
                // loading indicator is hidden.
                APIRequest.APICall(APIPath.PVP_Init, NetworkHandler.HTTP_METHOD_GET, null, (jsonNode) =>
                {
                    Utility.hideHalfLoadingIndicator();
                    var parent = gameObj.transform;
                    GameObject gameObj_PVPMain = GameObject.Instantiate(pvpMainPanelPrefab) as GameObject;
                    PVPMainNavPage mainPage = gameObj_PVPMain.GetComponent<PVPMainNavPage>();
                    // Index 2 opens the PvP page on its shop tab; GA.PVPTab below logs the same
                    // index.
                    mainPage.UpdateStartIndex(2);    // shop
                    MainGameController.RunningGame.pageManager.PushNewNavPageLayer(mainPage, parent);
                    GA.View("PVP_View");
                    GA.PVPTab(2);
                },
                () =>
                {
                    Utility.hideHalfLoadingIndicator();
                });
            }
        }
    }

    public void StoreOnClick()
    {
        SoundManger.PlaySound(SoundManger.SoundEffectType.btn_nonFooter);
        GameObject gameObj = GameObject.Instantiate(storePagePrefab) as GameObject;
        StorePage storePage = gameObj.GetComponent<StorePage>();
        MainGameController.RunningGame.pageManager.PushNewNavPageLayer(storePage, gameObject.transform.parent);
    }
}
