/*
 * Drives the lifecycle of a paged pet/god backpack screen whose behaviour depends on the Mode
 * property. The Mode setter picks the title and the selection widgets. willAppear loads the origin
 * data, restores the saved sort choice, resets the filters and applies them. The loading coroutine
 * then decides whether the pooled scroll list must be rebuilt by comparing per-pet update
 * timestamps with the last build. scrollingUpdate_PetCell binds each recycled cell, registers it
 * in dict_tableIcons and re-selects team members. The restore and tutorial code later read
 * dict_tableIcons to find icons by pet id.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using GameEngine_Pet;

public partial class CharacterBackpackPage : PageControllerBase 
{
	
	/// <summary>
	/// Starts at -1 and is not changed by any code here.
	/// </summary>
	protected int teamID = -1;
	public List<string> initialPets = new List<string>();
	/// <summary>
	/// Pets already in the team being edited. In selection modes, scrollingUpdate_PetCell
	/// pre-selects the icon of each pet listed here, and repositionTeamImport orders the selected
	/// row by each pet's index in this list.
	/// </summary>
	protected List<PetSerializedData_v2> currentTeamData = new List<PetSerializedData_v2>();
	public List<string> exceptPets = new List<string>();
	
	/// <summary>
	/// Maps a pet id to the icon most recently bound to it by scrollingUpdate_PetCell. The restore
	/// callbacks, tutorialCheck and findNewestPet look icons up here, so only pets that have been
	/// bound to a cell can be found.
	/// </summary>
	public Dictionary<string,PetIconController_v2> dict_tableIcons=new Dictionary<string, PetIconController_v2>();
	protected List<PetIconController_v2> selectedPetList = new List<PetIconController_v2>();
	/// <summary>
	/// Starts with all ten element/type filters. willAppear clears this list and refills it with
	/// the same ten for the list-based modes.
	/// </summary>
	protected List<SummonedPetFilterPopup.FilterEnum> current_filterList=new List<SummonedPetFilterPopup.FilterEnum>{
        SummonedPetFilterPopup.FilterEnum.fire,
        SummonedPetFilterPopup.FilterEnum.water,
        SummonedPetFilterPopup.FilterEnum.wind,
        SummonedPetFilterPopup.FilterEnum.thunder,
        SummonedPetFilterPopup.FilterEnum.nihility,
        SummonedPetFilterPopup.FilterEnum.god,
        SummonedPetFilterPopup.FilterEnum.nature,
        SummonedPetFilterPopup.FilterEnum.human,
        SummonedPetFilterPopup.FilterEnum.machine,
        SummonedPetFilterPopup.FilterEnum.unknown,
    };
	/// <summary>
	/// Starts empty. willAppear fills it from PlayerPrefs or falls back to CreateTime, so
	/// WillBeBack can read entry 0.
	/// </summary>
	protected List<SummonedPetFilterPopup.SortingEnum> current_sortList=new List<SummonedPetFilterPopup.SortingEnum>();
	protected Dictionary<string, CharacterBaseInfo_v2> dict_originData = new Dictionary<string, CharacterBaseInfo_v2>();
	/// <summary>
	/// The result of characterDataDefaultSorting(dict_originData), recomputed on every loading
	/// pass. Its entries become the scroll module's data list.
	/// </summary>
	protected Dictionary<string, CharacterBaseInfo_v2> dict_displayedData = new Dictionary<string, CharacterBaseInfo_v2>();
	/// <summary>
	/// Snapshot of each displayed pet's last_update_time, taken at the last list rebuild. loading
	/// compares a fresh snapshot against it to skip rebuilding when nothing changed.
	/// </summary>
	protected Dictionary<string, long> dictUpdateTime = new Dictionary<string, long>();
	
	
	
	public override void pageSignature()
	{
		signature = PageSignature.CharacterBackpackPage;
	}
	
	/// <summary>
	/// Setting the mode only updates the title, the selection sprite/grid pair and the visibility
	/// of the two base sprites. Lists are built later by willAppear and loading, so set Mode before
	/// the page appears. Modes not listed in the switch keep the previous title.
	/// </summary>
	public CharacterBackpackMode Mode
	{
		get
		{
			return mode;
		}
		set
		{
			mode = value;
			
			switch(mode)
			{
			case CharacterBackpackMode.PetBackpack:
				title = Localization.Get("summonedPet");
				break;
			case CharacterBackpackMode.PetBackpack_nonSummoned:
				title = Localization.Get("nonSummonedPet");
				break;
            case CharacterBackpackMode.PVPTowerPetPoolSelection:
                title = Localization.Get("selectPet");
                this.selectionBaseSprite = this.pvpTowerPetPoolSelectionBaseSprite;
                this.selectedGrid = this.pvpTowerPetPoolSelectedGrid;
                break;
			case CharacterBackpackMode.BattleTeamSelection:
                title = Localization.Get("selectPet");
                this.selectionBaseSprite = this.petSelectionBaseSprite;
                this.selectedGrid = this.petSelectedGrid;
				break;
			case CharacterBackpackMode.GodOneShootSelection:
				title = Localization.Get("selectPetGod");
				break;
			case CharacterBackpackMode.AllGodBackpack:
				title = Localization.Get("petGod");
				break;
            case CharacterBackpackMode.PetSelectOne:
					title = Localization.Get("selectPet");
				break;
			}
			// Each base sprite is shown only in its own selection mode, so switching modes hides
			// the other one.
			if (petSelectionBaseSprite != null)
				petSelectionBaseSprite.gameObject.SetActive(mode == CharacterBackpackMode.BattleTeamSelection);
            if (pvpTowerPetPoolSelectionBaseSprite != null)
                pvpTowerPetPoolSelectionBaseSprite.gameObject.SetActive(mode == CharacterBackpackMode.PVPTowerPetPoolSelection);
		}
	}

	private void OnDestroy()
	{
		// God assets are released only when the page dies in AllGodBackpack mode.
		// GodOneShootSelection leaves them loaded.
		if( mode == CharacterBackpackMode.AllGodBackpack )
		{
			AssetsManager.UnloadGods();
		}
	}
	
	public override void Start()
	{
		base.Start();
		if (pageManager != null)
		{
			// Raises the page manager's freeze layer when the page starts. Nothing in this code
			// lowers it again.
			pageManager.freezeLayer.SetActive(true);
		}
	}
	
	public void UpdateStartupUIMode() {
		if (pageManager != null)
		{
			hadCoopRoom = false;
			// Compares exact types, so only a CoopRoomWaitingNavPage itself on the nav stack
			// counts, not a subclass. hadCoopRoom is also read by BackFromPagesBackButton.
			foreach (PageControllerBase page in pageManager.navPagesList) {
				if (page.GetType() == typeof(CoopRoomWaitingNavPage)) {
					hadCoopRoom = true;
					break;
				}
			}
			if (hadCoopRoom) {
				startupUIMode = NavBar.NavBarMode._1HiddenBottomBar;
			} else {
				startupUIMode = NavBar.NavBarMode._0Normal;			
			}
		}
	}

    public override void restorePageActionImplementation()
    {
        // Reopens a pet detail page on top of this page when the pending restore action targets
        // one of four detail/quality-up pages and carries a "pet_id". If Info is null or lacks
        // that key, the restore action is ended here instead.
        if (MainGameController.RunningGame.RestorePageAction.PageId == RestorePageId.PetDetail_nonSummoned ||
            MainGameController.RunningGame.RestorePageAction.PageId == RestorePageId.PetDetail_Summoned ||
			MainGameController.RunningGame.RestorePageAction.PageId == RestorePageId.Pet_QualityUp ||
			MainGameController.RunningGame.RestorePageAction.PageId == RestorePageId.Pet_QualityUp_RedirectPopup)

        {
            if (MainGameController.RunningGame.RestorePageAction.Info != null)
            {
                if (MainGameController.RunningGame.RestorePageAction.Info.ContainsKey("pet_id"))
                {
                    if (MainGameController.RunningGame.RestorePageAction.PageId == RestorePageId.PetDetail_nonSummoned)
                    {
                        // Non-summoned pets open the detail page with the base info object. On
                        // close, the icon is refreshed every time, whatever hadUpdate says.
                        string petId = MainGameController.RunningGame.RestorePageAction.Info["pet_id"] as string;
                        if (ServerSettingManager.SharedManager.dict_AllPetBaseInfo.ContainsKey(petId))
                        {
                            CharacterBaseInfo_v2 petData = ServerSettingManager.SharedManager.dict_AllPetBaseInfo[petId];

                            PetDetailPage_v2 petDetailPage = MainSceneController.Instance.GetPetDetail(false).GetComponent<PetDetailPage_v2>();
                            MainGameController.RunningGame.pageManager.PushNewNavPageLayer(petDetailPage, transform);
                            petDetailPage.importData(petData, true, true);

                            petDetailPage.onPetDetailClose = delegate(CharacterBaseInfo_v2 _petData, bool hadUpdate)
                            {
                                if (dict_tableIcons.ContainsKey(petData.pet_id))
                                {
                                    dict_tableIcons[petData.pet_id].setupIcon(petData, dict_tableIcons[petData.pet_id].DisplayMode, false, true);
                                }
                            };
                        }
                    }
                    else if (MainGameController.RunningGame.RestorePageAction.PageId == RestorePageId.PetDetail_Summoned ||
						MainGameController.RunningGame.RestorePageAction.PageId == RestorePageId.Pet_QualityUp ||
                        MainGameController.RunningGame.RestorePageAction.PageId == RestorePageId.Pet_QualityUp_RedirectPopup)

                    {
                        // Summoned and quality-up restores need SerialPetData. If it is null,
                        // nothing opens and the restore action is not ended in this method.
                        string petId = MainGameController.RunningGame.RestorePageAction.Info["pet_id"] as string;
                        if (ServerSettingManager.SharedManager.dict_AllPetBaseInfo.ContainsKey(petId))
                        {
                            PetSerializedData_v2 petData = ServerSettingManager.SharedManager.dict_AllPetBaseInfo[petId].SerialPetData;
                            if (petData != null)
                            {
                                PetDetailPage_v2 petDetailPage = MainSceneController.Instance.GetPetDetail(false).GetComponent<PetDetailPage_v2>();
                                MainGameController.RunningGame.pageManager.PushNewNavPageLayer(petDetailPage, transform);
                                petDetailPage.importData(petData, true, true);

                                petDetailPage.onPetDetailClose = delegate(CharacterBaseInfo_v2 _petData, bool hadUpdate)
                                {
                                    // Here the icon refresh and CheckPrompt run only when the
                                    // detail page reports a change.
                                    if (hadUpdate == true)
                                    {
                                        if (dict_tableIcons.ContainsKey(petData.pet_id))
                                        {
                                            dict_tableIcons[petData.pet_id].setupIcon(petData, dict_tableIcons[petData.pet_id].DisplayMode, false, true);
                                        }
                                        CheckPrompt();
                                    }
                                };
                            }
                        }
                    }
                }
                else
                {
                    MainGameController.RunningGame.RestorePageActionEnd();
                }
            }
            else
            {
                MainGameController.RunningGame.RestorePageActionEnd();
            }
        }
    }
    
    public override void TitleBarBeforeIn()
    {
        base.TitleBarBeforeIn();
        NavTitleBar titleBar = NavBar.shardedNavBar.navTitleBar;
        
        // The left button is hidden in every mode. The sort button is shown only outside the
        // non-summoned and god modes.
        if (mode == CharacterBackpackMode.PetBackpack_nonSummoned)
        {
            titleBar.leftBtn.button.gameObject.SetActive(false);
			titleBar.sortBtn.button.gameObject.SetActive(false);
        }
		else if (mode == CharacterBackpackMode.AllGodBackpack || mode == CharacterBackpackMode.GodOneShootSelection)
		{
			titleBar.leftBtn.button.gameObject.SetActive(false);
			titleBar.sortBtn.button.gameObject.SetActive(false);
		}
        else
        {
            titleBar.leftBtn.button.gameObject.SetActive(false);
			titleBar.sortBtn.button.gameObject.SetActive(true);
        }
    }
    
	/// <summary>
	/// Coroutine that refreshes the list when the page appears. It recomputes the sorted display
	/// data, decides whether anything changed and, if so, rebuilds the pooled pet scroll list and
	/// runs setupElenemts. Otherwise it only resets the scroll position. Finally it installs the
	/// back handler.
	/// </summary>
	protected override IEnumerator loading()
	{
		beforePageChatBtnIsON = NavBar.shardedNavBar.navChatButton.isShown;
		isPressBack = false;
		Utility.showLoadingIndicator(false);
		yield return new WaitForSeconds(0.05f);
		dict_displayedData = characterDataDefaultSorting(dict_originData);
		Dictionary<string, long> tmpUpdateTime = new Dictionary<string, long>();
		foreach (KeyValuePair<string, CharacterBaseInfo_v2> pair in dict_displayedData)
		{
			tmpUpdateTime[pair.Key] = pair.Value.last_update_time.ConvertToTimestamp();
		}
		
		// Any change in the number of displayed pets forces a rebuild. The second comparison also
		// catches keys lost when two displayed keys collapse to one.
		bool anyChange = (dictUpdateTime.Count != dict_displayedData.Count) || (dictUpdateTime.Count != tmpUpdateTime.Count);
		
		// Counts match, so both key lists are sorted and walked in step. A key missing from the
		// old snapshot, or a timestamp that differs, marks a change. Because the counts are equal
		// and every key is checked for presence, pets[i] and upTimes[i] hold the same key when the
		// timestamp is compared.
		if (!anyChange) {
			List<string> pets = new List<string>(tmpUpdateTime.Keys);
			List<string> upTimes = new List<string>(dictUpdateTime.Keys);
			pets.Sort();
			upTimes.Sort();
			for (int i = 0; i < pets.Count; ++i) {
				anyChange |= upTimes.Contains(pets[i]) == false;
				if (anyChange)
					break;
				
				anyChange |= tmpUpdateTime[pets[i]] != dictUpdateTime[upTimes[i]];
				if (anyChange)
					break;
			}
		}
		
        // PVP tower and death match teams always rebuild, even when no pet data changed.
        anyChange |= (isPVPTowerTeam || isDeathMatchMode);

		// An empty display list also goes through the rebuild branch, so the scroll module is
		// reset to an empty list.
		if (anyChange || dict_displayedData.Count<=0)
		{
			List<object> dataList = new List<object>();
			int displayCounter= 0;

			foreach (KeyValuePair<string, CharacterBaseInfo_v2> pair in dict_displayedData)
			{
				object objValue = pair.Value;
				dataList.Add(objValue);
				displayCounter++;
				// Yields a frame after every 50 pets to spread the work, e.g. 120 pets yield after
				// the 50th and the 100th.
				if (displayCounter%50 == 0)
					yield return new WaitForEndOfFrame();
			}
			
			// God modes do not use the pet scroll module, so this branch builds nothing for them.
			if( mode == CharacterBackpackMode.AllGodBackpack || mode == CharacterBackpackMode.GodOneShootSelection )
			{
			}
			else
			{
				myDragScroll.TargetScrollView = petScrollView;
				
				// The cell pool is created once, on the first load, with scrollingUpdate_PetCell
				// as the per-cell binder. Later loads reuse it.
				if( _petScrollModule.elementPool == null || _petScrollModule.elementPool.Count == 0 )
					yield return StartCoroutine( _petScrollModule.initPool( petCellDisplatLimit, scrollingUpdate_PetCell, 5, 1 ) );
				
				// Non-summoned cells are 132 tall and all others 122. setupElenemts applies the
				// same values to petTable.cellHeight.
				if (mode == CharacterBackpackMode.PetBackpack_nonSummoned)
					petTable.GetComponent<UIBetterGrid>().itemSize = 132;
				else
					petTable.GetComponent<UIBetterGrid>().itemSize = 122;
				
				PetScrollModuleSetDataList( dataList );
				
				petScrollView.ResetPosition();			
			}
			
			yield return StartCoroutine(setupElenemts(dict_originData));
			
			// The snapshot is stored only after a rebuild, so the next load compares against what
			// is actually shown.
			dictUpdateTime = tmpUpdateTime;
		}
		else if( mode == CharacterBackpackMode.AllGodBackpack || mode == CharacterBackpackMode.GodOneShootSelection )
			godScrollView.ResetPosition();
		else
			petScrollView.ResetPosition();
			
		// The handler clears itself before navigating back, so a second tap does nothing.
		// isPressBack lets didDisappear tell a back exit from other exits.
		backButtonHandler = delegate()
        {
            isPressBack = true;
            backButtonHandler = null;
            pageManager.OnBackButtonTapped();
        };
        
		Utility.hideHalfLoadingIndicator();
	}
	
	/// <summary>
	/// Prepares the table layout and plays the fade-in after a (re)build. Nothing happens when
	/// tempDict is null.
	/// </summary>
	protected IEnumerator setupElenemts(Dictionary<string, CharacterBaseInfo_v2> tempDict)
	{
		if (tempDict != null)
		{
			if (mode == CharacterBackpackMode.PetBackpack_nonSummoned)
				petTable.cellHeight = 132f;
			else
				petTable.cellHeight = 122f;
			
			// Both panels are hidden first so the fade below starts from transparent. When
			// skipFadeAnimation is set, the panels stay as they are and no fade runs.
			if (!skipFadeAnimation)
			{
				godScrollView.GetComponent<UIPanel>().alpha = 0f;
				petScrollView.GetComponent<UIPanel>().alpha = 0f;
			}
			petTable.transform.localPosition = new Vector3(-248f, 328f, 0f);
			
			// Selection modes unlock every icon before cells are bound again, and they make sure
			// the selected list exists.
			if (mode == CharacterBackpackMode.BattleTeamSelection || mode == CharacterBackpackMode.PVPTowerPetPoolSelection)
			{
				unlockAllIcon(true);
				if (selectedPetList == null)
				{
					selectedPetList = new List<PetIconController_v2>();
				}
			}
			Utility.hideHalfLoadingIndicator();
			yield return new WaitForSeconds(0.05f);
			
			if( mode == CharacterBackpackMode.AllGodBackpack || mode == CharacterBackpackMode.GodOneShootSelection )
			{
				if (!skipFadeAnimation)
					CommonMethod.faldInOut(godScrollView.gameObject, 1f, 0.3f, 0f, UITweener.Style.Once, UITweener.Method.Linear, null);
				godScrollView.ResetPosition();
			}
			else
			{
				if (!skipFadeAnimation)
					CommonMethod.faldInOut(petScrollView.gameObject, 1f, 0.3f, 0f, UITweener.Style.Once, UITweener.Method.Linear, null);
				petScrollView.ResetPosition();
			}
			
			// skipFadeAnimation applies to one setup only and is cleared after it is used.
			if (skipFadeAnimation)
				skipFadeAnimation = false;
		}
	}
	
	/// <summary>
	/// Binder invoked by the pet scroll pool for each cell with one CharacterBaseInfo_v2. It picks
	/// the icon's display mode, wires the click/select callbacks for the page mode, re-selects
	/// current team members in selection modes and records the icon in dict_tableIcons.
	/// </summary>
	protected void scrollingUpdate_PetCell(GameObject go, object data)
	{
		CharacterBaseInfo_v2 petData = (CharacterBaseInfo_v2)data;
		PetIconController_v2 CurrentSelectedPetIcon=go.GetComponent<PetIconController_v2 >();
		
		if(petData.SerialPetData!=null)
		{
			// A star ID of -1 is treated as not yet summoned. The pet shows CanSummon when its
			// starSoul reaches the PetSpiritNeeded value in its rarity's -1 entry. For example,
			// with 50 needed, 60 gives CanSummon and 40 gives PetNonSummon.
			if(petData.SerialPetData.starData.ID==-1)
			{
				if(petData.starSoul>=ServerSettingManager.SharedManager.dict_AllPetRaritySettings[petData.rarity][-1].PetSpiritNeeded)
					CurrentSelectedPetIcon.setupIcon(petData,PetIconController_v2.Mode.CanSummon,false,true);
				else
					CurrentSelectedPetIcon.setupIcon(petData,PetIconController_v2.Mode.PetNonSummon,false,true);
			}
			else
			{
				CurrentSelectedPetIcon.isSelectMode = mode == CharacterBackpackMode.BattleTeamSelection || mode == CharacterBackpackMode.PVPTowerPetPoolSelection;
				CurrentSelectedPetIcon.isSelectExploreTeam = isExploreTeam;
				PetIconController_v2.Mode m = PetIconController_v2.Mode.Normal;
                // The PVP tower mode takes precedence over death match when both apply.
                if (mode == CharacterBackpackMode.PVPTowerPetPoolSelection || isPVPTowerTeam == true)
                {
                    m = PetIconController_v2.Mode.PvpPowerPetPoolMode;
                }
				else if (isDeathMatchMode)
				{
					m = PetIconController_v2.Mode.DeathMatchMode;
				}
                
				CurrentSelectedPetIcon.setupIcon(petData, m, isPVPTeam, true, isPVPTowerTeam);
				if (mode == CharacterBackpackMode.BattleTeamSelection || mode == CharacterBackpackMode.PVPTowerPetPoolSelection)
					CurrentSelectedPetIcon.longPressed = petIconLongPressed;
			}
		}
		else
		{
			CurrentSelectedPetIcon.setupIcon(petData,PetIconController_v2.Mode.PetNonSummon,false,true);
		}
		
		// Backpack modes open details on click. All other modes use the selection callback
		// instead, and only one of the two callbacks is set at a time.
		if (mode == CharacterBackpackMode.PetBackpack || mode == CharacterBackpackMode.PetBackpack_nonSummoned)
		{
			CurrentSelectedPetIcon.selected=null;
			CurrentSelectedPetIcon._iconClicked=petClicked;
		}
		else
		{
			CurrentSelectedPetIcon.selected=iconPetSelected;
			CurrentSelectedPetIcon._iconClicked=null;
		}
		CurrentSelectedPetIcon.PetIconWidget.width=100;
		CurrentSelectedPetIcon.PetIconWidget.height=100;

        // Cells are recycled while scrolling, so a team member can be bound more than once. The
        // alreadyIn scan keeps it from being added to selectedPetList twice; a repeat bind only
        // marks the icon selected again.
        if (mode == CharacterBackpackMode.BattleTeamSelection || mode == CharacterBackpackMode.PVPTowerPetPoolSelection )
		{
            CurrentSelectedPetIcon.unlockSelectMode(true);
		    if (selectedPetList == null)
	        {
		        selectedPetList = new List<PetIconController_v2>();			
		    }            
				
			if (currentTeamData != null)
			{
				foreach (PetSerializedData_v2 petdata in currentTeamData)
                {
					if (petdata.pet_id.Equals(CurrentSelectedPetIcon.PetData.pet_id))
                    {                    
						bool alreadyIn = false;
		     			foreach (PetIconController_v2 petIconInList in  selectedPetList)
                        {
                            if (petIconInList.PetData.pet_id.Equals(CurrentSelectedPetIcon.PetData.pet_id))
					        {                         
						        alreadyIn = true;
								if(!CurrentSelectedPetIcon.IsSelected)
									CurrentSelectedPetIcon.IsSelected = true;
                                break;                      
                            }    
				        }
	                
                        if(!alreadyIn)
						{
							// The first time a team member is bound, it is selected through the
							// normal selection path, and the selected row is reordered to match
							// the team order.
							iconPetSelected(CurrentSelectedPetIcon, true, true);
                            StartCoroutine(repositionTeamImport());
						}
						break;
           	      
                    }
				}
			}
			
		}
		dict_tableIcons[CurrentSelectedPetIcon.PetData.pet_id] = CurrentSelectedPetIcon;
	}
	
	/// <summary>
	/// Runs when returning from a pushed page. It reloads the background and rebuilds the
	/// sort/filter title bar from the first sort entry, which requires current_sortList to be
	/// non-empty (willAppear ensures this).
	/// </summary>
	public override void WillBeBack()
	{
		base.WillBeBack();
        if (bgLoader != null)
        {
            bgLoader.LoadTex();
        }

        string sortTitle = SummonedPetFilterPopup.StringBySortingEnum(current_sortList[0]);
        NavBar.shardedNavBar.setupTitleBarMode(NavBar.TtileBarUIMode._1SortFilterButton, sortFilterPrefab, sortTitle);      
        NavBar.shardedNavBar.sortFilterButton.openSortFilter = OpenSortFilterPopup;
	}
	
	/// <summary>
	/// When no coop room page is on the stack, the normal nav bar is restored before the tutorial
	/// prompts are re-checked.
	/// </summary>
	public void BackFromPagesBackButton()
	{
		if (!hadCoopRoom)
		{
			startupUIMode = NavBar.NavBarMode._0Normal;
		}
		tutorialCheck();
	}
	
	/// <summary>
	/// The origin data must finish loading before the sort and filter state is set and
	/// setupPetListWithSortFilter runs.
	/// </summary>
	public override IEnumerator willAppear ()
	{
        if (bgLoader != null)
        {
            bgLoader.LoadTex();
        }

		yield return StartCoroutine(setupOriginData());
        NavBar.shardedNavBar.navBackButton.Visible(true, true);
		string defaultSortName = string.Empty;

		if (mode == CharacterBackpackMode.PetBackpack || mode == CharacterBackpackMode.BattleTeamSelection || mode == CharacterBackpackMode.PetSelectOne || mode == CharacterBackpackMode.PVPTowerPetPoolSelection)
		{
			current_filterList.Clear();
			current_sortList.Clear();
			
			// Restores the saved sort order from a JSON object whose "sort" array holds
			// SortingEnum values as integers. The saved order is skipped while isTutorial is set;
			// at this point that flag still holds the result of the previous tutorialCheck, which
			// runs again only at the end of this method.
			if (PlayerPrefs.HasKey("PetBackSort") && !isTutorial)
			{
				JSONNode jsonObj = JSONNode.Parse(PlayerPrefs.GetString("PetBackSort", "{}"));
				
				if (jsonObj["sort"] != null)
				{
					JSONArray jsonObj_Array =jsonObj["sort"].AsArray;
					if(jsonObj_Array!=null)
					{				
						if (jsonObj_Array.Count > 0)
						{
							current_sortList.Clear();							
							foreach (JSONNode tmpFilter in jsonObj_Array)
							{
								current_sortList.Add((SummonedPetFilterPopup.SortingEnum)(tmpFilter.AsInt));
							}							
						}
					}
				}
			}
			
			// The title bar first shows the CreateTime label. The label of the real first sort is
			// played below only if the sort button is active.
			startupTitleUIMode = NavBar.TtileBarUIMode._1SortFilterButton;
			defaultSortName = SummonedPetFilterPopup.StringBySortingEnum(SummonedPetFilterPopup.SortingEnum.CreateTime);
			NavBar.shardedNavBar.setupTitleBarMode(NavBar.TtileBarUIMode._1SortFilterButton, sortFilterPrefab, defaultSortName);
            NavBar.shardedNavBar.sortFilterButton.openSortFilter = OpenSortFilterPopup;
			if (current_sortList.Count == 0)
				current_sortList.Add(SummonedPetFilterPopup.SortingEnum.CreateTime);
			
			// The list was cleared just above, so this always runs for these modes, and the filter
			// returns to all ten types on every appearance.
			if (current_filterList.Count == 0)
			{
				current_filterList.Add(SummonedPetFilterPopup.FilterEnum.fire);
				current_filterList.Add(SummonedPetFilterPopup.FilterEnum.water);
				current_filterList.Add(SummonedPetFilterPopup.FilterEnum.wind);
				current_filterList.Add(SummonedPetFilterPopup.FilterEnum.thunder);
				current_filterList.Add(SummonedPetFilterPopup.FilterEnum.nihility);
                current_filterList.Add(SummonedPetFilterPopup.FilterEnum.god);
                current_filterList.Add(SummonedPetFilterPopup.FilterEnum.nature);
                current_filterList.Add(SummonedPetFilterPopup.FilterEnum.human);
                current_filterList.Add(SummonedPetFilterPopup.FilterEnum.machine);
				current_filterList.Add(SummonedPetFilterPopup.FilterEnum.unknown);
			}
		}
		else
		{
			startupTitleUIMode = NavBar.TtileBarUIMode._0HiddenAllFunButton;
            NavBar.shardedNavBar.navTitleBar.sortBtn.shouldShow = false;
		}
		UpdateStartupUIMode();

		// The fallback also covers modes that skipped the block above, so current_sortList[0] is
		// always valid afterwards.
		if (current_sortList == null)
			current_sortList = new List<SummonedPetFilterPopup.SortingEnum>();
		if (current_sortList.Count <= 0)
			current_sortList.Add(SummonedPetFilterPopup.SortingEnum.CreateTime);
		NavTitleBar titleBar = NavBar.shardedNavBar.navTitleBar;
		if ( titleBar.sortBtn.button.gameObject.activeInHierarchy )
		{
			string tmpTitle = SummonedPetFilterPopup.StringBySortingEnum( current_sortList[0] );
			titleBar.StartCoroutine( titleBar.playSortFilter( tmpTitle, true ) );
		}
		
		if (mode == CharacterBackpackMode.PetBackpack || mode == CharacterBackpackMode.BattleTeamSelection || mode == CharacterBackpackMode.PetSelectOne || mode == CharacterBackpackMode.PVPTowerPetPoolSelection)
	    {
		    setupPetListWithSortFilter(current_filterList, current_sortList);
	    }

        tutorialCheck();
	}
	
	public override void didAppear()
	{
		base.didAppear();
		NavBar.shardedNavBar.navChatButton.Visible(false, true);
	}
	
	public override void didDisappear()
	{
		base.didDisappear();
        if (bgLoader != null)
        {
            bgLoader.Unload();
        }

		// The profile is reopened only when the page was opened to pick a leader and was left with
		// the back button. Both flags are reset for the next use.
		if (isSelectLeader && isPressBack)
		{
			MainSceneController.Instance.ShowProfile();
		}
		
		isSelectLeader = false;
		profile = null;
	}
	
	/// <summary>
	/// Shows the finger or guide prompt for the current tutorial step, using icons already bound to
	/// cells. isTutorial ends up true only if a prompt was actually shown.
	/// </summary>
	protected void tutorialCheck()
	{
		isTutorial = false;
		
		TutorialStepID step = TutorialManager.CurrentTutorial.CurrentTutorialStep();
		
		PagesManager pagesManager = MainGameController.RunningGame.pageManager;
		PetIconController_v2 newestPet = null;
		PetIconController_v2 _targetPetIcon = null;
		
		switch (step)
		{
		case TutorialStepID.TeamEdit:

			newestPet = findNewestPet();
			if (newestPet != null)
			{
				// In the TeamEdit step, tapping the newest pet shows a guide text. Dismissing it
				// saves the step and refreshes the bottom bar finger.
				pagesManager.TutorialControl.ShowFingerOnTarget(newestPet.GetComponent<UIWidget>(), TutorialManager.TutorialMode.Forcibly, delegate() {
					MainGameController.RunningGame.pageManager.TutorialControl.Hide();
					GuideDialog.ShowGuideText(Localization.Get("guide_msg_5.03.0"), GuideDialogPosition.Center, () => {
						GuideDialog.DismissGuideText();
						Utility.showLoadingIndicator(false);
					TutorialManager.CurrentTutorial.SetTutorialStep(TutorialStepID.TeamEdit, true.ToString(), (success) => {
						Utility.hideHalfLoadingIndicator();
							MainSceneController.CheckTutorialFingerBottomBar();
					});
					});
					});
				isTutorial = true;
			}
			break;
		case TutorialStepID.SetRepresent:
			newestPet = findNewestPet();
			if (newestPet != null)
			{
				// isLeaderTut stays true until the step is saved on the server. After that, the
				// page navigates back.
				isLeaderTut = true;
				pagesManager.TutorialControl.ShowFingerOnTarget(newestPet.GetComponent<UIWidget>(), TutorialManager.TutorialMode.Forcibly, delegate() {
					Utility.showLoadingIndicator(false);
					newestPet = findNewestPet();
					TutorialManager.CurrentTutorial.SetTutorialStep(TutorialStepID.SetRepresent, true.ToString(), (success) =>
                    {
						Utility.hideHalfLoadingIndicator();
						MainGameController.RunningGame.pageManager.OnBackButtonTapped();
						isLeaderTut = false;
                    });
				});
				isTutorial = true;
			}
			break;
		case TutorialStepID.PetLevelUp:

			// Points at the icon keyed "1008" only if that pet has been bound to a cell.
			if (dict_tableIcons.ContainsKey("1008"))
			{
				_targetPetIcon = dict_tableIcons["1008"];
				pagesManager.TutorialControl.ShowFingerOnTarget(_targetPetIcon.GetComponent<UIWidget>(), TutorialManager.TutorialMode.Forcibly, delegate() {
				});
				isTutorial = true;			
			}
			break;
        case TutorialStepID.LeavePetLevelUp:
        case TutorialStepID.PetStarUpDone:
            MainSceneController.CheckTutorialFingerBottomBar();
            break;
        case TutorialStepID.GodPetSummon:
		case TutorialStepID.GodPetAddTeam:
			if (_latestGodPetBanner != null)
			{
				// destoryUnload is cleared only while the finger is attached to the banner and is
				// restored right after.
				_latestGodPetBanner.godLoader.destoryUnload = false;
				pagesManager.TutorialControl.ShowFingerOnTarget(_latestGodPetBanner.GetComponent<UIWidget>(), TutorialManager.TutorialMode.Forcibly, null);
				_latestGodPetBanner.godLoader.destoryUnload = true;
				
				isTutorial = true;
			}
            break;
		}
		
		_targetPetIcon = null;
		// While the PetSummon step is unfinished and the page is the plain backpack, the first
		// summonable pet is highlighted. Ids are sorted as strings, so "1010" comes before "902".
		if (TutorialManager.CurrentTutorial.GetTutorialStep(TutorialStepID.PetSummon).AsBool() == false && mode == CharacterBackpackMode.PetBackpack)
		{
			List<string> lstIds = new List<string>();
			foreach (KeyValuePair<string, PetIconController_v2> pair in dict_tableIcons)
			{
				PetIconController_v2.Mode m = pair.Value.DisplayMode;

				if (m == PetIconController_v2.Mode.CanSummon)
				{
					lstIds.Add(pair.Key);
				}
			}
			if (lstIds.Count > 0)
			{
				lstIds.Sort();
				_targetPetIcon = dict_tableIcons[lstIds[0]];
			}

			if( _targetPetIcon != null )
			{
				GuideDialog.ShowGuideText(Localization.Get("guide_msg_903.1"), GuideDialogPosition.Bottom, delegate () {
					GuideDialog.DismissGuideText();
					pagesManager.TutorialControl.ShowFingerOnTarget(_targetPetIcon.GetComponent<UIWidget>(), TutorialManager.TutorialMode.Forcibly, delegate () {
						pagesManager.TutorialControl.Hide();
					});
				});
				isTutorial = true;
			}
		}
	}

	/// <summary>
	/// Returns the bound icon whose pet has the latest create_time. When times tie, the first one
	/// found wins. If there are no icons, or none is later than DateTime.MinValue, no id is
	/// recorded and null is returned.
	/// </summary>
	private PetIconController_v2 findNewestPet()
	{
		DateTime maxTime = DateTime.MinValue;
		string petID = string.Empty;
		
		foreach (KeyValuePair<string, PetIconController_v2> pair in dict_tableIcons)
		{
			DateTime t = pair.Value.PetData.create_time;
			
			int tCompare = t.CompareTo(maxTime);
			if (tCompare > 0)
			{
				maxTime = t;
				petID = pair.Key;
			}
		}
		
		if (dict_tableIcons.ContainsKey(petID))
			return dict_tableIcons[petID];
		else
			return null;
	}
	
	/// <summary>
	/// Orders the selected-pets row by team position. Each icon is parked at x = 3000 + 10 × its
	/// index in currentTeamData (index 2 gives 3020), and the list is sorted by that x. A pet not
	/// in the team gets index -1, so 2990, and sorts first. The grid then re-lays the row out
	/// horizontally.
	/// </summary>
	protected IEnumerator repositionTeamImport()
	{
		foreach (PetIconController_v2 selectedPet in selectedPetList)
		{
			selectedPet.transform.localPosition = new Vector3(3000+10*currentTeamData.IndexOf(selectedPet.PetData.SerialPetData), 3000);
		}
		
		selectedPetList.Sort(delegate(PetIconController_v2 x, PetIconController_v2 y) {
			return x.transform.localPosition.x.CompareTo(y.transform.localPosition.x);
		});
		selectedGrid.repositionNow = true;
		selectedGrid.sorting = UIGrid.Sorting.Horizontal;
		selectedGrid.Reposition();

		// Waits one frame after the reposition before the coroutine ends.
		yield return new WaitForEndOfFrame();
	}		
}
