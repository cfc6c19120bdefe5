/*
 * Lists the player's pets or gods that reach the star threshold from server settings and still
 * hold star soul, and lets the player trade that soul for points. Setup or switchList picks the
 * type, toggles the matching group and rebuilds the scroll data. ShowExchangePopUp totals soul per
 * rarity into Summon and Event buckets and opens the result popup. The popup's response callbacks
 * write the server's per-item soul back into player data, rebuild the list and refresh the parent
 * page's point label. The parent SpiritRecyclePage is also called for its list and switch-button
 * prompts.
 */
using System.Collections.Generic;
using UnityEngine;
using GameEngine_Pet;

public class SpiritRecycleListPage : PageControllerBase
{
    public SpiritRecyclePage RecycleMainPage;
    public GameObject petGroup;
    public UIScrollModule petScroll;
    public GameObject godGroup;
    public UIScrollModule godScroll;
    public UIButton exchangeButton;
    public UILabel exchangeLabel;

    /// <summary>
    /// Current type, set by Setup and switchList; Start, ShowExchangePopUp and both response
    /// callbacks read it to choose between pets and gods. It stays at its default until one of
    /// those setters runs.
    /// </summary>
    private SpiritRecyclePage.SpiritShopType shopType;

    /// <summary>
    /// Cached eligible entries from the last SetupPetList or SetupGodList run. Their counts drive
    /// the exchange button and the prompts, and ShowExchangePopUp sorts and totals them.
    /// </summary>
    private List<PetSerializedData_v2> showPetList = new List<PetSerializedData_v2>();
    private List<GodSerializedData> showGodList = new List<GodSerializedData>();

    /// <summary>
    /// Cleared in Start; the parent page only re-runs Setup on a tab return once this is false.
    /// </summary>
    public bool firstIn = true;
    /// <summary>
    /// Each of these flags makes switchList rebuild that type's list only on the first switch made
    /// while this component is active.
    /// </summary>
    public bool firstSwitchPet = true;
    public bool firstSwitchGod = true;

    public override void pageSignature()
    {
        signature = PageSignature.SpiritRecyclePage;
    }

    public override void Start()
    {
        // Binds each scroll pool to its cell callback before Setup hands the pools any data.
        StartCoroutine(petScroll.initPool(35, PetCellUpdate, 5, 2));
        StartCoroutine(godScroll.initPool(10, GodCellUpdate, 1, 2));

        // Cleared before Setup so that later returns from the shop tab may refresh this list.
        firstIn = false;
        Setup(shopType);

        // Lights the switch-type button notice when the other type has an eligible entry. In Pet
        // mode it scans gods and in God mode it scans pets, stopping at the first match.
        switch (shopType)
        {
            case SpiritRecyclePage.SpiritShopType.Pet:
            {
                foreach (KeyValuePair<string, GodSerializedData> data in MainGameController.RunningGame.playerInfo.GodPetList)
                {
                    if (data.Value.starData.Id >= ServerSettingManager.SharedManager.god_star_limit && data.Value.starSoul > 0)
                    {
                        RecycleMainPage.ShowChangeButtonPrompt(true);
                        break;
                    }
                }
                    break;
            }
            case SpiritRecyclePage.SpiritShopType.God:
            {
                foreach (KeyValuePair<string, PetSerializedData_v2> data in MainGameController.RunningGame.playerInfo.PetList)
                {
                    if (data.Value.starData.ID >= ServerSettingManager.SharedManager.pet_star_limit && data.Value.starSoul > 0)
                    {
                        RecycleMainPage.ShowChangeButtonPrompt(true);
                        break;
                    }
                }
                    break;
            }
        }
    }

    /// <summary>
    /// Stores the mode and lets switchList toggle the groups and labels. It then rebuilds the list
    /// for that mode so the scroll and the exchange button reflect current player data.
    /// </summary>
    public void Setup(SpiritRecyclePage.SpiritShopType mode)
    {
        shopType = mode;
        switchList(mode);
        switch (mode)
        {
            case SpiritRecyclePage.SpiritShopType.Pet:
                SetupPetList();
                break;
            case SpiritRecyclePage.SpiritShopType.God:
                SetupGodList();
                break;
        }
    }

    public void switchList(SpiritRecyclePage.SpiritShopType mode)
    {
        shopType = mode;
        switch (mode)
        {
            case SpiritRecyclePage.SpiritShopType.Pet:
                petGroup.SetActive(true);
                godGroup.SetActive(false);
                // Uses the cached count; SetupPetList overwrites the button state whenever it
                // rebuilds.
                exchangeButton.isEnabled = showPetList.Count > 0;
                exchangeLabel.text = Localization.Get("SpiritExchangeButton");

                // Builds only on the first pet switch and only while the component is active.
                // Later switches reuse showPetList until Setup or a response callback rebuilds it.
                if (firstSwitchPet && isActiveAndEnabled)
                {
                    SetupPetList();
                    firstSwitchPet = false;
                }
                
                RecycleMainPage.ShowPetListPrompt(showPetList.Count > 0);
                    
                // The switch-button notice reflects the other type's cached list, for example any
                // gods with soul while pets are shown.
                if (isActiveAndEnabled)
                {
                    RecycleMainPage.ShowChangeButtonPrompt(showGodList.Count > 0);
                }

                break;

            case SpiritRecyclePage.SpiritShopType.God:
                petGroup.SetActive(false);
                godGroup.SetActive(true);
                exchangeButton.isEnabled = showGodList.Count > 0;
                exchangeLabel.text = Localization.Get("GodSpiritExchangeButton");

                if (firstSwitchGod && isActiveAndEnabled)
                {
                    SetupGodList();
                    firstSwitchGod = false;
                }

                RecycleMainPage.ShowPetListPrompt(showGodList.Count > 0);

                if (isActiveAndEnabled)
                {
                    RecycleMainPage.ShowChangeButtonPrompt(showPetList.Count > 0);
                }
                break;
        }
    }

    /// <summary>
    /// Rebuilds showPetList and the scroll data from PetList, keeping pets whose star id reaches
    /// pet_star_limit and whose starSoul is positive. For example, with a limit of 5 a pet at 5
    /// with 3 soul is kept, and one at 5 with 0 soul is dropped. The scroll takes a
    /// List&lt;object&gt;, so a separate list is filled alongside the typed cache.
    /// </summary>
    public void SetupPetList()
    {
        List<object> showList = new List<object>();
        showPetList.Clear();

        foreach (KeyValuePair<string, GameEngine_Pet.PetSerializedData_v2> data in MainGameController.RunningGame.playerInfo.PetList)
        {
            if (data.Value.starData.ID >= ServerSettingManager.SharedManager.pet_star_limit && data.Value.starSoul > 0)
            {
                showPetList.Add(data.Value);
                PetSerializedData_v2 petData = data.Value;
                showList.Add(petData);
            }
        }
        petScroll.SetDataList(showList);

        // An empty result disables the exchange button.
        exchangeButton.isEnabled = showList.Count > 0;
    }

    /// <summary>
    /// God counterpart of SetupPetList: filters GodPetList by god_star_limit and a positive
    /// starSoul and fills the god scroll.
    /// </summary>
    public void SetupGodList()
    {
        List<object> showList = new List<object>();
        showGodList.Clear();

        foreach (KeyValuePair<string, GodSerializedData> data in MainGameController.RunningGame.playerInfo.GodPetList)
        {
            if (data.Value.starData.Id >= ServerSettingManager.SharedManager.god_star_limit && data.Value.starSoul > 0)
            {
                showGodList.Add(data.Value);
                GodSerializedData godData = data.Value;
                showList.Add(godData);
            }
        }
        godScroll.SetDataList(showList);

        exchangeButton.isEnabled = showList.Count > 0;
    }

    /// <summary>
    /// Scroll cell callback. The data must be a PetSerializedData_v2 or the cast throws, and a null
    /// entry leaves the cell's icon unchanged.
    /// </summary>
    protected void PetCellUpdate(GameObject go, object data)
    {
        PetSerializedData_v2 petData = (PetSerializedData_v2)data;
        PetIconController_v2 controller = go.GetComponent<PetIconController_v2>();

        if (petData != null)
        {
            controller.setupIcon(petData, PetIconController_v2.Mode.SpiritExchange, false, true, false);
        }
    }

    /// <summary>
    /// God cell callback with the same cast and null rules; it fills the cell's
    /// GodBannerController.
    /// </summary>
    protected void GodCellUpdate(GameObject go, object data)
    {
        GodSerializedData godData = (GodSerializedData)data;
        GodBannerController controller = go.GetComponent<GodBannerController>();

        if (godData != null)
        {
            controller.importGodData(godData, GodBannerController.DisplayMode.SpiritExchange, false);
        }
    }

    /// <summary>
    /// Totals starSoul per rarity for the current type, splitting entries into the Summon collect
    /// type and every other collect type, which counts as Event. It then opens the result popup and
    /// wires its two response callbacks back to this page.
    /// </summary>
    public void ShowExchangePopUp()
    {
        Dictionary<Rarity, int> SummonPetList = new Dictionary<Rarity, int>();
        Dictionary<Rarity, int> EventPetList = new Dictionary<Rarity, int>();

        switch (shopType)
        {
            case SpiritRecyclePage.SpiritShopType.Pet:
                // Orders the cached list by rarity value, highest first. With rarities 3 and 1,
                // x=3 and y=1 give -2, so 3 sorts first.
                showPetList.Sort(delegate (PetSerializedData_v2 x, PetSerializedData_v2 y)
                {
                    return (int)y.rarity - (int)x.rarity;
                });

                foreach (PetSerializedData_v2 petData in showPetList)
                {
                    // For example, two Summon pets of one rarity with 4 and 6 soul give that
                    // rarity 10, while an Event pet of the same rarity is summed separately.
                    if (petData.collectType == CollectType.Summon)
                    {
                        if (!SummonPetList.ContainsKey(petData.rarity))
                        {
                            SummonPetList[petData.rarity] = petData.starSoul;
                        }
                        else
                        {
                            SummonPetList[petData.rarity] += petData.starSoul;
                        }
                    }
                    else
                    {
                        if (!EventPetList.ContainsKey(petData.rarity))// Summon/Event
                        {
                            EventPetList[petData.rarity] = petData.starSoul;
                        }
                        else
                        {
                            EventPetList[petData.rarity] += petData.starSoul;
                        }
                    }
                }
                break;

            case SpiritRecyclePage.SpiritShopType.God:
                showGodList.Sort(delegate (GodSerializedData x, GodSerializedData y)
                {
                    return (int)y.rarity - (int)x.rarity;
                });

                foreach (GodSerializedData godData in showGodList)
                {
                    if (godData.collectType == CollectType.Summon)
                    {
                        if (!SummonPetList.ContainsKey(godData.rarity))
                        {
                            SummonPetList[godData.rarity] = godData.starSoul;
                        }
                        else
                        {
                            SummonPetList[godData.rarity] += godData.starSoul;
                        }
                    }
                    else
                    {
                        if (!EventPetList.ContainsKey(godData.rarity))// Summon/Event
                        {
                            EventPetList[godData.rarity] = godData.starSoul;
                        }
                        else
                        {
                            EventPetList[godData.rarity] += godData.starSoul;
                        }
                    }
                }
                break;
        }

        // The popup prefab is loaded from Resources on each call. If the loaded object lacks
        // SpiritRecycleResultPopup, no data or callbacks are set.
        GameObject o = CommonMethod.ShowPopUpPage(Resources.Load("Prefabs/Pages UI/SpiritRecycle/SpiritRecycleResultPopup") as GameObject, false);

        SpiritRecycleResultPopup controller = o.GetComponent<SpiritRecycleResultPopup>();
        if (controller != null)
        {
            controller.SetupData(SummonPetList, EventPetList, shopType);
            // Both callbacks rebuild this list after the server replies: ExchangeCompleted on
            // success and ModifiedPetData on the modified-data path.
            controller.ExchangeCompleted = ExchangeSucessCallback;
            controller.ModifiedPetData = ModifiedPetDataCallback;
        }
    }

    /// <summary>
    /// Applies the server's per-item soul values to player data for each returned serial id found
    /// in PetList or GodPetList; other ids are skipped. It then rebuilds the list with the same
    /// filter, updates the point label and hides the list prompt.
    /// </summary>
    public void ExchangeSucessCallback(SimpleJSON.JSONNode petNode)
    {
        switch (shopType)
        {
            case SpiritRecyclePage.SpiritShopType.Pet:
            {
                if (petNode["pet_serial"] != null)
                {
                    foreach (SimpleJSON.JSONNode childNode in petNode["pet_serial"].AsArray)
                    {
                        if (MainGameController.RunningGame.playerInfo.PetList.ContainsKey(childNode["pet_serial_id"]))
                        {
                            MainGameController.RunningGame.playerInfo.PetList[childNode["pet_serial_id"]].UpdateSoulAfterRecycle(childNode);
                        }
                    }
                }
                SetupPetList();
                break;
            }
            case SpiritRecyclePage.SpiritShopType.God:
            {
                if (petNode["pet_god_serial"] != null)
                {
                    foreach (SimpleJSON.JSONNode childNode in petNode["pet_god_serial"].AsArray)
                    {
                        if (MainGameController.RunningGame.playerInfo.GodPetList.ContainsKey(childNode["pet_god_id"]))
                        {
                            MainGameController.RunningGame.playerInfo.GodPetList[childNode["pet_god_id"]].UpdateSoulAfterRecycle(childNode);
                        }
                    }
                }
                SetupGodList();
                break;
            }
        }
        
        RecycleMainPage.UpdateCurrentPoint();
        RecycleMainPage.ShowPetListPrompt(false);
    }

    /// <summary>
    /// Performs the same data update and rebuild for the modified-data response, but only refreshes
    /// the point label and leaves the list prompt as it was.
    /// </summary>
    public void ModifiedPetDataCallback(SimpleJSON.JSONNode petNode)
    {
        switch (shopType)
        {
            case SpiritRecyclePage.SpiritShopType.Pet:
            {
                if (petNode["pet_serial"] != null)
                {
                    foreach (SimpleJSON.JSONNode childNode in petNode["pet_serial"].AsArray)
                    {
                        if (MainGameController.RunningGame.playerInfo.PetList.ContainsKey(childNode["pet_serial_id"]))
                        {
                            MainGameController.RunningGame.playerInfo.PetList[childNode["pet_serial_id"]].UpdateSoulAfterRecycle(childNode);
                        }
                    }
                }
                SetupPetList();
                break;
            }
            case SpiritRecyclePage.SpiritShopType.God:
            {
                if (petNode["pet_god_serial"] != null)
                {
                    foreach (SimpleJSON.JSONNode childNode in petNode["pet_god_serial"].AsArray)
                    {
                        if (MainGameController.RunningGame.playerInfo.GodPetList.ContainsKey(childNode["pet_god_id"]))
                        {
                            MainGameController.RunningGame.playerInfo.GodPetList[childNode["pet_god_id"]].UpdateSoulAfterRecycle(childNode);
                        }
                    }
                }
                SetupGodList();
                break;
            }
        }
        RecycleMainPage.UpdateCurrentPoint();
    }
}
