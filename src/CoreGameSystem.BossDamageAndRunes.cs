/*
 * Shared battle-controller logic used across battle modes: skipping a god's cut-scene, choosing
 * attack targets, closing popups and showing story nodes. It also sends the local player's boss
 * damage to the server and replays damage broadcast by other players. Floating damage and heal
 * labels, one-off Spine effects, HP gauge and team HP totals, and buff-based damage adjustments
 * are handled here as well. Rune helpers turn numeric rune codes into block types and into
 * matching blocks on the board, and they run the purify flow, either by manual selection or by
 * automatic, move-count-seeded picking.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Linq;
using UniRx;
using SocketIO;
using Spine;
using GameEngine_Pet;
using Spine.Unity;
using SimpleJSON;

/// <summary>
/// 擁有任戰鬥模式都會用到的function和變數
/// </summary>
public partial class CoreGameSystem : MonoBehaviour
{
    /// <summary>
    /// 如果有點SkipButton的話
    /// </summary>
    public void OnClick_SkipAni()
    {
        // Acts only while a god cut-scene is running with a skill attached. Both this controller
        // and the skill are flagged as skipped.
        if (godCutScene && godSkill != null)
        {
            skipCutScene = true;
            godSkill.skipCutScene = true;

            var Skill = new Spine.Event(new EventData("Hit"));
            Skill.Float = 1f;
            Spine.Event hitEvent = Skill;
            var currentAni = godSkill.SkeletonAnim.state.GetCurrent(godSkill._skillCastAnimatinTrackIndex);
            // Moving the current track entry's time to its EndTime makes the cast animation on
            // that track jump straight to its final frame.
            currentAni.Time = currentAni.EndTime;

            // 同時停止播放候選語音
            if ((_godPet != null) && (_godPet.soundManager != null)) _godPet.soundManager.StopAll();

            // The skip button is hidden so the same skip cannot be triggered twice.
            this.ui.btnSkipAni.gameObject.SetActive(false);

            SoundManger.SharedInstance.StopSource();
        }
    }

    /// <param name="whichs"></param>
    public void SelectedTargets(List<Pet> whichs = null)
    {

        // With no argument the current targets are reused. They must be copied before the Clear
        // below, or the list would already be empty when read.
        if (whichs == null) whichs = new List<Pet>(targetedPets);
        // The list is rebuilt in priority order: taunting enemies first, then the requested pets.
        targetedPets.Clear();

        //加上嘲諷名單
        foreach (var pet in GetEnemyTeam(true))
        {
            if (pet != null)
            {
                // Every enemy's marker is switched off first, so only the pets chosen below end up
                // marked.
                pet.targetMarker.Off();

                // A taunting enemy in battle is always targeted, even if it was not requested.
                if (pet.InBattle() && pet.negative.Taunt)
                {
                    targetedPets.AddUnqiue(pet);
                }
            }
        }

        //加上自己（原本的加在前面）
        foreach (var pet in whichs)
        {
            // Requested pets are kept only if they are in battle and on the enemy side. AddUnqiue
            // skips a pet that is already listed because it taunts.
            if ((pet != null) && pet.InBattle() && pet.IsEnemy)
            {
                targetedPets.AddUnqiue(pet);
            }
        }

        // In single-target mode only the first entry survives, so a taunting enemy wins. Example:
        // B taunts and A is requested, giving [B, A], which is cut to [B].
        if (Config.battleMultiTargeting == false && targetedPets.Count > 1)
        {
            targetedPets.RemoveRange(1, targetedPets.Count - 1);
        }

        // Each kept target's marker shows its position in the list (0 for the first).
        for (int j = 0; j < targetedPets.Count; j++)
        {
            TargetMarker tm = targetedPets[j].targetMarker;

            tm.SetOrder(j);
            tm.On();
        }
    }

    public void CloseDetailPopup()
    {
        // Only one popup closes per call, and a skill alert takes priority over the pet detail
        // popup.
        if (_skillAlert != null)
        {
            _skillAlert.OnClick_Cancel();
            _skillAlert = null;
        }
        else if (_petBattleDetailPopup != null)
        {
            UnityEngine.Object.Destroy(_petBattleDetailPopup.gameObject);
            // Closing the detail popup returns the game to GAME_PLAYING. Cancelling a skill alert
            // does not change state here.
            changeGameState(GameState.GAME_PLAYING);
            _petBattleDetailPopup = null;
        }
    }

    /// <summary>
    /// ContextMenu lets the pre-battle story node be played from the component's menu in the Unity
    /// editor.
    /// </summary>
    [ContextMenu("ShowPreStory")]
    public void ShowPreStory()
    {
        ui.Story.Show(preStoryNode, true, null);
    }

    [ContextMenu("ShowPostStory")]
    public void ShowPostStory()
    {
        ui.Story.Show(postStoryNode, true, null);
    }

    [ContextMenu("ShowBossStory")]
    public void ShowBossStory()
    {
        ui.Story.Show(preBossStory, true, null);
    }

    #region BossDamageCache
    /// <summary>
    /// Does nothing in this class. Being virtual, a derived battle class can override this per-pet
    /// variant.
    /// </summary>
    public virtual void Boss_Damage(Pet pet)
    {

    }
    /// <summary>
    /// Packs one or more damage entries, usually built by Boss_DamageJson, into a single report.
    /// Nothing is sent when no entries are given.
    /// </summary>
    public void Boss_Damage(params JSONNode[] subs)
    {
        if (subs != null && subs.Length > 0)
        {
            JSONNode node = JSON.Parse("{}");
            JSONArray ja = new JSONArray();
            for (int j = 0; j < subs.Length; j++)
            {
                ja.Add(subs[j]);
            }
            // The wave is sent zero-based (Mode.wave minus one). The broadcast handler compares
            // received wave ids with the same expression.
            node["wave_id"] = ((int)this.Mode.wave - 1).ToString();
            node["boss_damage"] = ja;

            //在判定時間才報出去
            ChatSocket.Instance.verifyResultStream
                .Select(valid =>
                {
                    // The report is emitted only when the verification stream yields true. The
                    // node is captured now, so it keeps the wave id of the moment the report was
                    // built.
                    if (valid) GlobalSocket.Socket.Emit("boss_damage_detail", node);
                    return valid;
                })
                .DoOnCompleted(() => bossDamageToSent.Clear())
                .Subscribe().AddTo(bossDamageToSent);
        }
    }

    /// <summary>
    /// Builds one damage entry with every value stored as a string. The broadcast handler parses
    /// these same fields back with Int32.Parse and compares "isheal" to "1".
    /// </summary>
    public JSONNode Boss_DamageJson(Pet target, int damage, bool isHeal = false)
    {
        JSONNode j = JSON.Parse("{}");
        // listIndex is what the receiving side matches against each enemy's listIndex to find the
        // pet to apply the value to.
        j["index"] = target.listIndex.ToString();
        j["petid"] = target.PetData.pet_id;
        j["isheal"] = isHeal ? "1" : "0";
        j["damage"] = damage.ToString();

        return j;
    }

    /// <summary>
    /// Empty handler: the direct response to a boss damage report is ignored.
    /// </summary>
    protected void OnBossDamageResponse(SocketIOEvent e)
    {
    }

    /// <summary>
    /// Receives another player's boss damage from the socket. Any exception thrown while handling
    /// it is swallowed, so a malformed message is dropped silently.
    /// </summary>
    protected void OnBossDamageBroadcast(SocketIOEvent e)
    {
        try
        {
            JSONObject responseJSON = e.data;

            if (_gameState == GameState.GAME_PLAYING)
            {
                // Resolves to the private JSONObject overload, with show and cache both true.
                OnBossDamageBroadcast(responseJSON);
            }
            else
            {
                // 動畫時無法出傷害數字，所以先保留起來
                // 等一下就會拿掉
                bossDamageCache.Add(responseJSON);
            }
        }
        catch
        {
        }
    }

    /// <summary>
    /// Replays broadcasts held back while the game was not in GAME_PLAYING.
    /// </summary>
    public void BossDamageFromCache()
    {
        if (bossDamageCache.Count > 0)
        {
            // The cache is copied and cleared before replaying, because a replayed broadcast for a
            // later wave is added back into bossDamageCache. Iterating the live list would then
            // change it mid-loop.
            var copy = new List<JSONObject>(bossDamageCache);
            bossDamageCache.Clear();
            foreach (var e in copy)
            {
                OnBossDamageBroadcast(e);
            }
        }
    }
    #endregion 


    #region 寵物的傷害（沒招式）
    /// <summary>
    /// 複寫他人的damageOnPet
    /// </summary>
    public void damageOnPetFromOthers(int damage, Pet pet, string nickname, Spine.Event hitEvent = null, int fromBlockTypeInt = 0, bool isCritical = false)
    {

        // The label starts half the sprite's width left of the pet's standby position, a tenth of
        // its height above it, and one unit lower in z. This needs a UISprite on the pet's
        // GameObject.
        Vector3 sourcePos = new Vector3(pet._standbyPosition.x - pet.gameObject.GetComponent<UISprite>().width * .5f,
                                        pet._standbyPosition.y + pet.gameObject.GetComponent<UISprite>().height * 0.1f,
                                        pet._standbyPosition.z - 1f);
        //回復或受傷的數字
        string strStr = string.Format(Localization.Get("inflictDamagePoint"), nickname, damage);
        // Only the text label is shown here. HP itself is changed by the caller, as in the
        // broadcast handler, which calls damageOnPet first.
        this.displayMiniDamage(strStr, sourcePos);
    }

    /// <summary>
    /// 招式的恢復血量
    /// </summary>
    /// <param name="healingPoint"></param>
    /// <param name="pet"></param>
    public void healOnPetFromOthers(int healingPoint, Pet pet)
    {
        // Uses the same offset from the standby position as damageOnPetFromOthers, so heal and
        // damage labels appear at the same spot.
        Vector3 sourcePos = new Vector3(pet._standbyPosition.x - pet.gameObject.GetComponent<UISprite>().width * .5f,
                                        pet._standbyPosition.y + pet.gameObject.GetComponent<UISprite>().height * 0.1f,
                                        pet._standbyPosition.z - 1f);

        //回復或受傷的數字
        string strStr = string.Format(Localization.Get("healHP"), pet.PetData.Name, healingPoint);
        this.displayMiniDamage(strStr, sourcePos);
    }

    /// <summary>
    /// Spawns a floating text label under _panel with a fixed font size of 25.
    /// </summary>
    public void displayMiniDamage(string value, Vector3 fromPos)
    {
        GameObject miniD = UnityEngine.Object.Instantiate(prefabMiniDamage) as GameObject;

        miniD.transform.parent = _panel.transform;

        miniD.GetComponent<UILabel>().fontSize = 25;

        // AddMissingComponent adds a DamageLabel only if the prefab lacks one, then Pop shows the
        // text starting at fromPos.
        NGUITools.AddMissingComponent<DamageLabel>(miniD).Pop(value, _panel, fromPos);
    }
    #endregion

    /// <summary>
    ///  廣播的Boss傷害處理
    /// </summary>
    /// <param name="jo"></param>
    private void OnBossDamageBroadcast(JSONObject jo, bool show = true, bool cache = true)
    {
        // Broadcasts not marked successful are ignored entirely, including the wave and enemy
        // checks further down.
        if (jo["success"].b == true)
        {
            JSONObject response = jo["response"];
            JSONObject damageInfo = response["damage_info"];
            int waveID = Int32.Parse(damageInfo["wave_id"].str);
            // Damage applies only when the broadcast's wave matches the local zero-based wave and
            // enemies exist. Otherwise the message may be cached for later.
            if (waveID == (int)this.Mode.wave - 1 && _enemyPets.Count > 0)
            {//當有存Boss資訊時且當前關卡與接收到傷害廣播的關卡id相同時
                // The player's own broadcast is skipped, because that damage was already applied
                // locally when it was dealt.
                if (!response["user_id"].str.Equals(me.UserID))
                {//如果廣播得到的使用者ID不等於自己的使用者ID就處理傷害
                    int index = 0;
                    bool isHeal = false;
                    int CHPPoint = 0;
                    foreach (JSONObject j in response["damage_info"]["boss_damage"].list)
                    {
                        index = Int32.Parse(j["index"].str);
                        isHeal = j["isheal"].str.Equals("1") ? true : false;
                        CHPPoint = int.Parse(j["damage"].str);
                        // Each entry is matched by listIndex against every enemy, dead ones
                        // included, since GetEnemyTeam is called with true. An index with no
                        // matching pet is ignored.
                        foreach (Pet pet in GetEnemyTeam(true))
                        {
                            if (pet.listIndex == index)
                            {
                                if (isHeal)
                                {
                                    // The heal is applied first, and the label is shown only when
                                    // show is true. A replay can therefore update HP without
                                    // repeating the popup.
                                    healOnPet(CHPPoint, pet, true, false);
                                    if (show) healOnPetFromOthers(CHPPoint, pet);
                                }
                                else if (CHPPoint > 0)
                                {///傷害需大於0
                                    // Zero or negative damage entries are skipped, so only real
                                    // hits change HP.
                                    damageOnPet(null, pet, CHPPoint, false, true);
                                    if (show) damageOnPetFromOthers(CHPPoint, pet, response["nickname"].str, null, 0, false);
                                }
                            }
                        }
                    }
                }
            }
            else if (cache && waveID >= (int)this.Mode.wave - 1)
            {
                bossDamageCache.Add(jo);
            }

            // The sender's current wave arrives as a number (read with .f), unlike the damage wave
            // id, which is parsed from a string.
            int myWave = (int)response["current_wave_info"]["wave_id"].f;
            // If the sender has already moved past the local wave, every enemy from
            // GetEnemyTeam(false) is marked dead, so the local player is pushed on as well.
            if (myWave > (int)this.Mode.wave - 1)
            {
                foreach (var pet in GetEnemyTeam(false))
                {
                    pet.ImDead();
                }
            }

            // When the applied damage or forced deaths leave no enemy alive during play, the state
            // moves to GAME_WORK.
            if (_gameState == GameState.GAME_PLAYING && isAllEnemyDead())
            {
                changeGameState(GameState.GAME_WORK);
            }
        }
    }

    /// <summary>
    /// Base version waits one frame and does nothing else. Being virtual, a derived battle class
    /// can restore its own state here.
    /// </summary>
    public virtual IEnumerator OnGameState(JSONObject json, bool shouldRestore = true)
    {
        yield return null;
    }

    #region 艾莉斯左手特殊動作

    /// <summary>
    /// Plays the "blew" effect under the given parent after the given delay in seconds. If the
    /// asset fails to load, nothing happens.
    /// </summary>
    public void Effect_Blew(Transform parent, float delay = 0f)
    {
        StartCoroutine(Utility.Delay(delay, () =>
        {
            GameObject effect = AssetsManager.LoadLSkillEffectAssetWithName("blew");
            if (effect != null)
            {
                GameObject effectObject = GameObject.Instantiate(effect) as GameObject;

                //把特效層設定在_panel層
                effectObject.transform.parent = parent;
                // Reset is called after reparenting, so the effect sits at the parent's origin.
                // The scale below is then set explicitly.
                effectObject.transform.Reset();

                //調整大小
                effectObject.transform.localScale = new Vector3(70f, 70f, 1f);

                SkeletonAnimation spine = effectObject.GetComponentInChildren<SkeletonAnimation>();
                // The Spine event handler Event is attached to every spawned effect, so animation
                // events keyed in the effect reach this controller.
                spine.state.Event += Event;
                // The effect object is destroyed two seconds after spawning, whatever its
                // animation length.
                GameObject.Destroy(effectObject, 2f);

                Utility.ResetSpineShader(effectObject, "Spine/Skeleton");
            }
        }));
    }

    #endregion

    /// <summary>
    /// Plays the dark attack effect on _PetHoldPanel and runs fn once it ends.
    /// </summary>
    public void Effect_DarkAttack(bool isPlayer, System.Action fn)
    {
        GameObject effect = AssetsManager.LoadLSkillEffectAssetWithName("darkattack");
        var o = UnityEngine.Object.Instantiate(effect);

        o.transform.parent = _PetHoldPanel.transform;
        o.transform.Reset();
        // For the non-player side the effect is mirrored on x, so it faces the other way.
        if (!isPlayer) o.transform.localScale = new Vector3(-1f, 1f, 1f);


        SkeletonAnimation spine = o.GetComponentInChildren<SkeletonAnimation>();
        spine.state.Event += Event;

        Utility.ResetSpineShader(o, "Spine/Skeleton");
        // Destroying the object and calling fn both use 1.2 seconds, so the callback runs as the
        // effect disappears.
        GameObject.Destroy(o, 1.2f);
        StartCoroutine(Utility.Delay(1.2f, fn));
    }

    /// <summary>
    /// 當Mode是GUILD_BOSS_BATTLE（帝釋天），大於5之後，如果我是使用者，改成敵人目標戰鬥模式，
    /// </summary>
    /// <param name="pet">Pet.</param>
    protected virtual void GameModeExtraAbility(ref Pet pet)
    {
    }

    // The battle hears the log while it stands (as GameLog does): an exception on its loading screen leaves it.
    void OnEnable() { Application.logMessageReceived += HandleException; }
    void OnDisable() { Application.logMessageReceived -= HandleException; }

    /// <summary>
    /// Reacts only to exceptions that occur while the loading screen is shown. Other log types, and
    /// exceptions at other times, pass through untouched.
    /// </summary>
    public void HandleException(string condition, string stackTrace, LogType type)
    {
        if (type == LogType.Exception && SceneLoading.isShowLoading)
        {
            // The alert's callback initMainSceneAndUnloadCaches sends the player back to the main
            // scene instead of leaving them on a broken load.
            Utility.ShowAlertMessageBox(Localization.Get("notice"), Localization.Get("popup_cannotEnterBattle"), string.Empty, initMainSceneAndUnloadCaches);
        }
    }
    /// <summary>
    /// Sets the pet's HP and redraws its gauge. The pet's HP and max HP are then added into the
    /// team totals passed by ref, so a caller looping over the team ends with the summed values.
    /// </summary>
    protected virtual void TeamHPCalculate(Pet pet, ref float petHP, ref float petMaxHP, ref float teamHP, ref float teamMaxHP)
    {
        pet.setHP(petHP);

        if (pet._hpBarGuage != null)
        {
            var maskGuage = pet._hpBarGuage.MidSprite;
            var fillAmount = pet.Ability.hpPercent;

            // All three gauge sprites (main, mid and second mid) get the same fill from hpPercent.
            pet._hpBarGuage.GuageSprite.fillAmount = fillAmount;
            fillAmount = fillAmount;

            pet._hpBarGuage.MidSprite2.fillAmount = fillAmount;
            maskGuage.fillAmount = fillAmount;
        }

        teamHP += petHP;
        teamMaxHP += petMaxHP;
    }

    /// <summary>
    /// Appends one signed value per matching buff to buffedDamage. Increases are added as positive
    /// values and reductions as negative ones, and each is computed from oriDamage, not from
    /// earlier entries.
    /// </summary>
    protected void PetBuffDamageCalculate(ref List<float> buffedDamage, Pet sender, Pet target, float oriDamage, CurrentRoundAttack currentRoundAttack)
    {
        // The attacking block colour comes from the round's z field and feeds the target's
        // BuffSelfDamage checks.
        BlockType myBlockType = (BlockType)currentRoundAttack.z;
        BlockType targetBlockType = target.GetProperty();

        //增傷血量條件全部驗證
                    foreach (var myselfbuff in sender.GetAllBuffs<GameEngine_Pet.Skill.ConditionActivateBuff>())
                    {
                        // Every conditional buff on the sender is checked against this target
                        // before any damage buff is collected.
                        myselfbuff.CheckCondition(target);
                    }

        //3.1敵我雙方的增傷減傷
        foreach (var myselfbuff in sender.GetAllBuffs<GameEngine_Pet.Skill.BuffAttackDamage>())
        {
            // Sender-side buffs count only where the round allows them: Up needs couldSelfBuff and
            // Down needs couldSelfDeBuff. Example: oriDamage 100 with an Up of 20 and a Down of 10
            // adds 20 and -10.
            if ((myselfbuff is GameEngine_Pet.Skill.BuffAttackDamage.Up) && currentRoundAttack.couldSelfBuff)
            {
                buffedDamage.Add(myselfbuff.GetAttack(target, oriDamage, currentRoundAttack.isSkillAttack));
            }
            else if ((myselfbuff is GameEngine_Pet.Skill.BuffAttackDamage.Down) && currentRoundAttack.couldSelfDeBuff)
            {
                buffedDamage.Add(myselfbuff.GetAttack(target, oriDamage, currentRoundAttack.isSkillAttack) * -1f);
            }
        }
        {
            List<float> tmpBuffedDamage = new List<float>();
            //3.2敵我雙方的增減傷 改為百分比
            foreach (var targetbuff in target.GetAllBuffs<GameEngine_Pet.Skill.BuffSelfDamage>())
            {
                // Target-side buffs are gated in the same way by couldTargetBuff and
                // couldTargetDeBuff.
                if ((targetbuff is GameEngine_Pet.Skill.BuffSelfDamage.Up) && currentRoundAttack.couldTargetBuff)
                {
                    buffedDamage.Add(targetbuff.GetAttack(oriDamage, myBlockType, currentRoundAttack.isSkillAttack));
                }
                else if ((targetbuff is GameEngine_Pet.Skill.BuffSelfDamage.Down) && currentRoundAttack.couldTargetDeBuff)
                {
                    buffedDamage.Add(targetbuff.GetAttack(oriDamage, myBlockType, currentRoundAttack.isSkillAttack) * -1f);
                }
            }
            foreach (var targetbuff in target.GetAllBuffs<GameEngine_Pet.Skill.BuffSelfDamageFromClan>())
            {
                // Clan-based buffs on the target are skipped when the sender has no PetData.
                // Otherwise only the sender's first clan in ClanList is used.
                if (sender.PetData != null)
                {
                    if ((targetbuff is GameEngine_Pet.Skill.BuffSelfDamageFromClan.Up) && currentRoundAttack.couldTargetBuff)
                    {
                        buffedDamage.Add(targetbuff.GetAttack(oriDamage, sender.PetData.ClanList[0], currentRoundAttack.isSkillAttack));
                    }
                    else if ((targetbuff is GameEngine_Pet.Skill.BuffSelfDamageFromClan.Down) && currentRoundAttack.couldTargetDeBuff)
                    {
                        buffedDamage.Add(targetbuff.GetAttack(oriDamage, sender.PetData.ClanList[0], currentRoundAttack.isSkillAttack) * -1f);
                    }
                }
            }
        }
    }

    /// <summary>
    /// The guild raid hooks below are empty in this class. Being virtual, a derived battle class
    /// can override them.
    /// </summary>
    protected virtual void GuildRaidSendDamage(Pet sender)
    {

    }

    protected virtual void GuildRaidEnemyHeal(Pet pet, float heal, bool log, bool isHeal = false)
    {

    }

    protected virtual void SendBattleSocket()
    {

    }

    protected virtual void GuildBuffTurnCalculate(ref float buffedDamage, Pet pet)
    {

    }

    protected virtual void GuildBuffDamageCalculate(ref List<float> buffedDamage, Pet sender, Pet target, float oriDamage, BlockType blockType)
    {

    }

    /// <summary>
    /// Chooses the page to return to after battle. Order matters: a mode flagged as several kinds
    /// takes the first match, so DeathMatch beats PVP Tower, which beats plain PVP. Story is the
    /// fallback.
    /// </summary>
    protected virtual void SetupRestorePageID()
    {
        if (this.IsDeathMatch)
        {
            MainGameController.RunningGame.RestorePageAction.PageId = RestorePageId.DeathMatch;
        }
        else if (this.IsPVPTower)
        {
            MainGameController.RunningGame.RestorePageAction.PageId = RestorePageId.PVP_Tower;
        }
        else if (this.IsPVP)
        {
            MainGameController.RunningGame.RestorePageAction.PageId = RestorePageId.PVP;
        }
        else if (this.IsCoopBattle)
        {
            MainGameController.RunningGame.RestorePageAction.PageId = RestorePageId.CoopEvent;
        }
        else
        {
            MainGameController.RunningGame.RestorePageAction.PageId = RestorePageId.Story;
        }
    }

    #region 學習符文用的Public function

    /// <summary>
    /// Maps a rune code to the single block type it produces. Codes 55 and 29 are first replaced by
    /// SC_RandomBaseRune's result. Codes 1–4 and 51–54 share colours, for example 52 gives
    /// COLOR_BLUE like 2.
    /// </summary>
    internal BlockType SC_RuneSR(int r)
    {
        if (r == 55 || r == 29)
        {
            r = SC_RandomBaseRune();
        }

        switch (r)
        {
            case 1:
            case 51: return BlockType.COLOR_RED;
            case 2:
            case 52: return BlockType.COLOR_BLUE;
            case 3:
            case 53: return BlockType.COLOR_GREEN;
            case 4:
            case 54: return BlockType.COLOR_YELLOW;
            case 9: return BlockType.MATCHED_HEAL1;
            case 10: return BlockType.MATCHED_HEAL2;
            case 11: return BlockType.MATCHED_HEAL3;
            case 12: return BlockType.MATCHED_1LINE;
            case 13: return BlockType.MATCHED_2LINES;
            case 14: return BlockType.MATCHED_3LINES;
            case 15: return BlockType.MATCHED_THUNDER1;
            case 16: return BlockType.MATCHED_THUNDER2;
            case 17: return BlockType.MATCHED_THUNDER3;
            // The bomb levels are not in numeric order: 21 is level one, 32 is level two and 22 is
            // level three. The same mapping is used in SC_RunesInBoard.
            case 21: return BlockType.MATCHED_BOMB1;
            case 32: return BlockType.MATCHED_BOMB2;
            case 22: return BlockType.MATCHED_BOMB3;
            case 34: return BlockType.DEATH_BLOCK;
        }
        // Any code not listed, including 5 and 7, yields BlockType.NONE.
        return BlockType.NONE;
    }

    /// <summary>
    /// Runes of it. (For learning rune)
    /// </summary>
    /// <returns>The in board.</returns>
    /// <param name="r">The red component.</param>
    /// <param name="withLevel">If set to <c>true</c> with level.</param>
    internal List<Block> SC_RunesInBoard(int r, bool withLevel = true)
    {
        // Only 55 is randomised here. Code 29, which SC_RuneSR randomises, is passed through and
        // matches no case below.
        if (r == 55)
        {
            r = SC_RandomBaseRune();
        }
        List<Block> rs = new List<Block>();
        // 70是不包含任何方塊
        if (r == 60)
        {
            // For code 60 the blocks under each hole position are added first. The board scan then
            // also adds enemy and locked blocks.
            rs.AddUnqiue(this.blocks.appendage.hole.Select(x => blocks.blocks[x.x, x.y]));
        }

        Block block;

        Block[,] tiles = this._tiles;
        #region Main Body; Rune List
        var row = tiles.GetLength(0);
        var col = tiles.GetLength(1);

        for (int i = 0; i < row; i++)
        {
            for (int j = 0; j < col; j++)
            {
                block = tiles[i, j];
                // Empty cells are skipped, so none of the early returns below can fire on a board
                // with no tiles.
                if (block == null) continue;

                var r0 = false;
                switch (r)
                {
                    case 1: case 51:
                        r0 = block.isRed();
                        break;
                    case 2: case 52:
                        r0 = block.isBlue();
                        break;
                    case 3: case 53:
                        r0 = block.isGreen();
                        break;
                    case 4: case 54:
                        r0 = block.isYellow();
                        break;
                    case 5:
                        r0 = block.isRed() || block.isBlue() || block.isGreen() || block.isYellow();
                        break;
                    case 7: r0 = true; break;
                    case 8: r0 = true; break;

                    case 9:
                        r0 = block.isHeal();
                        break;
                    case 10:
                        // With withLevel false, the levelled codes match any level of their kind.
                        // Example: 13 then matches every line block, not just second-level ones.
                        r0 = !withLevel ? block.isHeal() : block.isHeal2();
                        break;
                    case 11:
                        r0 = !withLevel ? block.isHeal() : block.isHeal3();
                        break;
                    case 12:
                        r0 = !withLevel ? block.isLine() : block.isLine1();
                        break;
                    case 13:
                        r0 = !withLevel ? block.isLine() : block.isLine2();
                        break;
                    case 14:
                        r0 = !withLevel ? block.isLine() : block.isLine3();
                        break;
                    case 15:
                        r0 = !withLevel ? block.isThunder() : block.isThunder1();
                        break;
                    case 16:
                        r0 = !withLevel ? block.isThunder() : block.isThunder2();
                        break;
                    case 17:
                        r0 = !withLevel ? block.isThunder() : block.isThunder3();
                        break;
                    case 21:
                        r0 = !withLevel ? block.isBomb() : block.isBomb1();
                        break;
                    case 32:
                        r0 = !withLevel ? block.isBomb() : block.isBomb2();
                        break;
                    case 22:
                        r0 = !withLevel ? block.isBomb() : block.isBomb3();
                        break;
                    case 37:
                        // Codes 37–40 match plain blocks that are either not of that colour or are
                        // of it but locked. Example: 37 accepts a red block or a locked blue one,
                        // but not a free blue one.
                        r0 = (!block.isSpecialBlock() && (!block.isBlue() || (block.isBlue() && block.blockLock != null)));
                        break;
                    case 38:
                        r0 = (!block.isSpecialBlock() && (!block.isRed() || (block.isRed() && block.blockLock != null)));
                        break;
                    case 39:
                        r0 = (!block.isSpecialBlock() && (!block.isGreen() || (block.isGreen() && block.blockLock != null)));
                        break;
                    case 40:
                        r0 = (!block.isSpecialBlock() && (!block.isYellow() || (block.isYellow() && block.blockLock != null)));
                        break;
                    case 41:
                        r0 = block.isLine1() || block.isBomb1() || block.isThunder1() || block.isHeal1();
                        break;
                    case 42:
                        r0 = block.isLine2() || block.isBomb2() || block.isThunder2() || block.isHeal2();
                        break;
                    case 43:
                        r0 = block.isLine3() || block.isBomb3() || block.isThunder3() || block.isHeal3();
                        break;
                    case 44:
                        r0 = block.isSpecialBlock();
                        break;
                    case 34: r0 = block.isDeath(); break;
                    case 35: r0 = block.isIce(); break;
                    case 36: r0 = block.isEnemyBlock(); break;
                    case 60: r0 = block.isEnemyBlock() || block.blockLock != null; break;
                    case 61:
                        // Returns at the first non-null tile with only the blocks under flame
                        // holes, ignoring the scan so far.
                        return this.blocks.appendage.hole.Where(x => x != null && x is HoleFlame).Select(x => blocks.blocks[x.x, x.y]).ToList();
                    case 62:
                        r0 = block.blockLock != null && block.blockLock is LockThorns;
                        break;
                    case 63:
                        r0 = block.blockLock != null && block.blockLock is LockRock;
                        break;
                    case 64:
                        r0 = block.blockLock != null && block.blockLock is LockHide;
                        break;
                    case 65:
                        r0 = block.blockLock != null && block.blockLock is LockBomb;
                        break;
                    case 66:
                        r0 = block.blockLock != null && block.blockLock is LockTrap;
                        break;
                    case 70:
                        // Returns an empty list at the first non-null tile, even for code 70 with
                        // holes present.
                        return new List<Block>();
                }

                // Code 99 takes every non-null tile regardless of r0. An unlisted code gives an
                // empty list, or just the hole blocks for 60.
                if (r0 || r == 99) rs.Add(block);
            }
        }
        #endregion

        return rs;
    }

    /// <summary>
    /// The list of BlockType that can be use (For Learning)
    /// </summary>
    /// <returns>The runes.</returns>
    /// <param name="r">The red component.</param>
    internal List<BlockType> SC_AcceptRunes(int r, out string desc)
    {
        // Lists the block types a learning rune accepts and returns the rune's display name
        // through desc, taken from Block.GetRuneName.
        List<BlockType> rs = new List<BlockType>();
        desc = Block.GetRuneName(r);

        switch (r)
        {
            case 1: case 51: rs.Add(BlockType.COLOR_RED); break;
            case 2: case 52: rs.Add(BlockType.COLOR_BLUE); break;
            case 3: case 53: rs.Add(BlockType.COLOR_GREEN); break;
            case 4: case 54: rs.Add(BlockType.COLOR_YELLOW); break;

            // The multi-colour codes, including 55 and 29, accept all four colours here rather
            // than one random colour.
            case 5:
            case 7:
            case 55:
            case 29:
                rs.Add(BlockType.COLOR_RED);
                rs.Add(BlockType.COLOR_BLUE);
                rs.Add(BlockType.COLOR_GREEN);
                rs.Add(BlockType.COLOR_YELLOW); break;

            // Codes 37–40 accept the three colours other than the one each code excludes, matching
            // the board test in SC_RunesInBoard.
            case 37:
                rs.Add(BlockType.COLOR_RED);
                rs.Add(BlockType.COLOR_GREEN);
                rs.Add(BlockType.COLOR_YELLOW); break;
            case 38:
                rs.Add(BlockType.COLOR_BLUE);
                rs.Add(BlockType.COLOR_GREEN);
                rs.Add(BlockType.COLOR_YELLOW); break;
            case 39:
                rs.Add(BlockType.COLOR_RED);
                rs.Add(BlockType.COLOR_BLUE);
                rs.Add(BlockType.COLOR_YELLOW); break;
            case 40:
                rs.Add(BlockType.COLOR_RED);
                rs.Add(BlockType.COLOR_BLUE);
                rs.Add(BlockType.COLOR_GREEN);
                break;
            case 41:
                rs.Add(BlockType.MATCHED_1LINE);
                rs.Add(BlockType.MATCHED_BOMB1);
                rs.Add(BlockType.MATCHED_THUNDER1);
                break;
            case 44:
                rs.Add(BlockType.MATCHED_1LINE);
                rs.Add(BlockType.MATCHED_2LINES);
                rs.Add(BlockType.MATCHED_3LINES);
                rs.Add(BlockType.MATCHED_BOMB1);
                rs.Add(BlockType.MATCHED_BOMB2);
                rs.Add(BlockType.MATCHED_BOMB3);
                rs.Add(BlockType.MATCHED_THUNDER1);
                rs.Add(BlockType.MATCHED_THUNDER2);
                rs.Add(BlockType.MATCHED_THUNDER3);
                break;
            // Other codes fall back to SC_RuneSR's single type. For example 42 and 43 reach the
            // default, giving NONE, and 55 or 29 never reach it.
            default:
                rs.Add(SC_RuneSR(r));
                break;
        }

        return rs;
    }
    #endregion

    /// <summary>
    /// Gets the result according to whether it is using in Creat pet or in fighting.
    /// </summary>
    /// <returns>The pet ability.</returns>
    /// <param name="pet">Pet.</param>
    /// <param name="which">屬性（1：Attck, 2:HP, 3: RHP, 4: Total）</param>
    private float SC_PetAbility(Pet pet, int which, bool getCurrent = true)
    {
        // The which values are 1 attack, 2 HP, 3 recovery, 4 their sum. Any other value falls to
        // the default branch and returns attack.
        float res = 0;
        float a = 0, h = 0, r = 0;

        if (getCurrent)
        {
            a = pet.GetAttack();
            h = pet.GetHP();
            r = pet.GetRHP();
        }
        else
        {
            // For base values GodData wins over PetData, and the values are truncated to whole
            // numbers. A pet with neither keeps all three at zero.
            if (pet.GodData != null)
            {
                a = (int)pet.GodData.Attack;
                h = (int)pet.GodData.CurrentHP;
                r = (int)pet.GodData.RecoveryHP;
            }
            else if (pet.PetData != null)
            {
                a = (int)pet.PetData.Attack;
                h = (int)pet.PetData.CurrentHP;
                r = (int)pet.PetData.RecoveryHP;
            }
        }

        float aa = 0, rr = 0;
        // In guild boss mode, player pets gain raid addons for attack and recovery, computed from
        // the values chosen above and the pet's clan. HP gets none.
        if (IsGuildBoss && pet.IsPlayer)
        {
            var myMode = this.modeGuildBoss;
            foreach (var buff in myMode.GetRaidBuffs<RaidAbility>())
            {
                if (buff is RaidAbility.Attack) aa += buff.GetAddon(a, pet.GetClan().ID);
                if (buff is RaidAbility.RHP) rr += buff.GetAddon(r, pet.GetClan().ID);
            }
        }

        switch (which)
        {
            case 1:
            default: res = a + aa; break;
            case 2: res = h; break;
            case 3: res = r + rr; break;
            // Example: attack 100 with a raid addon of 20, HP 500 and recovery 30 gives 120 for
            // which 1, and 650 for which 4.
            case 4: res = a + h + r + aa + rr; break;
        }

        return res;
    }

    /// <summary>
    /// Picks up to count blocks from able without player input and purifies them in a coroutine.
    /// Returns whether anything was picked. Picked blocks are removed from the caller's able list.
    /// </summary>
    public bool SC_RuneRemoveNegativeAuto(Pet pet, List<Block> able, int count, int blockType1, int blockType2, bool shouldWait = true)
    {
        if (able.Count > 0)
        {
            // The seed is built from the move total, count and list size, not from a random
            // source. The same board and move count therefore always pick the same blocks.
            int seed = (int)Mode.moveTotal * 2 + (count * PICK_SEED_FACTOR) + (able.Count / 5);
            List<Block> rs = new List<Block>();
            for (int i = 0; i < count && able.Count > 0; i++)
            {
                seed += rs.Count * 3 + i * 17;
                // Each pick adds a step and wraps by the shrinking list size. Example: if the
                // first index is 4 in a list of 10, the next seed is 4+3+17=24, and 24 % 9 = 6.
                seed %= able.Count;

                rs.Add(able[seed]);
                able.RemoveAt(seed);
            }

            if (rs.Count > 0)
            {
                // In coop the state changes to GAME_SWAP_BLOCK only after switching to single
                // play. Otherwise coop keeps the current state.
                if (!IsCoopBattle || switchToSingle) this.changeGameState(GameState.GAME_SWAP_BLOCK);
                StartCoroutine(SC_RuneRemoveNegativeAuto(pet, rs, shouldWait, blockType1, blockType2));
            }
            return rs.Count > 0;
        }
        return false;
    }

    /// <summary>
    /// Purifies each listed block with the two purify targets, waiting half a second before and
    /// after when shouldWait is set. It then returns to play unless the game has ended or moved on.
    /// </summary>
    public IEnumerator SC_RuneRemoveNegativeAuto(Pet pet, List<Block> list, bool shouldWait, int r1, int r2)
    {
        var wait = new WaitForSeconds(.5f);
        if (shouldWait) yield return wait;

        for (int i = 0; i < list.Count; i++)
        {
            Block block = list[i];
            if (block != null)
                purifyBlock(block, true, r1, r2);
        }

        if (shouldWait) yield return wait;

        // Stops early if the game ended or entered GAME_WORKING during the waits, so it does not
        // overwrite that state.
        if (_gameEnd || this._gameState == GameState.GAME_WORKING) yield break;
        isSwapBlock = false;
        // Coop without switchToSingle stops here, after clearing isSwapBlock, leaving the state as
        // it is.
        if (IsCoopBattle && !switchToSingle) yield break;
        this.changeGameState(GameState.GAME_PLAYING);

        //繼續遊玩, 批次淨化結束的反向處理
        this.CheckNoMoreMove(false);
        this.displayAvailableBlocks();
    }

    /// <summary>
    /// 效果： 移除負面狀態（點到的方塊消掉符合類型的狀態）
    /// </summary>
    public bool SC_RuneRemoveNegative(Pet pet, List<Block> able, int count, int blockType1, int blockType2)
    {
        // In coop the swap counts as the local player's only when this pet's serial id is among
        // the owned pets.
        if (this.IsCoopBattle)
        {
            coopIsMySwap = this.coopOwnedPet.Contains(pet.PetData.SerialId);
        }
        // Nothing starts, and false is returned, when no block can be chosen or every enemy is
        // already dead.
        if (able.Count > 0 && !isAllEnemyDead())
        {
            this.changeGameState(GameState.GAME_SWAP_BLOCK);

            foreach (Block block in able)
            {
                // Only the blocks in able become selectable and show their editing indicator.
                // Selection is limited to swapping by SwapOnly.
                block.CanSelect = true;
                if (block.EditingIndicator != null)
                    block.EditingIndicator.gameObject.SetActive(true);
            }
            selectedBlockMode = BlockAvailableMode.SwapOnly;
            displayAvailableBlocks();

            // These fields hold the rest of the purify flow: how many picks remain, that picks
            // purify, and the two block types to clear.
            this.swapCount = count;
            isPurify = true;
            this.purifyTarget1 = blockType1;
            this.purifyTarget2 = blockType2;


            // A swap tip is placed above the board showing the pick limit and the remove-trap
            // text.
            swapTips = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/PuzzleGame/UI/NGUI Pro/SwapTip")) as GameObject;
            swapTips.transform.parent = _drawAfter.transform;
            swapTips.transform.localScale = Vector3.one;
            swapTips.transform.localPosition = new Vector3(0, 165f, 0);
            var tipComp = swapTips.GetComponent<SwapTip>();
            tipComp.LimitCount = swapCount;
            if (tipComp.extraLabel != null)
                tipComp.extraLabel.text = Localization.Get("RemoveTrap");

            this._skillOnBoard = true;

            if (this.IsCoopBattle)
            {
                // An automatic simulated selection starts when the host controls a bot pet, or
                // when auto battle controls an owned pet. Otherwise a human makes the picks.
                if ((isHost && coopIsBot[pet.listIndex]) || (isAutoBattleMode && coopOwnedPet.Contains(pet.PetData.SerialId)))
                {
                    coSwapSim = StartCoroutine(SC_RuneRemoveNegativeSim(pet, able, count, blockType1, blockType2));
                }
            }
            else if (this.isAutoBattleMode)
            {
                // Outside coop, auto battle always simulates the picks. The coroutine is kept in
                // coSwapSim so it can be referenced later.
                coSwapSim = StartCoroutine(SC_RuneRemoveNegativeSim(pet, able, count, blockType1, blockType2));
            }

            return true;
        }

        return false;
    }
}
