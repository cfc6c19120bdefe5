/*
 * Parses one asset's redirect JSON into the game systems where the asset can be obtained. The body
 * maps system names to sub-system keys, and each key to an array of entries. BATTLE and ClockTower
 * entries become RedirectBattleInfo items in redirectedBattleList, while the listed non-battle
 * systems become TimeSlotData lists in systemTimeSlot. systemIDList records each accepted system
 * once, in first-seen order. EmptyData or a null node gives an object with empty lists and a null
 * systemTimeSlot.
 */
using SimpleJSON;

using System;
using System.Collections.Generic;

using UnityEngine;

public class RedirectData{

	#region constructor and static method
	/// <summary>
	/// One selectable entry of a non-battle system: its id, its stage_name text and its open
	/// periods.
	/// </summary>
	public class TimeSlotData{
		public string id;
		public List<RedirectTimeSlot> timeslot;
		public string textValue;
		public TimeSlotData(string id, List<RedirectTimeSlot> timeslot, string textValue){
			this.id = id;
			this.timeslot = timeslot;
			this.textValue = textValue;
		}
	}

	#endregion
	public RewardType assetTypeKey;
	public string assetID;
	/// <summary>
	/// BATTLE and ClockTower entries both register here as BATTLE, so ClockTower is never listed on
	/// its own.
	/// </summary>
	public List<GameSystem> systemIDList = new List<GameSystem>();
	public List<RedirectBattleInfo> redirectedBattleList = new List<RedirectBattleInfo>();
	/// <summary>
	/// Stays null when the body is null, so readers must check before use.
	/// </summary>
	public Dictionary<GameSystem, Dictionary<string, List<TimeSlotData>>> systemTimeSlot; //<系統,子系統,開放時間陣列>
	
	public RedirectData(RewardType assetType, string id, JSONNode node){
		this.assetTypeKey = assetType;
		this.assetID = id;
		
		analyzeRedirectBody(node);
	}
	
	protected RedirectData(RewardType assetType, string assetID){
		this.assetTypeKey = assetType;
		this.assetID = assetID;
	}
	
	
	
	public static RedirectData EmptyData(RewardType assetType, string assetID){
		return new RedirectData(assetType, assetID);
	}
	
	#region 解析
	protected void analyzeRedirectBody(JSONNode node){
		if(node != null){
			systemTimeSlot = new Dictionary<GameSystem, Dictionary<string, List<TimeSlotData>>>();
			
			foreach(KeyValuePair<string, JSONNode> kvp in node.JSONDict){
				// Keys must match GameSystem member names exactly, including case; Enum.Parse
				// throws otherwise.
				GameSystem system = (GameSystem)Enum.Parse(typeof(GameSystem), kvp.Key, false);
				
				foreach(KeyValuePair<string, JSONNode> kvp2 in kvp.Value.JSONDict){
					// A "-1" sub-system key is skipped for every system.
					if(kvp2.Key == "-1"){
						continue;
					}
					
					switch(system){
					case GameSystem.BATTLE:
					case GameSystem.ClockTower:
						// Each battle keeps the sub-system key as its subSystem, and RedirectPopup
						// treats "1" specially.
						foreach(JSONNode subNode in kvp2.Value.AsArray){
							RedirectBattleInfo battleInfo = new RedirectBattleInfo(subNode, kvp2.Key);
							redirectedBattleList.Add(battleInfo);
						}
						if(!systemIDList.Contains(GameSystem.BATTLE)){
							systemIDList.Add(GameSystem.BATTLE);
						}
						
						continue;
					
					case GameSystem.GUILD:
					case GameSystem.PvP:
					case GameSystem.Summon:
					case GameSystem.Mall:
					case GameSystem.Pet:
					case GameSystem.God:
					case GameSystem.Achievement:
					case GameSystem.Explore:
					case GameSystem.EventShop:
					case GameSystem.DeathMatch:
					case GameSystem.WheelOfFortune:
					case GameSystem.PVPTower:
						break;
					
					// Systems not named above are ignored entirely and never reach systemIDList.
					default:
						continue;
					}
					
					
					List<TimeSlotData> tsList = new List<TimeSlotData>();
					
					//紀錄有開放的系統
					if(!systemIDList.Contains(system)){
						systemIDList.Add(system);
					}
					if(!systemTimeSlot.ContainsKey(system)){
						systemTimeSlot[system] = new Dictionary<string, List<TimeSlotData>>();
					}
					
					JSONArray array = kvp2.Value.AsArray;
					if(array != null){
						foreach(JSONNode subNode in array){
							string id = (subNode["id"] == null)? string.Empty : subNode["id"].Value;

							string textValue = (subNode["stage_name"] == null)? string.Empty : subNode["stage_name"].Value;

							var timeSlotList = new List<RedirectTimeSlot>();
							if(subNode["timeslot_settings"] != null){
								foreach(JSONNode subNode2 in subNode["timeslot_settings"].AsArray){
									// EventShop end times get 86400 seconds added; other systems
									// keep the parsed end unchanged.
									timeSlotList.Add(new RedirectTimeSlot(subNode2, system == GameSystem.EventShop ? 86400 : 0));
								}
							}

							tsList.Add(new TimeSlotData(id, timeSlotList, textValue));

						}
					}
					
					//Dictionary<string, List<...> > 記錄子系統的開放時間
					if(system == GameSystem.GUILD){
						if(kvp2.Key == "7"){
							systemTimeSlot[system].Add("7", tsList);
						}else if(!systemTimeSlot[system].ContainsKey("4")){
							if(kvp2.Key == "4" || kvp2.Key == "12" || kvp2.Key == "13"){
								systemTimeSlot[system].Add("4", tsList);
							}
						}
						
					}else{
						// Other systems keep one list per sub-system key; a missing or empty array
						// still stores an empty list.
						systemTimeSlot[system].Add(kvp2.Key, tsList);
					}
				}
				
			}
		}
	}
	#endregion
}
