/*
 * Popup that shows one reward asset and a list of cells pointing to where the asset can be
 * obtained. setupPopup fills the header (icon, name, owned count) from the RedirectData, then
 * walks its systems, calling AddCell for each battle, each time-slotted sub-system entry or each
 * plain system. AddCell instantiates a cell and names it with a sort key, and the grid's
 * alphabetic sort turns those names into the final order. When a page restore for this popup is
 * pending, setupPopup then finds the restored battle among the cells and either re-enters that
 * battle or ends the restore.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using GameEngine_Pet;
using GameEngine_Battle;

public class RedirectPopup : PopupPageContainer{
    /// <summary>
    /// Set in Awake, so it refers to the most recently awakened popup.
    /// </summary>
    public static RedirectPopup instance;
	[Header("Redirect Popup")]
	[SerializeField] private UIScrollView scrollView;
	[SerializeField] private UIGrid grid;
	[SerializeField] private SymeniaDragScrollView dragView;
	
    public GameObject redirectCellPrefab;
    public RewardIconController rewardIcon;
    public UILabel rewardName;
    public UILabel rewardQuantity;
	[SerializeField] private List<RedirectCell> cellList;
	public UILabel lb_noGetWay;
    
    private RedirectData data;
    
    #region init
    /// <summary>
    /// `new` hides the base method rather than overriding it; Unity still finds the method by name,
    /// and it chains to the base explicitly.
    /// </summary>
    protected new void Awake(){
        instance = this;
        base.Awake();
    }
    
    // Use this for initialization
    protected new void Start(){
        base.Start();
		dragView.resizeCollisionBox();
    }
    
    // Update is called once per frame
    protected new void Update(){
        base.Update();
    }
    
	#endregion
	
	
	
	
	
    public void setupPopup(RedirectData data, Hashtable reDirectInfo = null){
		// Built with quantity 0 because the header shows only the asset; the amount label is
		// hidden right after.
		RewardData rewardData = new RewardData(data.assetTypeKey, data.assetID, 0);
        rewardIcon.SetupRewardData(rewardData);
		rewardIcon.CommonAmountLabel.gameObject.SetActive(false);
		
		bool isLegend = false;
		
		switch(data.assetTypeKey){
		case RewardType.Item:
			ItemData itemData = rewardData.Setting as ItemData;
			
			// The owned count is written only when the player holds the item; otherwise the label
			// keeps its previous text.
			if(rewardQuantity != null && MainGameController.RunningGame.playerInfo.itemDict.ContainsKey(itemData.Item_id)){
				rewardQuantity.text = Localization.Get("userHad") +": "+ MainGameController.RunningGame.playerInfo.itemDict[itemData.Item_id].ItemQTY.ToString();
			}
			
			rewardName.text = itemData.ItemName;
			break;
		
		case RewardType.PetFragment:
		case RewardType.Pet:
			GameEngine_Pet.CharacterBaseInfo_v2 petSetting = RewardData.FindPetDataByRewardData(rewardData);
			rewardName.text = petSetting.Name;
			break;
			
		case RewardType.GodPet:
		case RewardType.GodFragment:
			GameEngine_Pet.GodBaseInfo godSetting = RewardData.FindGodDataByRewardData(rewardData);
			rewardName.text = godSetting.Name;
			break;

		case RewardType.Glyph:
				GlyphInfo glyphSetting = InfoManagerOf<GlyphInfo>.instance.Get(data.assetID);
				rewardName.text = glyphSetting.name;
			break;
		case RewardType.GameCurrency:
			GameCurrencySetting setting = null;
			if(ServerSettingManager.SharedManager.dict_GameCurrencySetting.ContainsKey(data.assetID))
			{
				setting = ServerSettingManager.SharedManager.dict_GameCurrencySetting[data.assetID];
			}
			rewardName.text = setting.name;
			break;
		case RewardType.GodSpiritPoint:
			break;
		case RewardType.PVPTowerPoint:
            break;
		}
		
        
        // Stored so RefreshItemAfterSweep can re-read the owned count later.
        this.data = data;

		// A sorted copy adds cells in GameSystem enum order without reordering data.systemIDList;
		// the grid's alphabetic sort decides the final display order.
		List<GameSystem> systemKeys = new List<GameSystem>(data.systemIDList);
		systemKeys.Sort();
		foreach(GameSystem sys in systemKeys)
		{
			if(sys == GameSystem.BATTLE)
			{
				var redBattleInfoList = data.redirectedBattleList; // 強制活動入口可以優先排序  至目前版本  除【BATTLE】以外不需要【data.redirectedBattleList】
				foreach(RedirectBattleInfo redBattleInfo in redBattleInfoList)
				{
					// Only sub-system "1" is passed on; any other key falls back to AddCell's
					// default of "0".
					if(redBattleInfo.subSystem != "1")
					{
						AddCell(sys, reDirectInfo, redBattleInfo);
					}
					else
					{
						AddCell(sys, reDirectInfo, redBattleInfo, redBattleInfo.subSystem);
					}
				}
				// BATTLE is served entirely by the battle list; RedirectData never creates a
				// systemTimeSlot entry for it.
				continue;
			}
			
			if(data.systemTimeSlot.ContainsKey(sys))
			{
				foreach(KeyValuePair<string, List<RedirectData.TimeSlotData>> kvp in data.systemTimeSlot[sys])
				{
					// RedirectData.TimeSlotData 異常狀態時會有timeslot為null的資料,這些防呆會產生開啟空白畫面
					if(kvp.Value.Count > 0)
					{
						foreach(RedirectData.TimeSlotData tsData in kvp.Value)
						{
							bool hashmTimeslotNull = false;

							// normal status with timeSlotData.
							if(!hashmTimeslotNull || tsData.timeslot.Count != 0)
							{
								// For Summon, an entry with an empty timeslot list adds one cell.
								// Otherwise a cell is added only if the current time falls inside
								// one of the entry's periods. The first entry that adds a cell
								// ends the loop, so each Summon sub-system gives at most one cell.
								if(sys == GameSystem.Summon)
								{
									if(tsData.timeslot != null && tsData.timeslot.Count == 0)
									{
										AddCell(sys, reDirectInfo, null, kvp.Key, tsData);
										break;
									}
									else
									{
										var isRedirect = false;
										DateTime currentTime = Utility.UnixtimeToDateTime(Utility.CurrentUnixTime(false, true), true);
										for(int i = 0; i < tsData.timeslot.Count; i++)
										{
											// The start is inclusive and the end is exclusive: a
											// period from 10:00 to 12:00 matches at 10:00 but not
											// at 12:00.
											if(currentTime >= tsData.timeslot[i].startDateTime
											   && currentTime < tsData.timeslot[i].endDateTime)
											{
												AddCell(sys, reDirectInfo, null, kvp.Key, tsData);
												isRedirect = true;
												break;
											}
										}
										if(isRedirect)
										{
											break;
										}
									}
								}
								else
								{
									// Every other system gets one cell per entry.
									AddCell(sys, reDirectInfo, null, kvp.Key, tsData);
								}
							}

							if(tsData.timeslot.Count == 0){
								hashmTimeslotNull = true;
							}
						}
					}
					else
					{
						// An empty entry list still yields one generic cell for the sub-system
						// key, with no time-slot data.
						AddCell(sys, reDirectInfo, null, kvp.Key);
					}
				}
				continue;
			}
			else
			{
				// A system without sub-system data gets a single cell with the default sub-system
				// "0".
				AddCell(sys, reDirectInfo);
			}
		}
		
		// Alphabetic sorting orders cells by the names AddCell gave them, and Reposition replaces
		// the positions set there.
		grid.sorting = UIGrid.Sorting.Alphabetic;
		grid.Reposition();
		scrollView.ResetPosition();

	
		// Restore path: when the restore info carries a battle, the cell with a matching battle_id
		// is looked up. If "isRetry" is true, the battle is re-entered with the same info table;
		// otherwise the restore ends. With no battle in the info, the restore ends at once.
		if(MainGameController.RunningGame.RestorePageAction.PageId == RestorePageId.Pet_QualityUp_RedirectPopup){
			if(MainGameController.RunningGame.RestorePageAction.Info != null && MainGameController.RunningGame.RestorePageAction.Info.ContainsKey("battle")){
				BattleObject battle = MainGameController.RunningGame.RestorePageAction.Info["battle"] as BattleObject;

				foreach(RedirectCell cell in cellList){
					if(cell.battleRedirectedData != null && cell.battleRedirectedData.battle_id.Equals(battle.BattleId)){
						// Removed before enterBattle, so the info table passed on no longer
						// carries the battle object.
						MainGameController.RunningGame.RestorePageAction.Info.Remove("battle");
						bool isRetry = false;
						// A missing "isRetry" key means no retry.
						if(MainGameController.RunningGame.RestorePageAction.Info.Contains("isRetry")){
							isRetry = (bool)MainGameController.RunningGame.RestorePageAction.Info["isRetry"];
						}

						if(isRetry){
							enterBattle(battle, MainGameController.RunningGame.RestorePageAction.Info);
						}else{
							MainGameController.RunningGame.RestorePageActionEnd();
						}
					}
				}
			}else{
				MainGameController.RunningGame.RestorePageActionEnd();
			}
		}
    }

	/// <summary>
	/// Names each cell "[priority]battleKey" so the Alphabetic grid sorts it. The priority letters
	/// are A for Summon, B for EventShop, C for Mall, K, L, M or N for BATTLE, and Z for everything
	/// else. The battle key pads each id field to a fixed width so numeric ids sort correctly as
	/// text.
	/// </summary>
	public void AddCell(GameSystem sys, Hashtable redirectInfo = null, RedirectBattleInfo battleInfo = null
	                     , string subSystem = "0", RedirectData.TimeSlotData timeSlotData = null)
	{
		GameObject obj = Instantiate(redirectCellPrefab) as GameObject;
		if(obj != null)
		{
			string sysPriority = string.Empty;
			string battlePriority = string.Empty;
			switch (sys) {
			case GameSystem.Summon: sysPriority = "A"; break;
			case GameSystem.EventShop: sysPriority = "B"; break;
			case GameSystem.Mall: sysPriority = "C"; break;
			case GameSystem.BATTLE: 
				if (battleInfo != null) {
					// Chapter "998" gets a leading "K". Coop battles then add "L" when
					// Config.coopEnable is set, and other battles add "N". So a normal battle in
					// chapter "998" gets "KN" and sorts before "L", "M" and "N". A BATTLE cell
					// with no battle info gets "M".
					if (battleInfo.chapter_id.Equals("998")) { sysPriority = "K"; }
					if (battleInfo.battle_type.Equals("coop") && Config.coopEnable) { sysPriority += "L";}
					else { sysPriority += "N";}
				}
				else { sysPriority = "M"; }
				break;
			default: sysPriority = "Z"; break;
			}
			if (battleInfo != null) {
				// Worked example: chapter "3", a null stage_position, position "12" and battle_id
				// "501" give "03" + "0000" + "0012" + "00000501", so the cell name is
				// "[N]030000001200000501".
				battlePriority += battleInfo.chapter_id.PadLeft(2, '0');
				battlePriority += (battleInfo.stage_position ?? string.Empty).PadLeft(4, '0');
				battlePriority += (battleInfo.position ?? string.Empty).PadLeft(4, '0');
				battlePriority += battleInfo.battle_id.PadLeft(8, '0');
			}
			int index = cellList.Count;
			var key = string.Format("[{0}]{1}", sysPriority, battlePriority);
			obj.name = key;
			obj.transform.parent = grid.transform;
			// Cells are stacked 105 units apart by index; in setupPopup the later grid.Reposition
			// replaces these positions.
			obj.transform.localPosition = new Vector3(0f, 105f * index, 0f);
			obj.transform.localScale = Vector3.one;
			
			RedirectCell cell = obj.GetComponent<RedirectCell>();
			if(cell != null)
			{
				// Battle cells get their battle info, with any sub-system other than "1"
				// normalised to "0". All other cells get the sub-system key and the time-slot
				// entry.
				if ((sys == GameSystem.BATTLE || sys == GameSystem.ClockTower) && battleInfo != null)
				{
					if (subSystem == "1")
					{
						cell.setupCell(battleInfo, redirectInfo, sys, subSystem);
					}
					else
					{
						cell.setupCell(battleInfo, redirectInfo, sys, "0");
					}
				}
				else
				{
					cell.setupCell(sys, redirectInfo, subSystem, timeSlotData);
				}
				// Lets the cell close this popup through the base OnClose.
				cell.closePopUp = closePopup;
				cellList.Add(cell);
			}
		}
        
		// The "no way to get" label shows only while cellList is empty; it is refreshed on every
		// AddCell call, including calls where no cell was added.
		lb_noGetWay.gameObject.SetActive(cellList.Count <= 0);
	}

	private void closePopup(){
		base.OnClose();
	}

	/// <summary>
	/// Adds a CheckAPBeforeBattle component to this object if it is missing and asks it to check
	/// the battle's AP cost. The callback checks again that AP covers the cost before preparing the
	/// battle and pushing the friend selection page, so nothing happens while AP is still short.
	/// </summary>
	private void enterBattle(BattleObject battleObject, Hashtable info){
		//========= check energy is enough or not =========//
		int needAP = battleObject.Meta.ApCost;
		CheckAPBeforeBattle script = NGUITools.AddMissingComponent<CheckAPBeforeBattle>(gameObject);
		script.CheckAP(needAP, delegate ()
		{
			PlayerData playerData = MainGameController.RunningGame.playerInfo;
			if(playerData.APAmount >= needAP){
				GameEngine_Battle.BattleManager.PrepareBattle(battleObject, info);
				FriendSelectionPage.PushPage(battleObject);
			}
		});
	}

    public void RefreshItemAfterSweep() {
        // Rebuilds the reward from the stored data to re-read the owned count; only items have
        // one. setupPopup must have set data first.
        RewardData rewardData = new RewardData(data.assetTypeKey, data.assetID, 0);
        if (rewardData.RewardType == RewardType.Item) {
            ItemData itemData = rewardData.Setting as ItemData;
            if (rewardQuantity != null && MainGameController.RunningGame.playerInfo.itemDict.ContainsKey(itemData.Item_id)) {
                rewardQuantity.text = Localization.Get("userHad") + ": " + MainGameController.RunningGame.playerInfo.itemDict[itemData.Item_id].ItemQTY.ToString();
            }
        }
    }
}
