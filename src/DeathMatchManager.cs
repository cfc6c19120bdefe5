using System.Collections.Generic;
using System.Linq;
using GameEngine_Battle;
using UnityEngine;
using System;
using System.Collections;
using SimpleJSON;

/// <summary>The death match's data; the login loads its season.</summary>
public partial class DeathMatchManager
{
    static DeathMatchManager _instance;
    public static DeathMatchManager instance { get { return _instance ?? (_instance = new DeathMatchManager()); } }

    /// <summary>The current season as the server answered it.</summary>
    public JSONNode seasonInfo;

    public void GetSeasonInfo()
    {
        APIRequest.APICall(APIPath.GetDeathMatchSeasonInfo, NetworkHandler.HTTP_METHOD_GET, new Hashtable(), (json) => seasonInfo = json);
    }

	/// <summary>A death match season runs now (its info came and it is not over).</summary>
	public bool IsOpen { get { return seasonInfo != null && seasonInfo["end_time"].AsLong > GameTime.ServerUnixForCountDown; } }

	/// <summary>When the classic phase starts and when the final 32 is prepared (server time).</summary>
	public DateTime classicStartTime { get { return PhaseTime("classic_start_time"); } }
	public DateTime final32PrepareTime { get { return PhaseTime("final32_prepare_time"); } }

	DateTime PhaseTime(string key)
	{
		return seasonInfo == null ? DateTime.MinValue : Utility.UnixtimeToDateTime(seasonInfo[key].AsLong, true);
	}

	/// <summary>The season's number (0: none scheduled) and its start and end (Unix time), from the login's season info.</summary>
	public int season { get { return seasonInfo == null ? 0 : seasonInfo["season"].AsInt; } }
	public long startTime { get { return seasonInfo == null ? 0 : seasonInfo["start_time"].AsLong; } }
	public long endTime { get { return seasonInfo == null ? 0 : seasonInfo["end_time"].AsLong; } }

	/// <summary>Seconds until the season starts (before it), until it ends (while it runs), 0 after it.</summary>
	public long GetRemainTime
	{
		get
		{
			long now = GameTime.ServerUnixForCountDown;
			if (now < startTime) return startTime - now;
			return Math.Max(0, endTime - now);
		}
	}

	/// <summary>The player's level reaches the death match's (ServerSettingManager.deathMatchUnlockLevel).</summary>
	public bool IsUnLock { get { return MainGameController.RunningGame.playerInfo.Level >= ServerSettingManager.SharedManager.deathMatchUnlockLevel; } }

	// what the main page's info says (death_match/info)
	public JSONNode info;
	public DeathMatchPhase Phase = DeathMatchPhase.None;
	public DeathMatchStatus PhaseStatus = DeathMatchStatus.None;
	/// <summary>Challenges are taken now (the phase is battling and the player has challenges left).</summary>
	public bool CanChallenge;
	public int myRank;
	public int myScore;
	public int challengeRemain;
	public List<DeathMatchPlayer> opponents = new List<DeathMatchPlayer>();
	public Dictionary<int, DeathMatchRecord> records = new Dictionary<int, DeathMatchRecord>();
	public Dictionary<string, DeathMatchPlayer> final32PlayerInfos = new Dictionary<string, DeathMatchPlayer>();
	public List<DeathMatchFinal32Record> final32Records = new List<DeathMatchFinal32Record>();
	public List<DataSeasonReward> seasonRewardList = new List<DataSeasonReward>();
	/// <summary>The player's death match teams (pet serials a team) as last saved.</summary>
	public List<List<string>> myTeams = new List<List<string>>();

	/// <summary>Forgets the info (a new login loads it again).</summary>
	public void Clear()
	{
		info = null;
		Phase = DeathMatchPhase.None;
		PhaseStatus = DeathMatchStatus.None;
		CanChallenge = false;
		opponents.Clear();
		records.Clear();
		final32PlayerInfos.Clear();
		final32Records.Clear();
		seasonRewardList.Clear();
		myTeams.Clear();
	}

	/// <summary>
	/// Reads the main page's info: {phase, status, can_challenge, my_rank, my_score, challenge_remain,
	/// death_match_point, opponents, records, final32, final32_records, season_rewards, shop_setting, my_teams}.
	/// </summary>
	public void SetInfo(JSONNode node)
	{
		info = node;
		Phase = node["phase"] == null ? DeathMatchPhase.None : (DeathMatchPhase)node["phase"].AsInt;
		PhaseStatus = (DeathMatchStatus)node["status"].AsInt;
		CanChallenge = node["can_challenge"].AsBool;
		myRank = node["my_rank"].AsInt;
		myScore = node["my_score"].AsInt;
		challengeRemain = node["challenge_remain"].AsInt;
		opponents = node["opponents"].AsArray.Childs.Select(x => new DeathMatchPlayer(x)).ToList();
		records.Clear();
		foreach (JSONNode r in node["records"].AsArray)
		{
			DeathMatchRecord record = new DeathMatchRecord(r);
			records[record.recordID] = record;
		}
		final32PlayerInfos.Clear();
		foreach (JSONNode p in node["final32"].AsArray)
		{
			DeathMatchRankingPlayer player = new DeathMatchRankingPlayer(p);
			final32PlayerInfos[player.uid] = player;
		}
		final32Records = node["final32_records"].AsArray.Childs.Select(x => new DeathMatchFinal32Record(x)).ToList();
		seasonRewardList = node["season_rewards"].AsArray.Childs.Select(x => new DataSeasonReward(x)).ToList();
		if (node["shop_setting"] != null)
		{
			ServerSettingManager.SharedManager.dict_DeathMatchShopSetting.Clear();
			foreach (JSONNode s in node["shop_setting"].AsArray)
				ServerSettingManager.SharedManager.dict_DeathMatchShopSetting[s["gift_id"].Value] = new ShopItemData(s);
		}
		myTeams = node["my_teams"].AsArray.Childs.Select(t => t.AsArray.Childs.Select(s => s.Value).ToList()).ToList();
	}

	/// <summary>Loads the info, then runs whenDone.</summary>
	public void RefreshInfo(Action whenDone)
	{
		Utility.showLoadingIndicator(false, 0);
		APIRequest.APICall(APIPath.DeathMatchInfo, NetworkHandler.HTTP_METHOD_GET, new Hashtable(), json =>
		{
			Utility.hideHalfLoadingIndicator();
			SetInfo(json);
			if (whenDone != null) whenDone();
		}, Utility.hideHalfLoadingIndicator);
	}

	/// <summary>Opens the death match's main page (its info loaded first).</summary>
	public void SwtichMainPage()
	{
		RefreshInfo(() =>
		{
			GameObject go = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/PageControllers/DeathMatch/DeathMatchMainPage")) as GameObject;
			DeathMatchMainPage page = go.GetComponent<DeathMatchMainPage>();
			if (MainGameController.RunningGame.RestorePageAction.PageId == RestorePageId.DeathMatch_Shop) page.UpdateStartIndex(2);
			MainGameController.RunningGame.pageManager.PushNewNavPageLayer(page, null, true);
		});
	}

	/// <summary>Loads a record's battles (once) and hands the record on.</summary>
	public void GetRecordDeatil(DeathMatchRecord record, Action<DeathMatchRecord> onLoaded)
	{
		if (record.battles.Length > 0)
		{
			onLoaded(record);
			return;
		}
		Hashtable param = new Hashtable();
		param.Add("record_id", record.recordID);
		Utility.showLoadingIndicator(false, 0.5f);
		APIRequest.APICall(APIPath.DeathMatchRecordDetail, NetworkHandler.HTTP_METHOD_GET, param, json =>
		{
			Utility.hideHalfLoadingIndicator();
			record.SetBattles(json["battles"]);
			onLoaded(record);
		}, Utility.hideHalfLoadingIndicator);
	}

	/// <summary>Plays a record back in the PvP battle scene, its battles one after the other.</summary>
	public void PlayBattleRecord(DeathMatchRecord record)
	{
		PlayerData me = MainGameController.RunningGame.playerInfo;
		DeathMatchGameInfo game = new DeathMatchGameInfo(record.battles);
		game.playerProfile = new PlayerData(null) { PlayerName = me.PlayerName, Level = me.Level, UserID = me.UserID };
		game.enemyProfile = new PlayerData(null) { PlayerName = record.player.name, Level = record.player.rank, UserID = record.player.uid };
		PlayGame(game);
	}

	/// <summary>Sets the replay's first battle up and switches to the PvP battle scene.</summary>
	public void PlayGame(DeathMatchGameInfo game)
	{
		BattleObject battle = new BattleObject();
		battle.Meta.IsReplay = true;
		BattleManager.PrepareBattle(battle, null);
		game.PrepareNextBattle(ref battle);
		SceneLoading.Show();
		MainGameController.RunningGame.SwitchToLevelAsyncly(GameSceneLevel.Game_PVP);
	}

	/// <summary>A replay's battle has ended: the fight's next battle, else back to the death match's page.</summary>
	public void ContinueReplay()
	{
		DeathMatchGameInfo game = DeathMatchGameInfo.Current;
		if (game != null && game.HasNextBattle)
		{
			PlayGame(game);
			return;
		}
		DeathMatchGameInfo.Current = null;
		MainGameController.RunningGame.RestorePageAction.PageId = RestorePageId.DeathMatch;
		SwtichMainPage();
	}

	/// <summary>Opens the team page to challenge the player.</summary>
	public void SwtichToSetTeam(DeathMatchPlayer opponent)
	{
		GameObject go = MainSceneController.Instance.GetDeathMatchTeamEditor();
		DeathMatchTeamArrangementPage page = go.GetComponent<DeathMatchTeamArrangementPage>();
		page.Setup(opponent);
		MainGameController.RunningGame.pageManager.PushNewNavPageLayer(page, null, true);
	}

	/// <summary>
	/// Challenges the opponent with the teams (pet serials a team): the server fights it out and
	/// answers the record, which becomes the player's newest; onDone gets it.
	/// </summary>
	public void Challenge(DeathMatchPlayer opponent, List<List<string>> teams, Action<DeathMatchRecord> onDone)
	{
		JSONArray list = new JSONArray();
		foreach (List<string> team in teams)
		{
			JSONArray t = new JSONArray();
			foreach (string serial in team) t.Add(serial);
			list.Add(t);
		}
		Hashtable param = new Hashtable();
		param.Add("opponent_id", opponent.uid);
		param.Add("teams", list.ToString());
		Utility.showLoadingIndicator(false, 0.5f);
		APIRequest.APICall(APIPath.DeathMatchChallenge, NetworkHandler.HTTP_METHOD_POST, param, json =>
		{
			Utility.hideHalfLoadingIndicator();
			myTeams = teams;
			DeathMatchRecord record = new DeathMatchRecord(json["record"]);
			records[record.recordID] = record;
			opponent.battleStauts = record.isWin ? BattleResultStatus.Win : BattleResultStatus.Lose;
			myScore = json["my_score"].AsInt;
			myRank = json["my_rank"].AsInt;
			challengeRemain = json["challenge_remain"].AsInt;
			CanChallenge = json["can_challenge"].AsBool;
			if (onDone != null) onDone(record);
		}, Utility.hideHalfLoadingIndicator);
	}

	/// <summary>Shows a player's teams (loading them first when not known).</summary>
	public void ShowPlayerTeamDetail(DeathMatchPlayer player, bool justDetail)
	{
		Action show = () =>
		{
			GameObject popup = CommonMethod.ShowPopUpPage(Resources.Load("Prefabs/Pages UI/DeathMatch/DeathMatchRecordDetailPopup") as GameObject, false);
			popup.GetComponent<DeathMatchRecordDetailPopup>().SetupRecordDetail(player, justDetail);
		};
		if (player.teams.Count > 0)
		{
			show();
			return;
		}
		Hashtable param = new Hashtable();
		param.Add("user_id", player.uid);
		param.Add("stage", (int)Phase);
		APIRequest.APICall(APIPath.DeathMatchRankingPlayerDetail, NetworkHandler.HTTP_METHOD_GET, param, json =>
		{
			int i = 0;
			foreach (JSONNode team in json["team_detail"].AsArray)
			{
				if (i >= DeathMatchPlayer.TeamCount) break;
				player.teams.Add(new PlayerBattleTeam(team));
				player.teamsAbility[i++] = team["team_speed"].AsInt;
			}
			show();
		});
	}
}
