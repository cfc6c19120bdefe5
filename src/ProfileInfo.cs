/*
 * Fills and animates a player profile popup. Show builds its icons through Init on first use,
 * copies the running game's player data into labels, sprites and bars, and then plays the open
 * tweens. The data covers identity, guild, PvP ranks, defence team, collection counts, experience
 * and battle records. Hide reverses the tweens and waits for them. Close runs Hide and then hides
 * the parent. openPetPack runs Hide, opens a backpack page in leader-selection mode, and then
 * hides the parent. ShowProgressPopup fetches a progression record once and caches it until Hide
 * clears it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using GameEngine_Pet;
using SimpleJSON;

public class ProfileInfo : MonoBehaviour {
	
	public PlayerProfile parent;
	public UIWidget popup;
	public TweenScale tweenScale;
	public TweenAlpha tweenAlpha;
	public UISprite black;
	[HeaderAttribute("Pensonal")]
	public UIWidget pensonal;
	public UILabel playerName;
	public UILabel playerUID;
	public UILabel playerRank;
	public UILabel playerVIP;
	public PetIconController_v2 leaderIcon;
	public UIButton btnChangeLeader;
	public UISprite expBar;
	public UILabel expPercent;
	[HeaderAttribute("Guild")]
	public UIWidget guild;
	public UILabel guildName;
	public UILabel guildRank;
	[HeaderAttribute("PVP")]
	public UIWidget pvp;
	public UISprite pvpRank;
	public UILabel pvpScore;
	public UISprite highestPvpRank;
	public UILabel highestPvpScore;
	public UISprite lastPvpRank;
	public UILabel lastPvpScore;
	public UILabel lastPvpRanking;
	public UIGrid pvpDefTeamGrid;
	public PetIconController_v2[] pvpDefTeamPetIcons;
	public GodIcon pvpDefTeamGodIcon;
	public UILabel progressionNameLabel;
	public UISprite progressionName;
	public UISprite progressionIcon;
	[HeaderAttribute("Battle Record")]
	public UIWidget battleRecord;
	public UILabel highestDamage;
	public UILabel highestCombo;
	[HeaderAttribute("Collect")]
	public UILabel collectPetsCount;
	public UISprite collectPetsBar;
	public UILabel collectGodsCount;
	public UISprite collectGodsBar;
	public UILabel collectMissionsCount;
	public UISprite collectMissionsBar;
	
	public string leader = string.Empty;
	/// <summary>
	/// Holds the serial ID of the leader shown by the last Show, or empty when the player has none.
	/// </summary>
	public string leaderLast = string.Empty;
	
	/// <summary>
	/// Reset by each Show and set once openPetPack starts the leader-change path.
	/// </summary>
	bool isClickChangeLeader = false;
	/// <summary>
	/// Cached progression response. Hide clears it, so reopening the profile fetches the record
	/// again.
	/// </summary>
	JSONNode _progressionRecord = null;
	
	/// <summary>
	/// Creates the leader icon, four defence-team pet icons and one god icon. Show calls it only
	/// while leaderIcon is null, so it runs once. A click on the leader icon goes to
	/// OnClick_Leader.
	/// </summary>
	private void Init()
	{
		//Leader
		GameObject go = GameObject.Instantiate(Resources.Load("Prefabs/Common/PetIconPrefab") as GameObject) as GameObject;
		go.transform.parent = pensonal.transform;
		go.transform.localPosition = new Vector3(-220f,-90f,0f);
		go.transform.localScale = new Vector3(1.1f,1.1f,1f);
		leaderIcon = go.GetComponent<PetIconController_v2>();
		leaderIcon._iconClicked = OnLeaderIconClick;
		
		//pvpDef team
		pvpDefTeamPetIcons = new PetIconController_v2[4];
		for(int i = 0 ; i < pvpDefTeamPetIcons.Length ; i++)
		{
			go = GameObject.Instantiate(Resources.Load("Prefabs/Common/PetIconPrefab") as GameObject) as GameObject;
			go.transform.parent = pvpDefTeamGrid.transform;
			go.transform.localPosition = Vector3.zero;
			go.transform.localScale = new Vector3(0.85f, 0.85f, 0.85f);
			pvpDefTeamPetIcons[i] = go.GetComponent<PetIconController_v2>();
			go.name = "PetIcon_" + i;
			
			Utility.AddRenderOrder(go, 2, true);
		}

		go = GameObject.Instantiate(Resources.Load("Prefabs/Common/GodIconPrefab") as GameObject) as GameObject;
		go.transform.parent = pvpDefTeamGrid.transform;
		go.transform.localPosition = Vector3.zero;
		go.transform.localScale = new Vector3(0.85f, 0.85f, 0.85f);
		pvpDefTeamGodIcon = go.GetComponent<GodIcon>();
		// The god icon is named to continue the index sequence after the four pet icons.
		pvpDefTeamGodIcon.name = "PetIcon_4";

		Utility.AddRenderOrder(go, 2, true);

		// Lays out the five new children in the grid.
		pvpDefTeamGrid.Reposition();
	}
	
	public void Show()
	{

		if(leaderIcon == null)
			Init();
		
		isClickChangeLeader = false;
		ServerSettingManager settingMng = ServerSettingManager.SharedManager;

		PlayerData player = MainGameController.RunningGame.playerInfo;
		
		playerName.text = player.PlayerName;
		playerUID.text = player.UserID;
		playerRank.text = player.Level.ToString();
		
		if(player.LeaderPetData!=null){
			GameEngine_Pet.PetSerializedData_v2 leaderSerials = player.LeaderPetData;
			leaderIcon.setupIcon(leaderSerials, PetIconController_v2.Mode.PetDetailIcon, false, true, false);
			leaderLast = leaderSerials.SerialId;
		}
		else{//No Pet
			leaderIcon.setupIcon(null, PetIconController_v2.Mode.Normal, false, true);
			leaderLast = string.Empty;
		}
		
		// Both sprite names come from progressionLevel; for example, level 3 gives VIP_Icon_3 and
		// VIP_Icon_3B.
		progressionIcon.spriteName = "VIP_Icon_"+player.progressionLevel;
		progressionName.spriteName = "VIP_Icon_"+player.progressionLevel+"B";
		
		// The guild section is shown only when guild data exists and has a non-empty ID.
		bool hasGuild = player.guildData!=null && !string.IsNullOrEmpty(player.guildData.GuildId);
		guild.gameObject.SetActive(hasGuild);
		if(hasGuild)
		{
			// Bracketed hex codes are NGUI color tags, and [-] ends the color.
			guildName.text = "[612C01]"+player.guildData.GuildName+"[-]";
			guildRank.text = player.guildData.GuildRank.ToString();
			

			GuildData guildData=MainGameController.RunningGame.playerGuildData;
			if (guildData!=null){
				TeamateData teammate=guildData.MemberList[player.UserID];
				// Only positions other than Member get their rank name appended, in a second
				// color.
				if ((teammate!=null) && (teammate.DataGuildMember.Position!=GuildMemberData.GuildPos.Member)){
					guildName.text+="[796654]("+Converter.GetGuildRankName(teammate.DataGuildMember.Position)+")[-]";
				}
			}
			
		}
		
		//pvp
		
		double ELOScore = player.PvPInfo.ELOScore;

		if(ELOScore < 0) {
			ELOScore = 0;
		}
		
		PvPData.ERank eloRank = Converter.EloScoreToRank(player.PvPInfo.ELOScore);
		// Maps the rank to its sprite, and any rank not listed falls back to the D sprite. The
		// same mapping is repeated for the highest and last-season ranks.
		switch(eloRank) {
			case PvPData.ERank.D:
				pvpRank.spriteName = "PVPIcon_Back_D";
				break;
			case PvPData.ERank.C:
				pvpRank.spriteName = "PVPIcon_Back_C";
				break;
			case PvPData.ERank.B:
				pvpRank.spriteName = "PVPIcon_Back_B";
				break;
			case PvPData.ERank.A:
				pvpRank.spriteName = "PVPIcon_Back_A";
				break;
			case PvPData.ERank.S:
				pvpRank.spriteName = "PVPIcon_Back_S";
				break;
			default:
				pvpRank.spriteName = "PVPIcon_Back_D";
				break;
		}
		
		// The score is floored for display; for example, 1234.9 shows 1234.
		pvpScore.text = Mathf.FloorToInt((float)player.PvPInfo.ELOScore).ToString();

		//pvp def team
		PlayerBattleTeam def_team = player.battleTeams[ player.localSetting.PVP_DEF_TeamID ];
		
		// Icons past the team's pet count are hidden; for example, a three-pet team shows icons 0
		// to 2 and hides icon 3.
		for(int i = 0 ; i < pvpDefTeamPetIcons.Length ; i++)
		{
			pvpDefTeamPetIcons[i].gameObject.SetActive( i < def_team.PetList.Count );
			
			if( def_team.PetList.Count > i)
				pvpDefTeamPetIcons[i].setupIcon(def_team.PetList[i], PetIconController_v2.Mode.PetDetailIcon, false, true);
		}

		// Only the first god of the team is displayed.
		if(def_team.GodList!=null && def_team.GodList.Count>0){
			pvpDefTeamGodIcon.SetGodIcon(def_team.GodList[0]);
			pvpDefTeamGodIcon.gameObject.SetActive(true);
			
		}else{
			pvpDefTeamGodIcon.gameObject.SetActive(false);
		}


		//count pets
		Dictionary<string, CharacterBaseInfo_v2> petBaseInfoList = ServerSettingManager.SharedManager.dict_AllPetBaseInfo;
		int unlockpetcount = 0;
		int maxpetcount = 0;
		// The pet total skips null and enemy entries. A pet counts as unlocked when it has
		// serialized data whose star ID is not -1.
		foreach(KeyValuePair<string, CharacterBaseInfo_v2> pair in petBaseInfoList)
		{
			CharacterBaseInfo_v2 petBaseInfo = pair.Value;
			if(petBaseInfo==null || petBaseInfo.is_enemy)
			{
				continue;
			}
			maxpetcount++;
			if(petBaseInfo.SerialPetData!=null && petBaseInfo.SerialPetData.starData.ID != -1){
				unlockpetcount++;
			}
		}
		//count gods
		Dictionary<string, GodBaseInfo> godBaseInfoList = ServerSettingManager.SharedManager.dict_AllGodBaseInfo;
		int unlockgodcount = 0;
		// The god total is every base info entry. Unlocked gods are counted from the player's own
		// god list, skipping null and enemy entries and star ID -1.
		int maxgodcount = godBaseInfoList.Count;
		foreach(KeyValuePair<string, GodSerializedData> pair in MainGameController.RunningGame.playerInfo.GodPetList)
		{
			GodSerializedData godData = pair.Value;
			if(godData==null || godData.is_enemy)
				{
					continue;
				}
			if(godData.SerialGodData!=null && godData.SerialGodData.starData.Id!=-1){
				unlockgodcount++;
			}
		}
		
		//count mission
		int maxmissioncount = settingMng.battleMission;
		
		int unlockmissioncount = 0;
		
		// Cleared missions are the summed element counts of the arrays two levels under
		// battle_mission; values that are not arrays add nothing.
		foreach(var dict1 in player.MetaNode["battle_mission"].JSONDict){
			
			foreach(var dict2 in dict1.Value.JSONDict){
				JSONArray arr = dict2.Value.AsArray;
				if(arr != null){
					unlockmissioncount += arr.Count;
				}
			}
		}
		

		//experince
		if(ServerSettingManager.sharedSettingManager.maxRank > MainGameController.RunningGame.playerInfo.Level){
			// InverseLerp places ExpAmount between the current and next level base exp and clamps
			// the result to 0..1. For example, bases of 100 and 200 with 150 exp give 0.5. The
			// label instead shows raw exp over the next base.
			float percent = Mathf.InverseLerp(player.CurrentLevelBaseExp, player.NextLevelBaseExp, player.ExpAmount);	
			expBar.fillAmount = percent;
			expPercent.text = (int)player.ExpAmount + "/" + player.NextLevelBaseExp;
		}else{
			expBar.fillAmount = 1f;
			expPercent.text = Localization.Get("max");
		}

		{//pets
			// Clamp01 keeps each bar within 0..1 even if the unlocked count exceeds the total.
			float percent = Mathf.Clamp01((float)unlockpetcount / (float)maxpetcount);
			collectPetsCount.text = string.Format("[B3FF00FF]{0}[-]/{1}", unlockpetcount, maxpetcount);
			collectPetsBar.fillAmount = percent;
		}
		
		{//gods
			float percent = Mathf.Clamp01((float)unlockgodcount / (float)maxgodcount);
			collectGodsCount.text = string.Format("[B3FF00FF]{0}[-]/{1}", unlockgodcount, maxgodcount);
			collectGodsBar.fillAmount = percent;
		}

		{//mission
			float percent = Mathf.Clamp01((float)unlockmissioncount / (float)maxmissioncount);
			collectMissionsCount.text = string.Format("[B3FF00FF]{0}[-]/{1}", unlockmissioncount, maxmissioncount);
			collectMissionsBar.fillAmount = percent;
		}
		
		
		//battle record
		if(player.MetaNode!=null)
		{
			JSONNode gameData = player.MetaNode["game_meta"];
			JSONNode pvpData= player.MetaNode["pvp_meta"];
			// Damage and combo show "0" when game_meta is null.
			if(gameData!=null){
				highestDamage.text = gameData["highest_dmg"].Value;
				highestCombo.text = gameData["max_combo"].Value;
			}else{
				highestDamage.text = "0";
				highestCombo.text = "0";
			}
			
			if(pvpData!=null){
				if(pvpData["highest_rating"]!=null && !string.IsNullOrEmpty(pvpData["highest_rating"].Value)){
					// The stored rating is parsed as a float and rounded; for example, "1499.6"
					// shows 1500. A missing or empty rating shows 0 with the D sprite.
					int highestScore = Mathf.RoundToInt(float.Parse(pvpData["highest_rating"].Value));
					highestPvpScore.text = highestScore.ToString();
					
					PvPData.ERank maxEloRank = Converter.EloScoreToRank(highestScore);
					switch(maxEloRank) {
						case PvPData.ERank.D:
							highestPvpRank.spriteName = "PVPIcon_Back_D";
							break;
						case PvPData.ERank.C:
							highestPvpRank.spriteName = "PVPIcon_Back_C";
							break;
						case PvPData.ERank.B:
							highestPvpRank.spriteName = "PVPIcon_Back_B";
							break;
						case PvPData.ERank.A:
							highestPvpRank.spriteName = "PVPIcon_Back_A";
							break;
						case PvPData.ERank.S:
							highestPvpRank.spriteName = "PVPIcon_Back_S";
							break;
						default:
							highestPvpRank.spriteName = "PVPIcon_Back_D";
							break;
					}
					
					
				}else{
					highestPvpScore.text = "0";
					highestPvpRank.spriteName = "PVPIcon_Back_D";
				}
			}else{
				highestPvpScore.text = "0";
				highestPvpRank.spriteName = "PVPIcon_Back_D";
			}
			
		}		
		
		
		//last season
		lastPvpRanking.text = MainGameController.RunningGame.pvpLastSeasonRank.ToString();
		// The last-season score is rounded and formatted with no decimals.
		lastPvpScore.text = Mathf.RoundToInt((float)MainGameController.RunningGame.pvpLastSeasonScore).ToString("0");
		
		PvPData.ERank rank = Converter.EloScoreToRank(MainGameController.RunningGame.pvpLastSeasonScore);
		switch(rank) {
			case PvPData.ERank.D:
				lastPvpRank.spriteName = "PVPIcon_Back_D";
				break;
			case PvPData.ERank.C:
				lastPvpRank.spriteName = "PVPIcon_Back_C";
				break;
			case PvPData.ERank.B:
				lastPvpRank.spriteName = "PVPIcon_Back_B";
				break;
			case PvPData.ERank.A:
				lastPvpRank.spriteName = "PVPIcon_Back_A";
				break;
			case PvPData.ERank.S:
				lastPvpRank.spriteName = "PVPIcon_Back_S";
				break;
			default:
				lastPvpRank.spriteName = "PVPIcon_Back_D";
				break;
		}
		
			// Runs after every field is filled, so the popup opens already populated.
			gameObject.SetActive(true);
			tweenScale.PlayForward();
			tweenAlpha.PlayForward();
	}
	
	public IEnumerator Close()
	{
		// Waits for the hide animation to finish before the parent profile is hidden.
		yield return StartCoroutine(Hide());
		parent.Hide();
	}
	
	public IEnumerator Hide()
	{
		// Clearing the cache here means the next ShowProgressPopup goes back to the server.
		_progressionRecord=null;
		SoundManger.PlaySound(SoundManger.SoundEffectType.popup_close);
		
		tweenScale.PlayReverse();
		tweenAlpha.PlayReverse();
		// Waits for the alpha tween's duration plus 0.03 seconds, so callers continue only after
		// the reverse animation ends.
		yield return new WaitForSeconds(tweenAlpha.duration+0.03f);
	}
	
	public void OnClick_Close()
	{
		SoundManger.PlaySound(SoundManger.SoundEffectType.btn_back);
		StartCoroutine(Close());
	}
	
	public void OnClick_Rename()
	{
		SoundManger.PlaySound(SoundManger.SoundEffectType.btn_confirm);
		
		parent.ShowRename();
		
	}
	
	public void OnLeaderIconClick(PetIconController_v2 icon)
	{
		OnClick_Leader();
	}
	
	public void OnClick_Leader()
	{
		SoundManger.PlaySound(SoundManger.SoundEffectType.btn_nonFooter);
		
		// Before the tutorial reaches SetRepresent, changing the leader is blocked and a tip
		// message is shown instead.
		if (TutorialManager.CurrentTutorial.CurrentTutorialStep() < TutorialStepID.SetRepresent) {
			string message = string.Format(Localization.Get("tipsStringFormat_battle"), "《斯萊恩村落》第1話");
			Utility.ShwoErrorHUD(message);
		}
		else {
			StartCoroutine(openPetPack());
		}
	}
	
	public IEnumerator openPetPack()
	{
		// Marks the change-leader path, hides this popup, and pushes the summon list's backpack
		// page. The page is set to single-pet leader selection and holds a link back to this
		// profile. The parent is hidden last.
		isClickChangeLeader = true;

		yield return StartCoroutine(Hide());
		GameObject go = MainSceneController.Instance.GetSummonList(false);
		CharacterBackpackPage backpack = go.GetComponent<CharacterBackpackPage>();
		
		MainGameController.RunningGame.pageManager.PushNewNavPageLayer(backpack);
		backpack.profile = this;
		backpack.isSelectLeader = true;
		backpack.setupOnePetMode(true);
		
		parent.Hide();
	}
	
	public void OnClick_ItemPack()
	{
		SoundManger.PlaySound(SoundManger.SoundEffectType.btn_confirm);
	}
	
	public void ShowProgressPopup(){
		// With a cached record, the detail popup opens directly. Otherwise the record is
		// requested, cached on success, and this method calls itself again to take the cached
		// path. On failure only the loading indicator is hidden.
		if(_progressionRecord!=null){
			GameObject popup =CommonMethod.ShowPopUpPage(Resources.Load("Prefabs/Common/ProgressionDetailPopup") as GameObject,false);
			popup.GetComponent<ProgressionDetailPopupPage>().SetData(_progressionRecord);
			return;
		}
		

		APIRequest apiRequest = new APIRequest(APIPath.GetUserProgressionRecord, NetworkHandler.HTTP_METHOD_GET);

		Utility.showLoadingIndicator(false,0.5f);

		APIRequester.Instance.SendAPIRequestWithResponse(
			apiRequest,
			new APIRequester.OnAPISuccessResponse( delegate(JSONNode responseJSONNode) {
				Utility.hideHalfLoadingIndicator();
				_progressionRecord = responseJSONNode;
				ShowProgressPopup();
				
			}),
			new APIRequester.OnAPIFailedResponse( delegate(WWW www, APIError apiError) {
				Utility.hideHalfLoadingIndicator();
			}),		
			null,
			10f,
			false
		);
		
		
	}
	
	
	
	
}
