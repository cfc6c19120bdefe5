/*
 * Holds one battle entry parsed from a SimpleJSON redirect node; the chapter and battle names are
 * passed through Localization, and the timeslot_settings array is turned into RedirectTimeSlot
 * objects. The subSystem string comes from the caller, not from the node.
 */
using System.Collections.Generic;

using UnityEngine;

using SimpleJSON;


public class RedirectBattleInfo{
    public string chapter_id;
    public string chapter_name;
    public string stage_id;
    public string battle_id;
    public string pre_battle_id;
    public string battle_name;
    public string battle_number;
    public string battle_type;
    public List<RedirectTimeSlot> timeSlotList;
	public string subSystem;
	public string stage_position;
	public string position;

    public RedirectBattleInfo(JSONNode node, string subSystem){
		this.subSystem = subSystem;
		
        chapter_id = node["chapter_id"].Value;
		// Name fields hold the localized text, not the raw key.
		chapter_name = Localization.Get(node["chapter_name"].Value);
        stage_id = node["stage_id"].Value;
        battle_id = node["battle_id"].Value;
        pre_battle_id = node["pre_battle_id"].Value;
		battle_name = Localization.Get(node["battle_name"].Value);
        battle_number = node["battle_number"].Value;
        battle_type = node["battle_type"].Value;
		// stage_position and position stay null when absent; AddCell in RedirectPopup pads a null
		// as an empty string.
		if(node["stage_position"] != null){
			stage_position = node["stage_position"].Value;
		}
		if(node["position"] != null){
			position = node["position"].Value;
		}

        // The list is always created, so callers get an empty list rather than null when
        // timeslot_settings is missing.
        timeSlotList = new List<RedirectTimeSlot>();
        if(node["timeslot_settings"] != null){
            foreach(JSONNode subNode in node["timeslot_settings"].AsArray){
                timeSlotList.Add(new RedirectTimeSlot(subNode));
            }
        }
    }
}
