/*
 * Keeps the player's PVP tower run in one lazily created shared instance: the chosen difficulty,
 * the current level, the reset count, the pet pool, the team, the per-pet and per-god action
 * points and the list of opponent waves. Every tower endpoint call hides the loading indicator
 * whether it succeeds or fails. On success, InitTowerAPICall and RefreshTowerInfo pass the
 * response to SetUp, which rebuilds this state, and only then run the caller's callback. The pages
 * read these fields afterwards, so they see the server's latest data only once that callback has
 * run. The button helpers build and push the matching UI pages and battle setup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GameEngine_Battle;
using UnityEngine;
using GameEngine_Pet;

public class PVPTowerManager
{
    /// <summary>
    /// Created on first read of instance and never replaced, so every page shares one copy of the
    /// tower state.
    /// </summary>
    private static PVPTowerManager _instance;
    public PVPTowerDifficulty difficulty;
    public int currentLevel;
    public int resetCount;
    public Dictionary<string, PetSerializedData_v2> playerPetPool = new Dictionary<string, PetSerializedData_v2>();
    public Dictionary<string, int> playerPetsPoint = new Dictionary<string, int>();
    public Dictionary<string, int> playerGodsPoint = new Dictionary<string, int>();
    public PlayerBattleTeam playerTeam = new PlayerBattleTeam();
    public List<PVPBattleInfo> battleList = new List<PVPBattleInfo>();
    /// <summary>
    /// Set to 5 here; nothing in this class reads it.
    /// </summary>
    public int petMaxActionPoint = 5;
    /// <summary>
    /// True only when the last SetUp response held all three of difficulty, my_team and waves; it
    /// decides which page SwithcToModeSelectPage opens.
    /// </summary>
    public bool hasRecord;
    public PVPTowerDifficulty challengableLevel;

    public PVPTowerManager()
    {
    }

    public static PVPTowerManager instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new PVPTowerManager();
            }

            return _instance;
        }
    }

    public void SetUp(SimpleJSON.JSONNode node)
    {
        // hasRecord is worked out before the difficulty check, so a response without difficulty
        // still clears it while leaving every other field as it was.
        this.hasRecord = ((node["difficulty"] != null && node["my_team"] != null) && node["waves"] != null);
        if (node["difficulty"] != null)
        {
            this.difficulty = (PVPTowerDifficulty) node["difficulty"].AsInt;

            // The server sends the last completed level, and currentLevel is the next one:
            // completed_level 2 gives currentLevel 3, which is also the index used in battleList
            // and in getOpponentId.
            this.currentLevel = node["completed_level"].AsInt + 1;
            this.resetCount = node["reset_count"].AsInt;

            // The team object is reused when it exists, so pages holding a reference to it keep
            // seeing the updated team.
            if (playerTeam == null)
            {
                this.playerTeam = new PlayerBattleTeam(
                    node["previous_pet_list"], 
                    node["previous_god_list"], 
                    null, 
                    null);
            }
            else
            {
                this.playerTeam.UpdateTeam(
                    node["previous_pet_list"],
                    node["previous_god_list"],
                    null,
                    null);
            }

            PlayerData i_playerInfo = MainGameController.RunningGame.playerInfo;

            // After the team update, pets from previous_pet_list that the player still owns are
            // also added to the team's PetList; ids the player no longer owns are skipped.
            if (node["previous_pet_list"] != null)
            {
                foreach (SimpleJSON.JSONNode petIdNode in node["previous_pet_list"].AsArray)
                {
                    string serialId = petIdNode.Value;
                    if (i_playerInfo.PetList.ContainsKey(serialId))
                    {
                        this.playerTeam.PetList.Add(i_playerInfo.PetList[serialId]);
                    }
                }
            }
            
            if (node["eligible_difficulty"] != null)
            {
                this.challengableLevel = (PVPTowerDifficulty) node["eligible_difficulty"].AsInt;
            }

            // Only one god is restored, from previous_pet_god, and only when it is non-empty and
            // still in the player's GodPetList.
            string godId = node["previous_pet_god"].Value;
            if (!string.IsNullOrEmpty(godId) 
                && i_playerInfo.GodPetList.ContainsKey(godId))
            {
                this.playerTeam.GodList.Add(i_playerInfo.GodPetList[godId]);
            }

            // Pet points are upserted and the dictionary is never cleared here, so pets missing
            // from this response keep their old point values.
            foreach (SimpleJSON.JSONNode item in node["my_team"]["pets"].AsArray.Childs)
            {
                string petSerializeId = item["pet_serial_id"].Value;
                int actionPoint = item["battle_energy"].AsInt;

                if (this.playerPetsPoint.ContainsKey(petSerializeId))
                {
                    playerPetsPoint[petSerializeId] = actionPoint;
                }
                else
                {
                    playerPetsPoint.Add(petSerializeId, actionPoint);
                }
            }

            // God points follow the same upsert rule as pet points.
            foreach (SimpleJSON.JSONNode item in node["my_team"]["pet_gods"].AsArray.Childs)
            {
                string godId1 = item["pet_god_id"].Value;
                int actionPoint = item["battle_energy"].AsInt;

                if (this.playerGodsPoint.ContainsKey(godId1))
                {
                    playerGodsPoint[godId1] = actionPoint;
                }
                else
                {
                    playerGodsPoint.Add(godId1, actionPoint);
                }
            }

            SimpleJSON.JSONNode[] i_waves = node["waves"].AsArray.Childs.ToArray();
            // The wave list is replaced, not merged; each PVPBattleInfo gets its position j, which
            // later code matches against currentLevel.
            this.battleList = new List<PVPBattleInfo>();

            for (int j = 0; j < i_waves.Length; j++)
            {
                PVPBattleInfo t_battleInfo = new PVPBattleInfo(
                    j, 
                    i_waves[j]
                );
                this.battleList.Add(t_battleInfo);
            }

            // The pool is rebuilt from my_team pets through the PetList indexer and ToDictionary,
            // so an id the player doesn't own, or a repeated id, throws here instead of being
            // skipped.
            this.playerPetPool = node["my_team"]["pets"].AsArray.Childs.Select(x =>
                    MainGameController.RunningGame.playerInfo.PetList[x["pet_serial_id"].Value])
                    .ToDictionary(x => x.SerialPetData.SerialId);
        }
    }

    /// <summary>
    /// Unlike SetUp, this rebuild drops ids not in the player's PetList, and a repeated id simply
    /// overwrites its entry.
    /// </summary>
    public void UpdatePlayerPetPool(List<string> petSerializeIdList)
    {
        this.playerPetPool.Clear();
        for (int i = 0; i < petSerializeIdList.Count; i++)
        {
            string t_serialId = petSerializeIdList[i];
            PetSerializedData_v2 t_petData = MainGameController.RunningGame.playerInfo.PetList.ContainsKey(t_serialId)
                ? MainGameController.RunningGame.playerInfo.PetList[t_serialId]
                : null;
            if (t_petData != null)
            {
                this.playerPetPool[t_serialId] = t_petData;
            }
        }
    }

    public bool CanBattle()
    {
        // 沒有任何怪物不能戰鬥
        if (playerTeam.PetList.Count == 0)
        {
            return false;
        }

        for (int i = 0; i < playerTeam.PetList.Count; i++)
        {
        }

        return true;
    }

    /// <summary>
    /// Returns 0 when the current wave's fullHP is 0 or less, and otherwise its currentHP;
    /// currentLevel must be a valid battleList index.
    /// </summary>
    public int GetEnemyCurrentHP()
    {
        PVPBattleInfo t_ThisBattle = battleList[currentLevel];
        return t_ThisBattle.fullHP <= 0 ? 0 : battleList[currentLevel].currentHP;
    }

    #region Role Action Point

    /// <summary>
    /// Replaces every pet's points with the server's map of serial id to points; pets absent from
    /// the map then read as 0.
    /// </summary>
    public void UpdatePlayerPetsPoint(SimpleJSON.JSONNode node)
    {
        this.playerPetsPoint.Clear();
        foreach (KeyValuePair<string, SimpleJSON.JSONNode> petPoint in node.JSONDict)
        {
            playerPetsPoint[petPoint.Key] = petPoint.Value.AsInt;
        }
    }

    /// <summary>
    /// Negative or zero values are stored as 0: a point of -3 is saved as 0.
    /// </summary>
    public void UpdatePlayerPetPoint(string petSerializeId, int point = 0)
    {
        if (point <= 0)
        {
            point = 0;
        }

        this.playerPetsPoint[petSerializeId] = point;
    }

    /// <summary>
    /// An unknown pet reads as 0 points, so it can't join while the action cost is above 0.
    /// </summary>
    public int GetTargetPetActionPoint(string petSerializeId)
    {
        if (playerPetsPoint.ContainsKey(petSerializeId))
        {
            return playerPetsPoint[petSerializeId];
        }

        return 0;
    }

    /// <summary>
    /// A pet can join only when its points are at least pvpTowerPetActionCost; with a cost of 2, a
    /// pet holding 2 points can join and one holding 1 can't.
    /// </summary>
    public bool PetCanJoinTeam(string petSerializeId)
    {
        return GetTargetPetActionPoint(petSerializeId) >= ServerSettingManager.SharedManager.pvpTowerPetActionCost;
    }

    #endregion

    #region Gods Action Point

    /// <summary>
    /// Same full-replace rule as UpdatePlayerPetsPoint, applied to gods.
    /// </summary>
    public void UpdatePlayerGodsPoint(SimpleJSON.JSONNode node)
    {
        this.playerGodsPoint.Clear();
        foreach (KeyValuePair<string, SimpleJSON.JSONNode> godPoint in node.JSONDict)
        {
            playerGodsPoint[godPoint.Key] = godPoint.Value.AsInt;
        }
    }

    public void UpdatePlayerGodPoint(string godId, int point = 0)
    {
        if (point <= 0)
        {
            point = 0;
        }

        this.playerGodsPoint[godId] = point;
    }

    public int GetTargetGodActionPoint(string godId)
    {
        if (playerGodsPoint.ContainsKey(godId))
        {
            return playerGodsPoint[godId];
        }

        return 0;
    }

    /// <summary>
    /// Gods are checked against the same pvpTowerPetActionCost as pets.
    /// </summary>
    public bool GodCanJoinTeam(string godId)
    {
        return GetTargetGodActionPoint(godId) >= ServerSettingManager.SharedManager.pvpTowerPetActionCost;
    }

    #endregion

    #region Button Actions

    /// <summary>
    /// The backpack page is pushed first and only then given its UI mode and the pool's pets as a
    /// list.
    /// </summary>
    public void SwtichToSelectPetPoolPage()
    {
        GameObject t_silo = MainSceneController.Instance.GetSummonList(false);
        CharacterBackpackPage m_page = t_silo.GetComponent<CharacterBackpackPage>();
        MainGameController.RunningGame.pageManager.PushNewNavPageLayer(m_page, null, true);
        m_page.StartupUIMode = NavBar.shardedNavBar.UIMode;
        m_page.SetupPVPTowerPetPoolMode(this.playerPetPool.Values.ToList());
    }

    /// <summary>
    /// Builds a PVP tower battle against the wave's player, then sets the battle mode and pushes
    /// the team arrangement page; the stage name shows currentLevel + 1, so level index 0 is shown
    /// as stage 1.
    /// </summary>
    public void SwitchToBattleReadyPage(PVPBattleInfo info)
    {
        var newBattles = new BattleObject();
        newBattles.BattleName = Localization.Format("PVPTowerStageName", currentLevel + 1);
        newBattles.OpponentUserId = info.playerData.UserID;
        newBattles.BattleNumber = "9998";
        newBattles.IsPVPBattle = true;
        newBattles.IsPVPTower = true;
        newBattles.Meta.OpponentData = info.playerData;

        BattleManager.PrepareBattle(newBattles);
        MainGameController.RunningGame.playerInfo.currentBattleMode = PlayerData.PlayerBattleMode.PVP_TOWER;
        TeamArrangementPage.PushPage(TeamArrangementPage.TeamPageMode.PVP_Tower, true);
    }

    /// <summary>
    /// Players below pvpTowerNormalUnlockLevel get a red alert and no request is sent.
    /// </summary>
    public void SwithcToModeSelectPage()
    {
        if ( MainGameController.RunningGame.playerInfo.Level < ServerSettingManager.SharedManager.pvpTowerNormalUnlockLevel )
        {
            string _tmp = Localization.Format("tipsStringFormat_rank", ServerSettingManager.SharedManager.pvpTowerNormalUnlockLevel.ToString());
            PopupAlert.ShowAlertMessage(_tmp, 2f, "ff0000");
            return;
        }
        
        // The page is chosen only after the refresh succeeds: an existing run opens the tower map,
        // otherwise difficulty selection; on a failed request no page opens.
        RefreshTowerInfo(()=> {
            if (hasRecord)
            {
                GameObject go = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/PageControllers/PVPTowerUI/PVPTowerPage")) as GameObject;
                PVPTowerPage m_page = go.GetComponent<PVPTowerPage>();
                m_page.testShow(instance.battleList.Count);

                MainGameController.RunningGame.pageManager.PushNewNavPageLayer(m_page, null, true);
            }
            else
            {
                GameObject go = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/PageControllers/PVPTowerUI/PVPTowerDifficluty")) as GameObject;
                PVPTowerDifficultySelection m_page = go.GetComponent<PVPTowerDifficultySelection>();
                MainGameController.RunningGame.pageManager.PushNewNavPageLayer(m_page, null, true);
            }
        });
    }
    #endregion

    #region Setup API

    /// <summary>
    /// Starts a run with the current difficulty and the serial ids of every pooled pet sent as a
    /// JSON array; on success the response is applied through SetUp before whenDone runs.
    /// </summary>
    public void InitTowerAPICall(Action whenDone)
    {
        Hashtable parameter = new Hashtable();

        SimpleJSON.JSONNode node = SimpleJSON.JSON.Parse("[]");

        foreach (var item in instance.playerPetPool)
        {
            node.Add(item.Value.SerialId);
        }

        parameter.Add("difficulty", (int)instance.difficulty);
        parameter.Add("pet_serial_id_list", node);

        Utility.showLoadingIndicator(false, 0);

        APIRequest t_api = new APIRequest(
            APIPath.PVPTower_InitTower,
            NetworkHandler.HTTP_METHOD_POST,
            parameter);

        APIRequester.Instance.SendAPIRequestWithResponse(
           t_api,
           delegate (SimpleJSON.JSONNode responseJSONNode)
           {
               Utility.hideHalfLoadingIndicator();
               this.SetUp(responseJSONNode);

               if (whenDone != null)
                   whenDone();
           },
        delegate (WWW www, APIError error)
        {
            Utility.hideHalfLoadingIndicator();
        }, null);
    }

    /// <summary>
    /// Fetches the tower state with an empty GET and applies it through SetUp; whenDone runs only
    /// on success.
    /// </summary>
    public void RefreshTowerInfo(Action whenDone)
    {
        APIRequest t_api = new APIRequest(
            APIPath.PVPTower_GetDetail,
            NetworkHandler.HTTP_METHOD_GET,
            new Hashtable());

        Utility.showLoadingIndicator(false, 0);

        APIRequester.Instance.SendAPIRequestWithResponse(
           t_api,
           delegate (SimpleJSON.JSONNode responseJSONNode)
           {
               Utility.hideHalfLoadingIndicator();
               this.SetUp(responseJSONNode);

               if (whenDone != null)
                   whenDone();
           },
        delegate (WWW www, APIError error)
        {
            Utility.hideHalfLoadingIndicator();
        }, null);
    }

    /// <summary>
    /// Sends the gem cost chosen by the caller; on success the difficulty selection page opens with
    /// its back button sent to the main page, and the response is not read into this object.
    /// </summary>
    public void ResetTowerBattle(int cost)
    {
        Hashtable parameter = new Hashtable();

        parameter.Add("gem_cost", cost);

        APIRequest t_api = new APIRequest(
            APIPath.PVPTower_ResetBattle,
            NetworkHandler.HTTP_METHOD_POST,
            parameter);

        Utility.showLoadingIndicator(false, 0);

        APIRequester.Instance.SendAPIRequestWithResponse(
           t_api,
           delegate (SimpleJSON.JSONNode responseJSONNode)
           {
               Utility.hideHalfLoadingIndicator();

               GameObject go = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/PageControllers/PVPTowerUI/PVPTowerDifficluty")) as GameObject;
               PVPTowerDifficultySelection m_page = go.GetComponent<PVPTowerDifficultySelection>();
               MainGameController.RunningGame.pageManager.PushNewNavPageLayer(m_page, null, true);
               m_page.backButtonHandler = delegate () { MainSceneController.Instance.OnClick_PageMain(); };
           },
        delegate (WWW www, APIError error)
        {
            Utility.hideHalfLoadingIndicator();
        }, null);
    }

    /// <summary>
    /// The server can answer in three ways: a reward goes to onComplete, an error to onError, and a
    /// third response carrying draw_count and drew_item_list goes to onModified as a count plus the
    /// reward list.
    /// </summary>
    public void DrawCardReward(int cost, int count, Action<RewardData> onComplete, Action onError, Action<int, List<RewardData>> onModified)
    {
        Hashtable parameter = new Hashtable();

        parameter.Add("cost", cost);
        parameter.Add("draw_count", count);

        APIRequest t_api = new APIRequest(
            APIPath.PVPTower_CardDraw,
            NetworkHandler.HTTP_METHOD_POST,
            parameter);

        Utility.showLoadingIndicator(false, 0);

        APIRequester.Instance.SendAPIRequestWithResponse(t_api,
            delegate (SimpleJSON.JSONNode responseJSONNode)
            {
                Utility.hideHalfLoadingIndicator();
                
                RewardData t_reward = new RewardData(responseJSONNode["reward"]);
                if (onComplete != null)
                {
                    onComplete(t_reward);
                }
            },
            delegate (WWW www, APIError error)
            {
                Utility.hideHalfLoadingIndicator();
                if(onError != null)
                {
                    onError();
                }
            },
            delegate (SimpleJSON.JSONNode modifiedDataNode)
            {
                Utility.hideHalfLoadingIndicator();

                if (onModified != null)
                {
                    int t_drawCount = modifiedDataNode["draw_count"].AsInt;

                    List<RewardData> rt_rewards = new List<RewardData>();
                    foreach (SimpleJSON.JSONNode t_Item in modifiedDataNode["drew_item_list"].AsArray)
                    {
                        rt_rewards.Add(new RewardData(t_Item));
                    }

                    onModified(t_drawCount, rt_rewards);
                }
            }
        );
    }

    /// <summary>
    /// Finds the wave by its stored index rather than its list position, then reads userId from it.
    /// </summary>
    public string getOpponentId()
    {
        return battleList.FirstOrDefault(x => x.index == currentLevel).userId;
    }
    #endregion

    public void ShowGamePlay()
    {
        Utility.ShowScrollAlertMessageBox(
            Localization.Get("PVPTower"),
            Localization.Get("PVPTower_Instruction"),
            string.Empty, null);
    }
}
