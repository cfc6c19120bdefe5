/*
 * Holds one welfare event's settings, its time slots and its trigger flag. Assigning setting
 * rebuilds both of the derived values.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using SimpleJSON;

public class WelfareEventData {
	public string banner { get {
			if (setting != null) return setting["main_image"].Value;
			else return string.Empty;
		}
	}
	
	public string catalog { get {
			if (setting != null) return setting["banner_image"].Value;
			else return string.Empty;
		}
	}
	
	private SimpleJSON.JSONNode _setting;
	public string eventId = string.Empty;
	
	/// <summary>
	/// Each assignment clears the time slots and needTrigger first. The timeslot_type value is
	/// copied into every timeslot_detail entry as "type", and then one Timeslot is built from the
	/// whole array. A type of "4" sets needTrigger. Errors inside the try blocks are swallowed.
	/// </summary>
	public SimpleJSON.JSONNode setting { get { return _setting; } set {
			_setting = value;
			timeslot = new List<PlayerData.Timeslot>();
			needTrigger = false;
			
			if (_setting != null) {
				JSONData tslot = null;
				try {
					tslot = new JSONData(_setting["timeslot_type"].Value);
				} catch {}
				
					needTrigger = tslot.Value.Equals("4");
					
				try{
					JSONArray a = _setting["timeslot_detail"].AsArray;
					
					if (a != null && a.Count > 0) {
						foreach( JSONNode n in a) {
							n["type"] = tslot;
						}
						
						timeslot.Add(new PlayerData.Timeslot(_setting["timeslot_detail"]));
					}
				} catch {}
			}
		}
	}
	
	public SimpleJSON.JSONNode rewardSetting;
	
	public List<PlayerData.Timeslot> timeslot = new List<PlayerData.Timeslot>();
	
	public SimpleJSON.JSONNode record;
	
	public bool needTrigger = false;
	
	/// <summary>
	/// An event with no time slots counts as always in time. Otherwise it is in time if any slot's
	/// inTime(0, false) is true.
	/// </summary>
	public bool InTime() {
		if (timeslot.Count > 0) {
			foreach(PlayerData.Timeslot t in timeslot) {
				if (t.inTime(0, false)) return true;
			}
			return false;
		}
		return true;
	}
}
