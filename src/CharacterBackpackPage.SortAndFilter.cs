/*
 * Builds the ordered pet or god lists that the backpack page shows, and applies the player's sort
 * and filter choices to them. characterDataDefaultSorting picks a default order from the current
 * mode: it splits the input into groups, sorts each group, and returns a dictionary filled in that
 * order. OpenSortFilterPopup loads the current filter and sort lists into the popup and registers
 * setupPetListWithSortFilter as its close callback. That callback filters dict_originData, sorts
 * the result with PetComparer, feeds the scroll module, restores selection highlights and saves
 * both lists to PlayerPrefs, sharing mode, current_filterList, current_sortList and
 * selectedPetList with the rest of the class.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using SimpleJSON;
using GameEngine_Pet;

//pet backpack logic page
public partial class CharacterBackpackPage : PageControllerBase {

    //MODIFIED20160526 - 平板的絕對座標調整不同才需要拆class

    public enum CharacterBackpackMode {
        PetBackpack, //用作主截面的查看
        PetSelectOne, //OBSOLETE 1V1 PVP的選寵part
        PetSelectMulti, //OBSOLETE 3V3 PVP的選寵part
        PetMergeTarget, //松鼠合成的目標選擇
        PetMergeMaterial, //松鼠合成的素材選擇
        PetEvolveTarget, //進化的目標選擇
        PetEvolveMaterial, //進化的素材選擇
        PetBackpack_nonSummoned, //用同類收仔
        PetSnatch, //簡易苗床器
        BattleTeamSelection, //戰鬥要選的3個英雄
        GodBackpack, //守護神背包
        AllGodBackpack, //神桌的背包 同守護神 只是沒有排除指定的守護神serial
        GodMergeTarget, //守護神學技能的選擇目標
        GodMergeMaterial, //守護神合成素材選擇
        GodOneShootSelection, //守護神一鍵合成素材
        GodTeamSelection, //守護神編隊
        PVPTowerPetPoolSelection  //豪華版
    }

    /// <summary>
    /// Returns a new dictionary whose insertion order is the display order; the caller's dictionary
    /// is not changed. Modes without a branch here, such as GodBackpack or PetMergeTarget, get an
    /// empty dictionary back.
    /// </summary>
    protected Dictionary<string, CharacterBaseInfo_v2> characterDataDefaultSorting(Dictionary<string, CharacterBaseInfo_v2> dict_petInfo) {

        Dictionary<string, CharacterBaseInfo_v2> dict_sortedPetInfo = new Dictionary<string, CharacterBaseInfo_v2>();

        //Extra
        if (mode == CharacterBackpackMode.PetBackpack || mode == CharacterBackpackMode.PetSelectOne) {
            Dictionary<string, CharacterBaseInfo_v2> dict_unsummoned = new Dictionary<string, CharacterBaseInfo_v2>();
            Dictionary<string, CharacterBaseInfo_v2> dict_primaryPet = new Dictionary<string, CharacterBaseInfo_v2>();
            Dictionary<string, CharacterBaseInfo_v2> dict_teamPet = new Dictionary<string, CharacterBaseInfo_v2>();
            Dictionary<string, CharacterBaseInfo_v2> dict_normalPet = new Dictionary<string, CharacterBaseInfo_v2>();
            foreach (var data in dict_petInfo) {
                // The evolve threshold is read from the rarity settings under key -1, so every
                // pet's rarity must have that entry or the lookup throws.
                if (data.Value.SerialPetData.starData.ID == -1 && data.Value.starSoul >= ServerSettingManager.SharedManager.dict_AllPetRaritySettings[data.Value.rarity][-1].PetSpiritNeeded) {//unused pet, with soul amount >= the amount needed to evole
                    dict_unsummoned [data.Key] = data.Value;
                    continue;
                }  
                // An unsummoned pet (starData.ID -1) below the soul threshold still lands here and
                // in the team check, but if it is neither leader nor team pet the final ID check
                // drops it from the result entirely.
                if (data.Value.SerialPetData.SerialId == MainGameController.RunningGame.playerInfo.leaderPetSerial) {//主角寵
                    dict_primaryPet [data.Key] = data.Value;
                } else if (data.Value.SerialPetData.IsTeamPet) {
                    dict_teamPet [data.Key] = data.Value;
                } else if (data.Value.SerialPetData.starData.ID != -1) {
                    dict_normalPet [data.Key] = data.Value;
                }
			}

            List<KeyValuePair<string, CharacterBaseInfo_v2>> list_teamPet = dict_teamPet.ToList();
            list_teamPet.Sort(delegate(KeyValuePair<string, CharacterBaseInfo_v2> x, KeyValuePair<string, CharacterBaseInfo_v2> y)
                {
                    // Team pets are ordered by creation time alone, oldest first, with no
                    // tie-breaker.
                    return x.Value.SerialPetData.create_time.CompareTo(y.Value.SerialPetData.create_time);
                });

            dict_teamPet = list_teamPet.ToDictionary(data => data.Key, data => data.Value);

            List<KeyValuePair<string, CharacterBaseInfo_v2>> list_normalPet = dict_normalPet.ToList();

            list_normalPet.Sort(delegate(KeyValuePair<string, CharacterBaseInfo_v2> x, KeyValuePair<string, CharacterBaseInfo_v2> y)
                {
                    // The creation-time result is scaled by 10 so it outweighs the pet_id result
                    // whenever each CompareTo gives -1, 0 or 1. For example, older-but-higher-id
                    // gives -1*10 + 1 = -9, so age wins, and pet_id only decides ties on time.
                    return x.Value.SerialPetData.create_time.CompareTo(y.Value.SerialPetData.create_time) * 10 + x.Value.pet_id.CompareTo(y.Value.pet_id);
                });
            dict_normalPet = list_normalPet.ToDictionary(data => data.Key, data => data.Value);

            //store the data in order
            List<Dictionary<string, CharacterBaseInfo_v2>> list_dictionary = new List<Dictionary<string, CharacterBaseInfo_v2>>();
            // The order of these Add calls sets the group order handed to MergeDictionaries:
            // unsummoned, leader, team, then normal.
            list_dictionary.Add(dict_unsummoned);
            list_dictionary.Add(dict_primaryPet);
            list_dictionary.Add(dict_teamPet);
            list_dictionary.Add(dict_normalPet);

            // Group order in the merged result is unsummoned, leader, team, normal.
            dict_sortedPetInfo = MergeDictionaries(list_dictionary);

        } else if ( mode == CharacterBackpackMode.PetBackpack_nonSummoned) {
            Dictionary<string, CharacterBaseInfo_v2> dict_unlocked = new Dictionary<string, CharacterBaseInfo_v2>();
            foreach (var data in dict_petInfo) {
                // Only the soul amount is tested here, so summoned and unsummoned pets below the
                // threshold are both kept.
                if ( data.Value.starSoul < ServerSettingManager.SharedManager.dict_AllPetRaritySettings[data.Value.rarity][-1].PetSpiritNeeded){//soul amount < the amount needed to evole
                    dict_unlocked [data.Key] = data.Value;
                }
            }

            List<KeyValuePair<string, CharacterBaseInfo_v2>> list_unlocked = dict_unlocked.ToList();

            list_unlocked.Sort(delegate(KeyValuePair<string, CharacterBaseInfo_v2> x, KeyValuePair<string, CharacterBaseInfo_v2> y) {
                // The operands are swapped in the first comparison, so soul sorts highest first;
                // equal soul falls back to pet_id ascending.
                return y.Value.starSoul.CompareTo(x.Value.starSoul) * 10 + x.Value.pet_id.CompareTo(y.Value.pet_id);
            });
            dict_sortedPetInfo = list_unlocked.ToDictionary(data => data.Key, data => data.Value);
        } else if (mode == CharacterBackpackMode.BattleTeamSelection || mode == CharacterBackpackMode.PVPTowerPetPoolSelection) {
            //battle for 3 selection - only normal summoned pet
            Dictionary<string, CharacterBaseInfo_v2> dict_normalPet = new Dictionary<string, CharacterBaseInfo_v2>();
            foreach (var data in dict_petInfo) {
                // Only summoned pets (starData.ID not -1) can be picked for battle teams or the
                // tower pool.
                if (data.Value.SerialPetData.starData.ID != -1) {
                    dict_normalPet [data.Key] = data.Value;
                }
            }

            List<KeyValuePair<string, CharacterBaseInfo_v2>> list_normalPet = dict_normalPet.ToList();
            list_normalPet.Sort(delegate(KeyValuePair<string, CharacterBaseInfo_v2> x, KeyValuePair<string, CharacterBaseInfo_v2> y) {
                return x.Value.SerialPetData.create_time.CompareTo(y.Value.SerialPetData.create_time) * 10 + x.Value.pet_id.CompareTo(y.Value.pet_id);
            });
            dict_sortedPetInfo = list_normalPet.ToDictionary(data => data.Key, data => data.Value);
        } else if (mode == CharacterBackpackMode.AllGodBackpack) {
            List<KeyValuePair<string, CharacterBaseInfo_v2>> list_godPet = dict_petInfo.ToList();
            list_godPet.Sort(delegate(KeyValuePair<string, CharacterBaseInfo_v2> x, KeyValuePair<string, CharacterBaseInfo_v2> y) {
                // Booleans compare false before true, so gods whose star Id is -1 come first and
                // the rest follow; within each half pet_id runs descending. Unlike the one-shoot
                // branch, SerialGodData is not null-checked here.
                return (x.Value.SerialGodData.starData.Id != -1).CompareTo(y.Value.SerialGodData.starData.Id != -1) * 10 + y.Value.pet_id.CompareTo(x.Value.pet_id);
            });
            dict_sortedPetInfo = list_godPet.ToDictionary(data => data.Key, data => data.Value);
        } else if (mode == CharacterBackpackMode.GodOneShootSelection) {
            Dictionary<string, CharacterBaseInfo_v2> dict_godPet = new Dictionary<string, CharacterBaseInfo_v2>();
            foreach (var data in dict_petInfo) {
                // Entries without god data are dropped before sorting, so the comparer below can
                // read SerialGodData safely.
                if (data.Value.SerialGodData != null) {
                    dict_godPet [data.Key] = data.Value;
                }
            }

            List<KeyValuePair<string, CharacterBaseInfo_v2>> list_godPet = dict_godPet.ToList();
            list_godPet.Sort(delegate(KeyValuePair<string, CharacterBaseInfo_v2> x, KeyValuePair<string, CharacterBaseInfo_v2> y) {
                return (x.Value.SerialGodData.starData.Id != -1).CompareTo(y.Value.SerialGodData.starData.Id != -1) * 10+ y.Value.pet_id.CompareTo(x.Value.pet_id);
            });
            dict_sortedPetInfo = list_godPet.ToDictionary(data => data.Key, data => data.Value);
        }

        return dict_sortedPetInfo;
    }

    //MODIFIED20160409 - 因restructure讓排序和篩選共享一個popup
    protected void OpenSortFilterPopup(PopupPageContainer popup) {
        // The popup must be a SummonedPetFilterPopup; otherwise the cast gives null and the next
        // call throws.
        SummonedPetFilterPopup popup_script = popup as SummonedPetFilterPopup;

        //initially load the filter in
        popup_script.importSortFilterData(current_filterList, current_sortList);

        // The popup calls this back on close with the chosen filter and sort lists, which
        // re-filters and redraws the page.
        popup_script.OnSortingFilterColsed = setupPetListWithSortFilter;

    }

    //MODIFIED20160409 - 因restructure讓排序和篩選共享一個popup, action和callback都要變動
    //filter the new petlist we want to show
    protected void setupPetListWithSortFilter(List<SummonedPetFilterPopup.FilterEnum> filterList, List<SummonedPetFilterPopup.SortingEnum> sortList) {
        //set the filterlist and the sortlist
        current_filterList = filterList;
        // Keeping both lists lets the next OpenSortFilterPopup show the same choices and lets them
        // be saved below.
        current_sortList = sortList;

        Dictionary<string, CharacterBaseInfo_v2> dict_newPetInfo = new Dictionary<string, CharacterBaseInfo_v2>();
        //Filter
        foreach (var petData in dict_originData) {
            // filterList works as an allowed set on two axes: a pet passes only if both its first
            // property and its first clan map to enums in the list. Each pet needs at least one
            // property and one clan.
            if (
                filterList.Contains(getFilterEnumByPeopertyID(petData.Value.PropertyList[0].ID))
                && 
                filterList.Contains(getFilterEnumByClanID(petData.Value.ClanList[0].ID))
                ) {
                    dict_newPetInfo.Add(petData.Key, petData.Value);
                }
        }

        List<CharacterBaseInfo_v2> list_petData = new List<CharacterBaseInfo_v2>();
        list_petData.AddRange(dict_newPetInfo.Values);
        // The sort order follows the sortList sequence handed to PetComparer.
        PetComparer petComparer = new PetComparer(sortList);
        list_petData.Sort(petComparer);
        //set data to the UI pet list
        List<System.Object> list_TempPetData = new List<System.Object>();
        // The scroll module takes a list of plain objects, so each pet is copied across.
        foreach (CharacterBaseInfo_v2 petData in list_petData) {
            list_TempPetData.Add(petData);
        }

        // The "no pet" label is created once on first need and reused afterwards; a later
        // non-empty result only hides it.
        if (list_TempPetData.Count == 0) {//ADDED20160526 - 顯示你沒有龍魂
            if (lb_noPet == null) {
                lb_noPet = NGUITools.AddWidget<UILabel>(base.gameObject);
            }
            lb_noPet.gameObject.SetActive(true);
            lb_noPet.applyGradient = false;
            lb_noPet.effectStyle = UILabel.Effect.Outline;
            lb_noPet.width = 450;
            lb_noPet.height = 80;
            lb_noPet.trueTypeFont = AssetsManager.GetFontFromCache("MElleHK-Medium");
            lb_noPet.fontSize = 30;
            lb_noPet.text = Localization.Get("no_pet");
            lb_noPet.alpha = 0.8f;
        } else if (lb_noPet != null) {
            lb_noPet.gameObject.SetActive(false);
        }
        PetScrollModuleSetDataList(list_TempPetData);

        //update the selection
        //using the existing selected dic as reference to reselect related pets in the moduleControllerList
        foreach (Transform pet in petTable.GetComponent<UIBetterGrid>().AllCells) {
            PetIconController_v2 petIcon = pet.GetComponent<PetIconController_v2>();
            foreach (PetIconController_v2 selectedPet in selectedPetList) {
                // A cell turns false on each non-matching entry until a match sets it true and
                // breaks. With an empty selectedPetList the loop body never runs and the cell
                // keeps whatever IsSelected it already had.
                if (petIcon.PetData.SerialPetData.SerialId.Equals(selectedPet.PetData.SerialPetData.SerialId)) {
                    petIcon.IsSelected = true;
                    break;
                } else {
                    petIcon.IsSelected = false;
                }
            }
        }

        NavTitleBar navTitleBar = NavBar.shardedNavBar.navTitleBar;
        // Only the first sort key is shown in the nav bar, so sortList must not be empty.
        string filter_ICONCHARACTER = SummonedPetFilterPopup.StringBySortingEnum(sortList[0]);
        navTitleBar.StartCoroutine(navTitleBar.playSortFilter(filter_ICONCHARACTER, true));

        // The scroll view is reset only after the page has appeared; the god modes use
        // godScrollView, all other modes petScrollView.
        if (alreadyAppear) {
            if (mode == CharacterBackpackMode.AllGodBackpack || mode == CharacterBackpackMode.GodOneShootSelection) {
                godScrollView.ResetScrollView();
            } else {
                petScrollView.ResetScrollView();
            }
        }

        //save the filterand sort to playerprefs
        JSONArray json_filter = new JSONArray();
        JSONArray json_sort = new JSONArray();

        foreach (var filter in current_filterList) {
            // Enums are stored as their integer values, so changing enum member order changes what
            // a saved preference means.
            json_filter.Add(new JSONData((int)filter));
        }
        foreach (var sort in current_sortList) {
            json_sort.Add(new JSONData((int)sort));
        }

        //store the player's current filter and sorting
		JSONNode node = JSONNode.Parse("{}");
        node["filter"] = json_filter;
        node["sort"] = json_sort;
        // Stored under "PetBackSort" as JSON shaped like {"filter":[...],"sort":[...]}; Save
        // writes it to storage right away.
        PlayerPrefs.SetString("PetBackSort", node.ToString());
        PlayerPrefs.Save();
    }
}
