/*
 * Parses one stage from a JSON node: its ids and localized name; its unlock, key, completion-limit
 * and banner data from the nested meta object; an optional time slot; its map position and state
 * flags; and the ids of its battles. Optional fields that are absent keep their defaults.
 */
using System.Collections.Generic;
using SimpleJSON;

public class StageObject{
	public string Description = string.Empty;
	public string ChapterId;
	public string StageId;
	public string Name;
	public int PositionInMap;
	public bool Enabled;
	public bool Completed;
	public string PreStageId;
	public string PostBattleId;
	public string BannerFilePath;
	public PlayerData.Timeslot timeslot;
	public bool NeedUnlock;
	public int UnlockAmount;
	public ClockTowerKeyType KeyType;
	public string KeyID;
	public int KeyAmount;
	public int CompleteLimit;	// 通關次數上限
	public int totalCrowns;
	public bool isRedirectTarget;

	public List<string> battleId = new List<string>();	// 關卡包含的戰鬥

	public StageObject(JSONNode dataNode){
		ChapterId = dataNode ["chapter_id"].Value;
		StageId = dataNode ["stage_id"].Value;
		Name = Localization.Get( dataNode ["name"].Value );

		PreStageId = dataNode ["meta"] ["pre_stage_id"].Value;
		PostBattleId = dataNode ["meta"] ["post_battle_id"].Value;
		BannerFilePath = dataNode ["meta"] ["banner_file_path"].Value;
		// 關卡說明
		if (dataNode["description"] != null && dataNode["description"].Value != "null"){
			// Runs only when description exists and is not the literal text "null"; otherwise
			// Description stays empty.
			Description = dataNode ["description"].Value;
		}

		// Any nonzero need_unlock value turns NeedUnlock on.
		NeedUnlock = (dataNode ["meta"] ["need_unlock"].AsInt == 0 ? false : true);
		KeyID = dataNode ["meta"] ["key_type"].Value;
		// KeyType is derived from the raw key_type string, which is also kept as KeyID.
		KeyType = Converter.ClockTowerKeyIDToKeyType( KeyID );
		UnlockAmount = dataNode ["meta"] ["unlock_amount"].AsInt;
		CompleteLimit = dataNode ["meta"] ["stage_completion_limit"].AsInt;
		KeyAmount = dataNode ["meta"] ["key_amount"].AsInt;
		// timeslot stays null when timeslot_detail is absent.
		if (dataNode["timeslot_detail"] != null) {
			timeslot = new PlayerData.Timeslot (dataNode["timeslot_detail"]);
		}

		PositionInMap = dataNode ["position"].AsInt;
		Enabled = dataNode ["enable"].AsBool;
		Completed = dataNode ["completed"].AsBool;

		if (dataNode["battle_ids"] != null) {
			JSONArray battleNode = dataNode ["battle_ids"].AsArray;
			// Battle ids are kept in array order.
			for (int j = 0; j < battleNode.Count; j++) {
				battleId.Add(battleNode[j].Value);
			}
		}

		// totalCrowns stays 0 when total_crowns is absent.
		if (dataNode ["total_crowns"] != null) {
			totalCrowns = dataNode ["total_crowns"].AsInt;			
		}

		// Only has_event_shop equal to 1 marks a redirect target; any other value, such as 2,
		// leaves it false.
		isRedirectTarget = dataNode["meta"]["has_event_shop"].AsInt == 1 ? true : false;
	}
}
