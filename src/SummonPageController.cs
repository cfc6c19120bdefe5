/*
 * Drives the summon screen: it lists the gacha machines that are open now as catalog entries,
 * shows the selected machine's banners, costs and free-draw countdown, and posts a draw request
 * once the player confirms. Picking a catalog entry calls SetupMachine, which caches the machine
 * data that UpdateDrawButtons, updateCountDownText and the click handlers read, so SetupMachine
 * must run before them. A single draw uses a free draw first, then a ticket, then the machine's
 * own cost; _drawType and the single button's AssetType set along the way decide the request
 * parameters. A successful response is applied to player data and handed to a result prefab, whose
 * finish callback refreshes the page and runs didAppear again. SummonPetData turns one reward into
 * a pet ID, a god flag and a fragment count.
 */
using SimpleJSON;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SummonPageController : PageControllerBase
{
    public ImageFromFile bgLoader;
    /// <summary>
    /// Tickets one single draw costs; shown as the denominator of the ticket label and set as the
    /// ticket button's price.
    /// </summary>
    private static readonly int TICKET_COST = 1;
    /// <summary>
    /// _drawType values; GetSummonParam maps them to API_PARAM_SINGE and API_PARAM_MULTI for the
    /// request's "type" field.
    /// </summary>
    public static readonly int DRAW_TYPE_SINGLE = 0;
    public static readonly int DRAW_TYPE_MULTI = 1;
    public static readonly string API_PARAM_SINGE = "once";
    public static readonly string API_PARAM_MULTI = "ten";

    [UnityEngine.SerializeField]
    protected CarouselSlider m_CarouselSlider;
    [UnityEngine.SerializeField]
    protected UILabel m_TicketRemain;
    [UnityEngine.SerializeField]
    protected UILabel m_FreeDrawCountDown;
    [UnityEngine.SerializeField]
    protected PurchaseButtonModule m_BtnSingle;
    [UnityEngine.SerializeField]
    protected PurchaseButtonModule m_BtnMulti;

    [UnityEngine.SerializeField]
    private GameObject _summonResultPrefab = null;
    [UnityEngine.SerializeField]
    private GameObject _summonResultPrefab2 = null;
    [UnityEngine.SerializeField]
    private GameObject _summonResultPopup = null;
    [UnityEngine.SerializeField]
    protected CatalogMenu m_Catalog;
    [UnityEngine.SerializeField] protected GameObject _btnMulti;
    [UnityEngine.SerializeField] protected GameObject _btnSingleDraw;
    [UnityEngine.SerializeField] protected GameObject _ticketHolder;
    [UnityEngine.SerializeField]
    protected UIWidget _btnSingleDrawWidget;
    public GameObject firstMultiDrawTips, multiDrawTips, freeSprite;
    public UIPanel glowPanel;

    /// <summary>
    /// Cached by UpdateTicketCount from the player's "9003004" item entry; UpdateDrawButtons reads
    /// it to decide whether the ticket option applies.
    /// </summary>
    private int _ticketsCount = 0;
    /// <summary>
    /// Kept across page visits so willAppear reopens the same machine; if the ID is no longer in
    /// the gacha settings, SetupMachine falls back to the key returned by FirstKey(0).
    /// </summary>
    private int _currentMachineID = 0;
    /// <summary>
    /// Settings for _currentMachineID; null until SetupMachine first runs. UpdateDrawButtons checks
    /// for null, while the other readers rely on SetupMachine having run.
    /// </summary>
    private DataDrawMachine _currentMachineData;
    /// <summary>
    /// Last successful draw response, kept so ShowPopup can fill the result popup.
    /// </summary>
    private JSONNode _nodeData;

    private int _drawType = DRAW_TYPE_SINGLE;
    public bool hadSummon = false;
    /// <summary>
    /// Seconds until the next free draw, recomputed by updateCountDownText; the countdown coroutine
    /// keeps looping while it is positive.
    /// </summary>
    private int _countdownRemainTime;
    /// <summary>
    /// One-second yield created lazily on the first tick and reused by every later tick.
    /// </summary>
    private WaitForSeconds _countDownDelay;
    /// <summary>
    /// Handle of the running countdown coroutine so it can be stopped or replaced; the coroutine
    /// clears it when its loop ends.
    /// </summary>
    private IEnumerator ICountdown;

    /// <summary>
    /// Result prefab instance while a result animation is on screen; non-null makes the appear
    /// handlers skip machine setup and keeps the back button blocked.
    /// </summary>
    private GameObject summonAnimationGo;
    public override void pageSignature()
    {
        signature = PageSignature.SummonPageController;
    }

    /// <summary>
    /// Lists a machine only if its start time has passed and its expiry is zero or still ahead; a
    /// machine with a timeslot must also be inside it. E.g. StartTime 100, ExpireTime 0, now 150
    /// and no timeslot gives an entry whose CatID is the MachineID.
    /// </summary>
    private void PrepareCatalog()
    {
        long currentTime = Utility.CurrentUnixTime();
        List<CatalogData> pageList = new List<CatalogData>();
        foreach (KeyValuePair<int, DataDrawMachine> item in ServerSettingManager.SharedManager.dict_GachaSettings)
        {
            if (currentTime < item.Value.StartTime)
                continue;
            if (item.Value.ExpireTime != 0 && currentTime >= item.Value.ExpireTime)
                continue;

            if (item.Value.timeslot != null)
            {
                if (item.Value.timeslot.inTime())
                {
                    CatalogData catalogData = new CatalogData();
                    catalogData.CatID = item.Value.MachineID;
                    catalogData.SpriteName = item.Value.MenuBannerPath;
                    pageList.Add(catalogData);
                }
            }
            else
            {
                CatalogData catalogData = new CatalogData();
                catalogData.CatID = item.Value.MachineID;
                catalogData.SpriteName = item.Value.MenuBannerPath;
                pageList.Add(catalogData);
            }
        }
        m_Catalog.OnCatChanged = OnCatalogUpdate;
        m_Catalog.SetCatagoryList(pageList);
    }

    public override void WillBeBack()
    {
        base.WillBeBack();

        NavBar.shardedNavBar.navBackButton.Visible(false);
        MainSceneController.Instance.blockBackButton = summonAnimationGo != null;
        // updateCountDownText recomputes _countdownRemainTime first; without it a stale zero would
        // make the restarted coroutine exit before its first tick.
        updateCountDownText();
        startCountDown();
    }

    /// <summary>
    /// SetupMachine is skipped while a result is showing so the page underneath is not rebuilt; the
    /// catalog is always rebuilt so machines that opened or expired since the last visit are
    /// reflected.
    /// </summary>
    public override IEnumerator willAppear()
    {
        startupUIMode = NavBar.NavBarMode._0Normal;
        bgLoader.LoadTex();
        if (summonAnimationGo == null)
            SetupMachine(_currentMachineID);
        PrepareCatalog();
        return base.willAppear();
    }
    public override void didAppear()
    {
        NavBar.shardedNavBar.ShowChatButton(false);
        // While a result is up, base.didAppear and the slider add-ons are skipped; the result's
        // finish callback clears summonAnimationGo and then calls didAppear again to run this full
        // path.
        if (summonAnimationGo == null)
        {
            base.didAppear();
            StartCoroutine(ActiveSliderAddons());
        }
        glowPanel.sortingOrder = 2;
        MainGameController.RunningGame.RestorePageActionEnd();
    }

    /// <summary>
    /// Releases banners, slider textures and the background loaded for this page; willAppear loads
    /// the background again and SetupMachine refills the slider.
    /// </summary>
    public override void didDisappear()
    {
        base.didDisappear();

        m_CarouselSlider.DestoryBanner();
        m_CarouselSlider.ClearTextureBuffer();
        bgLoader.Unload();

        NavBar.shardedNavBar.ShowChatButton(true);
    }

    /// <summary>
    /// Runs a frame after didAppear, enables slider add-ons, resizes and recenters the catalog, and
    /// sets each pet spine renderer to sorting order 5, above the glow panel's order 2. In the
    /// DrawPet tutorial step it hides the overlay, waits another frame and forces a finger onto the
    /// single-draw button.
    /// </summary>
    IEnumerator ActiveSliderAddons()
    {
        yield return new WaitForEndOfFrame();
        m_CarouselSlider.ActivateAddons(true);
        m_Catalog.ResetSliderSize();

        PetAnimationBox[] petbox = GetComponentsInChildren<PetAnimationBox>();
        foreach (PetAnimationBox box in petbox)
        {
            if (box.PetSpine != null)
            {
                MeshRenderer renderer = box.PetSpine.SkeletonAnim.GetComponent<MeshRenderer>();
                if (renderer != null)
                {
                    renderer.sortingOrder = 5;
                }
            }
        }

        m_Catalog.m_CenterOnChild.Recenter();

        if (TutorialManager.CurrentTutorial.CurrentTutorialStep() == TutorialStepID.DrawPet)
        {
            pageManager.TutorialControl.Hide();

            yield return new WaitForEndOfFrame();
            // Cached so the closure hides the same tutorial control that showed the finger.
            PagesManager cachedPageManager = MainGameController.RunningGame.pageManager;
            cachedPageManager.TutorialControl.ShowFingerOnTarget(_btnSingleDrawWidget, TutorialManager.TutorialMode.Forcibly, delegate() { cachedPageManager.TutorialControl.Hide();}
                );
        }
    }

    /// <summary>
    /// Always stops any running countdown and starts a fresh one, so repeated calls leave only one
    /// countdown ticking.
    /// </summary>
    private void startCountDown()
    {
        if (ICountdown != null)
        {
            StopCoroutine(ICountdown);
            ICountdown = null;
        }
        if (ICountdown == null)
        {
            ICountdown = startCountDownCR();
        }
        StartCoroutine(ICountdown);
    }

    private void stopCountDown()
    {
        if (ICountdown != null)
        {
            StopCoroutine(ICountdown);
        }
    }

    /// <summary>
    /// Each tick calls updateCountDownText, which recomputes _countdownRemainTime while a free draw
    /// is pending; once it reaches zero or below the loop exits and clears the handle so
    /// startCountDown builds a new one next time.
    /// </summary>
    private IEnumerator startCountDownCR()
    {
        while (_countdownRemainTime > 0)
        {
            updateCountDownText();
            if (_countDownDelay == null)
            {
                _countDownDelay = new WaitForSeconds(1);
            }
            yield return _countDownDelay;
        }
        ICountdown = null;
    }

    private void updateCountDownText()
    {
        PlayerData playerData = MainGameController.RunningGame.playerInfo;

        if (!_currentMachineData.CanFreeDraw || playerData.CanFreeDraw)
        {
            m_FreeDrawCountDown.gameObject.SetActive(false);
            UpdateDrawButtons();
        }
        else
        {
            if (!m_FreeDrawCountDown.gameObject.activeInHierarchy)
            {
                m_FreeDrawCountDown.gameObject.SetActive(true);
            }
            _countdownRemainTime = (int)(playerData.NextFreeDraw - GameTime.ServerUnixForCountDown);
            TimeSpan tS = TimeSpan.FromSeconds(_countdownRemainTime);
            m_FreeDrawCountDown.text = Localization.Get("FreeDrawCount").Replace("@time", tS.ToString());
        }
    }

    /// <summary>
    /// The countdown is stopped and its handle dropped; the normal nav mode is restored only when
    /// no result is showing, so a result keeps full screen.
    /// </summary>
    public override void willDisappear(bool isPageIn = false, PageControllerBase nextPage = null)
    {
        base.willDisappear(isPageIn, nextPage);

        if (summonAnimationGo == null)
            startupUIMode = NavBar.NavBarMode._0Normal;

        m_CarouselSlider.ActivateAddons(false);
        stopCountDown();
        ICountdown = null;
    }

    /// <summary>
    /// Slider size, speed and autoplay are set once here; per-machine banners come later from
    /// SetupMachine.
    /// </summary>
    public override void Start()
    {
        base.Start();

        title = Localization.Get("summon");

        UpdateDrawTips();

        m_CarouselSlider.AutoPlay = true;
        m_CarouselSlider.TextureHeight = 640;
        m_CarouselSlider.TextureWidth = 640;
        m_CarouselSlider.ScrollForce = 0.000687f;

        m_BtnMulti.CostTag = "x";
        m_BtnMulti.LabelString = string.Empty;
        m_BtnSingle.CostTag = "x";
        m_BtnSingle.LabelString = string.Empty;
    }

    /// <summary>
    /// Fills the slider with the machine's banners and lays out the buttons at y 80: with multi
    /// draw the single button sits at x -150 and multi at +150, otherwise single is centred at x 0.
    /// The countdown runs only for machines that allow free draws.
    /// </summary>
    public void SetupMachine(int MachineID)
    {
        _currentMachineID = MachineID;
        if (!ServerSettingManager.SharedManager.dict_GachaSettings.ContainsKey(_currentMachineID))
        {
            _currentMachineID = ServerSettingManager.SharedManager.dict_GachaSettings.FirstKey(0);
        }
        _currentMachineData = ServerSettingManager.SharedManager.dict_GachaSettings[_currentMachineID];

        m_CarouselSlider.SetSliderContent(_currentMachineData.BannerDataList);

        _btnMulti.SetActive(_currentMachineData.CanMultiDraw);
        if (_currentMachineData.CanMultiDraw)
        {
            m_BtnSingle.transform.localPosition = new Vector3(-150f, 80f, 0f);
            _btnMulti.transform.localPosition = new Vector3(150f, 80f, 0f);
        }
        else
        {
            m_BtnSingle.transform.localPosition = new Vector3(0f, 80f, 0f);
        }

        m_FreeDrawCountDown.gameObject.SetActive(_currentMachineData.CanFreeDraw);
        if (_currentMachineData.CanFreeDraw)
        {
            updateCountDownText();
            startCountDown();
        }
        else
        {
            stopCountDown();
        }

        // Ticket count is refreshed before the buttons because the ticket branch of
        // UpdateDrawButtons reads _ticketsCount.
        UpdateTicketCount();
        UpdateDrawButtons();
    }

    private IEnumerator positionCatalog()
    {
        yield return new WaitForSeconds(0.08f);
        m_Catalog.m_ScrollView.transform.localPosition = new Vector3((-343) * _currentMachineID, 44f, 0f);
        m_Catalog.m_ScrollView.panel.clipOffset = new Vector2(343 * _currentMachineID, 0f);
    }
    /// <summary>
    /// Reselecting the current machine is ignored so it is not rebuilt.
    /// </summary>
    private void OnCatalogUpdate(int MachineID)
    {
        if (_currentMachineID != MachineID)
        {
            _currentMachineID = MachineID;
            SetupMachine(_currentMachineID);
        }
    }

    /// <summary>
    /// The multi-draw tip shows only while the player's "gachapon_10_draw_count" meta value is
    /// missing or zero.
    /// </summary>
    public void UpdateDrawTips()
    {
        int won10Count = 0;
        if (MainGameController.RunningGame.playerInfo.MetaNode["gachapon_10_draw_count"] != null)
        {
            won10Count = MainGameController.RunningGame.playerInfo.MetaNode["gachapon_10_draw_count"].AsInt;
        }
        multiDrawTips.SetActive(won10Count == 0);
    }

    /// <summary>
    /// Ticket quantity is zero when the player has no "9003004" entry; the label shows owned count
    /// over TICKET_COST, e.g. 3 owned gives 3/1 inside colour markup.
    /// </summary>
    public void UpdateTicketCount()
    {
        PlayerData playerData = MainGameController.RunningGame.playerInfo;
        _ticketsCount = playerData.itemDict.ContainsKey("9003004") ? playerData.itemDict["9003004"].ItemQTY : 0;
        m_TicketRemain.text = "[04FE00]" + _ticketsCount.ToString() + "[-]" + "/" + TICKET_COST.ToString();
    }

    /// <summary>
    /// The single button takes one of three states in priority order: free draw (no asset, free
    /// sprite shown, moved to x -82 when the language is "en"), ticket at TICKET_COST, or the
    /// machine's SingleCost. The AssetType set here later decides cost_type in GetSummonParam; the
    /// multi button always shows MultiCost.
    /// </summary>
    public void UpdateDrawButtons()
    {
        if (_currentMachineData != null)
        {
            if (_currentMachineData.CanFreeDraw && MainGameController.RunningGame.playerInfo.CanFreeDraw)
            {
                m_BtnSingle.ActivateUIElements(false);
                m_BtnSingle.AssetType = RewardType.NONE;
                _ticketHolder.SetActive(false);
                freeSprite.SetActive(true);
                m_BtnSingle.AssetIcon.gameObject.SetActive(false);
                if(Config.Language == "en")
                {
                    freeSprite.transform.localPosition = new Vector3(-82,0,0);
                }
            }
            else if (_currentMachineData.CanUseTicket && _ticketsCount > 0)
            {
                m_BtnSingle.ActivateUIElements(false);
                _ticketHolder.SetActive(true);
                freeSprite.SetActive(false);
                m_BtnSingle.AssetIcon.gameObject.SetActive(true);
                m_BtnSingle.AssetType = RewardType.Item;
                m_BtnSingle.AssetID = "9003004";
                m_BtnSingle.Value = TICKET_COST;
            }
            else
            {
                m_BtnSingle.ActivateUIElements(true);
                _ticketHolder.SetActive(false);
                freeSprite.SetActive(false);
                m_BtnSingle.AssetIcon.gameObject.SetActive(true);
                m_BtnSingle.AssetType = _currentMachineData.SingleCost.RewardType;
                m_BtnSingle.AssetID = _currentMachineData.SingleCost.AssetId;
                m_BtnSingle.Value = _currentMachineData.SingleCost.Value;
            }

            if (_currentMachineData.CanMultiDraw)
            {
                m_BtnMulti.AssetType = _currentMachineData.MultiCost.RewardType;
                m_BtnMulti.AssetID = _currentMachineData.MultiCost.AssetId;
                m_BtnMulti.Value = _currentMachineData.MultiCost.Value;
            }

        }

    }

    /// <summary>
    /// Nothing happens when the new-day relogin check returns true. A free draw skips the
    /// confirmation dialog and forces AssetType to NONE so the request sends cost_type 1; otherwise
    /// only a gem shortfall stops the click before the dialog.
    /// </summary>
    public void OnBtnSingleDrawClicked()
    {
        MainGameController.RunningGame.pageManager.TutorialControl.Hide();

        if (MainSceneController.Instance.CheckNewDayRelogin())
        {
            return;
        }

        _drawType = DRAW_TYPE_SINGLE;

        if (_currentMachineData.CanFreeDraw && MainGameController.RunningGame.playerInfo.CanFreeDraw)
        {
            m_BtnSingle.AssetType = RewardType.NONE;
            OnConfirmSummonClick();
        }
        else
        {
            if (!m_BtnSingle.HasEnoughAsset() && m_BtnSingle.AssetType == RewardType.Gem)
                return;

            Utility.ShowConfirmPurchaseDialog(
                Localization.Get("popup_summon_confirm")
                , Localization.Get("summon")
                , m_BtnSingle.AssetType
                , m_BtnSingle.Value
                , m_BtnSingle.AssetID
                , OnConfirmSummonClick
                , null);
        }
    }

    /// <summary>
    /// Same relogin and gem guards as the single draw; the dialog shows MultiCost with an empty
    /// asset ID, and _drawType becomes multi so GetSummonParam sends "ten".
    /// </summary>
    public void OnBtnMultiDrawClicked()
    {
        if (MainSceneController.Instance.CheckNewDayRelogin())
        {
            return;
        }
        if (!m_BtnMulti.HasEnoughAsset() && m_BtnMulti.AssetType == RewardType.Gem)
            return;

        Utility.ShowConfirmPurchaseDialog(
                Localization.Get("popup_summon_confirm")
                , Localization.Get("summon")
                , _currentMachineData.MultiCost.RewardType
                , _currentMachineData.MultiCost.Value
                , string.Empty
                , OnConfirmSummonClick
                , null);
        _drawType = DRAW_TYPE_MULTI;
    }

    /// <summary>
    /// Every request carries "type", "id" and "cost_type". Multi always sends cost_type 0; single
    /// maps the button's AssetType NONE to 1, Item to 2 and anything else to 0. E.g. a ticket draw
    /// on machine 3 sends type "once", id 3, cost_type 2.
    /// </summary>
    private Hashtable GetSummonParam()
    {
        Hashtable parameter = new Hashtable();
        if (_drawType == DRAW_TYPE_MULTI)
        {
            parameter.Add("type", API_PARAM_MULTI);
            parameter.Add("id", _currentMachineID);
            RewardType cost = m_BtnMulti.AssetType;
            parameter.Add("cost_type", 0);
        }
        else
        {
            parameter.Add("type", API_PARAM_SINGE);
            parameter.Add("id", _currentMachineID);
            RewardType cost = m_BtnSingle.AssetType;
            switch (cost)
            {
                case RewardType.NONE:
                    parameter.Add("cost_type", 1);
                    break;
                case RewardType.Item:
                    parameter.Add("cost_type", 2);
                    break;
                default:
                    parameter.Add("cost_type", 0);
                    break;
            }
        }
        return parameter;
    }

    /// <summary>
    /// Posts the draw with dontShowError set, so the failure delegate shows its own alert; on
    /// _OPENING_TIME_EXPIRED its OK action rebuilds the root view and reopens the summon page,
    /// whose catalog then drops the closed machine.
    /// </summary>
    private void OnConfirmSummonClick()
    {
        backButtonHandler = null;

        SoundManger.PlaySound(SoundManger.SoundEffectType.btn_confirm);

        Utility.showLoadingIndicator();

        int won10Count = 0;
        if (MainGameController.RunningGame.playerInfo.MetaNode["gachapon_10_draw_count"] != null)
        {
            won10Count = MainGameController.RunningGame.playerInfo.MetaNode["gachapon_10_draw_count"].AsInt;
        }

        APIRequest request = new APIRequest(APIPath.SummonPet, NetworkHandler.HTTP_METHOD_POST, GetSummonParam());
        request.dontShowError = true;

        APIRequester.Instance.SendAPIRequestWithResponse(
            request,
            delegate(JSONNode responseJSONNode)
            {
                onSuccessDrawCallback(responseJSONNode);
            },
            delegate(WWW www, APIError apiError)
            {
                if (apiError.code == APIErrorCode._OPENING_TIME_EXPIRED)
                {
                    string title = Localization.Get("notice");
                    string message = Localization.Get("11024_OPENING_TIME_EXPIRED");
                    string buttonLabel = string.Empty;
                    System.Action okCallback = delegate()
                    {
                        MainSceneController.Instance.SwitchRootView(
                            delegate()
                            {
                                MainSceneController.Instance.OnClick_PageSummon();
                            });
                    };
                    Utility.ShowAlertMessageBox(title, message, buttonLabel, okCallback, NGUIText.Alignment.Center);
                }
                else
                {
                    Utility.ShowAlertMessageBox(Localization.Get("notice"), apiError.message, string.Empty, null, NGUIText.Alignment.Center);
                }

                Utility.hideHalfLoadingIndicator();
            },
            delegate(JSONNode updatedObj)
            {
                Utility.hideHalfLoadingIndicator();
                if (updatedObj["item"] != null)
                {
                    // The server's "item" value replaces the local ticket quantity rather than
                    // being subtracted from it.
                    MainGameController.RunningGame.playerInfo.itemDict["9003004"].ItemQTY = updatedObj["item"].AsInt;
                }
                UpdateTicketCount();
                UpdateDrawButtons();
            },
            10f, false
            );
    }

    /// <summary>
    /// Reads only the first cost entry: a gem cost is just recorded for analytics, while an item
    /// cost is subtracted from the local tickets, e.g. value 1 with 5 tickets leaves 4. Every
    /// reward's asset ID then goes to GA.Summon before the result animation starts.
    /// </summary>
    private void onSuccessDrawCallback(JSONNode node)
    {
        Utility.showLoadingIndicator();

        {
            UpdateDrawTips();
            if (MainSceneController.Instance != null)
            {
                MainSceneController.Instance.CountDownFreeDraw();
            }

            m_CarouselSlider.ActivateAddons(false);

            int gemCost = 0;
            int ticketCost = 0;

            RewardType cost = (RewardType)node["cost"].AsArray[0]["asset_type"].AsInt;
            int value = node["cost"].AsArray[0]["value"].AsInt;

            if (cost == RewardType.Gem)
            {
                gemCost = value;
            }
            else if (cost == RewardType.Item)
            {
                MainGameController.RunningGame.playerInfo.itemDict["9003004"].ItemQTY -= value;
                UpdateTicketCount();
                ticketCost = value;
            }

            hadSummon = true;

            NM.ScheduleFreeDraw();
            Utility.hideHalfLoadingIndicator();
            _nodeData = node;

            JSONArray rewards = node["rewards"].AsArray;
            string[] petIds = new string[rewards.Count];
            for (int i = 0; i < rewards.Count; i++)
            {
                RewardData reward = new RewardData(rewards[i]);
                petIds[i] = reward.AssetId;
            }

            GA.Summon(gemCost, ticketCost, petIds);

            PlayResultAnimation(rewards);
        }
    }

    /// <summary>
    /// Rewards with an empty AssetId are dropped. The page switches to full screen, the result
    /// prefab is placed under this page's grandparent, and the catalog is hidden until the finish
    /// callback shows it again.
    /// </summary>
    public void PlayResultAnimation(JSONArray rewardList)
    {
        MainSceneController.Instance.blockBackButton = true;
        List<RewardData> resultList = new List<RewardData>();
        foreach (JSONNode rewardNode in rewardList)
        {
            RewardData data = new RewardData(rewardNode);
            if (!string.IsNullOrEmpty(data.AssetId))
                resultList.Add(data);
        }
        startupUIMode = NavBar.NavBarMode._6FullScreen;
        NavBar.shardedNavBar.SetUIMode(NavBar.NavBarMode._6FullScreen, false);

        GameObject go = Instantiate(_summonResultPrefab) as GameObject;
        go.transform.parent = gameObject.transform.parent.parent;
        go.transform.localPosition = Vector3.zero;
        go.transform.localScale = Vector3.one;
        SummonResultController rsController = go.GetComponent<SummonResultController>();
        summonAnimationGo = go;
        rsController.SetResultDetail(_currentMachineData.MachineID, resultList, () => {
            UpdateTicketCount();
            UpdateDrawButtons();
            updateCountDownText();
            startCountDown();
            // Cleared before didAppear so that call takes its full path instead of the path used
            // while a result is showing.
            summonAnimationGo = null;

            didAppear();
            m_Catalog.gameObject.SetActive(true);
            Resources.UnloadUnusedAssets();
            hadSummon = false;
        });
        m_Catalog.gameObject.SetActive(false);

        Utility.hideHalfLoadingIndicator();
    }

    /// <summary>
    /// Single-pet result; its controller gets ShowPopup as the finish action.
    /// </summary>
    public void PlayResultAnimation(string petID, bool isGod, int fragments = 0)
    {
        SummonResultPageController rsController = setupResultController();
        rsController.SetResultDetail(petID, isGod, fragments);
    }

    /// <summary>
    /// Multi-pet result; built with no finish action, so no popup follows.
    /// </summary>
    public void PlayResultAnimation(List<SummonPetData> dataList)
    {
        SummonResultPageController rsController = setupResultController(false);
        rsController.SetMultiResultDetail(_currentMachineData.MachineID, dataList);
    }

    /// <summary>
    /// Unlike the JSON overload, this path sets neither summonAnimationGo nor startupUIMode.
    /// </summary>
    private SummonResultPageController setupResultController(bool hasCallback = true)
    {
        NavBar.shardedNavBar.SetUIMode(NavBar.NavBarMode._6FullScreen, false);

        GameObject go = Instantiate(_summonResultPrefab) as GameObject;
        go.transform.parent = gameObject.transform.parent.parent;
        go.transform.localPosition = Vector3.zero;
        go.transform.localScale = Vector3.one;

        SummonResultPageController rsController = go.GetComponent<SummonResultPageController>();

        if (hasCallback)
            rsController.OnFinished = ShowPopup;

        return rsController;
    }

    /// <summary>
    /// Turns slider add-ons back on and fills the popup with the stored draw response when it has a
    /// SummonResultPopup component.
    /// </summary>
    private void ShowPopup()
    {
        m_CarouselSlider.ActivateAddons(true);
        GameObject go = CommonMethod.ShowPopUpPage(_summonResultPopup, false);

        if (go.GetComponent<SummonResultPopup>() != null)
        {
            go.GetComponent<SummonResultPopup>().SetupSummonResult(_nodeData);
        }

        MainSceneController.ActivateMainScene(true);
    }

    public override void TitleBarAfterIn()
    {
        base.TitleBarAfterIn();
        NavTitleBar navbar = NavBar.shardedNavBar.navTitleBar;
        NavBar.shardedNavBar.navTitleBar.rightBtn.btnLabel.text = Localization.Get("summonContent");
        // Old listeners are removed first so entering the page again does not stack ShowSummonPool
        // handlers.
        NavBar.shardedNavBar.navTitleBar.rightBtn.onClick.RemoveAllListeners();
        NavBar.shardedNavBar.navTitleBar.rightBtn.onClick.AddListener(ShowSummonPool);
    }

    public void ShowSummonPool()
    {
        // Shows the current machine's Description text in a scrollable, left-aligned box.
        Utility.ShowScrollAlertMessageBox(Localization.Get("summonContent"), _currentMachineData.Description, string.Empty, null, NGUIText.Alignment.Left, true);
    }
}

/// <summary>
/// Derives a pet ID, god flag and fragment count from one RewardData.
/// </summary>
public class SummonPetData
{
    private bool _isPetGod = false;
    private int _fragments = 0;
    private string _petID = string.Empty;
    private RewardData _rewardData;

    public SummonPetData(RewardType AssetType, string AssetID, int Value)
    {
        _rewardData = new RewardData(AssetType, AssetID, Value);
        assignValue();
    }

    /// <summary>
    /// A null node leaves the defaults: empty PetID, IsPetGod false, Fragments 0, and DataReward
    /// null.
    /// </summary>
    public SummonPetData(JSONNode nodeData)
    {
        if (nodeData != null)
        {
            _rewardData = new RewardData(nodeData);
            assignValue();
        }
    }

    /// <summary>
    /// GodFragment and GodPet count as god; PetFragment and GodFragment put the reward Value into
    /// Fragments. E.g. GodFragment with value 30 gives true and 30, GodPet gives true and 0.
    /// </summary>
    private void assignValue()
    {
        if (_rewardData != null)
        {
            PetID = _rewardData.AssetId;
            IsPetGod = (_rewardData.RewardType == RewardType.GodFragment || _rewardData.RewardType == RewardType.GodPet);
            Fragments = (_rewardData.RewardType == RewardType.PetFragment || _rewardData.RewardType == RewardType.GodFragment) ? _rewardData.Value : 0;
        }
    }


    public string PetID
    {
        get
        {
            return _petID;
        }
        set
        {
            _petID = value;
        }
    }

    public bool IsPetGod
    {
        get
        {
            return _isPetGod;
        }
        set
        {
            _isPetGod = value;
        }
    }

    public int Fragments
    {
        get
        {
            return _fragments;
        }
        set
        {
            _fragments = value;
        }
    }

    public RewardData DataReward
    {
        get
        {
            return _rewardData;
        }
    }
}
