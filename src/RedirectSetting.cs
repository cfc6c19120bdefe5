/*
 * Loads and caches, per reward type and id, the redirect data that tells where each asset can be
 * obtained. The SharedSetting getter creates the singleton and sends an API request. The
 * response's item_source node is split by reward-type keys into per-type dictionaries of
 * RedirectData, and pet and god fragment sources are also indexed by battle id. Because the
 * request is asynchronous, lookups made before the response arrives see empty dictionaries.
 * clearRedirectData drops the singleton, so the next access fetches again.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using SimpleJSON;



/// <summary>
/// One fragment that a battle drops: key is the fragment id, with the battle's chapter, stage and
/// battle ids.
/// </summary>
[Serializable]
public class BattleReward{
	public string key;
	public string chapter;
	public string stage;
	public string battle;
	public RewardType type = RewardType.PetFragment;
}

public class RedirectSetting{
	public enum RedirectType{
		Battle,
		Summon
	}
	
	#region singlton
	private static RedirectSetting sharedSetting;
	public SimpleJSON.JSONNode _tempData;  
	public static RedirectSetting SharedSetting{
		get{
			if(sharedSetting == null){
				sharedSetting = new RedirectSetting();
				sharedSetting.getRedirectedData();
			}
			return sharedSetting;
		}
	}
	#endregion
	
	protected Dictionary<RewardType, Dictionary<string, RedirectData>> RedirectDataDict;
	public Dictionary<string, RedirectData> PetFragment = new Dictionary<string, RedirectData>();
	public Dictionary<string, RedirectData> GodFragment = new Dictionary<string, RedirectData>();
	public Dictionary<string, RedirectData> Item = new Dictionary<string, RedirectData>();
	public Dictionary<string, RedirectData> glyph = new Dictionary<string, RedirectData>();
	public Dictionary<string, BattleReward> Battle = new Dictionary<string, BattleReward>();
	public Dictionary<string, BattleReward> BattleMission = new Dictionary<string, BattleReward>();

	protected void getRedirectedData(){
		//不指定版號, 每次開啟選單都要重抓refuturebox資料
		Hashtable ht = new Hashtable();
		ht.Add("sver", 0);
		APIRequest request = new APIRequest(APIPath.GetRederictData, NetworkHandler.HTTP_METHOD_GET, ht);
		APIRequester.Instance.SendAPIRequestWithResponse(request,
		(JSONNode responseJSONNode)=>{
			// Only the item_source part of the response is used.
			Analysis(responseJSONNode["item_source"]);
		},
		delegate(WWW www, APIError apiError) {
			// On failure the dictionaries keep their empty initial state and the half loading
			// indicator is hidden.
			Utility.Trace("Update chat room fail!!!!!");
			Utility.hideHalfLoadingIndicator();
		}, null, 10f, false);

	}
	
	public static void clearRedirectData(){
		sharedSetting = null;
	}
	
	/// <summary>
	/// Never returns null. An unknown type or id yields a new, uncached RedirectData with a null
	/// body, meaning no systems and a null systemTimeSlot.
	/// </summary>
	public RedirectData getRedirectDataBy(RewardType type, string key){
		RedirectData data = null;
		switch(type){
		
		case RewardType.PetFragment:
			if(this.PetFragment.ContainsKey(key)){
				data = this.PetFragment[key];
			}
			break;
		
		case RewardType.GodFragment:
			if(this.GodFragment.ContainsKey(key)){
				data = this.GodFragment[key];
			}
			break;
			
		case RewardType.Item:
			if(this.Item.ContainsKey(key)){
				data = this.Item[key];
			}
			break;

		case RewardType.Glyph:
		
			if(this.glyph.ContainsKey(key)){
				data = this.glyph[key];
			}
			break;
			
		
		}
		
		if(data == null){
			data = new RedirectData(type, key, null);
		}
		
		return data;
	}
	
	public void Analysis(JSONNode node)
	{
		Utility.Trace(node);
		foreach (string key in node.Keys)
		{
			if (key == null)
				continue;

			// Each recognised key picks a reward type and its dictionary; unrecognised keys are
			// ignored.
			switch (key)
			{
				case "3":
					Analysis(RewardType.PetFragment, this.PetFragment, node[key]);
					break;
				case "8":
					Analysis(RewardType.GodFragment, this.GodFragment, node[key]);
					break;
				case "5":
					Analysis(RewardType.Item, this.Item, node[key]);
					break;
				case "18":
					Analysis(RewardType.Glyph, this.glyph, node[key]);
					break;
			}
		}
	}

	/// <summary>
	/// Entries overwrite earlier ones with the same id, so a second Analysis call refreshes rather
	/// than duplicates. Only fragment types feed the battle index.
	/// </summary>
	public void Analysis(RewardType type, Dictionary<string, RedirectData> dict, JSONNode node){
		foreach(string key in node.Keys){
			if(string.IsNullOrEmpty(key) || node == null){
				continue;
			}
			
			JSONNode subNode = node[key];
			
			dict[key] = new RedirectData(type, key, subNode);
            
			if(type == RewardType.PetFragment || type == RewardType.GodFragment){
				this.FindBattleReward(type, key, subNode);
			}
		}
	}
	
	/// <summary>
	/// Indexes fragment sources by battle id. BATTLE entries go to Battle unless their sub-system
	/// is "1", and ClockTower entries go to BattleMission. A later fragment from the same battle
	/// replaces the earlier one, so each battle maps to one fragment. Any exception, such as an
	/// unknown system name in Enum.Parse, is swallowed, and only that source key is skipped.
	/// </summary>
	public void FindBattleReward(RewardType type, string id, JSONNode node){
		foreach(string sourceKey in node.Keys)
		{
			try{
				GameSystem system = (GameSystem)Enum.Parse(typeof(GameSystem), sourceKey, false);
				if (system == GameSystem.BATTLE || system == GameSystem.ClockTower)
				{
					foreach(KeyValuePair<string, JSONNode> slotKVP in node[sourceKey].JSONDict){
						if(slotKVP.Key == "-1"){
							continue;
						}
						
						foreach(JSONNode subNode in slotKVP.Value.AsArray){
							string chapter = subNode["chapter_id"].Value;
							string stage = subNode["stage_id"].Value;
							string battle = subNode["battle_id"].Value;

							var br = new BattleReward(){ type = type, key = id, chapter = chapter, stage = stage, battle = battle };
							if (system == GameSystem.BATTLE && slotKVP.Key != "1")
							{
								Battle[battle] = br;
							}
							else if (system == GameSystem.ClockTower)
							{
								BattleMission[battle] = br;
							}
						}
					}
				}
			}
			catch{}
		}
	}
	
	/// <summary>
	/// Lazily yields, for each requested id in order, its Battle entry and then its BattleMission
	/// entry; an id found in neither yields nothing. For example, GetBattleReward("a", "b") with
	/// only "b" present in both dictionaries yields two rewards, both for "b".
	/// </summary>
	public IEnumerable<BattleReward> GetBattleReward(params string[] battles){
		foreach(string id in battles){

			if (Battle.ContainsKey(id))
			{
				yield return Battle[id];
			}
			
			if (BattleMission.ContainsKey(id))
			{
				yield return BattleMission[id];
			}
		}
	}
}
