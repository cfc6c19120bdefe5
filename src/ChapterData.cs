/*
 * Builds a chapter from a JSON node: a localized title, one StageObject per stage_list entry, and
 * the crown counts its three rewards require.
 */
using System.Collections.Generic;
using SimpleJSON;

public class ChapterData {
	public string title;
	private List<StageObject> _stageList;
	public List<int> rewardRequests;

	public ChapterData(JSONNode dataNode){
		title = Localization.Get( dataNode["chapter_name"].Value );
		JSONArray stageArray = dataNode["stage_list"].AsArray;

		_stageList = new List<StageObject> ();


		foreach (JSONNode stageNode in stageArray) {
			_stageList.Add(new StageObject( stageNode ));
		}

		// Stays empty when chapter_crown_rewards is absent; otherwise holds exactly three
		// thresholds, in the order 1, 2, 3.
		rewardRequests = new List<int> (0);
		if( dataNode ["chapter_crown_rewards"] != null ){
			rewardRequests.Add (dataNode ["chapter_crown_rewards"] ["crown_required_1"].AsInt);
			rewardRequests.Add (dataNode ["chapter_crown_rewards"] ["crown_required_2"].AsInt);
			rewardRequests.Add (dataNode ["chapter_crown_rewards"] ["crown_required_3"].AsInt);
		}
	
	}
	public List<StageObject> StageList{
		get{
			return _stageList;
		}
	}
}
