/*
 * Tracks which tutorial steps the player has finished and picks the next one to run.
 * GetTutorialStep reads completion from the running player's meta data: battle steps come from the
 * completed-battle record, DrawPet from the gacha draw count, and every other step from a JSON
 * step record stored under one meta key. CurrentTutorialStep checks the steps in a fixed order and
 * returns the first unfinished one. SetTutorialStep and UpdateTutorialStep rebuild that whole
 * record from the current meta data and post it through the user-meta API. TutorialStepValue wraps
 * the stored string and parses it leniently.
 */
using UnityEngine;
using LitJson;
using System.Collections;
using System.Collections.Generic;
using System;
using SimpleJSON;


public class TutorialManager {
	// 設計給開發者用的
    public static bool TutorialEnabled = true;
	//新手教學的模式
	public enum TutorialMode {
		Freely,
		Forcibly,
		AfterStep
	}
    //ui指標的資訊
	public Dictionary<int,TutorialRundown> TutorialSettingDict = new Dictionary<int,TutorialRundown>();

	public static bool DoingTutorial = false;
	public static UIRoot mRoot;
	private static TutorialManager _currentTutorial = null;
	/// <summary>
	/// Created on first read and shared from then on by every caller of CurrentTutorial.
	/// </summary>
	public static TutorialManager CurrentTutorial {
		get {
			if(_currentTutorial == null) {
				_currentTutorial = new TutorialManager();
			}
			return _currentTutorial;
		}
	}
	/// <summary>
	/// Re-read through the running game on each access, so it follows whichever PlayerData that
	/// game holds at the moment.
	/// </summary>
	private PlayerData m_playerInfo {
		get {
			return MainGameController.RunningGame.playerInfo;
		}
	}
	
	/// <summary>
	/// ExploreIntro is checked before the fixed chain and so can interrupt it. Otherwise the first
	/// step whose value is not true wins. For example, with Stage1Battle1 and DrawPet done but
	/// TeamEdit unrecorded, the result is TeamEdit. Ended comes back only when every step in the
	/// chain reads true.
	/// </summary>
	public TutorialStepID CurrentTutorialStep() {
		TutorialStepID step = TutorialStepID.Ended;
		
		// 探索教學，要在等級到了探索解鎖的時候才觸發
		if(GetTutorialStep(TutorialStepID.ExploreIntro).AsBool() == false &&
		   MainGameController.RunningGame.playerInfo.Level >= ServerSettingManager.SharedManager.exploreUnlockRank ) {
			return TutorialStepID.ExploreIntro;
		}
		
		if(GetTutorialStep(TutorialStepID.Stage1Battle1).AsBool() == false) {
			step = TutorialStepID.Stage1Battle1;
		} else if(GetTutorialStep(TutorialStepID.DrawPet).AsBool() == false) {
			step = TutorialStepID.DrawPet;
		} else if(GetTutorialStep(TutorialStepID.TeamEdit).AsBool() == false) {
			step = TutorialStepID.TeamEdit;
		} else if(GetTutorialStep(TutorialStepID.SetRepresent).AsBool() == false) {
			step = TutorialStepID.SetRepresent;
		} else if(GetTutorialStep(TutorialStepID.LeaveSetRepresent).AsBool() == false) {
			step = TutorialStepID.LeaveSetRepresent;
		} else if(GetTutorialStep(TutorialStepID.Stage2Battle1).AsBool() == false) {
			step = TutorialStepID.Stage2Battle1;
		} else if(GetTutorialStep(TutorialStepID.Stage2Battle2).AsBool() == false) {
			step = TutorialStepID.Stage2Battle2;
		} else if(GetTutorialStep(TutorialStepID.PetLevelUp).AsBool() == false) {
			step = TutorialStepID.PetLevelUp;
		} else if(GetTutorialStep(TutorialStepID.LeavePetLevelUp).AsBool() == false) {
			step = TutorialStepID.LeavePetLevelUp;
		} else if (GetTutorialStep(TutorialStepID.Stage3Battle1).AsBool() == false) {
			step = TutorialStepID.Stage3Battle1;
		} else if (GetTutorialStep(TutorialStepID.Stage3Battle2).AsBool() == false) {
			step = TutorialStepID.Stage3Battle2;
		} else if (GetTutorialStep(TutorialStepID.Stage3EliteBattle).AsBool() == false) {
			step = TutorialStepID.Stage3EliteBattle;
		} else if (GetTutorialStep(TutorialStepID.Stage5Battle2).AsBool() == false) {
			step = TutorialStepID.Stage5Battle2;
		} else if(GetTutorialStep(TutorialStepID.ReceiveGodPet).AsBool() == false) {
			step = TutorialStepID.ReceiveGodPet;
		} else if(GetTutorialStep(TutorialStepID.GodPetAddTeam).AsBool() == false) {
			step = TutorialStepID.GodPetAddTeam;
		} else if(GetTutorialStep(TutorialStepID.LeaveGodPetAddTeam).AsBool() == false) {
			step = TutorialStepID.LeaveGodPetAddTeam;
		}
		
		return step;
	}
	
	
	/// <summary>
	/// The stored step record; a missing, empty or literal "null" record is read as an empty
	/// object, which holds no steps.
	/// </summary>
	JSONNode StepRecord() {
		string val = string.Empty;
		if (m_playerInfo.MetaNode[PlayerMetaKey.TUTORIAL_STEP_RECORD_KEY] != null) {
			val = m_playerInfo.MetaNode[PlayerMetaKey.TUTORIAL_STEP_RECORD_KEY].Value;
		}
		if (string.IsNullOrEmpty(val) || val.Equals("null")) {
			val = "{}";
		}
		// Parses a fresh tree from the stored string, so the edits callers make to it do not touch
		// MetaNode until they send it back.
		return JSON.Parse(val);
	}
	
	/// <summary>
	/// 更新玩家教學段落 
	/// @step :戰鬥中的教學
	/// @value :教學前所要設置的戰鬥ＩＤ
	/// </summary>
	public void SetTutorialStep(TutorialStepID step, string value, Action<bool> callback = null) {
		JSONNode current = StepRecord();
		
		// The key is the enum name, for example "TeamEdit". Writing it replaces any earlier value
		// for that step.
		current[step.ToString()] = value;
		
		Hashtable parameter = new Hashtable();
		parameter.Add("key", PlayerMetaKey.TUTORIAL_STEP_RECORD_KEY);
		// The whole record is sent as one string, so every earlier step goes along with the new
		// one.
		parameter.Add("value", current.ToString());
		
		APIRequest request = new APIRequest(APIPath.UpdateUserMeta, NetworkHandler.HTTP_METHOD_POST, parameter);
		
		APIRequester.Instance.SendAPIRequestWithResponse(
			request,
			(JSONNode responseJSONNode) => {
				if (callback != null) {
					callback(true); 
				}
		},(WWW www, APIError apiError) => {
			// OnAPIFailedResponse
		}, null, 10f, true);
	}
	
	
	/// <summary>
	/// 更新玩家教學段落 -- 含畫面loadingIndicator
	/// @step :戰鬥中的教學
	/// </summary>
	public void UpdateTutorialStep(TutorialStepID step) {
		JSONNode current = StepRecord();
		
		current[step.ToString()] = true.ToString();
		
		Hashtable parameter = new Hashtable();
		parameter.Add("key", PlayerMetaKey.TUTORIAL_STEP_RECORD_KEY);
		parameter.Add("value", current.ToString());
		
		Utility.showLoadingIndicator(false, 0.5f);
		
		APIRequest.APICall(APIPath.UpdateUserMeta, NetworkHandler.HTTP_METHOD_POST, parameter,
		                   APIRequest.APICallDefaultCallback,
		                   Utility.hideHalfLoadingIndicator, 10f, false, true, false, null);
	}
	
	/// <summary>
	/// 取得該TutorialStep，是否有被完成，有完成的話，就不用再秀
	/// e.g. TutorialStepID.Stage1Battle1
	/// </summary>
	public TutorialStepValue GetTutorialStep(TutorialStepID step) {
		
		TutorialStepValue resultValue = null;
		
		if( m_playerInfo != null && m_playerInfo.MetaNode != null ) {
			// 特例，查詢戰鬥是否完成
			switch(step) {
			case TutorialStepID.Stage1Battle1:
			case TutorialStepID.Stage2Battle1:
			case TutorialStepID.Stage2Battle2:
			case TutorialStepID.Stage3Battle1:
			case TutorialStepID.Stage3Battle2:
			case TutorialStepID.Stage5Battle2:
				string completetedBattleID = TutorialHelper.GET_TUTORIAL_BATTLE_ID(step);
				if( m_playerInfo.MetaNode[PlayerMetaKey.COMPLETED_BATTLE] != null 
				   && m_playerInfo.MetaNode[PlayerMetaKey.COMPLETED_BATTLE][completetedBattleID] != null ) {
					resultValue = new TutorialStepValue(m_playerInfo.MetaNode[PlayerMetaKey.COMPLETED_BATTLE][completetedBattleID]["completed"].Value);
				}
				break;
			case TutorialStepID.DrawPet:
				// 特例
				if(m_playerInfo.MetaNode[PlayerMetaKey.GACHA_DRAW_COUNT] != null){
					// A draw count of 3 gives "True" and a count of 0 gives "False". A missing
					// count leaves resultValue null, and the fallback below turns that into false.
					string boolTrue = (m_playerInfo.MetaNode[PlayerMetaKey.GACHA_DRAW_COUNT].AsInt > 0).ToString();
					resultValue = new TutorialStepValue( boolTrue );
				}
				break;
			default:
				JSONNode dict = StepRecord();
				
				// 一般使用的時候
				resultValue = new TutorialStepValue(dict[step.ToString()].Value);
				break;
			}
		}
		
		if( resultValue == null ) {
			resultValue = new TutorialStepValue(false.ToString());
		}
		
		return resultValue;
	}

}

/// <summary>
/// Each accessor falls back to zero or false when the raw string does not parse. For example, "1"
/// gives AsInt 1 but AsBool false, because bool.TryParse accepts only "True" or "False" in any
/// letter case.
/// </summary>
public class TutorialStepValue
{
	public string RawValue;
	
	public TutorialStepValue(string value)
	{
		this.RawValue = value;
	}
	
	public int AsInt()
	{
		int result = 0;
		int.TryParse (this.RawValue, out result);
		return result;
	}
	
	public bool AsBool()
	{
		bool result = false;
		bool.TryParse (this.RawValue, out result);
		return result;
	}
	
	public float AsFloat()
	{
		float result = 0f;
		float.TryParse (this.RawValue, out result);
		return result;
	}
	public string AsString()
	{
		return this.RawValue;
	}
	
}

// 教學包
public class TutorialRundown{
	public int TutorialRunDown;//教學號碼
    public List<TutorialStep> stepsList = new List<TutorialStep>();
}

public class TutorialStep{
    public int stepID;
    public TutorialManager.TutorialMode _TutorialMode;
    public List<int> nodesList = new List<int>();
}
