/*
 * Shows the stage map for one chapter. AskChapterData fetches the chapter from the server and
 * caches it in MainGameController.RunningGame.dict_Chapters, and updateMapContent then turns that
 * cached ChapterData into per-stage icon state: cleared, current or locked, crown counts, drop
 * tips, the clock tower event point, the current-stage arrow and the team leader marker. didAppear
 * runs a chain of steps: an optional post-battle story, then unlock popups, then the fragment
 * summon tips, then either the bottom-bar tutorial finger or the map's own tutorialCheck. Taps
 * lead from here to the world map, to neighbouring chapters, to the shared stage selection layer
 * or to the clock tower page. willDisappear and WillBeBack hide and restore the page's extra
 * widgets.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Beebyte.Obfuscator;
using SimpleJSON;
using Newtonsoft.Json;
using System;

public class ChapterMap : PageControllerBase
{
	public bool appear = false;
	/// <summary>
	/// Must hold an integer string. didAppear and ChangeMap pass it to Int32.Parse, and it is also
	/// the key into dict_Chapters, into battle_mission and into the API path.
	/// </summary>
	public string ChapterId;
	public UIPanel _stageSelectionPanel;
	public UIScrollView _scrollView;
	/// <summary>
	/// The clock tower's tap target. loading parents the tower under it, updateMapContent attaches
	/// a StageSelectionIconBase to it for the first stage that has no icon, and OnStageIconSelected
	/// compares the tapped object against it.
	/// </summary>
	public GameObject _eventPoint;
	public GameObject tower;
	public GameObject _tapFinger;
	public UIButton _worldMapBtn;

	[SerializeField]	private GameObject _worldMapPrefab;

	/// <summary>
	/// Set when the number of cleared stages reaches the number of icons.
	/// </summary>
	bool _isChapterTrunkCleared = false;
	
	public UIPanel blackMask;
	
	public GameObject prefabArrow;
	
	public GameObject prefabStageSelect;
	/// <summary>
	/// Created once in Awake and reused by showStageSelectionLayer for every stage that is opened.
	/// </summary>
	public GameObject stageSelect;
	
	public GameObject prefabClockTower;
	
	private JSONNode mapDataNode;
	
	public GameObject prefabFriendSelect;
	public GameObject friendSelect;
	public GameObject expeditionButton;
	
	
	/// <summary>
	/// Unloaded in both didDisappear and OnDestroy.
	/// </summary>
	public ImageFromFile mapLoader;
	
	public ChapterData chapterData;

	/// <summary>
	/// Matched by index to chapterData.StageList, so stage i is drawn by icon i. Stages past the
	/// icon count fall through to the clock tower branch.
	/// </summary>
	public List<StageSelectionIcon> _stageIcons = new List<StageSelectionIcon>();
	public Dictionary<string, JSONNode> cacheStage = new Dictionary<string, JSONNode>();

	public static bool gameplayBackToMenu = false;
	
	/// <summary>
	/// Postpones the clock tower unlock popup. updateMapContent sets it when this component is not
	/// active and enabled and so cannot start a coroutine; didAppear's showPopup then clears it and
	/// shows the popup.
	/// </summary>
	bool _showUnlockClockTowerPopup = false;

	/// <summary>
	/// Kept so that WillBeBack can show the event point again after willDisappear hid it.
	/// </summary>
	public bool shouldShowClockTower = false;

	public ArrowController m_ArrowController;
	public StoryPlayer storyPlayer;
	public ChapterCrownProgress chapterCrownProgress;

	public override void pageSignature() { signature = PageSignature.ChapterMap; }

	public override void Awake()
	{
		base.Awake();

		PlayerData _playerInfo = MainGameController.RunningGame.playerInfo;

		this.isRootPage = true;

		startupUIMode = NavBar.NavBarMode._0Normal;

		_scrollView.enabled = false;
		// Anchors the top and bottom edges of this panel to the root UI panel with no offset, so
		// the page stretches to the root's height.
		if ( MainSceneController.Instance != null )
		{
			UIPanel rootPanel = MainSceneController.Instance.uiRoot.GetComponent<UIPanel>();
			UIPanel localPanel = gameObject.GetComponent<UIPanel>();
			
			localPanel.topAnchor.target = rootPanel.transform;
			localPanel.topAnchor.absolute = 0;

			localPanel.bottomAnchor.target = rootPanel.transform;
			localPanel.bottomAnchor.absolute = 0;
		}

		if( _worldMapBtn != null )
		{
			// Each check short-circuits, so the button shows only when MetaNode exists and its
			// current_chapter_id is greater than 0.
			_worldMapBtn.gameObject.SetActive( _playerInfo.MetaNode != null &&
												_playerInfo.MetaNode[ "current_chapter_id" ] != null &&
												_playerInfo.MetaNode[ "current_chapter_id" ].AsInt > 0 );
		}

		ExpeditionIconCheck();

		//Stage Select Page
		stageSelect = Instantiate(prefabStageSelect) as GameObject;
		// Parents the stage selection layer under this page and resets its local transform so it
		// sits at the page origin.
		stageSelect.transform.parent = transform;
		stageSelect.transform.Reset();

		if(this.m_ArrowController != null)
		{
			// Arrow clicks call ChangeMap with their direction flag.
			m_ArrowController.OnArrowClickedDelegate = ChangeMap;
		}
	}

	/// <summary>
	/// Resumes a saved Story restore action that carries a stage, but only while no post-battle
	/// story is waiting. If the action also carries a battle, it checks AP and then opens friend
	/// selection. Without a battle, it opens stage selection for the stage and ends the restore
	/// action. When a post-battle story is waiting, that story is played instead.
	/// </summary>
	public override void restorePageActionImplementation()
	{
		RestorePageAction restorePageAction = MainGameController.RunningGame.RestorePageAction;
		if (restorePageAction.PageId == RestorePageId.Story && restorePageAction.Info.Contains("stage")
			&& MainGameController.postBattleStory == null)
		{
			if (restorePageAction.Info.Contains("battle"))
			{
				if (MainSceneController.Instance != null)
				{
					Hashtable tempInfo = new Hashtable();
					tempInfo.Add("stage", MainGameController.RunningGame.RestorePageAction.Info["stage"]);
					GameEngine_Battle.BattleObject battle = (GameEngine_Battle.BattleObject)MainGameController.RunningGame.RestorePageAction.Info["battle"];
					// Records whether this battle was cleared before; the flag travels to
					// PrepareBattle inside tempInfo.
					tempInfo.Add("complete", MainGameController.RunningGame.playerInfo.IsCompleteBattle(battle.BattleId));
					int needAP = battle.Meta.ApCost;
					CheckAPBeforeBattle apCheckHandle = MainSceneController.Instance.gameObject.AddMissingComponent<CheckAPBeforeBattle>();
					// AP is read again inside the callback, so the decision uses the amount at the
					// moment CheckAP finishes. When AP is still below needAP, nothing is pushed.
					apCheckHandle.CheckAP(needAP, delegate () {
						PlayerData _playerInfo = MainGameController.RunningGame.playerInfo;
						if (_playerInfo.APAmount >= needAP)
						{
							GameEngine_Battle.BattleManager.PrepareBattle(battle, tempInfo);
							FriendSelectionPage friendSelPage = FriendSelectionPage.PushPage(battle);
							friendSelPage.SetBotList(battle.BotList);
						}                        
					});
				}
			}
			else
			{
				showStageSelectionLayer((StageObject)MainGameController.RunningGame.RestorePageAction.Info["stage"]);
				MainGameController.RunningGame.RestorePageActionEnd();
			}
		}
		else if (MainGameController.postBattleStory != null)
		{
			MainSceneController.Instance.storyPlayer.Show(MainGameController.postBattleStory);
		}
	}

	/// <summary>
	/// Coroutine that fills ChapterId into APIPath.Chapter, sends a GET request and yields every
	/// frame until one of the two callbacks clears wait. On success it caches the chapter and
	/// redraws the map; on failure it hides the chapter arrows. The loading indicator shown at the
	/// start is hidden only after the loop ends, which happens only once a callback has run.
	/// </summary>
	public IEnumerator AskChapterData()
	{
		Utility.showLoadingIndicator(false, 0.5f);

		WaitForEndOfFrame eof = new WaitForEndOfFrame ();
		bool wait = true;


		string api = APIPath.Chapter.Replace ("%CHAPTER_ID%", ChapterId);

		APIRequest apiRequest = new APIRequest (api, NetworkHandler.HTTP_METHOD_GET);

		// Errors are not shown by the requester; the error callback below is the only place
		// failure is handled.
		apiRequest.dontShowError = true;

		APIRequester.Instance.SendAPIRequestWithResponse(apiRequest, ( responseJSONNode ) => 
		{
			// Checked first because Dictionary.Add throws on a duplicate key, so a chapter cached
			// earlier keeps its first ChapterData.
			if (!MainGameController.RunningGame.dict_Chapters.ContainsKey(ChapterId))
			{
				MainGameController.RunningGame.dict_Chapters.Add(ChapterId,new ChapterData(responseJSONNode));
			}
			updateMapContent();
			wait = false;
		}, ( www, apiError ) => 
		{
			wait = false;
			m_ArrowController.gameObject.SetActive(false);
		});

		while (wait)
		{
			yield return eof;
		}

		Utility.hideHalfLoadingIndicator();
	}

	void OnDestroy()
	{
		// Same release as in didDisappear.
		mapLoader.Unload();
	}

	/// <summary>
	/// Contains no yield, so everything above the return runs at once when the method is called;
	/// only base.loading's enumerator is deferred to the caller. The clock tower bundle is cached
	/// on MainSceneController and shared between chapter pages, while the tower object is made once
	/// for each page.
	/// </summary>
	protected override IEnumerator loading()
	{
		mapLoader.LoadTex();

		MainSceneController mainSceneCtrl = MainSceneController.Instance;
		if(mainSceneCtrl.bundleTower == null) mainSceneCtrl.bundleTower = AssetsManager.LoadMapClockTower();
		if(mainSceneCtrl.bundleTower != null && tower == null)
		{
			GameObject towerPrefab = mainSceneCtrl.bundleTower.LoadAsset<GameObject>("clocktower");
			if(towerPrefab != null)
			{
				tower = Instantiate(towerPrefab) as GameObject;
				// Placed under the event point so the tower shows and hides together with it. The
				// render order 3 matches the value didAppear resets _eventPoint to.
				tower.transform.parent = _eventPoint.transform;
				tower.transform.Reset();

				Utility.ResetSpineShader(tower, "Spine/Skeleton");
				Utility.ResetRenderOrder(tower, 3);
			}
		}
		return base.loading();
        
	}

    public override void didAppear()
    {
        base.didAppear();

		if(m_ArrowController != null && m_ArrowController.gameObject.activeInHierarchy)
		{
			// The page count is completed chapters plus one, capped by a positive finalChapterId.
			// For example, completed_chapter 4 gives 5 pages, but with finalChapterId 3 the count
			// becomes 3; a finalChapterId of 0 applies no cap.
			int totalPage = MainGameController.RunningGame.playerInfo.MetaNode["completed_chapter"].AsInt+1;
			if(ServerSettingManager.SharedManager.finalChapterId > 0 && totalPage > ServerSettingManager.SharedManager.finalChapterId)
				totalPage = ServerSettingManager.SharedManager.finalChapterId;
			m_ArrowController.TotalPages = totalPage;
			// Pages are counted by chapter id, so chapter "3" is page 3.
			m_ArrowController.CurrentPage = Int32.Parse(ChapterId);
			m_ArrowController.SetButtonForMap(Int32.Parse(ChapterId));
		}
		if(chapterCrownProgress != null)
		{
			chapterCrownProgress.DidAppear();
		}

        appear = true;

        // Chooses what runs after the fragment tips: true leads to the bottom-bar finger check,
        // false leads to tutorialCheck. It is set for the DrawPet and PetLevelUp steps, and also
        // when GuildIntro is unfinished but the named tutorial battle is complete.
        bool requiresMainSceneCheck = false;
        switch (TutorialManager.CurrentTutorial.CurrentTutorialStep())
        {
            case TutorialStepID.DrawPet:
            case TutorialStepID.PetLevelUp:
                requiresMainSceneCheck = true;
                break;
        }

        if(!TutorialManager.CurrentTutorial.GetTutorialStep(TutorialStepID.GuildIntro).AsBool())
        {
            if (MainGameController.RunningGame.playerInfo.IsCompleteBattle(ETutorial.TUTORIAL_MAP_1_POINT_10_BATTLE_2_ID))
            {
                requiresMainSceneCheck = true;
            }
        }

        if (storyPlayer == null)
        {
            storyPlayer = MainSceneController.Instance.storyPlayer;
        }

        // Invoke finds ShowCursor by its name string, so renaming that method breaks the delayed
        // cursor. Each popup is marked done before it opens so it is not offered again. The PvP
        // and clock tower popups pass the tips step as their close callback. The Kizuna popup has
        // no callback, so on that path the tips step is not reached from here.
        Action showPopup = delegate ()
        {
            Invoke("ShowCursor", 0.5f);

            bool fragmentSummonTipsCheckAllowed = true;
            if (TutorialManager.CurrentTutorial.GetTutorialStep(TutorialStepID.PVPIntro).AsBool()
            && !TutorialManager.CurrentTutorial.GetTutorialStep(TutorialStepID.UnlockPvP).AsBool())
            {
                TutorialManager.CurrentTutorial.UpdateTutorialStep(TutorialStepID.UnlockPvP);
                StartCoroutine(SystemUnlockedPopup.ShowUnlockPopup(GameSystem.PvP, delegate () {
                    ShowCanFragmentSummonTipsPopUp(requiresMainSceneCheck);
                }));
                fragmentSummonTipsCheckAllowed = false;
            }

            if (_showUnlockClockTowerPopup)
            {
                _showUnlockClockTowerPopup = false;
                TutorialManager.CurrentTutorial.UpdateTutorialStep(TutorialStepID.UnlockClockTower);
                StartCoroutine(SystemUnlockedPopup.ShowUnlockPopup(GameSystem.ClockTower, delegate () {
                    ShowCanFragmentSummonTipsPopUp(requiresMainSceneCheck);
                }));
                fragmentSummonTipsCheckAllowed = false;
            }
            else if (KizunaManager.Opened && !TutorialManager.CurrentTutorial.GetTutorialStep(TutorialStepID.UnlockKizuna).AsBool())
            {
                TutorialManager.CurrentTutorial.UpdateTutorialStep(TutorialStepID.UnlockKizuna);
                StartCoroutine(SystemUnlockedPopup.ShowUnlockPopup(GameSystem.Kizuna));
                fragmentSummonTipsCheckAllowed = false;
            }

            if (fragmentSummonTipsCheckAllowed)
            {
                ShowCanFragmentSummonTipsPopUp(requiresMainSceneCheck);
            }
        };

        // While a post-battle story is waiting, the popups run only once it ends; the After
        // callback clears postBattleStory and then runs showPopup after 0.5 seconds.
        if (MainSceneController.Instance.storyPlayer != null && MainGameController.postBattleStory != null)
        {
            MainSceneController.Instance.storyPlayer.SetAfter(delegate ()
            {
                MainGameController.postBattleStory = null;
                DelayAction(0.5f, showPopup);
            });
        }
        else
        {
            showPopup();
        }

        Utility.ResetRenderOrder(_eventPoint, 3);
    }

    public override void didDisappear()
    {
        mapLoader.Unload();
        base.didDisappear();
    }

    /// <summary>
    /// A null action is ignored and no coroutine is started.
    /// </summary>
    public void DelayAction(float time, System.Action action)
    {
        if (action != null)
        {
            StartCoroutine(DelayActionProcess(time, action));
        }
    }

    public IEnumerator DelayActionProcess(float time, System.Action action)
    {
        yield return new WaitForSeconds(time);
        action();
    }

    /// <summary>
    /// Runs onTipsClosed either when the tips popup closes or straight away. The tips popup can
    /// only appear on the first return from gameplay, and only while the "HadShowFgTips" pref is
    /// unset. Whatever the result, gameplayBackToMenu is cleared, so the check runs once for each
    /// return.
    /// </summary>
    public void ShowCanFragmentSummonTipsPopUp(bool requiresMainSceneCheck)
    {
        FragmentSummonTipsPopup.OnPageCloseDelegate onTipsClosed = delegate ()
        {
            if (requiresMainSceneCheck)
            {
                MainSceneController.CheckTutorialFingerBottomBar();
            }
            else
            {
                tutorialCheck();
            }
        };

        if (MainGameController.RunningGame.gameplayBackToMenu)
        {
            string petId = "1055";
            // The dictionary indexer throws KeyNotFoundException if this pet id is missing from
            // the server settings.
            GameEngine_Pet.CharacterBaseInfo_v2 petInfo = ServerSettingManager.SharedManager.dict_AllPetBaseInfo[petId];
            bool showTips = false;

            if (!PlayerPrefs.HasKey("HadShowFgTips"))
            {
                var raritySettings = ServerSettingManager.SharedManager.dict_AllPetRaritySettings[petInfo.rarity];
                // Uses -1 when the pet has no serial data or when its star id has no rarity entry.
                // For example, star id 2 with no key 2 in raritySettings gives -1.
                int starId = (petInfo.SerialPetData == null || !raritySettings.ContainsKey(petInfo.SerialPetData.starData.ID))
                    ? -1 : petInfo.SerialPetData.starData.ID;

                // Tips show when the pet's star souls reach the amount needed for starId and the
                // owned pet is still at star id -1. Missing serial data makes the result false.
                showTips = petInfo.starSoul >= raritySettings[starId].PetSpiritNeeded
                    && petInfo.SerialPetData != null
                    && petInfo.SerialPetData.starData.ID == -1;
            }

            if (showTips)
            {
                // Saved before the popup is built, so the tips are not shown again even if the
                // popup never closes.
                PlayerPrefs.SetInt("HadShowFgTips", 1);
                PlayerPrefs.Save();

                GameObject tipsPopupGo = GameObject.Instantiate(Resources.Load("Prefabs/Other/FragmentSummonTipsPopup") as GameObject) as GameObject;
                tipsPopupGo.transform.parent = gameObject.transform;
                // The negative z places the popup in front of the map content.
                tipsPopupGo.transform.localPosition = new Vector3(0f, 0f, -100f);
                tipsPopupGo.transform.localScale = Vector3.one;
                tipsPopupGo.GetComponent<FragmentSummonTipsPopup>().Setup();
                tipsPopupGo.GetComponent<FragmentSummonTipsPopup>().OnPageClose += onTipsClosed;
                SoundManger.PlaySound(SoundManger.SoundEffectType.battle_acc_rank_up);
            }
            else
            {
                onTipsClosed();
            }

            MainGameController.RunningGame.gameplayBackToMenu = false;
        }
        else
        {
            onTipsClosed();
        }
    }

    private IEnumerator showPetPopUp()
    {
        // Works only at the ReceiveGodPet step; after the God unlock popup it goes on to
        // OnCollectPetGodConfirm.
        if(TutorialManager.CurrentTutorial.CurrentTutorialStep() == TutorialStepID.ReceiveGodPet)
        {
            yield return StartCoroutine(SystemUnlockedPopup.ShowUnlockPopup(GameSystem.God, delegate () {
                OnCollectPetGodConfirm();
            }));
        }
    }

    void OnCollectPetGodConfirm()
    {
        Utility.showLoadingIndicator(false, 0.5f);
        // The indicator is hidden and the bottom-bar finger checked whatever the success value is.
        TutorialManager.CurrentTutorial.SetTutorialStep(TutorialStepID.GodPetSummon, true.ToString(), delegate (bool success) {
            Utility.hideHalfLoadingIndicator();
            MainSceneController.CheckTutorialFingerBottomBar();
        });
    }

    /// <summary>
    /// Runs the map part of the tutorial for the current step. The Stage1Battle1, Stage2Battle1 and
    /// Stage3EliteBattle steps index icons 0, 1 and 2, so _stageIcons must be at least that long.
    /// </summary>
    void tutorialCheck()
    {
        TutorialStepID _step = TutorialManager.CurrentTutorial.CurrentTutorialStep();

        PagesManager pagesManager = MainGameController.RunningGame.pageManager;

        switch (_step)
        {
            case TutorialStepID.ReceiveGodPet:
                GuideDialog.ShowGuideText(Localization.Get("guide_msg_7.03.1"), GuideDialogPosition.Bottom, delegate () {
                    GuideDialog.ShowGuideText(Localization.Get("guide_msg_7.03.2"), GuideDialogPosition.Bottom, delegate () {
                        GuideDialog.DismissGuideText();
                        StartCoroutine(showPetPopUp());
                        
                    });
                });
                break;
            case TutorialStepID.GodPetSummon:
                
                break;

            case TutorialStepID.Stage1Battle1:
                _stageIcons[0].ChangeIconSprite("Button_MapPoint");
                pagesManager.TutorialControl.ShowFingerOnTarget(
                    _stageIcons[0].GetComponent<UIWidget>(),
                    TutorialManager.TutorialMode.Forcibly,
                    delegate () {

                        // Freezes input once the finger's callback runs.
                        pagesManager.SetFreezeLayer(true);
                    }
                );

                SceneLoading.Close();            
                break;
            case TutorialStepID.Stage2Battle1:
                _stageIcons[1].ChangeIconSprite("Button_MapPoint");
                pagesManager.TutorialControl.ShowFingerOnTarget(
                    _stageIcons[1].GetComponent<UIWidget>(),
                    TutorialManager.TutorialMode.Forcibly
                );
                break;
            case TutorialStepID.Stage3EliteBattle:

                if (Config.coopEnable)
                {
                    GuideDialog.ShowGuideText(Localization.Get("guide_msg_3.03.1"), GuideDialogPosition.Bottom, delegate () {

                        GuideDialog.DismissGuideText();

                        _stageIcons[2].ChangeIconSprite("Button_MapPoint");

                        // Ends up as the skeleton under the third icon's leader marker, or null if
                        // that icon has no leader.
                        SkeletonAnimation cursorObjAni = null;
                        foreach (StageSelectionIcon stage in _stageIcons)
                        {
                            if (_stageIcons[2].mapLeader != null)
                            {
                                cursorObjAni = _stageIcons[2].mapLeader.GetComponentInChildren<SkeletonAnimation>();
                                break;
                            }
                        }

                        if (cursorObjAni != null)
                        {
                            var meshRenderer = (cursorObjAni.GetComponent<MeshRenderer>());
                            // The leader's sorting order is raised by 10500 and the leader is
                            // hidden while the finger is shown; the finger's callback takes the
                            // 10500 back off and shows it again.
                            meshRenderer.sortingOrder = meshRenderer.sortingOrder + 10500;
                        }

                        pagesManager.TutorialControl.ShowFingerOnTarget(
                            _stageIcons[2].GetComponent<UIWidget>(),
                            TutorialManager.TutorialMode.Forcibly,
                            delegate () {
                                if (cursorObjAni != null)
                                {
                                    var meshRenderer = (cursorObjAni.GetComponent<MeshRenderer>());
                                    meshRenderer.sortingOrder = meshRenderer.sortingOrder - 10500;
                                    cursorObjAni.gameObject.SetActive(true);
                                }
                            }
                        );
                        if (cursorObjAni != null)
                        {
                            cursorObjAni.gameObject.SetActive(false);
                        }
                    });
                }
                else
                {
                    // Without coop, the elite battle step and the coop intro step are both marked
                    // done, one after the other.
                    TutorialManager.CurrentTutorial.SetTutorialStep(TutorialStepID.Stage3EliteBattle, true.ToString(), delegate (bool success) {
                        TutorialManager.CurrentTutorial.SetTutorialStep(TutorialStepID.CoopIntro, true.ToString(), delegate (bool success2) {
                            
                        });
                    });
                }
                break;
            default:

                // Outside the listed steps, the bottom-bar finger shows only while PvP is not
                // blocked and GuildIntro is unfinished.
                if (!MainGameController.RunningGame.dict_blockSysGuide.ContainsKey(GameSystemBlocker.BlockedSystemType.PVP) &&
                    !TutorialManager.CurrentTutorial.GetTutorialStep(TutorialStepID.GuildIntro).AsBool())
                {
                    MainSceneController.CheckTutorialFingerBottomBar();
                }
                break;
        }
    }

	public void BackFromPagesBackButton()
	{
		updateMapContent();
	}

	/// <summary>
	/// Redraws the map from the cached ChapterData and does nothing if the chapter is not cached
	/// yet. Each call instantiates a fresh arrow, and may instantiate a leader, and assigns them to
	/// the icons. completeMission and totalMission feed the crown progress bar.
	/// </summary>
	public void updateMapContent()
	{
		if(!MainGameController.RunningGame.dict_Chapters.ContainsKey(ChapterId))
			return;

		chapterData = MainGameController.RunningGame.dict_Chapters[this.ChapterId];
		PlayerData playerInfo = MainGameController.RunningGame.playerInfo;

		JSONNode user_battle_mission = null;
		JSONNode battle_progress_node = null;
		// battle_mission maps a chapter id to a table of battle id to an array of finished
		// missions; only this chapter's table is taken.
		if (playerInfo.MetaNode["battle_mission"] != null)
			foreach (var _mission in playerInfo.MetaNode["battle_mission"].JSONDict)
			{
				if (_mission.Key == this.ChapterId)
				{
					user_battle_mission = _mission.Value;
					break;
				}
			}
		
		int completecount = 0;//for user finished stage
		int totalMission = 0;//max point
		int completeMission = 0;//current point
		
		if (chapterData != null)
		{
			title = chapterData.title;
            // Starts from the visibility kept from earlier calls; the stage loop can still switch
            // it on.
            _eventPoint.SetActive(shouldShowClockTower);

            for (int i = 0; i < chapterData.StageList.Count; i++)
			{
				StageObject stage = chapterData.StageList[i];
				
				if (stage != null)
				{
					if (i < _stageIcons.Count)
					{
						_stageIcons[i].gameObject.SetActive(true);

						_stageIcons [i].StageObj = stage;

						bool stageComplete = stage.Completed;

						List <string> battleIdList = new List<string>();
						

						if (_stageIcons [i].missionTab != null)
						{
							// Crowns are the finished-mission array lengths summed over the
							// stage's battles. For example, battles A with 2 and B with 1 against
							// totalCrowns 5 give "2/5" and Crown_Off. At 5/5 or more the sprite is
							// Crown_On, and a stage with 0 crowns hides the tab.
							int fullNumber = stage.totalCrowns;
							int missionCount = 0;//for caculate complete total count
							
							totalMission += fullNumber;

							foreach (string id in stage.battleId)
							{
								battleIdList.Add(id);
								if (user_battle_mission != null)
                                {
									foreach (var missionProgress in user_battle_mission.JSONDict)
									{
										if (missionProgress.Key == id)
										{
											JSONArray tempProgress = missionProgress.Value.AsArray;
											missionCount += tempProgress.Count;
											completeMission += tempProgress.Count;
										}

									}
								}
							}


							_stageIcons [i].missionCount.text = string.Format ("[BFFF00]{0}[-]/{1}", missionCount, fullNumber);

							_stageIcons [i].missionCrown.spriteName = (missionCount<fullNumber)?"Crown_Off":"Crown_On";
							
							_stageIcons [i].missionTab.SetActive ((fullNumber > 0));
						}
						
						// For example, stages done, done, not, not give cleared, cleared, locked
						// and locked, with icon 2 enabled because icon 1 is cleared. An uncleared
						// first stage is marked current and enabled.
						if (stage.Completed)
						{
							_stageIcons[i].Status = StageSelectionStatus.StatusCleared;

							completecount++;
							if (_stageIcons[i].unlockTips != null)
							{
								_stageIcons[i].unlockTips.SetActive(false);
							}
						}
						else
						{
							if (i == 0)
							{
								_stageIcons[i].Status = StageSelectionStatus.StatusCurrent;
								_stageIcons[i].StageObj.Enabled = true;
							}
							else
							{
								_stageIcons[i].Status = StageSelectionStatus.StatusLocked;

								if (_stageIcons[i - 1].Status == StageSelectionStatus.StatusCleared)
								{
									_stageIcons[i].StageObj.Enabled = true;
								}
							}

							// Unlock tips show on uncleared stages except the stage whose id is
							// "8".
							if (_stageIcons[i].unlockTips != null && stage.StageId != "8")
							{
								_stageIcons[i].unlockTips.SetActive(true);
							}
						}
						
						// Locked icons cannot be tapped, because the collider follows the status
						// set above.
						_stageIcons[i].GetComponent<BoxCollider>().enabled = (_stageIcons[i].Status != StageSelectionStatus.StatusLocked);

						if (_stageIcons[i].Status != StageSelectionStatus.StatusLocked)
						{
							if (_stageIcons[i].dropTips != null)
							{
								// Rewards are looked up across the stage's battle ids.
								// battleIdList is filled only inside the missionTab block, so an
								// icon without a missionTab asks with an empty array.
								List<BattleReward> listRewards = new List<BattleReward>(RedirectSetting.SharedSetting.GetBattleReward(battleIdList.ToArray()));
								bool isShowDropTips = (listRewards.Count > 0);
								StageDropTips dropTips = _stageIcons[i].dropTips;
								dropTips.gameObject.SetActive(isShowDropTips);
								if (isShowDropTips)
								{
									dropTips.Set(listRewards);
								}
							}
						}
					}
                    else if(_eventPoint && !_eventPoint.activeInHierarchy
                        && !MainGameController.RunningGame.dict_blockSysGuide.ContainsKey(GameSystemBlocker.BlockedSystemType.ClockTower))
                    {
                        // Only the first extra stage is used, while the event point is still
                        // inactive in the hierarchy and the clock tower is not blocked. The
                        // StageSelectionIconBase lets OnStageIconSelected and the stage selection
                        // layer treat the tower like a stage icon.
                        shouldShowClockTower = true;
                        StageSelectionIconBase stageSelectionIconBase = _eventPoint.AddComponent<StageSelectionIconBase>();
                        stageSelectionIconBase.StageObj = stage;
                        _eventPoint.SetActive(true);
                        _eventPoint.transform.localPosition = new Vector3(_eventPoint.transform.localPosition.x, _eventPoint.transform.localPosition.y, -1f);

                        if ( !TutorialManager.CurrentTutorial.GetTutorialStep(TutorialStepID.UnlockClockTower).AsBool() )
                        {
							// StartCoroutine cannot run on an inactive object, so in that case the
							// popup is left to didAppear.
							if (this.isActiveAndEnabled)
							{
								TutorialManager.CurrentTutorial.UpdateTutorialStep(TutorialStepID.UnlockClockTower);
								StartCoroutine(SystemUnlockedPopup.ShowUnlockPopup(GameSystem.ClockTower));
							}
							else
							{
								_showUnlockClockTowerPopup = true;
							}
                        }
					}
				}
			}
		}

		// The cleared count is used as the index of the next stage, which assumes cleared stages
		// form a prefix. For example, 2 cleared stages make icon 2 current if it was enabled.
		int tempStageUnlockLast = completecount;
		if (tempStageUnlockLast < _stageIcons.Count && (tempStageUnlockLast < chapterData.StageList.Count) && _stageIcons[tempStageUnlockLast].StageObj.Enabled)
		{
			_stageIcons [tempStageUnlockLast].Status = StageSelectionStatus.StatusCurrent;
		}
		else if (tempStageUnlockLast >= _stageIcons.Count)
		{
			_isChapterTrunkCleared = true;
		}

		// The arrow starts hidden; ShowCursor reveals it.
		if (tempStageUnlockLast < 10)
		{
			GameObject _arrowObj = Instantiate(prefabArrow) as GameObject;
			_arrowObj.transform.parent = _stageIcons[tempStageUnlockLast].gameObject.transform;
			_arrowObj.transform.localScale = Vector3.one * 0.5f;
			_arrowObj.transform.localPosition = (Vector2.up * 20);
			_arrowObj.SetActive(false);
			_stageIcons [tempStageUnlockLast]._currentStageCursorObj = _arrowObj;
            }
        
		//show team leader icon

		int lastColllectArrowPosition = tempStageUnlockLast;//for collect arrow position
		bool showLeader = false;
		//check last battle, show leader on that stage
		if (PlayerPrefs.HasKey ("last_battle_chapter") && PlayerPrefs.GetString ("last_battle_chapter").Equals (ChapterId))
		{
			if (PlayerPrefs.HasKey ("last_battle_map"))
			{
                // The stored map number is 1-based. The leader shows only on an index from 0 up to
                // below the next-stage index. For example, with last_battle_map 2 and 3 stages
                // cleared, the leader sits on icon 1; last_battle_map 4 gives no leader.
                lastColllectArrowPosition = PlayerPrefs.GetInt ("last_battle_map", lastColllectArrowPosition)-1;
				showLeader = (lastColllectArrowPosition < tempStageUnlockLast && lastColllectArrowPosition >= 0);
			}
		}
		
		if (showLeader && lastColllectArrowPosition >= 0 && lastColllectArrowPosition < _stageIcons.Count)
		{
			GameObject myLeaderObj = InsTeamLeader();
			myLeaderObj.transform.parent = _stageIcons[lastColllectArrowPosition].gameObject.transform;
			
			myLeaderObj.transform.localScale = Vector3.one * 0.85f;
			myLeaderObj.transform.localPosition = (Vector2.up * 40);
			myLeaderObj.SetActive(false);
			_stageIcons [lastColllectArrowPosition].mapLeader = myLeaderObj;
		}


		if(chapterCrownProgress == null)
		{
			// Created on first use and parented 370 units above the page centre.
			chapterCrownProgress = (UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Pages UI/StageSelection/CrownProgressContainer")) as GameObject).GetComponent<ChapterCrownProgress>();
			chapterCrownProgress.transform.parent = transform;
			chapterCrownProgress.transform.localPosition = new Vector3(0f, 370f, 0f);
		}
		if(chapterCrownProgress != null)
		{
			chapterCrownProgress.SetRewardBoxData(chapterData, this.ChapterId, completeMission, totalMission);
		}
	}
	/// <summary>
	/// Picks pet "1006" when this is the user-guide map subtype and the player owns that pet,
	/// otherwise the leader pet. The arrow prefab is used whenever CreatePetPanelObject has not
	/// assigned an object by the time it returns.
	/// </summary>
	protected GameObject InsTeamLeader()
	{
		GameObject arrow = null;
		PlayerData _playerInfo = MainGameController.RunningGame.playerInfo;
		GameEngine_Pet.PetSerializedData_v2 _leaderData = null;

		//Handle tutorial leader shift
		if (this is ChapterMap_UserGuide && _playerInfo.PetList.ContainsKey("1006"))
		{
			_leaderData = _playerInfo.PetList["1006"];
		}

		if (_leaderData == null)
		{
			_leaderData = _playerInfo.LeaderPetData;
		}

		if (_leaderData != null)
		{
			AssetsManager.CreatePetPanelObject(_leaderData, gameObject, delegate (PetPanel panel)
			{
				panel.setIsPlayer(true);
				arrow = panel._petObject;
				Pet myLeader = panel.PetObj;
				myLeader.IdlePlay();
			});

		}
		if (arrow == null)
		{
			arrow = Instantiate(prefabArrow) as GameObject;
		}

		return arrow;
	}

	bool isWorldMapEnabled()
	{
		// The world map opens once battle "1013" is complete; ChangeMap uses the same check.
		return MainGameController.RunningGame.playerInfo.IsCompleteBattle("1013");
	}

	public void OnMapTapped()
	{
        if (isWorldMapEnabled())
        {
            GameObject worldMapGO = Instantiate(_worldMapPrefab) as GameObject;
            WorldMap worldMap = worldMapGO.GetComponent<WorldMap>();
            worldMap.SetMapOpenProgress(MainGameController.RunningGame.playerInfo.MetaNode["completed_chapter"].AsInt);
            worldMap.SetReturnChapter(ChapterId);
            // Pushed under this page's parent; willDisappear then hides this page's cursor, crown
            // bar and event point.
            MainGameController.RunningGame.pageManager.PushNewNavPageLayer(worldMap, transform.parent);

            willDisappear();
        }
        else
        {
            // Shows a 2-second red alert with the localized unlock requirement.
            PopupAlert.ShowAlertMessage(Localization.Get("unlock_require_21"), 2f, "ff0000", 10002);
        }
	}

	public void OnStageIconSelected(GameObject _g)
	{
		HideCursor();
		PagesManager.RecycleFinger();

		// While the stored tutorial id is 1, tapping the first icon moves it to 2 and hides the
		// tutorial overlay.
		if(MainGameController.RunningGame.playerInfo.localSetting.CurrentTutorialID == 1 && _g == _stageIcons[0].gameObject)
		{
			MainGameController.RunningGame.playerInfo.localSetting.CurrentTutorialID = 2;
			PagesManager pagesManager = MainGameController.RunningGame.pageManager;
			pagesManager.TutorialControl.Hide();
		}

		SoundManger.PlaySound(SoundManger.SoundEffectType.btn_nonFooter);

		if (_g == _eventPoint)
		{
			MainSceneController mainSceneCtrl = MainSceneController.Instance;
			if ( mainSceneCtrl )
			{
				Transform containerTransform = mainSceneCtrl._controllerContainer.transform;
				GA.View ("ClockTower_View");
				GameObject clockTowerPageGo = Instantiate(prefabClockTower) as GameObject;
				ClockTowerChapter clockTowerChapter = clockTowerPageGo.GetComponent<ClockTowerChapter>();
				MainGameController.RunningGame.pageManager.PushNewNavPageLayer(clockTowerChapter, containerTransform);
			}
			else
			{
				Utility.Log("MainSceneController not found.");
			}
		}
		else
		{
            // Every non-event-point sender must carry a StageSelectionIconBase.
            showStageSelectionLayer(_g.GetComponent<StageSelectionIconBase>().StageObj);
		}
   }

	/// <summary>
	/// Reuses the stageSelect instance made in Awake and gives it a back reference to this map
	/// before pushing it.
	/// </summary>
	public void showStageSelectionLayer(StageObject stageObj)
	{
		MainSceneController mainSceneCtrl = MainSceneController.Instance;
		if ( mainSceneCtrl && stageObj != null )
		{
            StageSelectionLayer stageSelectionLayer = stageSelect.GetComponent<StageSelectionLayer>();
			stageSelectionLayer.map = this;

			stageSelectionLayer.StageObj = stageObj;
			stageSelectionLayer.Visible(true);
			MainGameController.RunningGame.pageManager.PushNewNavPageLayer(stageSelectionLayer);
		}
		else
		{
			Utility.Log("MainSceneController not found.");
		}
	}

    public void FadeInMask()
    {
        StartCoroutine(FadeMask(0,1));
    }

    public void FadeOutMask()
    {
        StartCoroutine(FadeMask(1,0));
    }

    /// <summary>
    /// Blends blackMask's alpha from a to b over dur seconds of Time.time and yields once per
    /// frame. The loop ends on the frame where t clamps to 1, so the last value is exactly b. With
    /// dur 0.2, the alpha is halfway after 0.1 seconds.
    /// </summary>
    public IEnumerator FadeMask(float a, float b, float dur = 0.2f)
    {
        WaitForEndOfFrame eof = new WaitForEndOfFrame ();
        float start = Time.time;
        float t = 0f;

        while (t.CompareTo(1f) < 0)
        {
            t = Mathf.Clamp01((Time.time - start)/dur);
            blackMask.alpha = Mathf.Lerp(a, b, t);
            yield return eof;
        }
    }

    /// <summary>
    /// left moves to chapter id minus one, otherwise to id plus one; chapter "3" goes to "2" or
    /// "4". Bounds come only from the arrow controller's page setup.
    /// </summary>
    public void ChangeMap (bool left = true)
    {
		if (isWorldMapEnabled())
		{
			//Don't destory, still keep the previous page information
			willDisappear();

			int chapterID = Int32.Parse(ChapterId);

			string targetChapterId;

			if (left)
			{
				targetChapterId = (chapterID - 1).ToString();
			}
			else
			{
				targetChapterId = (chapterID + 1).ToString();
			}

			MainSceneController.LoadChapterMap(targetChapterId, PagesManagerLayerMaskColor.Black);
		}
    }

	public override IEnumerator willAppear()
	{
		ExpeditionIconCheck();
		return base.willAppear();
	}

	public override void willDisappear(bool isPageIn = false, PageControllerBase nextPage = null)
	{
		base.willDisappear(isPageIn, nextPage);

		HideCursor();
		// Cancels the pending ShowCursor invoke from didAppear so the cursor does not come back
		// after leaving the page.
		CancelInvoke();

		if(chapterCrownProgress != null)
		{
			chapterCrownProgress.gameObject.SetActive(false);
		}

		if (_eventPoint != null)
		{
			_eventPoint.SetActive(false);
		}
	}

	public override void WillBeBack()
	{
		base.WillBeBack();

		if(chapterCrownProgress != null)
		{
			chapterCrownProgress.gameObject.SetActive(true);
		}

		
		if ( _eventPoint != null )
		{
			// Uses the flag kept by updateMapContent, since willDisappear switched the event point
			// off.
			_eventPoint.SetActive(shouldShowClockTower);
		}

		ExpeditionIconCheck();
	}

	/// <summary>
	/// Reached through Invoke by name from didAppear. Render order 5 puts the cursor and leader
	/// above the event point's 3.
	/// </summary>
	[Beebyte.Obfuscator.SkipRenameAttribute]
	void ShowCursor()
	{
		foreach(StageSelectionIcon stageIconBack in _stageIcons)
		{
			if (stageIconBack._currentStageCursorObj != null)
			{
				stageIconBack._currentStageCursorObj.SetActive(true);
				Utility.ResetRenderOrder(stageIconBack._currentStageCursorObj, 5);
            }
			if (stageIconBack.mapLeader != null)
			{
				stageIconBack.mapLeader.SetActive(true);
				Utility.ResetRenderOrder(stageIconBack.mapLeader.gameObject, 5);
            }
        }
	}

	void HideCursor()
	{
		foreach(StageSelectionIcon stageIconBack in _stageIcons)
		{
			if (stageIconBack._currentStageCursorObj != null)
			{
				stageIconBack._currentStageCursorObj.SetActive(false);
			}

			if (stageIconBack.mapLeader != null)
			{
				stageIconBack.mapLeader.SetActive(false);
			}
		}
	}

	/// <summary>
	/// While an expedition is running, it creates the icon 120 units above the world map button, in
	/// the same parent, or refreshes its finish time. The icon calls this method back through
	/// ExpeditonIconControl. When no expedition is running, the icon is destroyed; after
	/// destruction Unity's null comparison treats the field as null, so a later expedition builds a
	/// new one.
	/// </summary>
	public void ExpeditionIconCheck()
	{
		if(MainGameController.RunningGame.playerInfo.IsExpedition)
		{
			if(expeditionButton == null)
			{
				GameObject exButton = GameObject.Instantiate(Resources.Load("Prefabs/Pages UI/Expedition/ExpeditionMapIcon")) as GameObject;
				exButton.transform.parent = _worldMapBtn.transform.parent;
				exButton.transform.localPosition = _worldMapBtn.transform.localPosition + new Vector3(0,120,0);
				exButton.transform.localScale = Vector3.one;
				ExpeditionMapIcon script = exButton.GetComponent<ExpeditionMapIcon>();
				script.ExpeditonIconControl = this.ExpeditionIconCheck;
				expeditionButton = exButton;
			}
			else
			{
				expeditionButton.GetComponent<ExpeditionMapIcon>().UpdateFinishTime();
			}
		}
		else
		{
			if(expeditionButton != null)
			{
				GameObject.Destroy(expeditionButton);
			}
		}
	}
}
