/*
 * Resolves a pet's or god's skill cast and the Spine animation events that play it out. A cast
 * checks for disabling statuses, asks for the targets and attack values, fills pet.AttackOnTarget,
 * records the skill in the round writer and JSON logs, then switches to GAME_ATTACKING.
 * OnFinishedPetAnim then drives the rest as events arrive. Hit events apply a share of the stored
 * per-target damage through HitPet. Shake and slow-motion events change the screen and time scale.
 * Effect events bring back the UI that the cast hid and start the skill effect. End events finish
 * the hit, and cast-end events start AfterSkillCast. Floating numbers and labels are spawned from
 * prefabDamageLabel, and a FlyDamage component is configured on each one.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UniRx;
using GameEngine_Pet;
using GameEngine_Pet.Skill;
using SimpleJSON;

public partial class CoreGameSystem : MonoBehaviour
{
    /// <summary>
    ///  Damage Protection Log
    /// </summary>
    /// <param name="name"></param>
    /// <param name="index"></param>
    /// <param name="val"></param>
    protected void insertLog(string name, int index, float val)
    {
        // Waves are treated as 1-based, because the log array is indexed by wave - 1. A wave of 0
        // or less writes nothing.
        int i_wave = (int)Mode.wave;
        try {
            // The do/while(false) lets each check jump to the end with break instead of nesting.
            // The empty catch swallows any failure, such as a wave past the end of
            // _damageLogProtectionData, so logging cannot stop the battle.
            do {
                if(!(i_wave > 0))
                    break;

                // For example, wave 2 reads entry 1. A slot that is not an array gives null and
                // stops here.
                JSONArray ja = _damageLogProtectionData[i_wave - 1].AsArray;
                if (ja == null)
                    break;

                // Adds val to the stored integer and floors the sum. A stored 10 plus 2.7 gives
                // floor(12.7) = 12, and 10 plus -2.5 gives 7.
                int val1 = ja[index][name].AsInt;
                ja[index][name] = new JSONData(Mathf.FloorToInt(val1 + val));

            } while(false);
        }catch{
        }
    }

    // Pet category

    /// <summary>
    /// 设置某个pet的浮动数字，仅显示
    /// </summary>
    public FlyDamage displayBuffText(string text, Pet pet, float offset = 0)
    {        
        // Returns null in quick PvP, on the first moment of a battle or wave, for a boss during
        // its entry, for empty text, and while _top_UI is hidden (petSkillPlay hides it during a
        // player cut-in). Callers must allow for a null label.
        if (m_IsQuickPVPMode)
            return null;
        if (Mode.justBattleIn || Mode.justNextWave)
            return null;
        if (pet.PetData.IsBoss && isBossEntry)
            return null;

        if (string.IsNullOrEmpty(text) || !_top_UI.activeInHierarchy)
            return null;

        GameObject inst = null;
        if (inst == null)
        {
            // A new label is instantiated on every call. It goes under the container for the pet's
            // side and sits at the pet's standby position in that container's local space.
            inst = GameObject.Instantiate(prefabDamageLabel) as GameObject;
            if (pet.IsPlayer == true)
                inst.transform.parent = playerDamageDisplay.transform;
            else
                inst.transform.parent = enemyDamageDisplay.transform;
                
            inst.transform.localPosition = pet._standbyPosition;
            inst.transform.localScale = Vector3.one;
        }

        // NGUITools.AddMissingComponent reuses a FlyDamage already on the instance or adds one, so
        // the prefab does not need to carry it.
        FlyDamage label = NGUITools.AddMissingComponent<FlyDamage>(inst);
        label.ShowBuff(text);
        return label;
    }

    /// <summary>
    ///  设置某个pet的浮动数字，显示出伤害数字文字
    /// </summary>
    public void displayDamage(Pet pet, int damage, bool isTotal = false, bool shouldDelay = false, bool isCritical = false, bool isBlock = false)
    {        
        // Quick PvP shows no damage numbers at all. Unlike displayBuffText, this method ignores
        // the battle-entry and top-UI checks.
        if (m_IsQuickPVPMode)
            return;

        GameObject inst = null;
        if (inst == null)
        {
            inst = GameObject.Instantiate(prefabDamageLabel) as GameObject;
            if (pet.IsPlayer == true)
                inst.transform.parent = playerDamageDisplay.transform;
            else
                inst.transform.parent = enemyDamageDisplay.transform;
            inst.transform.localPosition = pet._standbyPosition;
            inst.transform.localScale = Vector3.one;
        }

        // The flags are assigned before ShowDamage, so they are already set when it runs.
        FlyDamage label = NGUITools.AddMissingComponent<FlyDamage>(inst);
        label.isTotal = isTotal;
        label.shouldDelay = shouldDelay;
        label.isCritical = isCritical;
        label.ShowDamage(damage);
    }

    /// <summary>
    /// 设置某个pet的浮动数字，显示「护盾已储存」
    /// </summary>
    public void displayDamageShieldStore(Pet pet, int damage)
    {        
        if (m_IsQuickPVPMode)
            return;

        GameObject inst = null;
        if (inst == null)
        {
            inst = GameObject.Instantiate(prefabDamageLabel) as GameObject;
            if (pet.IsPlayer == true)
                inst.transform.parent = playerDamageDisplay.transform;
            else
                inst.transform.parent = enemyDamageDisplay.transform;
            inst.transform.localPosition = pet._standbyPosition;
            inst.transform.localScale = Vector3.one;
        }

        FlyDamage label = NGUITools.AddMissingComponent<FlyDamage>(inst);
        // A stored-shield number is always shown as a total and flagged isShieldStore, whatever
        // the caller's context.
        label.isTotal = true;
        label.isShieldStore = true;
        label.ShowDamage(damage);
    }

    /// <summary>
    /// 显示BLOCK
    /// </summary>
    public void displayBlockEffect(Pet pet)
    {
        GameObject inst = null;
        if (inst == null)
        {
            // The block label is parented to the pet itself at local zero, so it follows the pet
            // instead of using the side containers. It is also not suppressed in quick PvP.
            inst = GameObject.Instantiate(prefabDamageLabel) as GameObject;
            if (pet.IsPlayer == true)
                inst.transform.parent = pet.transform;
            else
                inst.transform.parent = pet.transform;

            inst.transform.localPosition = Vector3.zero;
            inst.transform.localScale = Vector3.one;
        }

        FlyDamage label = NGUITools.AddMissingComponent<FlyDamage>(inst);
        // Block labels never wait and always count as totals before ShowBlock runs.
        label.shouldDelay = false;
        label.isTotal = true;
        label.isBlocked = true;
        label.ShowBlock();
    }

    /// <summary>
    /// Plays the divine-shield burst on a pet. Does nothing if the "DivineShieldExplore" asset
    /// fails to load.
    /// </summary>
    public void DivineShieldExploreEffect(Pet pet)
    {
        GameObject prefab = AssetsManager.LoadLSkillEffectAssetWithName("DivineShieldExplore");
        if (prefab != null)
        {
            GameObject particles = GameObject.Instantiate(prefab) as GameObject;
            particles.transform.parent = pet.gameObject.transform;
            // Offset by -10 on the pet's local z axis, with unit scale.
            particles.transform.localPosition = new Vector3(0f, 0f, -10f);
            particles.transform.localScale = Vector3.one;
            // Shaders are reset before the Spine animation starts and before the render order is
            // raised to 10.
            Utility.ResetSpineShader(particles, "Spine/Skeleton");
            Utility.ResetPariticlesShader(particles);

            SkeletonAnimation spine = particles.GetComponentInChildren<SkeletonAnimation>();
            // Plays the "Play" animation once on track 2, without looping, if the effect has a
            // skeleton.
            if(spine)
                spine.state.SetAnimation(2, "Play", false);

            Utility.ResetRenderOrder(particles, 10, true);
            AudioSource a1 = particles.GetComponentInChildren<AudioSource>();
            if (a1 != null)
            {
                // The effect's sound follows the player's local SFX volume setting.
                a1.volume = Config.CurrentSetting[ConfigKey.kLocalSettingSFX].AsFloat;
            }

            // The particles are destroyed after 3 seconds, however long the animation runs.
            GameObject.Destroy(particles, 3f);
        }
    }

    /// <summary>
    /// Shows a healing number. When no parent is given it goes under _panel.
    /// </summary>
    public void displayHealingPoints(int hp, Vector3 fromPos, Vector3 offset, Vector3 scale, GameObject parent = null)
    {
        if (parent == null)
            parent = _panel;

        GameObject inst = GameObject.Instantiate(prefabDamageLabel) as GameObject;
        inst.transform.parent = parent.transform;
        // Order matters here. The world position is set after parenting, and only then is the
        // offset added in local space. A point that lands at local (100, 50, 0) with offset (0,
        // 30, 0) ends at (100, 80, 0).
        inst.transform.position = fromPos;
        inst.transform.localPosition += offset;
        inst.transform.localScale = scale;

        FlyDamage label = NGUITools.AddMissingComponent<FlyDamage>(inst);
        label.isTotal = true;
        // The label also gets the caller's scale as its base scale.
        label.scaleBase = scale;
        label.ShowHeal(hp);
    }

    #region delay skill

    /// <summary>
    /// Goes through each property of sender.skillUsing. A property is either deferred into
    /// sender.delaySkill or applied at once if its conditions pass. Nothing happens when no skill
    /// is in use.
    /// </summary>
    protected void newBuffStatusFromPet(Pet sender)
    {
        SkillInfo_v2 skill = sender.skillUsing;
        if (skill != null)
        {
            foreach (SkillProperty_v2 p in skill.Properties)
            {
                bool flag = true;

                // Only a property with exactly one condition can be deferred. Properties with zero
                // or several conditions go straight to the immediate check.
                bool delay = p.Conditions.Count == 1;
                if (delay)
                {
                    SkillConditionUnit unit = SkillDelayTiming(p.Conditions[0]);
                    if (unit == SkillConditionUnit.Move ||
                        unit == SkillConditionUnit.Round ||
                        unit == SkillConditionUnit.Wave ||
                        unit == SkillConditionUnit.Battle) {

                        flag = false;
                        // The entry holds the whole skill and the timing unit. Its countdown is
                        // read from the condition, and removeAfterActive is the string "true".
                        // Each deferred property adds its own entry.
                        DelayedSkill delayedData = new DelayedSkill { skill = skill, when = unit };
                        delayedData.remain.Value = SkillDelayTurns(p.Conditions[0]);
                        delayedData.removeAfterActive.Value = "true";
                        sender.delaySkill.Add(delayedData);
                    }
                }
                
                // Deferred properties (flag false) are skipped here. The rest are applied only if
                // their conditions hold.
                if(flag && checkConditionProperties(sender, p.Conditions, 0))
                    checkAffectProperties(sender, p.Affects, true);
            }
        }
    }
    #endregion

    /// <summary>
    /// A cast with no cut-in, voice or UI toggling. It still writes the skill record, updates EP,
    /// sets playingSkill and refills blocks, then hands off to pet.SkipSkillPlay. Returns true only
    /// when the cast goes ahead.
    /// </summary>
    protected virtual bool petSkipSkillPlay(Pet pet   )
    {
        // No cast during GAME_WORKING, and no state is changed.
        if(_gameState == GameState.GAME_WORKING)
            return false;

        // 讓ehp/php顯示正常
        Mode.justBattleIn = false;

        // battle effect
        if (pet.negative.Silenced || pet.negative.Paralysis || pet.negative.Sleep || pet.negative.Restrict || pet.negative.IceSeal)
        {
            // Only the first matching status is logged, in this order: Silenced, Paralysis, Sleep,
            // Restrict, IceSeal. A pet that is both asleep and ice-sealed logs "Sleep".
            if (pet.negative.Silenced)
            {
                damageLog.Add(new JSONData("Silenced"));
            }
            else if (pet.negative.Paralysis)
            {
                damageLog.Add(new JSONData("Paralysis"));
            }
            else if (pet.negative.Sleep)
            {
                damageLog.Add(new JSONData("Sleep"));
            }
            else if (pet.negative.Restrict)
            {
                damageLog.Add(new JSONData("Restrict"));
            }
            else if (pet.negative.IceSeal)
            {
                damageLog.Add(new JSONData("IceSeal"));
            }

            // RestoreSkillCD runs on the blocked path as well as the cast path.
            pet.RestoreSkillCD();

            return false;
        }

        pet.RestoreSkillCD();
        pet.PerpareAttack = true;

        SkillInfo_v2 skill = pet.runtimeSkill.skill;

        // Get whole base damage
        List<Pet> targets = null;
        // Returns the attack vector and fills targets through the out parameter. The loop below
        // needs targets to be non-null.
        pet.CurrentSkillAttack = calculateCurrentSkillDamage(pet, skill, out targets);

        // will check when cut scene finished
        pet.skillUsing = skill;

        // write data
        pet.skillWriter = new BattleSkillWriter.Skill
        {
            serial = !pet.IsGod
                     ? pet.PetData.SerialId
                     : string.Empty,
            id = skill.SkillID
        };
        // Gods are recorded with an empty serial. Only pets carry a SerialId in the round's skill
        // list.
        RoundWriter.skill.list.Add(pet.skillWriter);


        // Attack 
        foreach (Pet item in targets)
        {
            // Add to who pet will attack
            pet.AttackOnTarget[item] = PetAttack(pet, item, pet.CurrentSkillAttack, true);

            // Add to who pet will receive attack
            item.whoAttackMe.AddUnqiue(pet);

            // Target serials are logged only when targetLog exists for this turn.
            if(targetLog != null)
                targetLog.Add(new JSONData(item.PetData.SerialId));
        }
        // AttackOnTarget is assigned per target pet, so a pet listed twice in targets counts once.
        // AOE is set when it holds more than one entry.
        pet.AOE = pet.AttackOnTarget.Count > 1;

        // The rune comes from the z component of the attack vector, or from the pet's own property
        // when there is no vector.
        if(pet.CurrentSkillAttack != null)
            pet.attackRune = (int)pet.CurrentSkillAttack.z;
        else
            pet.attackRune = (int)pet.GetProperty();
        
        // In the tutorial, the guide finger is hidden once the god casts.
        if(pet.IsGod && isGuide)
        {
            modeTutorialGuide.HideFinger();
        }

        if (pet.PetData != null)
        {
			pet.SkipSkillPlay(); // 精靈
        }

        Mode.SkillCast(pet); // update EP

        // playingSkill and GAME_ATTACKING mark the cast as under way, and FillBlocks(false)
        // follows them.
        playingSkill = true;
        pet.PerpareAttack = false;
        changeGameState(GameState.GAME_ATTACKING);

        FillBlocks(false);
        return true;
    }


    /// <summary>
    /// Leaner than the other two cast paths. It writes no skill record, hides no guide finger,
    /// makes no EP update, leaves playingSkill unset and does not call FillBlocks. It only resolves
    /// targets and damage and then switches to attacking.
    /// </summary>
    protected virtual bool petSkillPlayNoAnimation(Pet pet)
    {
        if(_gameState == GameState.GAME_WORKING)
            return false;

        // 讓ehp/php顯示正常
        Mode.justBattleIn = false;

        // battle effect
        if (pet.negative.Silenced || pet.negative.Paralysis || pet.negative.Sleep || pet.negative.Restrict || pet.negative.IceSeal)
        {
            if (pet.negative.Silenced)
            {
                damageLog.Add(new JSONData("Silenced"));
            }
            else if (pet.negative.Paralysis)
            {
                damageLog.Add(new JSONData("Paralysis"));
            }
            else if (pet.negative.Sleep)
            {
                damageLog.Add(new JSONData("Sleep"));
            }
            else if (pet.negative.Restrict)
            {
                damageLog.Add(new JSONData("Restrict"));
            }
            else if (pet.negative.IceSeal)
            {
                damageLog.Add(new JSONData("IceSeal"));
            }

            pet.RestoreSkillCD();

            return false;
        }

        pet.RestoreSkillCD();
        pet.PerpareAttack = true;

        SkillInfo_v2 skill = pet.runtimeSkill.skill;

        // Get whole base damage
        List<Pet> targets = null;
        pet.CurrentSkillAttack = calculateCurrentSkillDamage(pet, skill, out targets);

        // will check when cut scene finished
        pet.skillUsing = skill;

        // Attack 
        foreach (Pet item in targets)
        {
            // Add to who pet will attack
            pet.AttackOnTarget[item] = PetAttack(pet, item, pet.CurrentSkillAttack, true);

            // Add to who pet will receive attack
            item.whoAttackMe.AddUnqiue(pet);

            if(targetLog != null)
                targetLog.Add(new JSONData(item.PetData.SerialId));
        }
        pet.AOE = pet.AttackOnTarget.Count > 1;

        if(pet.CurrentSkillAttack != null)
            pet.attackRune = (int)pet.CurrentSkillAttack.z;
        else
            pet.attackRune = (int)pet.GetProperty();
        
        changeGameState(GameState.GAME_ATTACKING);
        return true;
    }
    /// <summary>
    /// The full cast with cut-in, voice and UI handling. The rest of the turn then follows from the
    /// animation events handled in OnFinishedPetAnim.
    /// </summary>
    protected virtual bool petSkillPlay(Pet pet)
    {
        if(_gameState == GameState.GAME_WORKING)
            return false;

        // 讓ehp/php顯示正常
        Mode.justBattleIn = false;

        // battle effect
        if (pet.negative.Silenced || pet.negative.Paralysis || pet.negative.Sleep || pet.negative.Restrict || pet.negative.IceSeal)
        {
            // Unlike the quieter paths, this one also shows the localized status as floating text.
            // The damage log is written even when displayBuffText returns null.
            if (pet.negative.Silenced)
            {
                displayBuffText(Localization.Get("Silenced"), pet, 0);
                damageLog.Add(new JSONData("Silenced"));
            }
            else if (pet.negative.Paralysis)
            {
                displayBuffText(Localization.Get("Paralysis"), pet, 0);
                damageLog.Add(new JSONData("Paralysis"));
            }
            else if (pet.negative.Sleep)
            {
                displayBuffText(Localization.Get("Sleep"), pet, 0);
                damageLog.Add(new JSONData("Sleep"));
            }
            else if (pet.negative.Restrict)
            {
                displayBuffText(Localization.Get("buff_restrict"), pet, 0);
                damageLog.Add(new JSONData("Restrict"));
            }
            else if (pet.negative.IceSeal)
            {
                displayBuffText(Localization.Get("buff_ice"), pet, 0);
                damageLog.Add(new JSONData("IceSeal"));
            }

            pet.RestoreSkillCD();

            return false;
        }

        pet.RestoreSkillCD();
        pet.PerpareAttack = true;

        SkillInfo_v2 skill = pet.runtimeSkill.skill;

        // Get whole base damage
        List<Pet> targets = null;
        pet.CurrentSkillAttack = calculateCurrentSkillDamage(pet, skill, out targets);

        // will check when cut scene finished
        pet.skillUsing = skill;

        // write data
        pet.skillWriter = new BattleSkillWriter.Skill
        {
            serial = !pet.IsGod
                     ? pet.PetData.SerialId
                     : string.Empty,
            id = skill.SkillID
        };
        RoundWriter.skill.list.Add(pet.skillWriter);

        // Attack 
        foreach (Pet item in targets)
        {
            // Add to who pet will attack
            pet.AttackOnTarget[item] = PetAttack(pet, item, pet.CurrentSkillAttack, true);

            // Add to who pet will receive attack
            item.whoAttackMe.AddUnqiue(pet);

            if(targetLog != null)
                targetLog.Add(new JSONData(item.PetData.SerialId));
        }
        pet.AOE = pet.AttackOnTarget.Count > 1;

        if(pet.CurrentSkillAttack != null)
            pet.attackRune = (int)pet.CurrentSkillAttack.z;
        else
            pet.attackRune = (int)pet.GetProperty();
        
        if(pet.IsGod && isGuide)
        {
            modeTutorialGuide.HideFinger();
        }

        // Stays empty unless a voice line should play.
        string SFXstring = string.Empty;
        if (pet.PetData != null)
        {
            // A player pet's cut-in hides both HP bars and the top UI. They come back in the
            // SkillCastPlay callback, or at once under PvP simulation.
            if(pet.IsPlayer)
            {
                activatePlayerHPBar(false);
                activateEnemyHPBar(false);
                
                _top_UI.SetActive(false);
            }

            // PvP simulation brings the UI straight back and skips the cut-in animation.
            if (m_IsPvPSimulation)
            {
                _top_UI.SetActive(true);

                activatePlayerHPBar(true);
                activateEnemyHPBar(true);

				pet.SkipSkillCastPlay();
            }
            else
            {
                pet.SkillCastPlay(ui.cutScene, _panel, () =>
                {
                    _top_UI.SetActive(true);
                    
                    activatePlayerHPBar(true);
                    activateEnemyHPBar(true);
                });
            }

            pet.superAttackReadyPlay(false);
            // The voice path is built from pet_id. An id of "101" gives
            // "/voice/voice_skill_101.mp3".
            SFXstring = string.Format("/voice/voice_skill_{0}.mp3", pet.PetData.pet_id);
            updateTurnUI();

            _top_field.GetComponent<Field>().darkPlay();
        }
        else if (pet.GodData != null)
        {
            // Co-op battles and the tutorial ignore the skip setting, so the god animation always
            // plays there.
            bool skip = Mode.skipGodSkillAni;
            if(IsCoopBattle)
                skip = false;

            if(isGuide)
                skip = false;

			pet.SkillCastAnimationPlay(skip);
            // A skipped god animation jumps straight to OnClick_SkipAni and sets no voice line.
            if(skip)
            {
                OnClick_SkipAni();
            }
            else
            {
                SFXstring = string.Format("/voice/voice_skill_{0}.mp3", pet.GodData.pet_id);
            }


            // The player grid is hidden here. A SkillEffectShow or SkipSkillEffect event shows it
            // again.
            _playerPetsGrid.gameObject.SetActive(false);

        }

        if (!string.IsNullOrEmpty(SFXstring))
        {
			// && binds tighter than ||, so flag is true when the skip setting for this caster's
			// kind is on. The voice plays unless flag is set, but always plays in co-op.
			bool flag = !pet.IsGod && Mode.skipPetSkillAni ||
						 pet.IsGod && Mode.skipGodSkillAni;

			if(IsCoopBattle || !flag)
                SoundManger.SharedInstance.PlayVoice(SFXstring, true);
        }
        

        Mode.SkillCast(pet); // update EP

        playingSkill = true;
        pet.PerpareAttack = false;
        changeGameState(GameState.GAME_ATTACKING);

        FillBlocks(false);
        return true;
    }

    /// <summary>
    /// Wraps petSkillPlay in a turn log entry. The action is "skill", and whatever lands in
    /// affectLog during the cast is stored under "affect". The entry is closed even when the cast
    /// is refused.
    /// </summary>
    public void godPetSkillPlay(Pet god)
    {
        var obj = AttackTurnLogStart(god);
        obj["action"] = new JSONData("skill");
        // affectLog is replaced before the cast so only this turn's effects are gathered.
        affectLog = new JSONArray();
        if(petSkillPlay(god))
        {
            _skillOnBoard = false;
            god.skipCutScene = false;

            AttackStartUI();

            // The player's own god resets its primary skill cooldown and disables the button. In
            // normal mode it also marks the mission as having used the god skill.
            if(!god.IsEnemy)
            {
                godball.PrimarySkillBranch.ResetCD();
                godball.SetPrimarySkillActive(false);

                if(Mode is BattleMode_Normal)
                {
                    modeNormal.missionMarker.hasUseGodSkill = true;
                }
            }

            // Background music pauses here and resumes in OnFinishedPetAnim on one of the end
            // events.
            SoundManger.PauseBackgroundMusic();
            _top_UI.SetActive(false);
            activateEnemyHPBar(false); 
            activatePlayerHPBar(false);
         
            // The god's parent object is shown for the cast. It is hidden again on AttackEnd,
            // SkillCastEnd or SkipAniHit.
            god.transform.parent.gameObject.SetActive(true);
        }
        obj["affect"] = affectLog;
        AttackTurnLogEnd(obj);
    }

    /// <summary>
    /// Only in tutorial 991 from wave 2 onward. It points the finger at the first pet in
    /// _playerPets order whose skill cooldown is 0 or less.
    /// </summary>
    protected internal void showTapFingerForSkillUserGuide()
    {
        if(isGuide && Mode is BattleMode_Guide991 && Mode.wave >= 2)
        {
            // everybody's dead
            if(isAllEnemyDead()) return;

            Pet petGuide = null;
            foreach(Pet item in _playerPets)
            {
                if(item.GetSkillCD() <= 0)
                {
                    petGuide = item;
                    break;
                }
            }

            if(petGuide != null)
            {
                modeTutorialGuide.GuideSkill(petGuide);
            }
        }
    }   
    // animation event definition
    public void OnFinishedPetAnim(Pet sender, Spine.Event e)
    {
        // With no enemies left, every event is ignored, DieEnd and TransformEnd included.
        if(_enemyPets.Count == 0)
            return;

        // These three end events share the finish steps. Each then gets its own step below.
        if (e.Data.Name == "AttackEnd" || 
            e.Data.Name == "SkillCastEnd" || 
            e.Data.Name == "SkipAniHit")
        {
            // Pets finish their hit here. Gods finish on EffectShowEnd instead.
            if(!sender.IsGod)
                HitFinish(sender);

            if (sender.GodData != null)
            {
                sender.gameObject.transform.parent.gameObject.SetActive(false);
            }

            if (SoundManger.SharedInstance.isBGMPause && !m_IsQuickPVPMode)
            {
                SoundManger.ResumeBackgroundMusic();
            }

            if(sender.IsEnemy && isGuide)
            {
                CheckLose();
            }

            if (e.Data.Name == "SkillCastEnd")
            {
                if(ui != null)
                {                    
                    _top_UI.SetActive(true);
                    _panel.SetActive(true);
                    
                    ui.btnSkipAni.gameObject.SetActive(false);
                }

                if(!sender.IsGod)
                {
                    // AfterSkillCast runs as a coroutine on the pet, not on this component.
                    sender.StartCoroutine(AfterSkillCast (sender));
                }
            }
            else if (e.Data.Name == "AttackEnd")
            {                
                if (!sender.IsEnemy)
                {
                    // After a player's normal attack, its attack charge goes back to 0.
                    // waitAttackNormal is cleared for either side.
                    SetPlayerAttackCharge(sender.PetData.SerialId, 0);
                    _lastAnimationName = "AttackEnd";
                }

                waitAttackNormal = false;
            }
        }
        else if (e.Data.Name == "AttackedEnd" || e.Data.Name == "CriticalAttackedEnd")
        {
            if(sender.IsEnemy && sender.IsDead())
            {
                // Empties the HP bar of an enemy that died from the hit.
                sender._hpBarGuage.setProgress(0, 0.3f);
            }
        }
        else if (e.Data.Name == "Hit" || e.Data.Name == "CriticalHit")
        {
            // e.Float is the share of the stored damage this hit deals. HitPet clamps it.
            HitPet(sender, e, e.Float);
        }
        else if (e.Data.Name == "Shake")
        {
            // e.Int sets the shake strength. 0 and 5 give a short 0.4 shake over range 18,
            // vertical for 0 and horizontal for 5. Values 1 to 4 keep 1.5 and any direction, with
            // ranges 24, 48, 96 and 192. Any other value keeps 1.5 and leaves the previous range.
            _pShakingScreen = 1.5f;
            _pShakeDirection = ShakeDirection.Anywhere;

            if (e.Int == 0 || e.Int == 5)
            {
                _pShakingScreen = 0.4f;
                _pShakeRange = 18f;

                if(e.Int == 0)
                {
                    _pShakeDirection = ShakeDirection.Vertical;
                }
                else
                {
                    _pShakeDirection = ShakeDirection.Horisonal;
                }
            }
            else if (e.Int == 1)
            {
                _pShakeRange = 24f;
            }
            else if (e.Int == 2)
            {
                _pShakeRange = 48f;
            }
            else if (e.Int == 3)
            {
                _pShakeRange = 96f;
            }
            else if (e.Int == 4)
            {
                _pShakeRange = 192f;
            }
   
        }
        // special case 
        else if (e.Data.Name == "Tackle")
        {
            // A Tackle event is passed to every stored target that still exists.
            foreach (Pet item in sender.AttackOnTarget.Keys)
            {
                if (item == null)
                    continue;
                   
                item.TacklePlay(e);
            }
        }
        else if (e.Data.Name == "SlowMotionOn")
        {
            // Slow motion never goes below 0.1 and is ignored in quick PvP. SlowMotionOff goes
            // back to _current_game_speed.
            if (!m_IsQuickPVPMode)
                Time.timeScale = Mathf.Max(e.Float, 0.1f);
        }
        else if (e.Data.Name == "SlowMotionOff")
        {
            if (!m_IsQuickPVPMode)
                Time.timeScale = _current_game_speed;
        }
        else if (e.Data.Name == "SkillEffectShow" || e.Data.Name == "SkipSkillEffect")
        {
            // The effect plays once per cast, guarded by effectPlayed. SkipSkillEffect forces the
            // UI restore and the effect even if it already played.
            if (!sender.effectPlayed ||
                e.Data.Name == "SkipSkillEffect")
            {
                _top_UI.SetActive(true);
                _panel.SetActive(true);
                
                ui.btnSkipAni.gameObject.SetActive(false);

                if (_playerPetsGrid != null)
                    _playerPetsGrid.gameObject.SetActive(true);

                foreach (Pet item in _enemyPets)
                {
                    // In PvE each enemy's own HP bar comes back. In PvP those bars stay hidden.
                    // Buff icons return on both sides either way.
                    if (item != null && !IsPVPBattle)
                    {
                        item.HPBarObject.SetActive(true);

                        if (item.BuffIconConainer != null)
                            item.BuffIconConainer.gameObject.SetActive(true);
                    }
                    else if (item != null && IsPVPBattle)
                    {
                        item.HPBarObject.SetActive(false);

                        if (item.BuffIconConainer != null)
                            item.BuffIconConainer.gameObject.SetActive(true);
                    }
                }
                    
                foreach (Pet item in _playerPets)
                {
                    if (item != null && item.BuffIconConainer != null)
                        item.BuffIconConainer.gameObject.SetActive(true);
                }
                
                string effectName = string.Empty;
                if(!string.IsNullOrEmpty(e.String))
                {
                    // A name in the event wins, with carriage returns and newlines trimmed.
                    // Otherwise gods use lowercase "skill" plus pet_id, and pets use "Skill" plus
                    // SkillID, so SkillID 305 gives "Skill305".
                    effectName = e.String.TrimEnd('\r', '\n').TrimStart('\r', '\n');
                }
                else if (sender.IsGod)
                {
                    effectName = "skill" + sender.GodData.pet_id;
                }
                else
                {
                    effectName = "Skill" + sender.runtimeSkill.skill.SkillID;
                }
                
                {
                    bool needSpeedup = false;
                    // A positive e.Int asks for a sped-up effect.
                    if(e.Int > 0)
                    {
                        needSpeedup = true;
                    }

                    // Under PvP simulation, effectPlayed is still set even though nothing is
                    // played.
                    if(!m_IsPvPSimulation)
                    {
                        sender.SkillEffectPlay(effectName, _PetHoldPanel, needSpeedup);
                    }

                    sender.effectPlayed = true;
                }
            }
        }
        else if (e.Data.Name == "EffectShowEnd")
        {
            // This is where a god's cast ends. It finishes the hit, clears both cut-scene flags
            // and starts AfterSkillCast on this component.
            if(sender.IsGod)
            {
                HitFinish(sender);
                skipCutScene = false;
                godCutScene = false;
                StartCoroutine(AfterSkillCast (sender));
            }
        }
        else if (e.Data.Name == "TransformEnd")
        {
            // Builds a new panel from the sender's data with pet_id "1023". The new pet keeps the
            // tag, standby position and current HP.
            PetSerializedData_v2 data = sender.PetData;
            data.pet_id = "1023";

            createPetPanelObject(data, !sender.IsEnemy, delegate(PetPanel pp)
            {
                PetPanel panel = pp;
                panel.setStandByPostion(sender._standbyPosition);

                Pet pet = panel._petObject.GetComponent<Pet>();
                pet._tag = sender._tag;

                pet.setHP(sender.GetHP());

                // On the enemy side, the old pet is taken out of _enemyPets and its parent
                // destroyed, and the new pet joins with its skill cooldown raised by 1.
                if (sender.IsEnemy)
                {
                    _enemyPets.Remove(sender);
                    Destroy(sender.gameObject.transform.parent.gameObject);
                    _enemyPets.Add(pet);

                    pet.setIsEnemy(true);
                    pet.IncSkillCD(1, false);

                    updateTurnUI();
                }
                
                pet.IdlePlay();

                // nextRound runs inside the creation callback, so the round moves on only once the
                // new pet exists.
                nextRound();
             } );
        }
        else if (e.Data.Name == "DieEnd")
        {
            // DieEnd hands the dying pet to KillEnemey.
            KillEnemey(sender);
        }
    }

    /// <summary>
    /// Applies one hit's share of each stored target's damage. It shows the numbers, lowers the
    /// displayed HP and plays the target's hit motion.
    /// </summary>
    private void HitPet(Pet pet, Spine.Event e, float percent)
    {
        Pet to;
        // percent is clamped to 0..1, so 1.4 becomes 1. At 0 no damage is shown, but the hit
        // motion below still plays.
        percent = Mathf.Clamp01(percent);
        bool active = (percent.CompareTo(0) > 0) && (percent.CompareTo(1) <= 0);

        if(DamageDoneGroup && IsDeathMatch && !m_IsQuickPVPMode )
        {
            // In death matches the counter aims at the running total plus the full stored damage.
            // A total of 1000 with targets at 300 and 450 aims at 1750.
            float sum = pet.AttackOnTarget.Sum(x=>x.Value.damage);
                                        
            if(pet.IsPlayer)
            {
                UI_playerDamageDeal.SetTargetNumber(Mathf.FloorToInt(playerDamageDeal.Value+sum), 1.0f);                
            }
            else
            {
                UI_enemyDamageDeal.SetTargetNumber(Mathf.FloorToInt(enemyDamageDeal.Value+sum), 1.0f);                
            }
        }
        else if(DamageDoneGroup)
        {
            // Outside death matches, or in quick PvP, the damage-done group is hidden.
            DamageDoneGroup.gameObject.SetActive(false);
        }

        foreach (var item in pet.AttackOnTarget)
        {                                          
            to = item.Key;
            // Targets with zero or negative damage get no combo count, no number and no hit
            // motion.
            if (to == null || item.Value.damage <= 0)
                continue;

            if(_hitCombo_UI != null)
                _hitCombo_UI.Add();

            if (active)
            {
                // Floors the share, so damage 1000 at percent 0.35 deals 350.
                int deal = Mathf.FloorToInt(item.Value.damage * percent);
                damageOnPetDisplay(deal, to, false);

                if (item.Value.isBlock)
                    displayBlockEffect(to);

                // update damaged display
				if(IsPVP)
				{
					// PvP lowers a team-wide displayed HP and bar. Other modes lower each pet's
					// own hpDisplay and bar.
					int hp = 0, hpMax = 0;
					if(to.IsPlayer) 
					{
						Mode.phpDisplay -= deal;
						hp = Mode.phpDisplay;
                        hpMax = Mode.GetPlayerHPMax(true);
						
                        if(ui.playerHpBar != null)
                            ui.playerHpBar.Set(hp, hpMax);
					}
					else 
					{    
						Mode.ehpDisplay -= deal;
						hp = Mode.ehpDisplay;
                        hpMax = Mode.GetEnemyHPMax(true);
                        
                        if(ui.enemyHpBar != null)
                            ui.enemyHpBar.Set(hp, hpMax);
					}
				}
				else 
				{
                    to.hpDisplay -= deal;
					// The bar is set to the ratio of displayed HP to max HP.
					float n = to.hpDisplay/to.GetMaxHP(true);
                    to.SetHpBar(n);
	            }	
			}
            
            // play hit motion
            if(m_IsPvPSimulation)
            {
                // The hit motion plays for every damaged target, even when percent was 0.
                to.SkipAttackPlay();
            }
            else
            {
                to.AttackedPlay(e, BlockType.COLOR_DARK);
            }
        }
    }	
}
