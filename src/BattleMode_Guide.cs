/*
 * Runs a scripted tutorial battle on top of the link-game battle mode. StartSystem fetches battle
 * data from the server by battle id before the base setup runs: the pets of wave 0 become the
 * player team, the later waves become the enemy waves, and any story nodes are stored on core.
 * After each move, NextMove calls FakeBlocks and ShowGuides with the current wave, round and move
 * counters; subclasses use these to set the board and show hints. StartBattle creates the finger
 * and tap hint objects, so ShowFinger, HideFinger and the GuideSkill methods need it to have run
 * first. Block input is held back while a story page or guide dialog is open.
 */
using System.Collections.Generic;
using System.Collections;
using System.IO;
using UnityEngine;
using GameEngine_Battle;
using GameEngine_Pet;

public abstract class BattleMode_Guide : BattleMode_LinkGame {
	protected GameObject finger;
	protected GameObject fingerTap;
	/// <summary>
	/// Lets blocks stay usable while a guide dialog is open; BlockAvailable checks it.
	/// </summary>
	protected bool ShowGuideBlocks;
	/// <summary>
	/// Block types handed out first in, first out by NextDrop; NONE is returned once the queue is
	/// empty.
	/// </summary>
	protected Queue<BlockType> drops = new Queue<BlockType>();

	public UISprite white;
	public GameObject skipTutorialButton;
	public override string BGM { get { return "pro_fight.mp3"; } }
	public override string Background { get { return "7"; } }
	public override bool Incredible { get { return true; } }
	public override bool HasEaster { get { return false; } }
	public override bool EnableAutoBattle { get { return false; } }
	public override int SpecialPerBlocks { get { return 0; } }
	public override int SpecialPerCombo { get { return 0; } }
	public override bool HasGodAbiliy { get { return false; } }
	public virtual bool DisablePetIconClick { get { return true; } }

	/// <summary>
	/// The battle data must be loaded before base.StartSystem runs, because AnaysisBattle fills
	/// battle.Waves and the story nodes that the base setup may read.
	/// </summary>
	public override IEnumerator StartSystem() {
		core.isGuide = true;
		Application.targetFrameRate = 60;
		yield return StartCoroutine (APIBattle (battle.BattleId));
		yield return StartCoroutine (base.StartSystem ());

		ui.btnPause.gameObject.SetActive(true); // 닫기버튼
		// The pause button is reused here so that pressing it opens the game explanation instead
		// of pausing.
		EventDelegate.Set(ui.btnPause.onClick, ShowGameExplain); //닫기
		ui.dropChest.widget.gameObject.SetActive(false);
		ui.dropCoins.widget.gameObject.SetActive(false);
		ui.btnAuto.gameObject.SetActive(false); //자동
		ui.btnPass.gameObject.SetActive(false);  //타임패스

		// The coin counter's parent object is shown only for stage "1003" and hidden for every
		// other stage.
		ui.dropCoins.change.transform.parent.gameObject.SetActive(battle.StageId == "1003");
	}
	
	public virtual IEnumerator APIBattle(string battleId) {
		string path = string.Format("{0}/Assets/Prologue/battle{1}", Application.persistentDataPath, battleId);
		FileInfo fi = new FileInfo(path);
		SimpleJSON.JSONNode response = null;

		//서버에서 데이타 받기
		if (response==null) {
			// Both callbacks clear this flag, so the loop below ends on success or on error. On
			// error the response stays null and the battle is not analysed.
			bool wait = true;
            var apiRequest = new APIRequest("system/pet_test?battle_id=" + battleId, NetworkHandler.HTTP_METHOD_GET);
            apiRequest.name = battleId;
            APIRequester.Instance.SendAPIRequestWithResponse(apiRequest, (responseObject) =>
            {
                response = responseObject;
                wait = false;
                return;
            }, (www, apiError) =>
            {
                wait = false;
                return;
            },  null, 10, false);

            while (wait)
            {
                yield return null;
            }
		}
		if (response != null)
			yield return StartCoroutine(AnaysisBattle(response));
	}

	/// <summary>
	/// Wave 0 of the response holds the player's pets, and waves from index 1 on become the enemy
	/// waves. For example, a response with 3 waves gives a team built from index 0 and a
	/// battle.Waves list with 2 entries.
	/// </summary>
	protected virtual IEnumerator AnaysisBattle(SimpleJSON.JSONNode response) {
		var battleObject = new BattleObject();
		BattleManager.PrepareBattle(battleObject, null);

		me = MainGameController.RunningGame.playerInfo;
		team = new PlayerBattleTeam(SimpleJSON.JSON.Parse("[]"), SimpleJSON.JSON.Parse("[]"), (Dictionary<string, PetSerializedData_v2>)null, (Dictionary<string, GodSerializedData>)null);

		//1웨이브 펫 데이타 읽기
        foreach (SimpleJSON.JSONNode item in response["waves"][0]["pets"].AsArray)
        {
            var pet = new PetSerializedData_v2(item);
            int hp = item["current_hp"].AsInt;
            // Current and full HP both come from current_hp, so each pet starts the battle at full
            // health.
            pet.CurrentHP.Value = hp;
            pet.FullHP.Value = hp;
            pet.Attack.Value = item["current_atk"].AsInt;
            pet.RecoveryHP.Value = item["current_rhp"].AsInt;
            team.PetList.Add(pet);
        }



		List<BattleWave> waves = new List<BattleWave>();
		for (int i=1; i<response["waves"].Count; i++) {
			var wave = new BattleWave(response["waves"][i], false);
			waves.Add (wave);
		}
		battle.Waves = waves;

		if (response != null) {
			// Story nodes sent inline in the response come first; the id lookups below are used
			// only for slots that are still null.
			if (response["pre_story"]!=null) //전투전 스토리
				core.preStoryNode = response["pre_story"]; 
			if (response["pre_boss_story"]!=null)  //전투전 보스 스토리
				core.preBossStory = response["pre_boss_story"]; 
			if (response["post_story"]!=null)  //승리후 스토리
				core.postStoryNode = response["post_story"]; 
			if (response["post_settlement_story"]!=null) //전투 후 스토리
				core.postBattleStory = response["post_settlement_story"]; 

			if (core.preStoryNode == null && response["pre_story_id"] != null)
				core.preStoryNode = BattleManager.FindStory (response["pre_story_id"].AsInt);
			if (core.preBossStory == null && response["pre_boss_story_id"] != null)
				core.preBossStory = BattleManager.FindStory (response["pre_boss_story_id"].AsInt);
			if (core.postStoryNode == null && response["post_story_id"] != null)
				core.postStoryNode = BattleManager.FindStory (response["post_story_id"].AsInt);
			if (core.postBattleStory == null && response["post_settlement_story_id"] != null)
				core.postBattleStory = BattleManager.FindStory (response["post_settlement_story_id"].AsInt);
		}
		yield return null;
	}

	public override IEnumerator StartBattle() {
		yield return StartCoroutine (base.StartBattle ());

		// Both round counters are cleared after the base start, so the first StepRound raises them
		// to 1.
		round.Value = 0;
		roundTotal.Value = 0;

		finger = Instantiate<GameObject>(Prefabs.guideFinger);
		// The hint sits under _drawAfter and starts hidden until ShowFinger turns it on.
		finger.transform.parent = core._drawAfter.transform;
		finger.transform.Reset();
		finger.SetActive(false);

		fingerTap = Instantiate<GameObject>(Prefabs.guideTap);
		fingerTap.transform.parent = core._drawAfter.transform;
		fingerTap.transform.Reset();
		fingerTap.SetActive(false);
	}

	public override IEnumerator LoadBattle() {
		yield return StartCoroutine (base.LoadBattle ());
		// Sets the opening board for wave 0, round 0, move 0 before play begins.
		FakeBlocks(0, 0, 0);
	}

	/// <summary>
	/// Starts from the node's own data and overrides HP, attack and recovery only with the current_
	/// values the node actually has.
	/// </summary>
	protected GodSerializedData ReadGodData(SimpleJSON.JSONNode node) {
		var data = new GodSerializedData(node);

		if (node["current_hp"] != null) data.CurrentHP.Value = node["current_hp"].AsInt;
		if (node["current_atk"] != null) data.Attack.Value = node["current_atk"].AsInt;
		if (node["current_rhp"] != null) data.RecoveryHP.Value = node["current_rhp"].AsInt;

		return data;
	}

	public override void StepRound() {
		// On the first step of the battle, this removes the tutorial mask, enables play, advances
		// the rounds and calls NextMove so the first guide shows. Later steps go to
		// core.nextRound.
		if(justBattleIn){
			ChapterMap_UserGuide.RemoveBlackTutorialMask();
				core._canPlay = true;
				core.StepFirstRound();
				round++;
				roundTotal++;
				NextMove();
		}
		else
				core.nextRound();
	}

	public override void NextMove() {
		// The base call runs first, so FakeBlocks and ShowGuides get the counters after the base
		// move logic has updated them.
		base.NextMove();
		FakeBlocks((int)wave, (int)round, (int)moveRound);
		ShowGuides((int)wave, (int)round, (int)moveRound);
	}

	public override void NextWave() {
		// Resetting the round to 0 makes every wave's guide script start again from round 0.
		round.Value = 0;
		SetWave ((int)wave + 1);
	}

	abstract internal void FakeBlocks(int wave, int round, int moveRound);
	abstract internal void ShowGuides(int wave, int round, int moveRound);

	public void ShowFinger(string animation) {
		// Requests made while the game is not in the playing state are ignored and the finger
		// stays as it was.
		if (core._gameState == GameState.GAME_PLAYING) {
			finger.SetActive(true);
			Animator animator = finger.GetComponent<Animator>();
			animator.Play(animation);
		} 
	}
	public void HideFinger() {
		finger.SetActive(false);
	}

	public void GuideSkill(Pet pet) {
		GuideSkill (pet.battleIcon.transform);
	}

	public void GuideSkill(Transform trans) {
		fingerTap.SetActive(true);
		// The tap hint is reparented under the target and its local transform is reset, so it sits
		// on the target and moves with it.
		fingerTap.transform.parent = trans;
		fingerTap.transform.Reset();
	}

	public void HideGuideSkill() {
		// Returns the tap hint to the shared _drawAfter layer so it no longer follows the icon it
		// was attached to.
		fingerTap.transform.parent = core._drawAfter.transform;
		fingerTap.SetActive(false);
	}

	public override bool BlockAvailable(Block blk) {
		// A story page blocks all blocks. A guide dialog blocks them only when ShowGuideBlocks is
		// false.
		if (StoryPageController.IsShowing)
			return false;

		if (GuideDialog.IsShowing && !ShowGuideBlocks)
			return false;

		return base.BlockAvailable(blk);
	}

	internal virtual BlockType NextDrop() {
		if (drops.Count > 0)
			return drops.Dequeue ();
		return BlockType.NONE;
	}

	public override bool AfterBlocksDestroy() {
		// The finger hint is hidden as soon as a block destruction or a skill cast completes the
		// move it was pointing to.
		HideFinger ();	
		return base.AfterBlocksDestroy();
	}	

	public override void SkillCast (Pet pet) {
		base.SkillCast (pet);
		HideFinger();
	}
	protected internal void PlayVoice(string key) {
		string voice = string.Empty;
		// Keys that are not listed leave the voice empty, and then nothing is played.
		switch(key) {
		case "guide_msg_1.01.1": voice = "voice_guide_01.mp3"; break;
		case "guide_msg_1.01.2": voice = "voice_guide_02.mp3"; break;
		case "guide_msg_1.02": voice = "voice_guide_03.mp3"; break;
		case "guide_msg_1.021": voice = "voice_guide_04.mp3"; break;
		case "guide_msg_1.03": voice = "voice_guide_05.mp3"; break;
		case "guide_msg_1.04": voice = "voice_guide_06.mp3"; break;
		case "guide_msg_1.06.0": voice = "voice_guide_07.mp3"; break;
		case "guide_msg_1.06.1": voice = "voice_guide_08.mp3"; break;
		case "guide_msg_1.07": voice = "voice_guide_09.mp3"; break;
		case "guide_msg_1.09.1": voice = "voice_guide_10.mp3"; break;
		case "guide_msg_1.09.2": voice = "voice_guide_11.mp3"; break;
		case "guide_msg_1.11.1": voice = "voice_guide_12.mp3"; break;
		case "guide_msg_1.11.2": voice = "voice_guide_13.mp3"; break;
			
		case "guide_msg_2.00.0": voice = "voice_guide_14.mp3"; break;
		case "guide_msg_2.00.1": voice = "voice_guide_15.mp3"; break;
		case "guide_msg_2.00.2": voice = "voice_guide_16.mp3"; break;
		case "guide_msg_2.00.3": voice = "voice_guide_17.mp3"; break;
		case "guide_msg_2.01.1": voice = "voice_guide_18.mp3"; break;
		case "guide_msg_2.01.2": voice = "voice_guide_19.mp3"; break;
		case "guide_msg_2.02.1": voice = "voice_guide_20.mp3"; break;
		case "guide_msg_2.02.2": voice = "voice_guide_21.mp3"; break;
			
		case "guide_msg_3.00": voice = "voice_guide_22.mp3"; break;
		case "guide_msg_3.01.1": voice = "voice_guide_23.mp3"; break;
		case "guide_msg_3.01.2": voice = "voice_guide_24.mp3"; break;
		case "guide_msg_3.02": voice = "voice_guide_25.mp3"; break;
		case "guide_msg_4.00": voice = "voice_guide_26.mp3"; break;
		case "guide_msg_4.01": voice = "voice_guide_27.mp3"; break;
		}
		if (!string.IsNullOrEmpty(voice)) {
			voice = string.Format("/voice_guide/{0}", voice);
			SoundManger.SharedInstance.PlayVoice(voice, false);
		}
	}
		
	public IEnumerator GoToRegisterScene(string cause = "") {
		var eof = new WaitForEndOfFrame();
		var pet = core._playerPets.First(null);
		// Waits frame by frame while the first player pet plays its dying animation before the
		// transition starts.
		while (pet != null && pet.isDyingAnimating) {
			yield return eof;
		}

		white.gameObject.SetActive (true);
		white.alpha = 1f;
		white.transform.localScale = Vector3.one * 0.01f;

		// The white sprite grows from 0.01 to 80 times its size over 1 second to cover the screen.
		// The guide log is posted during this growth, and the register scene loads 2 seconds
		// later.
		TweenScale.Begin(white.gameObject, 1f, Vector3.one * 80f);
		var param = new System.Collections.Hashtable();
		param["action"] = "tutorial-step";
		param["data"] = "993-end";
		APIRequest.APICall(APIPath.GuideLog, NetworkHandler.HTTP_METHOD_POST, param);
		yield return new WaitForSeconds (2f);
		yield return Application.LoadLevelAsync ("RegisterScene");
	}
}
