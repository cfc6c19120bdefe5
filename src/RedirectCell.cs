/*
 * Drives one tappable redirect entry. One of the setupCell overloads fills the cell's icon and two
 * labels, from either battle data or a game-system id. It then uses checkSystemOpen and IsOpenTime
 * to decide whether the entry is usable, and shows the blocked overlay if not. A tap goes through
 * clicked, which sets the shared Utility.IS_CLICKED guard and schedules ClickCallBack 0.2 seconds
 * later; that rechecks the open time and starts goToPage, which plays a short press animation and
 * then opens a battle confirmation or, without battle data, the page, shop or alert for
 * targetSystem and subSystem. All redirect state is written only by setupCell, so setupCell must
 * run before any tap.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RedirectCell : MonoBehaviour {
	/// <summary>
	/// _2DSpriteIcon and _2DSpriteBG form the image-based icon used for battle cells and the wheel
	/// entry, while SpriteIcon is the atlas-based icon; setupCell turns on one of the two and hides
	/// the other.
	/// </summary>
	[SerializeField] private UI2DSprite _2DSpriteIcon = null;
	[SerializeField] private UISprite _2DSpriteBG = null;
	[SerializeField] private UISprite SpriteIcon = null;
	/// <summary>
	/// Overlay that SetBlockUI shows whenever _canRedirect is false.
	/// </summary>
	[SerializeField] private UIWidget blockedLayerContainer = null;
	/// <summary>
	/// Atlases swapped into SpriteIcon by setupSpriteBySystem and setupCell; each sprite name set
	/// there must exist in the atlas assigned with it.
	/// </summary>
	[SerializeField] private UIAtlas navAtlas = null;
	[SerializeField] private UIAtlas pvpAtlas = null;
	[SerializeField] private UIAtlas commonAtlas = null;

	[Header("Battle Redirect")]
	[SerializeField] private UIWidget battleUIContainer = null;
	[SerializeField] private UILabel lb_chapterName = null;
	[SerializeField] private UILabel lb_battleName = null;
	[SerializeField] private UILabel lb_IconText = null;
	/// <summary>
	/// Popup prefabs created by goToPage; the battle is handed over only if the popup carries a
	/// RedirectBattleConfirmPopup component.
	/// </summary>
	[SerializeField] private GameObject battleConfirmPopupPrefab = null;
	[SerializeField] private GameObject CoopBattleConfirmPopupPrefab = null;
	/// <summary>
	/// Instantiated by goToPage for chapter id "997" while the StageClockTowerBattle1 tutorial step
	/// is not yet set.
	/// </summary>
	[SerializeField] private GameObject prefabClockTower;

	[Header("Shop Redirect")]
	[SerializeField] private UIWidget shopUIContainer = null;
	[SerializeField] private UILabel lb_shopMessage = null;

	/// <summary>
	/// Set by the battle overload of setupCell; when it is non-null, goToPage takes the battle
	/// branch and targetSystem is not consulted.
	/// </summary>
	public RedirectBattleInfo battleRedirectedData = null;
	/// <summary>
	/// Extra redirect parameters passed on to the confirmation popup; only the non-explore battle
	/// path stores them.
	/// </summary>
	protected Hashtable redirectInfo = null;
	/// <summary>
	/// Kept by the system overload of setupCell; its id picks the stage in the EventShop branch of
	/// goToPage.
	/// </summary>
	protected RedirectData.TimeSlotData timeSlotData = null;

	public GameSystem targetSystem = GameSystem.NONE;
	/// <summary>
	/// A null or empty list means IsOpenTime applies no time restriction.
	/// </summary>
	public List<RedirectTimeSlot> timeSlotList = null;
	/// <summary>
	/// True only when checkSystemOpen and IsOpenTime both passed during setupCell; ClickCallBack
	/// clears it if the open time has ended since then.
	/// </summary>
	private bool _canRedirect = false;
	/// <summary>
	/// Text code selecting a variant inside a system, such as "4" for the guild raid versus the
	/// guild shop; compared as a string and defaults to "0".
	/// </summary>
	private string subSystem = null;
	/// <summary>
	/// Called by goToPage when a growth-package entry is tapped while the welfare page is already
	/// showing, instead of stacking a second welfare page.
	/// </summary>
	public System.Action closePopUp;

	void Start () {
	    
	}

	void Update () {
	
	}
	
	/// <summary>
	/// The first tap sets the global Utility.IS_CLICKED flag, and any tap that arrives while it is
	/// set is ignored. The flag is cleared by ClickCallBack or by goToPage, and the redirect itself
	/// runs 0.2 seconds later through Invoke.
	/// </summary>
	public void clicked() {
		if (Utility.IS_CLICKED) {
			return;
		 }
		
		Utility.IS_CLICKED = true;
		
		Invoke("ClickCallBack", 0.2f);
	}
	
	/// <summary>
	/// Reached only through Invoke using the name string "ClickCallBack", so the method name must
	/// stay exactly as written. Every path that does not start goToPage clears IS_CLICKED here.
	/// </summary>
	[Beebyte.Obfuscator.SkipRename]
	public void ClickCallBack() {
		if (_canRedirect) {
			// The open time is rechecked because the slot may have closed since setupCell ran. The
			// cell then switches to its blocked look and stays blocked until setupCell runs again.
			if (!IsOpenTime()) {
				_canRedirect = false;
				SetBlockUI();
				Utility.IS_CLICKED = false;
				return ;
			}
			
			// Started on MainSceneController rather than on this component, so the coroutine's
			// lifetime follows that controller instead of this cell's GameObject.
			MainSceneController.Instance.StartCoroutine(goToPage());
		}
		else {
			Utility.IS_CLICKED = false;
		}
	}
	
	protected IEnumerator goToPage() {
		// Press feedback: squeeze to 0.9, overshoot to 1.1, settle at 1, taking 0.02 + 0.08 + 0.03
		// = 0.13 seconds before any redirect happens.
		CommonMethod.scaleTo( gameObject, new Vector3(0.9f, 0.9f, 0.8f), 0.02f, 0, UITweener.Style.Once, UITweener.Method.Linear, null);
		
		yield return new WaitForSeconds(0.02f);
		
		CommonMethod.scaleTo(gameObject, new Vector3(1.1f, 1.1f, 1.1f), 0.08f, 0, UITweener.Style.Once, UITweener.Method.EaseOut, null);
		
		yield return new WaitForSeconds(0.08f);
		
		CommonMethod.scaleTo(gameObject, Vector3.one, 0.03f, 0, UITweener.Style.Once, UITweener.Method.Linear, null);
		
		yield return new WaitForSeconds(0.03f);

		// While the player is in a co-op lobby room nothing opens; the guard is released and the
		// coroutine ends.
		if (CoopLobbySocket.Instance.isInRoom) {
			Utility.IS_CLICKED = false;
			yield break;
		}

		if (battleRedirectedData != null) {
			// Explore battles go straight to the material stage page with no server call.
			if (battleRedirectedData.battle_type == "explore") {
				MainPageController.instance.onMaterialStageClicked(null);
			}
			else {

				// While the StageClockTowerBattle1 tutorial step is unset, chapter "997" opens the
				// clock tower chapter on its daily tab. isRedirent is set before Instantiate so it
				// is already true when the new object's startup code runs.
				if (battleRedirectedData.chapter_id == "997" && !TutorialManager.CurrentTutorial.GetTutorialStep(TutorialStepID.StageClockTowerBattle1).AsBool())
				{
					Transform controllerContainerTrans = MainGameController.RunningGame.GetMainScene()._controllerContainer.transform;
					ClockTowerChapter.isRedirent = true;
					GameObject clockTowerChapter = (GameObject)Instantiate(prefabClockTower);
					ClockTowerChapter chapterComponent = clockTowerChapter.GetComponent<ClockTowerChapter>();
					chapterComponent.OnClick_TabDaily();
					MainGameController.RunningGame.pageManager.PushNewNavPageLayer(chapterComponent, controllerContainerTrans, true);
                }else{
					// Otherwise the battle is loaded by battle_id and the popup opens only in the
					// response callback. IS_CLICKED is cleared at the end of this coroutine right
					// after the request is sent, not when the server answers.
					GameEngine_Battle.BattleObject battle = null;
					Hashtable battleObjParam = new Hashtable();
					battleObjParam.Add("battle_id", battleRedirectedData.battle_id);
					
					//load battle info
					APIRequest getBattle = new APIRequest(APIPath.GetBattleObj, NetworkHandler.HTTP_METHOD_GET, battleObjParam);
					Utility.showLoadingIndicator(false, 0.5f);
					APIRequester.Instance.SendAPIRequestWithResponse(getBattle,
					  delegate(SimpleJSON.JSONNode responseJSONNode) {
						SoundManger.PlaySound(SoundManger.SoundEffectType.btn_nonFooter);
						// A response without a "battle" node only hides the loading indicator, so
						// the tap shows nothing further.
						if (responseJSONNode["battle"] != null) {
							battle = new GameEngine_Battle.BattleObject(responseJSONNode["battle"]);
							
							if (battle != null) {

								// Co-op battles get the co-op popup only when Config.coopEnable is
								// set; otherwise they follow the normal confirmation path.
								if (battle.IsCoopBattle && Config.coopEnable) {
									Utility.hideHalfLoadingIndicator();
									GameObject popup = CommonMethod.ShowPopUpPage(CoopBattleConfirmPopupPrefab, false);
									RedirectBattleConfirmPopup redirectPopup = popup.GetComponent<RedirectBattleConfirmPopup>();
									if (redirectPopup != null) {
										redirectPopup.setupBattle(battle, redirectInfo);
									}

								} else {
									// Non-co-op battles in chapters "997" and "998" fetch their
									// stage first, and the confirmation popup is built from the
									// already loaded battle once that request succeeds. On failure
									// only the indicator is hidden.
									if ((battle.ChapterId == "997" || battle.ChapterId == "998") && !battle.IsCoopBattle) {
										// The %STAGE_ID% placeholder in APIPath.Stage is replaced
										// by the battle's stage id.
										string getStageUri = APIPath.Stage.Replace("%STAGE_ID%", battle.StageId);
										APIRequest getStage = new APIRequest(getStageUri, NetworkHandler.HTTP_METHOD_GET);

										Utility.showLoadingIndicator(false, 0.5f);
										APIRequester.Instance.SendAPIRequestWithResponse(getStage,
										  delegate(SimpleJSON.JSONNode responseNode) {
											GameObject popup = CommonMethod.ShowPopUpPage(battleConfirmPopupPrefab, false);
											RedirectBattleConfirmPopup confirmPopup = popup.GetComponent<RedirectBattleConfirmPopup>();
											
											if (confirmPopup != null) {
												confirmPopup.setupBattle(battle, redirectInfo);
											}
											Utility.hideHalfLoadingIndicator();
										  },
										  delegate(WWW www, APIError apiError) {
											Utility.hideHalfLoadingIndicator();
										  },
										  null,
										  10.0f,
										  false);

									} else {
										// Every other battle opens the confirmation popup directly
										// from the battle response.
										Utility.hideHalfLoadingIndicator();
										GameObject popup = CommonMethod.ShowPopUpPage(battleConfirmPopupPrefab, false);
										RedirectBattleConfirmPopup confirmPopup = popup.GetComponent<RedirectBattleConfirmPopup>();

										if (confirmPopup != null) {
											confirmPopup.setupBattle(battle, redirectInfo);
										}

									}
								
								}
								
							} else {
								Utility.hideHalfLoadingIndicator();
							}
							
						} else {
							Utility.hideHalfLoadingIndicator();
						}
					  },
					  delegate(WWW www, APIError apiError) {
						Utility.hideHalfLoadingIndicator();
					  },
					  null,
					  10.0f,
					  false);
				}
			}
		}
		else {
			// Without battle data the cell acts on the system chosen in setupCell, and several
			// cases repeat at tap time the same blocks that checkSystemOpen applied.
			switch(targetSystem)
			{
				case GameSystem.PvP:
					// A system listed in dict_blockSysGuide shows that entry's Tips as an alert
					// for 2 seconds instead of opening; Guild, Summon and the ClockTower check for
					// EventShop below follow the same pattern.
					if (MainGameController.RunningGame.dict_blockSysGuide.ContainsKey(GameSystemBlocker.BlockedSystemType.PVP)) {
						SoundManger.PlaySound(SoundManger.SoundEffectType.btn_blocked);
						
						BlockSysGuide guide = MainGameController.RunningGame.dict_blockSysGuide [GameSystemBlocker.BlockedSystemType.PVP];
						string tips = guide.Tips;
						PopupAlert.ShowAlertMessage(tips, 2f, "eb3b1e", 10002);
					} else if(MainGameController.RunningGame.playerInfo.PvPInfo.ELOScore <= 0.1) {
						SoundManger.PlaySound(SoundManger.SoundEffectType.btn_blocked);
						PopupAlert.ShowAlertMessage( Localization.Get("pvp_shop_block"), 2f, "eb3b1e", 10002);
					} else {
						SoundManger.PlaySound(SoundManger.SoundEffectType.btn_nonFooter);
						
						// The restore page is set to PVP_Shop with no extra info.
						// UpdateStartIndex(2) opens the PvP page on the tab with index 2, the same
						// index reported by GA.PVPTab(2).
						MainGameController.RunningGame.RestorePageAction.PageId = RestorePageId.PVP_Shop;
						MainGameController.RunningGame.RestorePageAction.Info = null;

						GameObject container = MainSceneController.Instance._controllerContainer;
						if( MainPageController.instance != null && container != null )
						{
							Transform controllerContainerTrans = container.transform;
							GameObject pvpMainPanel = (GameObject)Instantiate(MainPageController.instance._pvpMainPanelPrefab);
							PVPMainNavPage pvpMainNavPage = pvpMainPanel.GetComponent<PVPMainNavPage>();
							pvpMainNavPage.UpdateStartIndex(2);
							MainGameController.RunningGame.pageManager.PushNewNavPageLayer(pvpMainNavPage, controllerContainerTrans, true);
							GA.View("PVP_View", null);
							GA.PVPTab(2);
						}

					}
					break;
				case GameSystem.GUILD:
					if (MainGameController.RunningGame.dict_blockSysGuide.ContainsKey(GameSystemBlocker.BlockedSystemType.Guild)) {
						SoundManger.PlaySound(SoundManger.SoundEffectType.btn_blocked);
						
						BlockSysGuide guide = MainGameController.RunningGame.dict_blockSysGuide [GameSystemBlocker.BlockedSystemType.Guild];
						string tips = guide.Tips;
						PopupAlert.ShowAlertMessage(tips, 2f, "eb3b1e", 10002);
					} else if(MainGameController.RunningGame.playerInfo.GuildId == string.Empty) {
						SoundManger.PlaySound(SoundManger.SoundEffectType.btn_blocked);

						Utility.ShowConfirmDialog(Localization.Get("Redirect_Guild_Not_Join_Title"),
						                          Localization.Get("Redirect_Guild_Not_Join_Message"),
						                          delegate() {
							MainGameController.RunningGame.GetMainScene().OnClick_PageGuild(true);
						},                        null);
					} else {
						SoundManger.PlaySound(SoundManger.SoundEffectType.btn_nonFooter);

						// Sub-system "4" is the guild raid; every other code opens the guild shop.
						switch (subSystem) {
							case "4":
								// The raid is gated by Config.bossBattleOpened. The server's
								// coop_battle_list must hold at least one entry, and the whole
								// response is stored on ServerSettingManager before the boss page
								// is created.
								if (Config.bossBattleOpened) {
									Utility.showLoadingIndicator(false, 0.5f);
									SoundManger.PlaySound(SoundManger.SoundEffectType.btn_nonFooter);

									APIRequest getGuildBoss = new APIRequest(APIPath.GetGuildBossBattle, NetworkHandler.HTTP_METHOD_GET);
									APIRequester.Instance.SendAPIRequestWithResponse(getGuildBoss,
									  delegate(SimpleJSON.JSONNode responseJSONNode) {
										Utility.hideHalfLoadingIndicator();
										if (responseJSONNode["coop_battle_list"].Count > 0) {
											ServerSettingManager.SharedManager.guildRaidNode = responseJSONNode;;
											GameObject guildBossPage = (GameObject)Instantiate(Resources.Load("Prefabs/Pages UI/Guild/GuildRaid/GuildBossNavPage_V2")) as GameObject;
											GuildBossNavPage_V2 component = guildBossPage.GetComponent<GuildBossNavPage_V2>();
											GA.View("GuildBoss_View", null);
											// Pushed under this cell's parent transform, not the
											// main controller container.
											MainGameController.RunningGame.pageManager.PushNewNavPageLayer(component, gameObject.transform.parent, true);
										} else {
											PopupAlert.ShowAlertMessage(Localization.Get("popup_no_guildboss"), 2f, "ff0000", 10002);
										}
									  },
									  delegate(WWW www, APIError apiError) {
										Utility.hideHalfLoadingIndicator();
									  },
									  null,
									  10.0f,
									  false);
								} else {
									SoundManger.PlaySound(SoundManger.SoundEffectType.btn_blocked);
									PopupAlert.ShowAlertMessage( Localization.Get("popup_haha"), 2f, "eb3b1e", 10002);
								}
							break;

							default :
								GameObject guildShopPage = (GameObject)Instantiate(Resources.Load("Prefabs/Pages UI/Guild/GuildShopNavPage")) as GameObject;
								GuildShopNavPage shopPageComponent = guildShopPage.GetComponent<GuildShopNavPage>();
								GA.View("GuildShop_View", null);
								MainGameController.RunningGame.pageManager.PushNewNavPageLayer(shopPageComponent, gameObject.transform.parent, true);
							break;
						} 
					}
					break;

				case GameSystem.Summon:
					if (MainGameController.RunningGame.dict_blockSysGuide.ContainsKey(GameSystemBlocker.BlockedSystemType.Summon)) {
						SoundManger.PlaySound(SoundManger.SoundEffectType.btn_blocked);
						
						BlockSysGuide guide = MainGameController.RunningGame.dict_blockSysGuide [GameSystemBlocker.BlockedSystemType.Summon];
						string tips = guide.Tips;
						PopupAlert.ShowAlertMessage(tips, 2f, "eb3b1e", 10002);
					} else {
						SoundManger.PlaySound(SoundManger.SoundEffectType.btn_nonFooter);

						MainGameController.RunningGame.RestorePageAction.PageId = RestorePageId.Summon;
						MainGameController.RunningGame.RestorePageAction.Info = null;
						MainGameController.RunningGame.GetMainScene().OnClick_PageSummon();
					}
					break;

				case GameSystem.Explore:
					MainPageController.instance.onMaterialStageClicked(null);
					break;
				
				case GameSystem.Pet:
					// Only sub-system "9" acts for Pet. haveRecycle becomes true as soon as a pet
					// at or above pet_star_limit still has starSoul above 0; for example, with a
					// limit of 5, a pet at star 6 holding 3 starSoul stops the loop. The flag
					// tells the recycle page whether to show its pet-list prompt.
					if (subSystem == "9") {
						bool haveRecycle = false;
						foreach (KeyValuePair<string, GameEngine_Pet.PetSerializedData_v2> pet in MainGameController.RunningGame.playerInfo.PetList) {
							if (pet.Value.starData.ID >= ServerSettingManager.SharedManager.pet_star_limit) {
								if (pet.Value.starSoul > 0) {
									haveRecycle = true;
									break;
								}
							}
						}

						SoundManger.PlaySound(SoundManger.SoundEffectType.btn_nonFooter);
						GameObject recyclePage = (GameObject)Instantiate(Resources.Load("Prefabs/Pages UI/SpiritRecycle/SpiritRecyclePage")) as GameObject;
						SpiritRecyclePage recyclePageComponent = recyclePage.GetComponent<SpiritRecyclePage>();
						recyclePageComponent.ShowPetListPrompt(haveRecycle);
						MainGameController.RunningGame.pageManager.PushNewNavPageLayer(recyclePageComponent, transform, true);
					}
					break;

				case GameSystem.God:
					// God sub-system "5" opens the same recycle page with redirectToGod set, and
					// without the pet prompt.
					if (subSystem == "5") {
						SoundManger.PlaySound(SoundManger.SoundEffectType.btn_nonFooter);
						GameObject recyclePage = (GameObject)Instantiate(Resources.Load("Prefabs/Pages UI/SpiritRecycle/SpiritRecyclePage")) as GameObject;
						SpiritRecyclePage recyclePageComponent = recyclePage.GetComponent<SpiritRecyclePage>();
						recyclePageComponent.redirectToGod = true;
						MainGameController.RunningGame.pageManager.PushNewNavPageLayer(recyclePageComponent, transform, true);
					}
					break;
					
				case GameSystem.Mall:
					MainSceneController.Instance.OnClick_PageShop();
					break;
					
				case GameSystem.Achievement:
					switch (subSystem) {
						case "3":	// Limit-Time Growth Package
						case "5":	// Limit-Time Growth Package
							// If the welfare page is already the displayed content layer,
							// closePopUp is called instead of pushing a duplicate. Before a new
							// welfare page is pushed, the three event ids are refreshed.
							if (MainGameController.RunningGame.pageManager._currentDisplayConetentLayer.Signature != PageSignature.WelfarePage) {
								GameObject welfarePage = (GameObject)Instantiate(Resources.Load("Prefabs/Pages UI/Welfare/WelfarePage")) as GameObject;
								WelfarePage welfarePageComponent = welfarePage.GetComponent<WelfarePage>();
								if (welfarePageComponent != null) {
									MainGameController.UpdateTopupEventID();
									MainGameController.UpdateSpendingEventID();
									MainGameController.UpdateSingleConsumerEventID();
									
									MainGameController.RunningGame.pageManager.PushNewNavPageLayer(welfarePageComponent, transform, true);
									GA.View("Welfare_View", null);
								}
							}	else {
								if(closePopUp != null) {
									closePopUp();
								}
							}
							break;

						default :
							// Achievement
							MainPageController.instance.OnRewardClick(null);
							break;
					}
					break;
				case GameSystem.PVPTower:
					// Sub-system "3" only sets the tower shop as the restore page; the mode select
					// page opens for every sub-system.
					if(subSystem =="3")
					{
						MainGameController.RunningGame.RestorePageAction.PageId = RestorePageId.PVP_Tower_Shop;
						MainGameController.RunningGame.RestorePageAction.Info = null;
					}
					PVPTowerManager.instance.SwithcToModeSelectPage();
					break;
				case GameSystem.EventShop:
					MainSceneController mainScene = MainSceneController.Instance;
					Dictionary<GameSystemBlocker.BlockedSystemType, BlockSysGuide> dict_blockSysGuide = MainGameController.RunningGame.dict_blockSysGuide;
					// The event shop obeys ClockTower blocking. It loads chapter "998" and picks
					// the stage whose StageId equals timeSlotData.id. That stage page opens only
					// if the stage also has an entry in dict_EventShopContentSetting; otherwise
					// nothing opens once the indicator is hidden.
					if (dict_blockSysGuide.ContainsKey(GameSystemBlocker.BlockedSystemType.ClockTower))
					{
						string tips = dict_blockSysGuide[GameSystemBlocker.BlockedSystemType.ClockTower].Tips;
						PopupAlert.ShowAlertMessage(tips, 2f, "eb3b1e", 10002);
					}
					else if (mainScene)
					{
						Transform controllerContainerTrans = MainGameController.RunningGame.GetMainScene()._controllerContainer.transform;
						Utility.showLoadingIndicator(false, 0.5f);
						string chapter_uri = APIPath.Chapter.Replace("%CHAPTER_ID%", "998");

						APIRequest getParamChapter = new APIRequest(chapter_uri, NetworkHandler.HTTP_METHOD_GET);
						APIRequester.Instance.SendAPIRequestWithResponse(getParamChapter, delegate(SimpleJSON.JSONNode responseJSONNode)
						{
							Utility.hideHalfLoadingIndicator();
							StageObject currentStage = null;
							SimpleJSON.JSONArray stageArray = null;
							if (responseJSONNode["stage_list"] != null)
							{
								stageArray = responseJSONNode["stage_list"].AsArray;
							}
							if (stageArray != null)
							{
								foreach (SimpleJSON.JSONNode node in stageArray)
								{
									StageObject stage = new StageObject(node);
									if (stage.StageId == timeSlotData.id)
									{
										currentStage = stage;
										break;
									}
								}
							}

							if (MainSceneController.Instance != null && currentStage != null)
							{
								if (ServerSettingManager.SharedManager.dict_EventShopContentSetting.ContainsKey(currentStage.StageId))
								{
									GA.View("ClockTower_View", null);
									GameObject againPrefab = (GameObject)Instantiate(Resources.Load("Prefabs/Pages UI/StageSelection/ClockTowerStagePagePanel"));
									ClockTowerStagePage page = againPrefab.GetComponent<ClockTowerStagePage>();
									page.SetStage(currentStage, true);
									MainGameController.RunningGame.pageManager.PushNewNavPageLayer(page, controllerContainerTrans, true);
								}
							}
							else
							{
								Utility.Log("MainSceneController not found.");
							}
						}, delegate (WWW www, APIError apiError)
						{
							Utility.hideHalfLoadingIndicator();
						}, null, 10f, false);
					}
					break;
				case GameSystem.DeathMatch:
					// Sub-system "1" sets the death match shop as the restore page before
					// switching to the main page.
					if (subSystem == "1") {
						MainGameController.RunningGame.RestorePageAction.PageId = RestorePageId.DeathMatch_Shop;
						MainGameController.RunningGame.RestorePageAction.Info = null;
					}
					DeathMatchManager.instance.SwtichMainPage();
					break;
				case GameSystem.WheelOfFortune:
					WheelEventSetting currentEvent = WheelEventManager.Instance.GetCurrentEvent();
					// The wheel opens only while the current event has an id and its time slot
					// reports being in time. Sub-system "2" opens the wheel shop, and any other
					// code opens the wheel itself.
					if (!string.IsNullOrEmpty(currentEvent.id) && currentEvent.timeSlot != null && currentEvent.timeSlot.inTime(0, false)) {
						if (subSystem == "2") {
							MainPageController.instance.OpenWheelShopPage(string.Empty);
						} else {
							MainPageController.instance.OpenWheelPage(string.Empty);
						}
					}
					break;
			}
		}
		
		// Reached after every synchronous branch, including branches that have only sent a
		// request.
		Utility.IS_CLICKED = false;
	}

	/// <summary>
	/// If the battle's stage has its own entry in playerData.stageTimeslots and that slot is not in
	/// time, the result is false. Otherwise the entry is open when any slot in timeSlotList matches
	/// the server time, and a null or empty list counts as always open.
	/// </summary>
	public bool IsOpenTime() {
		bool isOpenTime = false;
		// The server time is converted once, and every slot comparison below uses that one value.
		System.DateTime serverDateTime = Utility.UnixtimeToDateTime(GameTime.ServerUnixForCountDown, true);
		PlayerData playerData = MainGameController.RunningGame.playerInfo;
		if (battleRedirectedData != null && battleRedirectedData.stage_id != null && playerData.stageTimeslots.ContainsKey(battleRedirectedData.stage_id) && !playerData.stageTimeslots[battleRedirectedData.stage_id].inTime(0, false)) {
			return false;
		}
		if(timeSlotList != null && timeSlotList.Count > 0) {
			foreach (RedirectTimeSlot timeSlot in timeSlotList) {
				switch(timeSlot.type) {
					case 1 : // Daily
						// Daily slot: a zero start or end leaves that side unbounded, and the end
						// is exclusive. For example, start 10:00 with end 00:00 is open from 10:00
						// until midnight, so 09:30 fails and 23:59 passes.
						if(timeSlot.startTime == System.TimeSpan.Zero || serverDateTime.TimeOfDay >= timeSlot.startTime) {	// Start Time
							if(timeSlot.endTime == System.TimeSpan.Zero || serverDateTime.TimeOfDay < timeSlot.endTime) {		// End Time
								isOpenTime = true;
							}
						}
						break;
					case 2	:	// Weekly
						// Weekly slot: regular_day is compared with the DayOfWeek number, where
						// Sunday is 0 and Saturday is 6. The same daily window then applies on
						// that day.
						if((int)serverDateTime.DayOfWeek == timeSlot.regular_day) {
							if(timeSlot.startTime == System.TimeSpan.Zero || serverDateTime.TimeOfDay >= timeSlot.startTime) {	// Start Time
								if(timeSlot.endTime == System.TimeSpan.Zero || serverDateTime.TimeOfDay < timeSlot.endTime) {		// End Time
									isOpenTime = true;
								}
							}
						}
						break;

					case 3 : // Special
						// Special slot: a full date range with an inclusive start and an exclusive
						// end; zero values get no unbounded treatment here.
						if(serverDateTime >= timeSlot.startDateTime && serverDateTime < timeSlot.endDateTime) { // Date Range
							isOpenTime = true;
						}
						break;
				}

				if (isOpenTime) {
					break;
				}
			}
		} else {
			isOpenTime = true;
		}
		
		return isOpenTime;
	}
	
	public void SetBlockUI()
	{
		// Active state and alpha both follow _canRedirect, so the overlay is fully hidden when
		// redirecting is allowed and fully shown when it is not.
		blockedLayerContainer.gameObject.SetActive(!_canRedirect);
		blockedLayerContainer.alpha = _canRedirect ? 0f : 1f;
	}

	/// <summary>
	/// Sets up a battle cell. Chapter ids "997" and "998" force targetSystem to ClockTower
	/// regardless of systemID, which changes the rules checkSystemOpen applies at the end.
	/// </summary>
	public void setupCell(RedirectBattleInfo data, Hashtable redirectInfo = null, GameSystem systemID = GameSystem.BATTLE, string subSystem = "0") {
		_canRedirect = true;
		if (data.chapter_id == "997" || data.chapter_id == "998") {
			this.targetSystem = GameSystem.ClockTower;
		}else{
			this.targetSystem = systemID;
		}
		
		this.subSystem = subSystem;
		this.timeSlotList = data.timeSlotList;

		// Explore battles use the quest icon from the nav atlas and the explore labels, and skip
		// the 2D icon entirely.
		if (data.battle_type == "explore") {
			battleRedirectedData = data;
			battleUIContainer.gameObject.SetActive(true);
			shopUIContainer.gameObject.SetActive(false);
			_2DSpriteBG.gameObject.SetActive(false);
			SpriteIcon.gameObject.SetActive(true);
			SpriteIcon.atlas = navAtlas;
			SpriteIcon.spriteName = "Main_Button_Quest";
			lb_chapterName.text = Localization.Get("explore");
			lb_battleName.text = Localization.Get("exploreReward");
		} else {
			battleUIContainer.gameObject.SetActive(true);
			shopUIContainer.gameObject.SetActive(false);
			_2DSpriteBG.gameObject.SetActive(true);
			SpriteIcon.gameObject.SetActive(false);

			battleRedirectedData = data;
			this.redirectInfo = redirectInfo;

			// The 2D icon is chosen only when the cell has none yet; once a sprite is set, later
			// calls keep it.
			if (_2DSpriteIcon.sprite2D == null) {
				string sprite_path = string.Empty;
				string text = string.Empty;
				// For a Genie mission the atlas icon from setupSpriteBySystem is shown instead of
				// the 2D background.
				if (subSystem == "1") {	// Genie Mission
					setupSpriteBySystem(targetSystem);
					_2DSpriteBG.gameObject.SetActive(false);
					SpriteIcon.gameObject.SetActive(true);
				} else {
					// Coop and guild_coop show the coop icon only when co-op is enabled. Unknown
					// battle types fall back to the story icon.
					switch (data.battle_type) {
						case "coop" :
						case "guild_coop" :
							if (Config.coopEnable) {
								sprite_path = "/battle/CoopIcon.png";
								text = Localization.Get("coop");
							} else {
								sprite_path = "/battle/EliteIcon.png";
								text = Localization.Get("elite");
							}
							break;

						case "normal" :
						case "elite" :
							sprite_path = "/battle/EliteIcon.png";
							text = Localization.Get("elite");
							break;

						case "evo" :
							sprite_path = "/battle/EvoIcon.png";
							text = Localization.Get("evo");
							break;

						case "story" :
						default :
							sprite_path = "/battle/StoryIcon.png";
							text = Localization.Get("story");
							break;
					}

					_2DSpriteIcon.sprite2D = AssetsManager.CreateSpriteFromDocumentPath(sprite_path, true);
					lb_IconText.text = text;
				}
			}
		}

		// Chapter "998" shows its name alone; other chapters append the battle number, so a
		// chapter name "Forest" with battle_number 3 gives "Forest 3".
		lb_chapterName.text = data.chapter_name + (data.chapter_id == "998" ? string.Empty : " " + data.battle_number);
		
		// Genie missions show a fixed mission description, and for chapter "998" the battle name
		// replaces the chapter title.
		if (subSystem == "1") {		// Genie Mission
			if (data.chapter_id == "998") {
				lb_chapterName.text = data.battle_name;
			}
			lb_battleName.text = Localization.Get("redirect_battle_mission_desc");
		} else {
			lb_battleName.text = data.battle_name;
		}
		
		// If either check fails the cell is disabled, and SetBlockUI then brings the overlay in
		// line with the result.
		if (!checkSystemOpen(targetSystem, data, redirectInfo) || !IsOpenTime()) {
			_canRedirect = false;
		}
		SetBlockUI();
	}

	/// <summary>
	/// Sets up a cell for a non-battle system. Without timeSlotData the slot list is set to an
	/// empty list, so IsOpenTime treats the cell as always open. subSystem is assigned before
	/// setupSpriteBySystem runs because that method reads the field.
	/// </summary>
	public void setupCell(GameSystem systemID, Hashtable redirectInfo = null, string subSystem = "0", RedirectData.TimeSlotData timeSlotData = null) {
		_canRedirect = true;
		this.timeSlotData = timeSlotData;
		if (timeSlotData != null)
		{
			this.timeSlotList = timeSlotData.timeslot;
		}
		else
		{
			this.timeSlotList = new List<RedirectTimeSlot>();
		}
		
		this.subSystem = subSystem;
		battleUIContainer.gameObject.SetActive(true);
		shopUIContainer.gameObject.SetActive(false);
		_2DSpriteBG.gameObject.SetActive(false);
		SpriteIcon.gameObject.SetActive(true);
		setupSpriteBySystem(systemID);
		this.targetSystem = systemID;

		switch (systemID) {
			case GameSystem.PvP:
				lb_chapterName.text = Localization.Get("redirect_pvp_shop");
				lb_battleName.text = Localization.Get("redirect_pvp_shop_desc");
				break;
			
			case GameSystem.GUILD:
				if (subSystem == "4") { // Guild Raid
					lb_chapterName.text = Localization.Get("redirect_guild_raid");
					lb_battleName.text = Localization.Get("redirect_guild_raid_desc");
				} else {
					lb_chapterName.text = Localization.Get("redirect_guild_shop");
					lb_battleName.text = Localization.Get("redirect_guild_shop_desc");
				} 
				break;
			
			case GameSystem.Summon:
				lb_chapterName.text = Localization.Get("redirect_summon");
				lb_battleName.text = Localization.Get("redirect_summon_desc");
				break;
			
			case GameSystem.Pet:
				if (subSystem == "9") { // Genie Recycle
					lb_chapterName.text = Localization.Get("redirect_spirit_shop");
					lb_battleName.text = Localization.Get("redirect_spirit_shop_desc");
				}
				break;

			case GameSystem.God:
				if (subSystem == "5") { // Genie Recycle
					lb_chapterName.text = Localization.Get("redirect_god_spirit_shop");
					lb_battleName.text = Localization.Get("redirect_god_spirit_shop_desc");
				}
				break;

			case GameSystem.Mall:
				lb_chapterName.text = Localization.Get("redirect_package_shop");
				lb_battleName.text = Localization.Get("redirect_package_shop_desc");
				break;
			
			case GameSystem.Achievement:
				switch (subSystem) {
					case "3":	// Limit-Time Growth Package
					case "5":	// Limit-Time Growth Package
							lb_chapterName.text = Localization.Get("redirect_growth_package");
							lb_battleName.text = Localization.Get(subSystem == "3" ? "redirect_growth_package_desc_2" : "redirect_growth_package_desc");
						break;
						
					default :
						// Achievement
						lb_chapterName.text = Localization.Get("redirect_achievement");
						lb_battleName.text = Localization.Get("redirect_achievement_desc");
						break;
				}
				break;

			case GameSystem.Explore:
				lb_chapterName.text = Localization.Get("explore");
				lb_battleName.text = Localization.Get("exploreReward");
				break;
			case GameSystem.PVPTower:
				if(subSystem=="3")
				{
					lb_chapterName.text = Localization.Get("redirect_pvp_tower_shop");
					lb_battleName.text = Localization.Get("redirect_pvp_tower_shop_desc");
				}
				else
				{
					lb_chapterName.text = Localization.Get("redirect_pvp_tower");
					lb_battleName.text = Localization.Get("redirect_pvp_tower_desc");
				}
				break;

			case GameSystem.EventShop:
				// The event shop title is formatted with timeSlotData.textValue, or with an empty
				// string when no slot data was given.
				lb_chapterName.text = Localization.Format("redirect_event_shop", timeSlotData == null ? string.Empty : timeSlotData.textValue);
				lb_battleName.text = Localization.Get("redirect_event_shop_desc");
				break;
			case GameSystem.DeathMatch:
				if (subSystem == "1")
				{
					lb_chapterName.text = Localization.Get("redirect_death_match_shop");
					lb_battleName.text = Localization.Get("redirect_death_match_shop_desc");
				}
				break;
			case GameSystem.WheelOfFortune:
				if (subSystem == "0") {
					lb_chapterName.text = Localization.Get("wheelTitle");
					lb_battleName.text = Localization.Get("wheelSpin");
				} else {
					lb_chapterName.text = Localization.Get("wheelTitle");
					lb_battleName.text = Localization.Get("wheelShop");
				}
				
				// The wheel uses a loaded 2D icon with no caption instead of an atlas sprite.
				_2DSpriteBG.gameObject.SetActive(true);
				SpriteIcon.gameObject.SetActive(false);
				_2DSpriteIcon.sprite2D = AssetsManager.CreateSpriteFromDocumentPath("/spin/redirect_icon.png", true);
				lb_IconText.text = string.Empty;
				break;
		}
		
		// No battle data is passed here, so checkSystemOpen returns false for a BATTLE system.
		if (!checkSystemOpen(systemID, null, redirectInfo) || !IsOpenTime()) {
			_canRedirect = false;
		}
		SetBlockUI();
	}

	/// <summary>
	/// Assigns the atlas icon for each system. Systems without a case, and Pet, God or battle
	/// entries without their matching sub-system code, leave SpriteIcon as it was.
	/// </summary>
	protected void setupSpriteBySystem(GameSystem systemID) {
		switch (systemID) {
			case GameSystem.BATTLE :
			case GameSystem.ClockTower:
				if (subSystem == "1") {	// Genie Mission
					SpriteIcon.atlas = commonAtlas;
					SpriteIcon.spriteName = "Crown_On";
				}
				break;
			case GameSystem.GUILD :
				SpriteIcon.atlas = navAtlas;
				SpriteIcon.spriteName = "menubar_guild_icon";
				break;
			case GameSystem.PvP:
				SpriteIcon.atlas = pvpAtlas;
				SpriteIcon.spriteName = "Icon_PVP";
				break;
			case GameSystem.Summon :
				SpriteIcon.atlas = navAtlas;
				SpriteIcon.spriteName = "menubar_summon_icon";
				break;
			case GameSystem.Pet :
				if (subSystem == "9") {
					SpriteIcon.atlas = navAtlas;
					SpriteIcon.spriteName = "Menu_Icon_Soulshop";
				}
				break;
			case GameSystem.God :
				if (subSystem == "5") {
					SpriteIcon.atlas = navAtlas;
					SpriteIcon.spriteName = "Menu_Icon_Soulshop";
				}
				break;
			case GameSystem.Mall :
			case GameSystem.EventShop:
				SpriteIcon.atlas = navAtlas;
				SpriteIcon.spriteName = "menubar_shop_icon";
				break;
			case GameSystem.Achievement :
				SpriteIcon.atlas = navAtlas;
				switch (subSystem) {
					case "3" :	// Limit-Time Growth Package
					case "5" :	// Limit-Time Growth Package
						SpriteIcon.spriteName = "WelfareEvent";
						break;
					
					default :
						// Achievement
						SpriteIcon.spriteName = "main_Acheviement";
						break;
				}
				break;
			case GameSystem.Explore:
				SpriteIcon.atlas = navAtlas;
				SpriteIcon.spriteName = "Main_Button_Quest";
				break;
			case GameSystem.PVPTower:
				SpriteIcon.atlas = pvpAtlas;
				SpriteIcon.spriteName = "Icon_PVP";
				break;
			case GameSystem.DeathMatch:
				SpriteIcon.atlas = pvpAtlas;
				SpriteIcon.spriteName = "Icon_PVP";
				break;
		}
	}

	/// <summary>
	/// Reports whether the target system can be used right now; any system without a case counts as
	/// closed.
	/// </summary>
	protected bool checkSystemOpen(GameSystem system, RedirectBattleInfo data = null, Hashtable redirectInfo = null) {
		bool isOpen = false;
		switch (system) {
			case GameSystem.BATTLE :
			case GameSystem.ClockTower :
			case GameSystem.EventShop :
				PlayerData playerData = MainGameController.RunningGame.playerInfo;
				// ClockTower and EventShop are closed while ClockTower is blocked or before the
				// StageClockTowerBattle1 tutorial step is set.
				if (system == GameSystem.ClockTower || system == GameSystem.EventShop)
				{
					if (
						MainGameController.RunningGame.dict_blockSysGuide.ContainsKey(GameSystemBlocker.BlockedSystemType.ClockTower)
						|| !TutorialManager.CurrentTutorial.GetTutorialStep(TutorialStepID.StageClockTowerBattle1).AsBool()
					)
					{
						return false;
					}
				}
				if( system == GameSystem.EventShop )
				{
					isOpen = true;
				}
				// With battle data, explore needs Explore to be unblocked. A pre_battle_id of "-1"
				// skips the completion check, although clock tower chapters then also need the
				// UnlockClockTower step. Any other prerequisite battle must be marked completed in
				// MetaNode.
				if (data != null) {
					if (data.battle_type == "explore")
					{
						if (!MainGameController.RunningGame.dict_blockSysGuide.ContainsKey(GameSystemBlocker.BlockedSystemType.Explore))
						{
							isOpen = true;
						}
					}
					else if (data.pre_battle_id == "-1") {
						if (CoreGameHelper.IsClockTowerChaper(data.chapter_id))
						{
							if (TutorialManager.CurrentTutorial.GetTutorialStep(TutorialStepID.UnlockClockTower).AsBool())
							{
								isOpen = true;
							}
						}
						else
						{
							isOpen = true;
						}
					} else if (playerData.MetaNode["completed_battle_id"][data.pre_battle_id] != null && playerData.MetaNode["completed_battle_id"][data.pre_battle_id]["completed"].AsBool) {
						isOpen = true;
					}
				}

				break;
			
			case GameSystem.GUILD :
				if (!MainGameController.RunningGame.dict_blockSysGuide.ContainsKey(GameSystemBlocker.BlockedSystemType.Guild) 
					&& MainGameController.RunningGame.playerInfo.GuildId != string.Empty) {
					isOpen = true;
				}
				break;
			
			case GameSystem.PvP :
				if (!MainGameController.RunningGame.dict_blockSysGuide.ContainsKey(GameSystemBlocker.BlockedSystemType.PVP)) {
					isOpen = true;
				}
				break;
			
			case GameSystem.Summon :
				if (!MainGameController.RunningGame.dict_blockSysGuide.ContainsKey(GameSystemBlocker.BlockedSystemType.Summon)) {
					isOpen = true;
				}
				break;
			
			case GameSystem.Pet :
				// Pet and God are open only for sub-systems "9" and "5", the same codes goToPage
				// acts on.
				if (this.subSystem == "9") {
					isOpen = true;
				}
				break;
			case GameSystem.God:
				if (this.subSystem == "5") {
					isOpen = true;
				}
				break;
			case GameSystem.Mall :
				if (!MainGameController.RunningGame.dict_blockSysGuide.ContainsKey(GameSystemBlocker.BlockedSystemType.Shop)) {
					// Sub-system "2" is open only when some purchasable package rewards the asset
					// id read from redirectInfo. That id is taken from god_id first, then pet_id,
					// then item_data; if no package matches, the result stays false.
					if (this.subSystem == "2") {
						string redirectPackageID = string.Empty;
						if (redirectInfo["god_id"] != null) {
							redirectPackageID = redirectInfo["god_id"].ToString();
						} else if (redirectInfo["pet_id"] != null) {
							redirectPackageID = redirectInfo["pet_id"].ToString();
						} else if (redirectInfo["item_data"] != null) {
							redirectPackageID = (redirectInfo["item_data"] as ItemData).Item_id;
						}

						MallPackageSetting[] availablePackage = MainGameController.GetCanBuyPackage().ToArray();
						foreach (MallPackageSetting package in availablePackage) {
							foreach (RewardData reward in package.rewards) {
								if (redirectPackageID == reward.AssetId) {
									return true;
								}
							}
						}
					} else {
						isOpen = true;
					}
				}
				break;
			
			case GameSystem.Achievement :
				if (!MainGameController.RunningGame.dict_blockSysGuide.ContainsKey(GameSystemBlocker.BlockedSystemType.RewardSystem)) {
					isOpen = true;
				}
				break;

			case GameSystem.Explore:
				if (!MainGameController.RunningGame.dict_blockSysGuide.ContainsKey(GameSystemBlocker.BlockedSystemType.Explore))
				{
					isOpen = true;
				}
				break;

			case GameSystem.PVPTower:
				// PVPTower opens at or above pvpTowerNormalUnlockLevel; for example, level 20
				// against an unlock level of 20 passes.
				if(MainGameController.RunningGame.playerInfo.Level >= ServerSettingManager.SharedManager.pvpTowerNormalUnlockLevel)
				{
					isOpen = true;
				}
				break;
			case GameSystem.WheelOfFortune:
				WheelEventSetting currentEvent = WheelEventManager.Instance.GetCurrentEvent();
				
				// Same current-event check that goToPage applies before opening the wheel.
				isOpen = !string.IsNullOrEmpty(currentEvent.id) && currentEvent.timeSlot != null && currentEvent.timeSlot.inTime(0, false);
				break;
			case GameSystem.DeathMatch:
				// DeathMatch needs both IsUnLock and IsOpen to be true.
				if (DeathMatchManager.instance.IsUnLock && DeathMatchManager.instance.IsOpen)
				{
					isOpen = true;
				}
				break;
		}

		return isOpen;
	}
}
