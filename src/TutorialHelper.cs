/*
 * Maps tutorial steps to the battle that stands for them and to the player meta key whose data
 * shows the step is done. TutorialManager uses the battle IDs to look up battle-based steps. Any
 * step not listed in a switch gets an empty string.
 */
using UnityEngine;

public class TutorialHelper {
	
	
	/// <summary>
	/// Returns the battle ID for a battle-based step. Any other step yields string.Empty, so a
	/// lookup with it finds no battle. For example, Stage3EliteBattle is not listed here.
	/// </summary>
	public static string GET_TUTORIAL_BATTLE_ID(TutorialStepID StepID) {
		string result = string.Empty;
		switch(StepID) {
		case TutorialStepID.Stage2Battle1: result = ETutorial.TUTORIAL_MAP_1_POINT_2_STAGE_1_ID;	break;
		case TutorialStepID.Stage2Battle2: result = ETutorial.TUTORIAL_MAP_1_POINT_2_STAGE_2_ID;	break;
		case TutorialStepID.Stage3Battle1: result = ETutorial.TUTORIAL_MAP_1_POINT_3_STAGE_1_ID;	break;
		case TutorialStepID.Stage3Battle2: result = ETutorial.TUTORIAL_MAP_1_POINT_3_STAGE_2_ID;	break;
		case TutorialStepID.Stage4Battle1: result = ETutorial.TUTORIAL_MAP_1_POINT_4_STAGE_1_ID;	break;
		case TutorialStepID.Stage5Battle1: result = ETutorial.TUTORIAL_MAP_1_POINT_5_BATTLE_1_ID;	break;
		case TutorialStepID.Stage5Battle2: result = ETutorial.TUTORIAL_MAP_1_POINT_5_BATTLE_2_ID;	break;
		case TutorialStepID.Stage6Battle1: result = ETutorial.TUTORIAL_MAP_1_POINT_6_BATTLE_1_ID;	break;
		case TutorialStepID.Stage1Battle1: result = ETutorial.TUTORIAL_MAP_1_POINT_1_STAGE_1_ID;	break;
		case TutorialStepID.Stage10Battle1: result = ETutorial.TUTORIAL_MAP_1_POINT_10_BATTLE_1_ID;	break;
		case TutorialStepID.Map2Point3Stage2: result = ETutorial.TUTORIAL_MAP_2_POINT_3_BATTLE_2_ID;	break;
		}
		return result;
	}
	
	// 主要用來判斷Tutorial是否完成用
	public static string GET_META_KEY(TutorialStepID StepID) {
		string result = string.Empty;
		switch(StepID) {
		case TutorialStepID.Stage1Battle1:
		case TutorialStepID.Stage2Battle1:
		case TutorialStepID.Stage4Battle1:
		case TutorialStepID.Stage5Battle1:
		case TutorialStepID.Stage6Battle1:
		case TutorialStepID.Stage13Battle1:
		case TutorialStepID.Stage15Battle1:
		case TutorialStepID.Stage3Battle1:
		case TutorialStepID.Stage10Battle1:
		case TutorialStepID.Stage18Battle1:
			result = PlayerMetaKey.COMPLETED_BATTLE;
			break;
		case TutorialStepID.DrawPet:
			result = PlayerMetaKey.GACHA_DRAW_COUNT;
			break;
		}
		
		return result;
	}
		
}
