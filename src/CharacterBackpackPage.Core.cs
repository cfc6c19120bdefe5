using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GameEngine_Pet;

/// <summary>
/// The part of the pet/god backpack page that its other three files call: the modes the main
/// scene, the profile and the tower set up, where each mode's list comes from, the pooled cells,
/// the filters of a pet, and the taps on icons (details, team picks, the leader pick).
/// </summary>
public partial class CharacterBackpackPage
{
    public delegate void ConfirmSelectionDelegate(List<CharacterBaseInfo_v2> selectedPetDatalist = null);

    /// <summary>The god banners of the god modes, by pet id.</summary>
    protected Dictionary<string, GodBannerController> dict_godBanners = new Dictionary<string, GodBannerController>();

    /// <summary>The list of summoned pets (true) or of the kinds held as fragments (false).</summary>
    public void setupPetListOutMode(bool summoned)
    {
        isPVPTeam = isExploreTeam = isPVPTowerTeam = false;
        Mode = summoned ? CharacterBackpackMode.PetBackpack : CharacterBackpackMode.PetBackpack_nonSummoned;
    }

    /// <summary>Picks one pet: the profile's leader pick (isLeader) or a single pet handed to confirmSelection.</summary>
    public void setupOnePetMode(bool isLeader)
    {
        isSelectLeader = isLeader;
        selectedPetList.Clear();
        Mode = CharacterBackpackMode.PetSelectOne;
    }

    /// <summary>Picks the tower's pet pool (up to pvpTowerPetPoolSelectedLimit) starting from the pool given.</summary>
    public void SetupPVPTowerPetPoolMode(List<PetSerializedData_v2> pool)
    {
        isPVPTowerTeam = true;
        selectedPetList.Clear();
        currentTeamData = new List<PetSerializedData_v2>(pool);
        Mode = CharacterBackpackMode.PVPTowerPetPoolSelection;
    }

    /// <summary>Picks a team's pets (up to teamSelectedLimit) starting from the team given.</summary>
    public void setupTeamSelectionMode(int teamId, List<PetSerializedData_v2> team)
    {
        teamID = teamId;
        selectedPetList.Clear();
        currentTeamData = new List<PetSerializedData_v2>(team);
        Mode = CharacterBackpackMode.BattleTeamSelection;
    }

    /// <summary>
    /// Fills dict_originData for the mode: the summoned pets and the kinds whose fragments can
    /// summon them for the pet list, the kinds held as fewer fragments for the fragment list, only
    /// summoned pets for picks, the gods held for the god modes (whose banners it builds).
    /// </summary>
    protected IEnumerator setupOriginData()
    {
        dict_originData.Clear();
        _petScrollModule.grid = petTable;
        ServerSettingManager settings = ServerSettingManager.SharedManager;
        if (mode == CharacterBackpackMode.AllGodBackpack || mode == CharacterBackpackMode.GodOneShootSelection || mode == CharacterBackpackMode.GodBackpack)
        {
            foreach (KeyValuePair<string, GodBaseInfo> pair in settings.dict_AllGodBaseInfo)
                if (pair.Value.SerialGodData != null || pair.Value.starSoul > 0) dict_originData[pair.Key] = pair.Value;
            setupGodBanners();
        }
        else
        {
            foreach (KeyValuePair<string, CharacterBaseInfo_v2> pair in settings.dict_AllPetBaseInfo)
            {
                if (exceptPets.Contains(pair.Key)) continue;
                PetSerializedData_v2 owned = pair.Value.SerialPetData;
                bool summoned = owned != null && owned.starData.ID >= 0;
                bool canSummon = !summoned && pair.Value.starSoul >= SummonNeed(pair.Value);
                if (mode == CharacterBackpackMode.PetBackpack_nonSummoned)
                {
                    if (!summoned && !canSummon && pair.Value.starSoul > 0) dict_originData[pair.Key] = pair.Value;
                }
                else if (mode == CharacterBackpackMode.PetBackpack)
                {
                    if (summoned || (owned != null && canSummon)) dict_originData[pair.Key] = pair.Value;
                }
                else if (summoned) dict_originData[pair.Key] = pair.Value;
            }
            // the fragment list has no sort or filter (willAppear sorts only the other pet lists),
            // and loading ran before this fill: its kinds go to the list here, most fragments first
            if (mode == CharacterBackpackMode.PetBackpack_nonSummoned)
                PetScrollModuleSetDataList(new List<object>(characterDataDefaultSorting(dict_originData).Values));
        }
        yield return null;
    }

    /// <summary>The fragments that summon a kind held only as fragments (its rarity's step -1).</summary>
    static int SummonNeed(CharacterBaseInfo_v2 kind)
    {
        Dictionary<int, ServerSettingManager.PetStarSetting> steps;
        ServerSettingManager.PetStarSetting step;
        if (ServerSettingManager.SharedManager.dict_AllPetRaritySettings.TryGetValue(kind.rarity, out steps) && steps.TryGetValue(-1, out step))
            return step.PetSpiritNeeded;
        return int.MaxValue;
    }

    void setupGodBanners()
    {
        foreach (GodBannerController b in dict_godBanners.Values) if (b != null) Destroy(b.gameObject);
        dict_godBanners.Clear();
        List<CharacterBaseInfo_v2> gods = new List<CharacterBaseInfo_v2>(characterDataDefaultSorting(dict_originData).Values);
        foreach (CharacterBaseInfo_v2 god in gods)
        {
            GameObject go = godBannerControllerPerfab != null ? (GameObject)Instantiate(godBannerControllerPerfab) : new GameObject();
            go.transform.parent = godGrid.transform;
            go.transform.localScale = Vector3.one;
            GodBannerController banner = go.GetComponent<GodBannerController>();
            banner.importGodData(god, mode == CharacterBackpackMode.GodOneShootSelection ? GodBannerController.DisplayMode.Selection : GodBannerController.DisplayMode.Normal, false);
            banner.onClick = godClicked;
            dict_godBanners[god.pet_id] = banner;
            _latestGodPetBanner = banner;
        }
        godGrid.Reposition();
    }

    /// <summary>The god banners shown, by pet id.</summary>
    public Dictionary<string, GodBannerController> GodBanners { get { return dict_godBanners; } }

    /// <summary>A god banner's tap: its detail page.</summary>
    protected void godClicked(GodBannerController banner)
    {
        GodBaseInfo god = banner.GodData as GodBaseInfo;
        if (god == null) return;
        GodDetailPage_v2 page = MainSceneController.Instance.GetGodDetail().GetComponent<GodDetailPage_v2>();
        pageManager.PushNewNavPageLayer(page, transform);
        page.importData(god);
    }

    /// <summary>Puts the pets into the pooled list (the pool is made on first use).</summary>
    protected void PetScrollModuleSetDataList(List<object> dataList)
    {
        if (_petScrollModule.elementPool == null || _petScrollModule.elementPool.Count == 0)
        {
            IEnumerator init = _petScrollModule.initPool(petCellDisplatLimit, scrollingUpdate_PetCell, 5, 1);
            while (init.MoveNext()) { }
        }
        _petScrollModule.SetDataList(dataList);
    }

    /// <summary>The groups of pets one after the other, each in its own order (a pet id seen once).</summary>
    protected Dictionary<string, CharacterBaseInfo_v2> MergeDictionaries(List<Dictionary<string, CharacterBaseInfo_v2>> groups)
    {
        Dictionary<string, CharacterBaseInfo_v2> merged = new Dictionary<string, CharacterBaseInfo_v2>();
        foreach (Dictionary<string, CharacterBaseInfo_v2> group in groups)
            foreach (KeyValuePair<string, CharacterBaseInfo_v2> pair in group)
                if (!merged.ContainsKey(pair.Key)) merged[pair.Key] = pair.Value;
        return merged;
    }

    protected SummonedPetFilterPopup.FilterEnum getFilterEnumByPeopertyID(int property)
    {
        return SummonedPetFilterPopup.FilterOfProperty(property);
    }

    protected SummonedPetFilterPopup.FilterEnum getFilterEnumByClanID(int clanId)
    {
        return SummonedPetFilterPopup.FilterOfClan(clanId);
    }

    /// <summary>Lets every icon of the list be selected (true) or not.</summary>
    protected void unlockAllIcon(bool unlock)
    {
        foreach (Transform cell in petTable.GetComponent<UIBetterGrid>().AllCells)
        {
            PetIconController_v2 icon = cell.GetComponent<PetIconController_v2>();
            if (icon != null) icon.unlockSelectMode(unlock);
        }
    }

    /// <summary>Works out the pets' notices again (after a pet changed).</summary>
    protected void CheckPrompt()
    {
        MainGameController.RunningGame.petInspector.checkPrompts();
    }

    /// <summary>A tap on a pet of the plain lists: its detail page.</summary>
    protected void petClicked(PetIconController_v2 icon)
    {
        CharacterBaseInfo_v2 petData = icon.PetData;
        if (petData == null) return;
        PetDetailPage_v2 page = MainSceneController.Instance.GetPetDetail(false).GetComponent<PetDetailPage_v2>();
        pageManager.PushNewNavPageLayer(page, transform);
        if (petData.SerialPetData != null && petData.SerialPetData.starData.ID >= 0) page.importData(petData.SerialPetData, true, true);
        else page.importData(petData, true, true);
        page.onPetDetailClose = delegate(CharacterBaseInfo_v2 data, bool hadUpdate)
        {
            if (hadUpdate && dict_tableIcons.ContainsKey(petData.pet_id))
                dict_tableIcons[petData.pet_id].setupIcon(petData, dict_tableIcons[petData.pet_id].DisplayMode, false, true);
        };
    }

    /// <summary>A long press in a pick: the pet's detail page.</summary>
    protected void petIconLongPressed(PetIconController_v2 icon)
    {
        petClicked(icon);
    }

    /// <summary>
    /// A pick: the leader pick makes the pet the leader and goes back; a single pick hands it to
    /// confirmSelection; a team or pool pick adds the pet (up to the limit) or takes it out.
    /// </summary>
    protected void iconPetSelected(PetIconController_v2 icon, bool isSelected, bool silent)
    {
        if (mode == CharacterBackpackMode.PetSelectOne)
        {
            PetSerializedData_v2 pet = icon.PetData.SerialPetData;
            if (isSelectLeader) SetLeader(pet);
            else
            {
                if (confirmSelection != null) confirmSelection(new List<CharacterBaseInfo_v2> { icon.PetData });
                pageManager.OnBackButtonTapped();
            }
            return;
        }
        int limit = mode == CharacterBackpackMode.PVPTowerPetPoolSelection ? pvpTowerPetPoolSelectedLimit : teamSelectedLimit;
        PetIconController_v2 inList = selectedPetList.Find(p => p.PetData.pet_id == icon.PetData.pet_id);
        if (isSelected)
        {
            if (inList != null) return;
            if (selectedPetList.Count >= limit)
            {
                icon.IsSelected = false;
                if (!silent) PopupAlert.ShowAlertMessage(Localization.Get("team_full"));
                return;
            }
            icon.IsSelected = true;
            selectedPetList.Add(icon);
        }
        else if (inList != null)
        {
            selectedPetList.Remove(inList);
            icon.IsSelected = false;
        }
    }

    /// <summary>The pets picked so far.</summary>
    public List<CharacterBaseInfo_v2> SelectedPets
    {
        get { return selectedPetList.ConvertAll(p => p.PetData); }
    }

    /// <summary>Hands the picks to confirmSelection (a tower pool pick: to the tower's pool) and goes back.</summary>
    public void ConfirmSelection()
    {
        if (mode == CharacterBackpackMode.PVPTowerPetPoolSelection)
            PVPTowerManager.instance.UpdatePlayerPetPool(selectedPetList.ConvertAll(p => p.PetData.SerialPetData.SerialId));
        if (confirmSelection != null) confirmSelection(SelectedPets);
        pageManager.OnBackButtonTapped();
    }

    void SetLeader(PetSerializedData_v2 pet)
    {
        if (pet == null) return;
        Hashtable par = new Hashtable();
        par.Add("serial", pet.SerialId);
        Utility.showLoadingIndicator(false);
        APIRequester.Instance.SendAPIRequestWithResponse(new APIRequest(APIPath.SetLeaderPet, NetworkHandler.HTTP_METHOD_POST, par), (json) =>
        {
            Utility.hideHalfLoadingIndicator();
            isSelectLeader = false;
            pageManager.OnBackButtonTapped();
            MainSceneController.Instance.ShowProfile();
        }, (www, error) => Utility.hideHalfLoadingIndicator());
    }
}
