/*
 * Ends a battle and reports it to the server. battleEnd works out the outcome for the current
 * mode, builds a JSON report, adds mode-specific fields and picks the endpoint through
 * setBattleEndApi, then posts the report and passes the response to a callback. afterBattleWin and
 * afterGameLost play a Spine win or lose animation. When its entry animation ends,
 * showResultPageAfterDelay either leaves to another scene (null response) or fills the result page
 * through showResultPage. Confirming that page runs checkCoopBattle, which either prepares a
 * follow-up coop battle or returns to the main scene. Most of this shares _currentBattle, the mode
 * objects, gameLog, _newCompletionMissions and MainGameController.RunningGame.RestorePageAction,
 * while the last methods refill the board and rebuild the _tiles grid from the Block children of
 * groupBlocks.
 */
using System.Collections.Generic;

using UnityEngine;
using System.Collections;

using SimpleJSON;

public partial class CoreGameSystem : MonoBehaviour {

    //原本關卡獲勝後的呼叫
    protected virtual void battleEnd(System.Action<JSONNode> callback, string cause = "") {
        // Time scale goes back to 1 so any slow-motion or pause from the battle does not carry
        // into the end flow, whose later WaitForSeconds delays run on scaled time.
        Time.timeScale = 1f;
        // Tutorial battles never call the battle-end API: they store the story stage locally, log
        // the step to the guide endpoint, and call back with null instead of a server response.
        if(isGuide) {
            // the prologue's last battle (993) ends in the register scene, which logs its end itself
            if(_currentBattle.BattleId == "993") { StartCoroutine(modeTutorialGuide.GoToRegisterScene(cause)); return; }
            // Only the three beginning-story battles set FinishedBattleCount to 1, 2 or 3; for any
            // other guide battle the current count is saved unchanged.
            if(_currentBattle.BattleId == ETutorial.TUTORIAL_BEGINNING_STORY_1) {
                UserGuideManager.CurrentGuideManager.FinishedBattleCount = 1;
            } else if(_currentBattle.BattleId == ETutorial.TUTORIAL_BEGINNING_STORY_2) {
                UserGuideManager.CurrentGuideManager.FinishedBattleCount = 2;
            } else if(_currentBattle.BattleId == ETutorial.TUTORIAL_BEGINNING_STORY_3) {
                UserGuideManager.CurrentGuideManager.FinishedBattleCount = 3;
            }
            // The count is stored as a string under kTutorialStoryStage and then written out by
            // UpdateCurrentUserData.
            Config.CurrentUserData[ConfigKey.kTutorialStoryStage] = UserGuideManager.CurrentGuideManager.FinishedBattleCount.ToString();
            Config.UpdateCurrentUserData();
            
            // The step is sent as "<BattleId>-end". Both response handlers are null, so the reply
            // is not used and the flow goes on without waiting.
            Hashtable postDataTutorialGuide = new Hashtable();
            postDataTutorialGuide["action"] = "tutorial-step";
            postDataTutorialGuide["data"]   = string.Format("{0}-end", _currentBattle.BattleId);
            APIRequest.APICall(
                    APIPath.GuideLog,
                    NetworkHandler.HTTP_METHOD_POST,
                    postDataTutorialGuide,
                    null,
                    null
             );
            
            // After the third story battle, callback waits until the voiced guide dialog is
            // tapped. For the other guide battles it runs at once.
            if(_currentBattle.BattleId == ETutorial.TUTORIAL_BEGINNING_STORY_3) {
                
                modeTutorialGuide.PlayVoice("guide_msg_3.02");
                GuideDialog.ShowGuideText(Localization.Get("guide_msg_3.02"), GuideDialogPosition.Bottom, () => {
                    SoundManger.SharedInstance.StopVoice();
                    GuideDialog.DismissGuideText();
                    
                    // 注意：這裡是退回到教學關到主線的時候才會用到的分支(即：從第三場教學關結束後，會用到這裡)
                    callback(null);
                });
            } else {
                callback(null);
            }
            
        } else {
            // With IsGenPVPResult set, the outcome and HP, round and damage totals go out through
            // PVPResult. No API call or callback happens on this path.
            if(IsGenPVPResult) {
                var isDMwin = isDeathMatchWin();
                PVPResult.OnNext(
                        new GameEngine_Battle.PVPMatchResult(
                            isDMwin,
                            Mode.GetPlayerHP(false),
                            Mode.GetPlayerHPMax(true),
                            Mode.GetEnemyHP(),
                            Mode.GetEnemyHPMax(true),
                            (int)Mode.roundTotal,
                            playerDamageDeal.Value,
                            enemyDamageDeal.Value
                        )
                );
            }
            else {
                // Death-match battles do nothing here, replays call back with null, and dry plays
                // end through DryPlayFinish. Only the remaining battles build and post a report.
                if(_currentBattle != null && _currentBattle.IsDeathMatch) {
                } else if(_currentBattle != null && _currentBattle.Meta.IsReplay) {
                    callback(null);
                } else if(_currentBattle != null && _currentBattle.Meta.DryPlay) {
                    _currentBattle.Meta.DryPlayFinish();
                }
                else {
                    // battleendapi
                    // reward API


                    bool isWin = false;

                    if (_combo != null) {
                        _combo.Hide(true, 0);
                    }

                    SendBattleSocket();

                    // Outcome order: a quit from pause is always a loss. PVP tower and PVP need
                    // player HP above zero, strictly above enemy HP, and not over the round limit.
                    // Every other mode needs all enemies dead and all waves cleared. For example,
                    // player 120 HP vs enemy 120 HP is a loss.
                    if (pauseQuit) {
                        //關閉程式清除資料了
                        isWin = false;
                    } else if (IsPVPTower) {
                        isWin = modePVPTower.GetPlayerHP(false) > 0 && modePVPTower.GetPlayerHP(false) > modePVPTower.GetEnemyHP() && !currentMode.IsOverRoundLimit();
                    } else if (IsPVP) { // (aka: if(IsPVPReplay))
                        isWin = modePVP.GetPlayerHP(false) > 0 && modePVP.GetPlayerHP(false) > modePVP.GetEnemyHP() && !currentMode.IsOverRoundLimit();
                    } else if(isAllEnemyDead(true) && Mode.IsAllWaveClear()) {
                        isWin = true;
                    }

                    if (isWin) {
                        string animationName = _lastAnimationName;
                        // A win counts as a final-skill KO when the last animation was
                        // SkillCastEnd or a skill was still playing.
                        bool isFinalSkillKO = animationName == "SkillCastEnd" || playingSkill;

                        // about missions
                        if (Mode is BattleMode_Normal) {
                            // round is roundTotal minus one. With roundTotal 6, round is 5 and
                            // missions 16, 17 and 18 are all met. With roundTotal 8, round is 7
                            // and only mission18 is met.
                            var round = (int)Mode.roundTotal - 1;
                            var missionObject = modeNormal.missionMarker;

                            missionObject.mission3  = isFinalSkillKO;
                            // mission4 is met only when neither a pet skill nor a god skill was
                            // used during the battle.
                            missionObject.mission4  = !missionObject.hasUsePetSkill && !missionObject.hasUseGodSkill;
                            missionObject.mission15 = true                    ;
                            missionObject.mission16 = round <= 5              ;
                            missionObject.mission17 = round <= 6              ;
                            missionObject.mission18 = round <= 7              ;
                        }
                        // about missions end
                    }

                    // This node becomes the request body. setBattleEndApi adds more fields to it
                    // later, so it is serialized only after that call.
                    JSONNode      node = JSON.Parse("{}");

                    node["battle_log_id"] = _currentBattle.Meta.BattleLogId;

                    node.Add("win", new JSONData(isWin));

                    // Helper fields are sent only for normal battles that had a selected teammate,
                    // taking the teammate's user id and their leader pet's serial.
                    if(IsNormalBattle && me.selectedTeamateData != null) {
                        var     tpData= me.selectedTeamateData;
                        node.Add("helper",       tpData.UserID      );
                        node.Add("helper_serial",tpData.LeaderPetData.SerialId);
                    }

                    // battleLog is nested into gameLog under "log", and gameLog goes out as
                    // action_log. The PVP tower and PVP branches of setBattleEndApi set action_log
                    // again to the same gameLog.
                    gameLog["log"] = battleLog;
                    node["action_log"] = gameLog;

                    // 設為已結束遊戲
                    PlayerPrefs.DeleteKey("StartedBattle");

                    // reason_lose
                    if (!isWin) {
                        // reason_lose is sent only on a loss and carries cause, which is an empty
                        // string when the caller gave none.
                        node.Add("reason_lose", new JSONData(cause));
                    }

                    if (IsCoopBattle) {
                        // Coop reports carry the socket room's lobby id so the server can match
                        // the report to the room.
                        node.Add("room_id", GlobalSocket.Room.lobbyId.ToString());
                    }

                    // # mission
                    if (isWin && Mode is BattleMode_Normal) {
                        // 2.need check the mission is already completed for not completing mission;
                        var missionList = JSON.Parse("{}");

                        var missionMarkerObject = modeNormal.missionMarker; // 這份是Client端BattleMode中的missionMarker，包括寶物帶來的任務完成資訊

                        // Each mission of the battle is reported under its SerialId, with
                        // completion checked by MissionId against the client-side marker.
                        foreach (var m in _currentBattle.Meta.Missions ) {
                            var isComplete = missionMarkerObject.IsComplete(m.MissionId);
                            missionList[m.SerialId] = new JSONData(isComplete);
                        }

                        node.Add("mission", missionList);
                    }

                    if(IsNormalBattle) {
                        // Round count and total damage are reported only for gold or item stages
                        // of normal battles.
                        if(modeNormal.IsStageGold() || modeNormal.IsStageItem()) {
                            var nRound = (int)modeNormal.roundTotal;
                            if(!isWin) {
                                // On a loss the round count drops by one, so losing with
                                // roundTotal 4 reports round "3".
                                nRound--; // fix round for failure
                            }
                            node.Add("round", nRound.ToString());
                            node.Add("total_damage", modeNormal.damageInBattle.ToString());
                        }
                    }

                    // setBattleEndApi may add fields to node, so it must run before node is
                    // serialized below.
                    var targetURL = setBattleEndApi(node);

                    Utility.Log ("Before encryption: " + node.ToString ());
                    // The serialized node goes through ThreadSave.SetValue, and the resulting
                    // string is the only form field, "e".
                    string encodedString = ThreadSave.SetValue (node.ToString ());

                    Hashtable postData = new Hashtable ();
                    postData ["e"] = encodedString;

                    // The success and failure handlers below both hide this indicator, so it is
                    // cleared whichever way the request ends.
                    Utility.showLoadingIndicator(false, 0.5f);

                    // Combo and damage records are pushed for normal battles and coop single play,
                    // before and apart from the battle-end request.
                    if(IsNormalBattle || _currentBattle.coopSinglePlay) {
                        UpdateHighestComboAndDamage();
                    }
                    // call API
                    APIRequest.APICall (
                            targetURL,
                            NetworkHandler.HTTP_METHOD_POST,
                            postData,
                            (JSONNode responseObject) => {
                                Utility.hideHalfLoadingIndicator ();

                                // compare normal mission data gap
                                List<string> beforeList = new List<string>();
                                // missionBefore is read as an array of mission serial id strings.
                                // When it is null, the list stays empty.
                                if (missionBefore != null) {
                                    foreach (JSONNode val in missionBefore.AsArray) {
                                        beforeList.Add(val.Value);
                                    }
                                }

                                // On a normal-mode win, any mission met in this battle whose serial
                                // id is not in missionBefore is flagged as newly completed. If
                                // missionBefore is null, every met mission counts as new.
                                foreach (var m in _currentBattle.Meta.Missions) {
                                    if (isWin && Mode is BattleMode_Normal && modeNormal.missionMarker.IsComplete(m.MissionId) && !beforeList.Contains(m.SerialId)) {
                                        // add this mission to new completion missions
                                        _newCompletionMissions[m.MissionId] = 1;
                                    }
                                }


                                // update petJSON
                                if (responseObject["pet_serial_list"] != null) {
                                    // For each returned pet, base info is refreshed only when the
                                    // pet belongs to the current player, and the player's own copy
                                    // is refreshed only when its SerialId is in PetList.
                                    foreach (JSONNode petNode in responseObject["pet_serial_list"].AsArray) {
                                        GameEngine_Pet.PetSerializedData_v2 petData = new GameEngine_Pet.PetSerializedData_v2(petNode);
                                        var playerData = me;
                                        if (playerData.UserID == petData.UserID) {
                                            ServerSettingManager.SharedManager.dict_AllPetBaseInfo[petData.pet_id].setupData(petNode);
                                        }
                                        if (playerData.PetList.ContainsKey(petData.SerialId)) {
                                            playerData.PetList[petData.SerialId].setupData(petNode);
                                        }
                                    }
                                }
                                // callback runs after the new missions and pet data have been
                                // recorded, so code that reads them during the callback sees the
                                // updated state.
                                if (callback != null) {
                                    callback.Invoke(responseObject);
                                }

                                //BattleLogID 刪除
                                PlayerPrefs.DeleteKey("BattleLogId");
                                PlayerPrefs.Save();
                            },
                            () => {
                                // On failure only the indicator is hidden. The callback is not
                                // invoked.
                                Utility.hideHalfLoadingIndicator();
                            },
                            30f,
                            daypass: true
                    );


                    // This runs right after the request is sent, without waiting for the response,
                    // so the stage is marked completed locally even before the server answers.
                    if (isWin) {
                        if (_currentBattle != null) {
                            // 刷新完成狀態
                            if (IsNormalBattle && MainGameController.RunningGame.dict_Chapters.ContainsKey(_currentBattle.ChapterId)) {
                                var cP = MainGameController.RunningGame.dict_Chapters[_currentBattle.ChapterId];
                                // The loop stops at the first stage with a matching StageId.
                                // Completed is set only when that stage's PostBattleId is this
                                // battle.
                                foreach (var s in cP.StageList) {
                                    if (s.StageId == _currentBattle.StageId) {
                                        if (s.PostBattleId == _currentBattle.BattleId) {
                                            s.Completed = true;
                                        }
                                        break;
                                    }
                                }
                            }

                            // 最後一場coop 戰鬥是在 選   繼續戰鬥 或 回到主選單 的部分做記錄設定。
                            if (IsCoopBattle && !isOwner) return;

                            // PVP wins, like coop wins by a non-owner, return here and do not save
                            // the last-battle preferences below.
                            if (IsPVP) { return; }

                            // 最後遊戲設定
                            if (_currentBattle.SType == GameEngine_Battle.BattleType.Story) {
                                // Only story battles save the last chapter, stage, battle and map
                                // point to PlayerPrefs.
                                PlayerPrefs.SetString("last_battle_chapter", _currentBattle.ChapterId);
                                PlayerPrefs.SetString("last_battle_stage", _currentBattle.StageId);
                                PlayerPrefs.SetString("last_battle_id", _currentBattle.BattleId);
                                PlayerPrefs.SetInt("last_battle_map", _currentBattle.mapPoint);
                                PlayerPrefs.Save();
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Picks the battle-end URL and adds mode-specific fields to postNode, checking in order PVP
    /// tower, PVP battle, coop, then the default battle endpoint. The PVP battle and default URLs
    /// have %BATTLE_ID% replaced with the battle id, and the coop URL has %BATTLE_COOP_ID% replaced
    /// with the coop id.
    /// </summary>
    protected virtual string setBattleEndApi(JSONNode postNode) {
        string targetURL;
        if (IsPVPTower) {
            targetURL = APIPath.PVPTower_BattleEnd;
            // The tower report carries the enemy's remaining HP and the enemy's max HP as
            // client_full_hp.
            postNode.Add("enemy_hp", modePVPTower.GetEnemyHP().ToString());
            postNode.Add("client_full_hp", modePVPTower.GetEnemyHPMax(true).ToString());
            postNode["action_log"] = gameLog;
        } else if (IsPVPBattle) {
            targetURL = APIPath.PVP_BattleEnd.Replace("%BATTLE_ID%", _currentBattle.BattleId);
            // A forfeited PVP battle sends an empty pvp_data instead of the action sheet.
            postNode.Add("pvp_data", _forfeitPvP ? string.Empty : _actionSheet.ToString());
            postNode["action_log"] = gameLog;
        } else if (_isCoopMode) {
            postNode["t"] = new JSONData(Utility.CurrentUnixTime(false, true));
            postNode["battle_coop_id"] = _currentBattle.Meta.BattleCoopId;
            postNode["single_play"] = switchToSingle.ToString();

            // player_count counts the distinct non-bot ids in coopQueue, and at least 1 is
            // reported. For example, [A, BOT1, A, B] gives "2". When the player was kicked or
            // switched to single play, the queue is skipped and "1" is sent.
            var queue = new List<string>();
            if(!isKickedMe && !switchToSingle) {
                foreach (var userId in coopQueue) {
                    if (!userId.StartsWith("BOT")) {
                        queue.AddUnqiue(userId);
                    }
                }
            }
            postNode["player_count"] = Mathf.Max(1, queue.Count).ToString();

            postNode.Add("is_guild_battle", "0"); // 改為特殊coop type flag欄位
            targetURL = APIPath.CoopBattleEnd.Replace("%BATTLE_COOP_ID%", _currentBattle.Meta.BattleCoopId);
        } else {
            targetURL = APIPath.BattleEnd.Replace("%BATTLE_ID%", _currentBattle.BattleId);
        }
        return targetURL;
    }

    /// <summary>
    /// Quick PVP mode shows no win screen. Otherwise the win prefab is placed centered under
    /// _panel, plays Entry once and then loops Idle. The result page is started from the End event,
    /// and only if a SkeletonAnimation is found.
    /// </summary>
    protected virtual  void afterBattleWin(JSONNode responseObject) {
        if(m_IsQuickPVPMode) {
        } else {
            SoundManger.PlayBackgroundMusic(SoundManger.SoundEffectType.battle_success);
            
            GameObject winObj = Instantiate(prefabWin);
            winObj.transform.parent = _panel.transform;
            winObj.transform.localScale = Vector3.one;
            winObj.transform.localPosition = Vector2.zero;
            
            SkeletonAnimation _skeletonAnimation = winObj.GetComponentInChildren<SkeletonAnimation>();
            if (_skeletonAnimation) {
                _skeletonAnimation.state.SetAnimation(0, "Entry", false);
                _skeletonAnimation.state.AddAnimation(0, "Idle", true, 0);
                _skeletonAnimation.state.End += (state1, trackIndex1) => {
                    // End fires for each animation entry that ends. The name check means only the
                    // end of Entry starts the result page, not the looping Idle.
                    if (state1.GetCurrent(trackIndex1).Animation.Name == "Entry") {
                        StartCoroutine(showResultPageAfterDelay(responseObject, winObj, true));
                    }
                };
            }
        }
    }

    /// <summary>
    /// Works like afterBattleWin with the lose prefab. PVP and coop battles use the battle_fail_01
    /// music, and all other battles use battle_fail_02.
    /// </summary>
    private void afterGameLost(JSONNode responseObject = null) {
        if(m_IsQuickPVPMode) {
        } else {
            // 戰鬥失敗
            if (_currentBattle.IsPVPBattle || _currentBattle.IsCoopBattle) {
                SoundManger.PlayBackgroundMusic(SoundManger.SoundEffectType.battle_fail_01);
            } else {
                SoundManger.PlayBackgroundMusic(SoundManger.SoundEffectType.battle_fail_02);
            }

            GameObject loseObj = Instantiate(prefabLose);
            loseObj.transform.parent = _panel.transform;
            loseObj.transform.localScale = Vector3.one;
            loseObj.transform.localPosition = Vector2.zero;

            // spine animation
            SkeletonAnimation _skeletonAnimation = loseObj.GetComponentInChildren<SkeletonAnimation>();
            if (_skeletonAnimation) {
                _skeletonAnimation.state.SetAnimation(0, ECoreGameComp.ANI_NAME_KEY_ENTRY, false);
                _skeletonAnimation.state.AddAnimation(0, ECoreGameComp.ANI_NAME_KEY_IDLE, true, 0);
                _skeletonAnimation.state.End += (state1, trackIndex1) => {
                    if (state1.GetCurrent(trackIndex1).Animation.Name == ECoreGameComp.ANI_NAME_KEY_ENTRY) {
                        StartCoroutine(showResultPageAfterDelay(responseObject, loseObj, false));
                    }
                };
            }
        }
    }

    /// <summary>
    /// With a null response, RestorePageAction is set up for PVP tower or PVP, and after a
    /// two-second loading wait the game goes to the guide scene or back to the main scene. With a
    /// response, it waits one second and opens the result page.
    /// </summary>
    private IEnumerator showResultPageAfterDelay(JSONNode responseObject, GameObject obj, bool isWin) {
        Time.timeScale = 1;
        if (IsCoopBattle) {
            ChatSocket.Instance[ChatSocket.ChatType.Battle].Clear();
        }
        if(responseObject == null) {
            // 先準備好RestorePageAction，中間一些中斷會需要(主要的中斷為連練配sceneLoading的時候)
            if(IsPVPTower) {
                // RestorePageAction is set before the scene change so the right page can be
                // restored if that change is interrupted. Info gets an empty table if it was null.
                MainGameController.RunningGame.RestorePageAction.PageId = RestorePageId.PVP_Tower;
                if(MainGameController.RunningGame.RestorePageAction.Info == null) {
                    MainGameController.RunningGame.RestorePageAction.Info = new Hashtable();
                }
            } else if(IsPVP) {
                MainGameController.RunningGame.RestorePageAction.PageId = RestorePageId.PVP;
                if(MainGameController.RunningGame.RestorePageAction.Info == null) {
                    MainGameController.RunningGame.RestorePageAction.Info = new Hashtable();
                }
                MainGameController.RunningGame.RestorePageAction.Info["isReplay"] = IsPVPReplay;

                // A dry-play PVP run ends here through DryPlayFinish when that delegate is set,
                // and the scene switch below is skipped.
                if(_currentBattle.Meta.DryPlay) {
                    if(_currentBattle.Meta.DryPlayFinish != null) {
                        _currentBattle.Meta.DryPlayFinish();
                        yield break;
                    }
                }
            }

            Utility.showLoadingIndicator(false, 0);
            yield return new WaitForSeconds(2);

            if(isGuide) {
                Utility.hideFullLoadingIndicator();
                SceneLoading.Show();
                yield return new WaitForSeconds(0.5f);
                MainGameController.RunningGame.SwitchToLevelAsyncly(GameSceneLevel.MainGame_UserGuideScene);
            } else {
                Utility.hideFullLoadingIndicator();
                yield return new WaitForSeconds(0.2f);

                initMainSceneAndUnloadCaches();
            }
        } else {
            yield return new WaitForSeconds(1);

            // The PVP tower keeps its win or lose animation visible. PVP battles, and wins that
            // have missions, hide it so the result page is not covered.
            if(_currentBattle.IsPVPTower) {
                // do nothing
            } else if(_currentBattle != null && (_currentBattle.IsPVPBattle || (isWin && _currentBattle.Meta.Missions.Count > 0))) {
                GameObject cam_anim = obj.GetComponentInChildren<SkeletonAnimation>().gameObject;
                cam_anim.SetActive(false);
            }
            showResultPage(responseObject, obj, isWin);
        }
    }

    #region judge Owner is beat the luckiest guy

    /// <summary>
    /// Makes sure game_meta holds max_combo and highest_dmg, each starting at 0, raises them
    /// locally to this battle's records, and posts each key in its own request. A key without a new
    /// record is posted with value 0. For example, stored max_combo 30 and a battle combo of 25
    /// leave 30 locally and post 0.
    /// </summary>
    public void UpdateHighestComboAndDamage() {
        JSONNode metaNode = me.MetaNode["game_meta"];
        
        if(metaNode == null) {
            metaNode = JSON.Parse("{}");
            me.MetaNode["game_meta"] = metaNode;
        }
        
        if(metaNode["max_combo"] == null) {
            metaNode["max_combo"] = new JSONData(0);
        }
        
        if(metaNode["highest_dmg"] == null) {
            metaNode["highest_dmg"] = new JSONData(0);
        }
        
        int targetMaxCombo = 0;
        long targetHighestDamage = 0;
        
        // Only a strictly higher value replaces the stored record, so a tie keeps the old one.
        if(Mode.comboHighest > metaNode["max_combo"].AsInt) {
            targetMaxCombo = (int)Mode.comboHighest;
            metaNode["max_combo"] = new JSONData(targetMaxCombo);
        }
        
        if(Mode.damageHighest > metaNode["highest_dmg"].AsLong) {
            targetHighestDamage = Mode.damageHighest;
            metaNode["highest_dmg"] = new JSONData(targetHighestDamage);
        }
        
        Hashtable postData1 = new Hashtable();
        postData1.Add("key", "max_combo");
        postData1.Add("value", targetMaxCombo);
        
        Hashtable postData2 = new Hashtable();
        postData2.Add("key", "highest_dmg");
        postData2.Add("value", targetHighestDamage);
        
        APIRequest.APICall(
                APIPath.UpdateGameMeta,
                NetworkHandler.HTTP_METHOD_POST,
                postData1,
                null,
                null,
                daypass: true
        );
        
        APIRequest.APICall(
                APIPath.UpdateGameMeta,
                NetworkHandler.HTTP_METHOD_POST,
                postData2,
                null,
                null,
                daypass: true
        );
    }

    #endregion

    /// <summary>
    /// Builds the result page under _panel from the server response: rewards, stage labels,
    /// mode-specific gains, and the confirm and retry actions.
    /// </summary>
    protected virtual void showResultPage(JSONNode responseObject, GameObject fromObj, bool isWin) {
        GameObject ob = Instantiate(prefabResultPage);
        ob.transform.parent = _panel.transform;
        ob.transform.localScale = Vector3.one;
        ob.transform.localPosition = new Vector3(0, 0, -60);

        // 獲得info
        List<RewardData> rewards = new List<RewardData>();

        // Each entry of the rewards array becomes one RewardData, in server order.
        foreach (JSONNode item in responseObject["rewards"].AsArray) {
            RewardData opt = new RewardData(item);
            rewards.Add(opt);
        }

        ResultPage result = ob.GetComponent<ResultPage>();

        result.IsWin = isWin;
        result.NewCompletedMissionIds = _newCompletionMissions;

        // Only story battles that are not PVP show a stage number. All others clear the label.
        if (!_currentBattle.IsPVPBattle && _currentBattle.ssType == "story") {
            result.StageNumberLabel.text = _currentBattle.BattleNumber;
        } else {
            result.StageNumberLabel.text = string.Empty;
        }

        var battleNameDict = ServerSettingManager.SharedManager.battleName;

        // A localized battle name from server settings takes precedence over the battle's own
        // name.
        if (battleNameDict.ContainsKey(_currentBattle.BattleId)) {
            result.StageNameLabel.text = Localization.Get(battleNameDict[_currentBattle.BattleId]);
        } else {
            result.StageNameLabel.text = _currentBattle.BattleName;
        }
        result.rewards = rewards;

        if (_currentBattle.IsPVPTower) {
            if (responseObject["special_reward_list"] != null) {
                List<RewardData> rewards2 = new List<RewardData>();
                // Tower card rewards and their draw costs come from two parallel lists and are
                // passed on as they are.
                foreach (JSONNode item in responseObject["special_reward_list"]["full_items_list"].AsArray) {
                    RewardData opt = new RewardData(item);
                    rewards2.Add(opt);
                }
                List<int> cardCost = new List<int>();
                foreach (JSONNode item in responseObject["special_reward_list"]["draw_cost_list"].AsArray) {
                    cardCost.Add(item.AsInt);
                }
                result.pvptowerCardRewards = rewards2;
                result.pvptowerCardCost = cardCost;
            }
        }

        if (responseObject["event_currency_reward"] != null) {
            int addEventPoint = 0;
            // Event points are summed over every entry, so {a: 10, b: 5} gives 15. The stage id is
            // passed along only when event currency is present.
            foreach (KeyValuePair<string, JSONNode> tableNode in responseObject["event_currency_reward"].JSONDict) {
                addEventPoint += tableNode.Value.AsInt;
            }
            result.addEventPoint = addEventPoint;
            result.stageID = _currentBattle.StageId;
        }
        if (IsPVPTower) {
            result.addPVPTowerPoint = responseObject["pvp_tower_reward_currency"].AsInt;
        } else if (IsPVPBattle) {
            // The score gain is my_new_score minus the elo_score in my_pvp_detail. The ranking
            // change is my_pvp_detail's ranking minus my_current_ranking, so 50 and 42 give 8.
            result.AddPVPScoreValue = responseObject["my_new_score"].AsFloat - 
                                      responseObject["my_pvp_detail"]["elo_score"].AsFloat;
            result.AddRankingValue = (int)responseObject["my_pvp_detail"]["ranking"].AsFloat - (int)responseObject["my_current_ranking"].AsFloat;
            result.AddHonorValue = responseObject["exploits_add"].AsInt;
        } else {
            result.AddExpValue = responseObject["reward_exp"].AsInt;
            result.AddPetExpValue = responseObject["pet_reward_exp"].AsInt;
            result.AddCoinValue = responseObject["reward_coin"].AsInt;
            // Extra coin is 0 when the response does not include it.
            if (responseObject["reward_coin_extra"]!= null) {
                result.AddCoinExtra = responseObject["reward_coin_extra"].AsInt;
            } else {
                result.AddCoinExtra = 0;
            }
        }
        result.UserRankUpNode = responseObject["user_add_exp"];

        // check if secret_store_record is exist
        if (responseObject["secret_store_record"] != null) {
            // A secret store record updates the expiry and flags the shop only for a store id
            // already known in store settings.
            string storeID = responseObject["secret_store_record"]["store_id"].Value;
            if (ServerSettingManager.SharedManager.dict_StoreSetting.ContainsKey(storeID)) {
                ServerSettingManager.SharedManager.dict_StoreSetting[storeID].expireTime = responseObject["secret_store_record"]["expire_time"].AsLong;
                result.triggerShop = true;
            }
        }



        // On confirm the loading screen shows and the battle camera is hidden before
        // checkCoopBattle decides where to go next. Then the animation object and the page are
        // destroyed.
        result.OnConfirmed = () => {
            SceneLoading.Show();
            _camera.gameObject.SetActive(false);

            checkCoopBattle(responseObject);
            Destroy(fromObj);
            Destroy(ob);
        };

        // SetupRestorePageID runs first. A page_id in Info then overrides PageId, and an "explore"
        // entry overrides it again to Explore.
        SetupRestorePageID();
        
        if(MainGameController.RunningGame.RestorePageAction.Info != null) {
            if(MainGameController.RunningGame.RestorePageAction.Info["page_id"] != null) {
                MainGameController.RunningGame.RestorePageAction.PageId = (RestorePageId)MainGameController.RunningGame.RestorePageAction.Info["page_id"];
            }
            MainGameController.RunningGame.RestorePageAction.Info["chapter_id"] = _currentBattle.ChapterId;
            MainGameController.RunningGame.RestorePageAction.Info["battle"] = _currentBattle;
        
            if(MainGameController.RunningGame.RestorePageAction.Info["explore"] != null) {
                MainGameController.RunningGame.RestorePageAction.PageId = RestorePageId.Explore;
            }
        }

        // Retry adds a CheckAPBeforeBattle component if missing and checks the AP cost. Once that
        // check calls back, AP is checked again, and only with enough AP is isRetry set and the
        // main scene reloaded.
        result.OnRetry = () => {
            var needAP = _currentBattle.Meta.ApCost;

            var checkAP = NGUITools.AddMissingComponent<CheckAPBeforeBattle>(gameObject);

            checkAP.CheckAP(needAP, () => {
                if(me.APAmount < needAP) {
                    // ap not enough, do nothing.
                    return;
                } else {
                    SceneLoading.Show();
                    MainGameController.RunningGame.RestorePageAction.Info["isRetry"] = true;
                    initMainSceneAndUnloadCaches();
                }
            } );
        };
    }

	/// <summary>
	/// If the response has coop_battle, the current battle ends, the new coop battle is prepared
	/// with the restore info, and a trigger panel opens. Otherwise the game returns to the main
	/// scene.
	/// </summary>
	protected void checkCoopBattle(JSONNode responseObject) {
        if (responseObject["coop_battle"] != null) {
            var newBattleCoop = new GameEngine_Battle.BattleObject(responseObject["coop_battle"]);

            GameEngine_Battle.BattleManager.EndCurrentBattle();
            GameEngine_Battle.BattleManager.PrepareBattle(newBattleCoop, MainGameController.RunningGame.RestorePageAction.Info);

            GameObject trigPanel_obj = Instantiate(Resources.Load("Prefabs/Pages UI/Event/Cooperation/CoopTriggerPanel") as GameObject);
            // The trigger panel is attached to _panel's parent because _panel is destroyed a few
            // lines below.
            trigPanel_obj.transform.parent = _panel.transform.parent;
            trigPanel_obj.transform.localScale = Vector3.one;
            trigPanel_obj.transform.localPosition = Vector3.zero;

            CoopTriggerPanel _CoopTriggerPanel = trigPanel_obj.GetComponent<CoopTriggerPanel>();

            _CoopTriggerPanel.OnPetAnimFinished = OnFinishedPetAnim;
            _CoopTriggerPanel.ImportEventTriggerData(responseObject["coop_battle"]);

            Destroy(_panel);
            Destroy(_drawAfter);
            Destroy(_top_UI);

            unloadCaches();

        } else {
            initMainSceneAndUnloadCaches();
        }
    }

    /// <summary>
    /// Clears the selected teammate, tears down the global socket, pauses the pet hold panel's
    /// children and unloads the music before starting the main scene, then destroys the battle UI.
    /// </summary>
    protected void initMainSceneAndUnloadCaches() {
        if(me.selectedTeamateData != null) {
            me.selectedTeamateData = null;
        }
        GlobalSocket.Instance.SelfDestroy();
        if(_PetHoldPanel) {
            pauseAllChildrenOnGameObject(_PetHoldPanel, true);
        }
        SoundManger.SharedInstance.UnloadBGM();
        MainGameController.initMainGameScene(true);

        Destroy(_top_UI);
        Destroy(_panel);
    }

    /// <summary>
    /// coRefillBlocks guards against starting a second refill while one is running. PVP battles
    /// never start one here.
    /// </summary>
    public void FillBlocks(bool willEndMove = true) {
        if (coRefillBlocks == null && !IsPVP) {
            coRefillBlocks = StartCoroutine(updateEmptyFill(willEndMove));
        }
    }
    
    /// <summary>
    /// Waits for the running refill, or for the one started here. If none runs, as in PVP, yielding
    /// null just waits one frame.
    /// </summary>
    protected IEnumerator FillBlocksCoroutine(bool willEndMove = true) {
        if (coRefillBlocks == null && !IsPVP) {
            coRefillBlocks = StartCoroutine(updateEmptyFill(willEndMove));
        }
        yield return coRefillBlocks;
    }

    /// <summary>
    /// After the frame ends, the 7 by 5 _tiles grid is cleared and rebuilt from the Block children
    /// of groupBlocks. A block with no posGrid or _sprite, or one whose cell is already taken, is
    /// destroyed, so the first block found for a cell keeps it.
    /// </summary>
    private IEnumerator DoReassignTiles() {
        yield return new WaitForEndOfFrame();
        for (int col = 0; col < 7; col++) {
            for (int row = 4; row >= 0; row--) {
                _tiles[col,row] = null;
            }
        }
        bool remove;
        var allChildrens = groupBlocks.transform.GetComponentsInChildren<Block>();
        // All children are detached first, and each kept block is attached again with its grid
        // position and full alpha restored.
        groupBlocks.transform.DetachChildren();
        foreach (var bk in allChildrens) {
            remove = false;
            if (bk == null || bk.posGrid == null || bk._sprite == null) {
                remove = true;
            } else {
                var col = bk.posGrid.x;
                var row = bk.posGrid.y;
                if (_tiles[col,row] == null) {
                    _tiles[col,row] = bk;
                } else {
                    remove = true;
                }
                bk.transform.parent = groupBlocks.transform;
                bk.transform.localPosition = blocks.GetPosition(col, row);
                bk._sprite.alpha = 1;
            }
            if (remove) {
                bk.transform.parent = null;
                DestroyImmediate(bk.gameObject);
            }
        }

        // Clearing the handle lets a later ReassignTiles call start a new pass.
        coReassignTiles = null;
    }

    protected void ReassignTilesNoWait() {
        lock(coReassignLock) {
            DoReassignTiles();
        }
    }

    /// <summary>
    /// A new pass starts only when none is pending. Calls made while one waits for the frame end
    /// add nothing.
    /// </summary>
    protected void ReassignTiles() {
        lock(coReassignLock) {
            if (coReassignTiles == null) {
                coReassignTiles = StartCoroutine(DoReassignTiles());
            }
        }
    }
}
