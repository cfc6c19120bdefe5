using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Spine;
using Spine.Unity;
using GameEngine_Pet;
using GameEngine_Pet.Skill;
using KizunaAffect;

/// <summary>
/// A pet (or god) in battle: its data, side, HP, cooldowns, buffs and the state of its attack.
/// Its animations run on the Spine skeleton; since the skeletons are blank, a finished attack,
/// cast or death animation raises the battle's own steps (Hit, AttackEnd, SkillCastEnd, ...)
/// through core.OnFinishedPetAnim, so the battle goes on without the animation events.
/// </summary>
public partial class Pet : MonoBehaviour
{
    /// <summary>The abilities a pet fights with.</summary>
    public class PetAbility
    {
        public float attack;
        public float hp;
        public float recovery;
        public float speed;
        public float critRate;
        public float critDamage;
        public float blockRate;
        public float blockPercent;
        /// <summary>Current HP over max HP (0..1).</summary>
        public float hpPercent = 1f;
    }

    /// <summary>The ailments (negative) or immunities (negativeImmune) a pet's buffs give it.</summary>
    public class StatusFlags
    {
        public bool Burning, Poisoned, Silenced, Darkening, Paralysis, Taunt, Gravity, Corruption, Sleep, Restrict, IceSeal;

        public void Clear()
        {
            Burning = Poisoned = Silenced = Darkening = Paralysis = Taunt = Gravity = Corruption = Sleep = Restrict = IceSeal = false;
        }
    }

    /// <summary>The pet's skill as the battle uses it.</summary>
    public class RuntimeSkill
    {
        public SkillInfo_v2 skill;
        public bool HasSkill { get { return skill != null && !string.IsNullOrEmpty(skill.SkillID); } }
    }

    public CoreGameSystem core;
    public PetSerializedData_v2 PetData;
    public GodSerializedData GodData;
    public RuntimeSkill runtimeSkill = new RuntimeSkill();
    public SkillInfo_v2 skillUsing;
    public BattleSkillWriter.Skill skillWriter;
    public List<DelayedSkill> delaySkill = new List<DelayedSkill>();
    public List<AffectSkill> kizunaAffects = new List<AffectSkill>();
    public bool kizunaOpen;

    public SkeletonAnimation SkeletonAnim;
    public int _skillCastAnimatinTrackIndex = 0;
    public TargetMarker targetMarker;
    public GameObject HPBarObject;
    public HPBarGuage _hpBarGuage;
    public Transform BuffIconConainer;
    public UILabel _skillTurnLabel;
    public UISprite hpBarProperty;
    public PetIconController_v2 battleIcon;
    public PetSoundManager soundManager;

    public string _tag = string.Empty;
    public int listIndex;
    public Vector3 _standbyPosition;
    public float petEntryRound;

    bool isEnemy;
    SecretFloat hp;
    public float hpDisplay;
    public SecretInt AttackCD;
    SecretInt skillCD;

    public StatusFlags negative = new StatusFlags();
    public StatusFlags negativeImmune = new StatusFlags();
    readonly List<Status_Buff> buffs = new List<Status_Buff>();

    public CurrentRoundAttack CurrentNormalAttack;
    public CurrentRoundAttack CurrentSkillAttack;
    public Dictionary<Pet, DamageContainer> AttackOnTarget = new Dictionary<Pet, DamageContainer>();
    public List<Pet> whoAttackMe = new List<Pet>();
    public List<Pet> attackList = new List<Pet>();
    public List<BlockType> runeList = new List<BlockType>();
    public List<Pet> skill150Targets;
    public SecretFloat DestroyedRune;
    public float charger;
    public float baseExtra;
    public float buffExtra;
    public int attackRune;
    public bool AOE;
    public bool PerpareAttack;
    public bool AttackFinished;
    public bool isSkillAttack;
    public bool hadReflect;
    public bool effectPlayed;
    public bool skipCutScene;
    public bool showEffectAfterMoveIn;
    public SecretInt KeepingDamage;

    public bool _didMoved;
    public bool _isTackling;
    public bool IsDeadFinish;
    public bool isDyingAnimating;
    /// <summary>Set while the pet is to be revived at the end of the attack (with rebornHeal of its max HP).</summary>
    public bool wtfJesus;
    public float rebornHeal;

    bool hitAnimating;
    bool skillPlaying;
    bool hidden;

    public bool IsEnemy { get { return isEnemy; } }
    public bool IsPlayer { get { return !isEnemy; } }
    public bool IsGod { get { return GodData != null; } }
    public bool IsHidden { get { return hidden; } set { hidden = value; } }
    public bool IsHitAnimating { get { return hitAnimating; } }
    public bool IsSkillPlaying { get { return skillPlaying; } }

    public void setIsEnemy(bool enemy)
    {
        isEnemy = enemy;
    }

    #region data and abilities

    /// <summary>Takes the pet's data: HP, cooldowns and skill start full.</summary>
    public void Setup(CoreGameSystem core, PetSerializedData_v2 data, bool enemy)
    {
        this.core = core;
        PetData = data;
        isEnemy = enemy;
        hp = data.FullHP.Value > 0 ? data.FullHP.Value : data.CurrentHP.Value;
        hpDisplay = hp;
        AttackCD = data.AttackMaxCd;
        runtimeSkill.skill = data.Skill;
        skillCD = data.Skill != null ? data.Skill.MaxCD : 0;
    }

    /// <summary>Takes a god's data; a god has no HP of its own and casts its skill only.</summary>
    public void Setup(CoreGameSystem core, GodSerializedData data, bool enemy)
    {
        this.core = core;
        GodData = data;
        isEnemy = enemy;
        runtimeSkill.skill = data.Skill;
        skillCD = data.Skill != null ? data.Skill.MaxCD : 0;
    }

    public PetAbility Ability { get { return GetAbility(true); } }

    /// <summary>The pet's abilities, with its buffs' changes when withBuff.</summary>
    public PetAbility GetAbility(bool withBuff)
    {
        var a = new PetAbility();
        if (PetData != null)
        {
            a.attack = PetData.Attack.Value;
            a.hp = PetData.FullHP.Value;
            a.recovery = PetData.RecoveryHP.Value;
            a.speed = PetData.Speed;
            a.critRate = PetData.CritRate;
            a.critDamage = PetData.CritDamage;
            a.blockRate = PetData.BlockRate;
            a.blockPercent = PetData.BlockPercent;
        }
        else if (GodData != null)
        {
            a.attack = GodData.Attack.Value;
            a.hp = GodData.CurrentHP.Value;
            a.recovery = GodData.RecoveryHP.Value;
        }
        if (withBuff)
        {
            float atk = a.attack, hpBase = a.hp, rec = a.recovery;
            foreach (var b in GetAllBuffs<BuffAbility>())
            {
                a.attack += b.GetAddon(BuffAbility.Which.Attack, atk);
                a.hp += b.GetAddon(BuffAbility.Which.HP, hpBase);
                a.recovery += b.GetAddon(BuffAbility.Which.Recovery, rec);
            }
            a.attack = Mathf.Max(0f, a.attack);
            a.recovery = Mathf.Max(0f, a.recovery);
        }
        float max = GetMaxHP(true);
        a.hpPercent = max > 0 ? Mathf.Clamp01(GetHP() / max) : 0f;
        return a;
    }

    public float GetAttack() { return GetAbility(true).attack; }
    public float GetRHP() { return GetAbility(true).recovery; }

    /// <summary>The pet's element: its data's, or what a property buff turned it into.</summary>
    public BlockType GetProperty()
    {
        foreach (var r in GetAllBuffs<StatusPetProperty.Replace>())
            return r.property;
        if (PetData != null) return PetData.Property;
        if (GodData != null) return GodData.Property;
        return BlockType.NONE;
    }

    public PetClan GetClan()
    {
        if (PetData != null && PetData.ClanList.Count > 0) return PetData.ClanList[0];
        return null;
    }

    public static string GetPropertySpriteName(BlockType property)
    {
        switch (property)
        {
            case BlockType.COLOR_RED: return "property_fire";
            case BlockType.COLOR_BLUE: return "property_water";
            case BlockType.COLOR_GREEN: return "property_grass";
            case BlockType.COLOR_YELLOW: return "property_elec";
            case BlockType.COLOR_DARK: return "property_dark";
        }
        return string.Empty;
    }

    #endregion

    #region HP

    public float GetHP() { return hp; }

    public float GetMaxHP(bool withBuff)
    {
        if (PetData == null) return GodData != null ? GodData.CurrentHP.Value : 0f;
        float max = PetData.FullHP.Value;
        if (withBuff)
            foreach (var b in GetAllBuffs<BuffAbility>())
                max += b.GetAddon(BuffAbility.Which.HP, PetData.FullHP.Value);
        return Mathf.Max(1f, max);
    }

    /// <summary>Sets the HP, kept within 0 and the max; the display follows.</summary>
    public void setHP(float value)
    {
        hp = Mathf.Clamp(value, 0f, GetMaxHP(true));
        hpDisplay = hp;
        SetHpBar(GetMaxHP(true) > 0 ? hp / GetMaxHP(true) : 0f);
    }

    public void HealHP(float heal)
    {
        if (heal > 0 && IsAlive()) setHP(hp + heal);
    }

    public void SetHpBar(float ratio)
    {
        if (_hpBarGuage != null) _hpBarGuage.setProgress(Mathf.Clamp01(ratio), 0.3f);
    }

    /// <summary>
    /// Dead when out of HP: a player pet (and, in PvP, any pet) by its side's shared HP, an enemy
    /// by its own.
    /// </summary>
    public bool IsDead()
    {
        if (core != null && core.Mode != null && !IsGod && (IsPlayer || core.IsPVPBattle))
            return IsPlayer ? core.Mode.GetPlayerHP(false) <= 0 : core.Mode.GetEnemyHP() <= 0;
        return hp <= 0f;
    }

    public bool IsAlive() { return !IsDead(); }

    /// <summary>Alive, shown and not dying: it can act and be hit.</summary>
    public bool InBattle()
    {
        return this != null && IsAlive() && !hidden && !IsGod;
    }

    /// <summary>Falls: drops its rewards, tells the buffs and plays the death (which removes an enemy).</summary>
    public void ImDead()
    {
        if (IsEnemy) hp = 0f;
        if (core != null)
        {
            core.WillDie(this);
            core.PetDead(this);
        }
        DiePlay(IsPlayer);
    }

    /// <summary>Revives the pet with heal of its max HP (a dead enemy is held back from being removed).</summary>
    public void ImJesus(float heal)
    {
        wtfJesus = false;
        isDyingAnimating = false;
        IsDeadFinish = false;
        if (IsEnemy && !(core != null && core.IsPVPBattle))
            setHP(Mathf.Max(1f, GetMaxHP(true) * heal));
        IdlePlay();
    }

    #endregion

    #region cooldowns

    public int GetSkillCD() { return skillCD; }

    public int GetSkillMaxCD()
    {
        return runtimeSkill.skill != null ? runtimeSkill.skill.MaxCD : 0;
    }

    public void RestoreSkillCD()
    {
        skillCD = GetSkillMaxCD();
        UpdateSkillTurnLabel();
    }

    /// <summary>Adds n turns to the skill cooldown (negative n shortens it, not below 0).</summary>
    public void IncSkillCD(int n, bool show = false)
    {
        skillCD = Mathf.Max(0, skillCD + n);
        UpdateSkillTurnLabel();
    }

    void UpdateSkillTurnLabel()
    {
        if (_skillTurnLabel != null) _skillTurnLabel.text = ((int)skillCD).ToString();
    }

    #endregion

    #region buffs

    /// <summary>Buffs of type T: those not passive when active, the passive ones when passive, and
    /// skill-made ones (isEffect) only when skillin.</summary>
    public List<T> GetAllBuffs<T>(bool active = true, bool passive = true, bool skillin = true) where T : class
    {
        var list = new List<T>();
        foreach (var b in buffs)
        {
            var t = b as T;
            if (t == null) continue;
            // skillin leaves out no buff: the first commit passes false exactly where every timed
            // buff must count down or be cleared (BuffMoveEnd, the PvP round loop, a revive's
            // clear of negatives), and true where every buff acts; a skill-made (isEffect) buff is
            // among both.
            if (b.isPassive ? !passive : !active) continue;
            list.Add(t);
        }
        return list;
    }

    public bool AnyBuff<T>(bool active = true, bool passive = true, bool skillin = true) where T : class
    {
        return GetAllBuffs<T>(active, passive, skillin).Count > 0;
    }

    /// <summary>Adds a buff to this pet; refresh updates the ailment flags at once.</summary>
    public void AddBuff(Status_Buff buff, bool refresh = true, bool notify = true)
    {
        if (buff == null) return;
        if (buff.pet == null || buff.core == null) buff.Setup(core, this, buff.isPassive);
        buff.pet = this;
        if (!buffs.Contains(buff)) buffs.Add(buff);
        if (notify) buff.OnAdd();
        if (refresh) CheckBuffStatus();
    }

    public void RemoveBuff(Status_Buff buff)
    {
        if (buff != null && buffs.Remove(buff))
        {
            buff.BeforeRemove();
            CheckBuffStatus();
        }
    }

    /// <summary>Drops the buffs whose timing is over.</summary>
    public void RemoveEndedBuffs()
    {
        for (int i = buffs.Count - 1; i >= 0; i--)
        {
            var b = buffs[i];
            if (b.IsEnded())
            {
                buffs.RemoveAt(i);
                b.BeforeRemove();
            }
        }
    }

    /// <summary>Sets the ailment and immunity flags from the buffs held.</summary>
    public void CheckBuffStatus()
    {
        negative.Clear();
        negativeImmune.Clear();
        foreach (var b in buffs)
        {
            if (!b.Active() || b.IsEnded()) continue;
            if (b is BuffNegative.Silence) negative.Silenced = true;
            else if (b is BuffNegative.Paralysis) negative.Paralysis = true;
            else if (b is BuffNegative.Sleep) negative.Sleep = true;
            else if (b is BuffNegative.Restrict) negative.Restrict = true;
            else if (b is BuffNegative.IceSeal) negative.IceSeal = true;
            else if (b is BuffNegative.Corruption) negative.Corruption = true;
            else if (b is BuffNegative.Taunt) negative.Taunt = true;
            else if (b is BuffNegative.Darkness) negative.Darkening = true;
            else if (b is BuffNegative.Gravity) negative.Gravity = true;
            else if (b is DOT.Burn) negative.Burning = true;
            else if (b is DOT.Poison) negative.Poisoned = true;
            else if (b is BuffPositive.Silence) negativeImmune.Silenced = true;
            else if (b is BuffPositive.Paralysis) negativeImmune.Paralysis = true;
            else if (b is BuffPositive.Sleep) negativeImmune.Sleep = true;
            else if (b is BuffPositive.Darkness) negativeImmune.Darkening = true;
            else if (b is BuffPositive.Burn) negativeImmune.Burning = true;
            else if (b is BuffPositive.Poison) negativeImmune.Poisoned = true;
            else if (b is BuffPositive.Taunt) negativeImmune.Taunt = true;
            else if (b is BuffPositive.Restrict) negativeImmune.Restrict = true;
        }
    }

    #endregion

    #region targets

    /// <summary>Forgets who attacked it and whom it means to attack, for the next move.</summary>
    public void RenewTargets()
    {
        whoAttackMe.Clear();
        attackList.Clear();
    }

    #endregion

    #region animations

    void Play(string name, bool loop, int track = 0)
    {
        if (SkeletonAnim != null && SkeletonAnim.state != null)
            SkeletonAnim.state.SetAnimation(track, name, loop);
    }

    /// <summary>
    /// Plays name once, then raises the battle's steps in order as its events would have: the
    /// blank animation has none, so they come when it completes (or at once without a skeleton).
    /// </summary>
    void PlayThen(string name, int track, params string[] steps)
    {
        Action raise = () =>
        {
            var targets = new List<Pet>(AttackOnTarget.Keys);
            foreach (string s in steps)
            {
                var e = new Spine.Event(new EventData(s));
                e.Float = 1f;
                if (core != null) core.OnFinishedPetAnim(this, e);
            }
            if (name == ECoreGameComp.ANI_NAME_KEY_SKILLCAST) skillPlaying = false;
            // the attacker's own attack is over once its steps are raised and the pets it felled have fallen
            if (name == "Attack")
            {
                if (core == null || core.m_IsQuickPVPMode || !gameObject.activeInHierarchy) AttackFinished = true;
                else StartCoroutine(FinishAttackAfterFalls(targets));
            }
        };
        if (SkeletonAnim == null || SkeletonAnim.state == null || core == null || core.m_IsQuickPVPMode)
        {
            raise();
            return;
        }
        var entry = SkeletonAnim.state.SetAnimation(track, name, false);
        bool done = false;
        entry.Complete += (s, t, c) => { if (done) return; done = true; raise(); };
    }

    IEnumerator FinishAttackAfterFalls(List<Pet> targets)
    {
        while (targets.Exists(t => t != null && t.isDyingAnimating)) yield return null;
        AttackFinished = true;
    }

    public void IdlePlay()
    {
        hitAnimating = false;
        Play(ECoreGameComp.ANI_NAME_KEY_IDLE, true);
    }

    public void EntryPlay()
    {
        Play(ECoreGameComp.ANI_NAME_KEY_ENTRY, false);
        Spine.TrackEntry entry = null;
        if (SkeletonAnim != null && SkeletonAnim.state != null)
        {
            entry = SkeletonAnim.state.GetCurrent(0);
            SkeletonAnim.state.AddAnimation(0, ECoreGameComp.ANI_NAME_KEY_IDLE, true, 0);
        }
        // a boss's entry ends the boss wave's entrance (the wave's first round starts)
        if (core == null || !IsEnemy || PetData == null || !PetData.IsBoss) return;
        if (entry != null) entry.Complete += (state, track, loops) => core.BossEntryFinished();
        else core.Invoke("BossEntryFinished", 0f);
    }

    public void WalkingPlay(bool isEntry = true)
    {
        Play("Walk", true);
    }

    /// <summary>The attack: its hits, then its end.</summary>
    public void AttackPlay()
    {
        PlayThen("Attack", 0, "Hit", "AttackEnd");
    }

    /// <summary>The attack without its animation (simulated battles).</summary>
    public void SkipAttackHit()
    {
        var e = new Spine.Event(new EventData("Hit"));
        e.Float = 1f;
        if (core != null)
        {
            core.OnFinishedPetAnim(this, e);
            core.OnFinishedPetAnim(this, new Spine.Event(new EventData("AttackEnd")));
        }
        AttackFinished = true;
    }

    /// <summary>Its attack is over: the pet goes back to idle and counts as finished.</summary>
    public void AttackStopped()
    {
        hitAnimating = false;
        AttackFinished = true;
        if (IsAlive()) IdlePlay();
    }

    /// <summary>Being hit: plays the hit motion, then the pet falls if its HP is gone.</summary>
    public void AttackedPlay(Spine.Event e, BlockType type)
    {
        hitAnimating = true;
        PlayThen("Attacked", 1, "AttackedEnd");
        hitAnimating = SkeletonAnim != null && core != null && !core.m_IsQuickPVPMode;
        if (!hitAnimating && IsEnemy && IsDead()) ImDead();
    }

    public void SkipAttackPlay()
    {
        hitAnimating = false;
        if (IsEnemy && IsDead() && !isDyingAnimating) ImDead();
    }

    public void TacklePlay(Spine.Event e)
    {
        _isTackling = false;
    }

    /// <summary>The death. For an enemy its end removes it from the battle (DieEnd).</summary>
    public void DiePlay(bool isPlayer)
    {
        if (isDyingAnimating || IsDeadFinish) return;
        hitAnimating = false;
        if (isPlayer && IsPlayer)
        {
            IsDeadFinish = true;
            Play("Die", false);
            return;
        }
        isDyingAnimating = true;
        IsDeadFinish = true;
        PlayThen("Die", 0, "DieEnd");
    }

    /// <summary>The skill: its cast (a cut scene for pets), its effect and its hits, then the cast's end.</summary>
    public void SkillCastPlay(GameObject cutScene, GameObject panel, Action onCutSceneEnd)
    {
        skillPlaying = true;
        effectPlayed = false;
        if (onCutSceneEnd != null) onCutSceneEnd();
        PlayThen(ECoreGameComp.ANI_NAME_KEY_SKILLCAST, _skillCastAnimatinTrackIndex, "SkillEffectShow", "Hit", "SkillCastEnd");
    }

    /// <summary>The cast as its animation plays it: its effect, its hits, the effect's end; a god's ends its cast (its holder hides).</summary>
    public void SkillCastAnimationPlay(bool skip)
    {
        skillPlaying = true;
        effectPlayed = false;
        if (IsGod) PlayThen(ECoreGameComp.ANI_NAME_KEY_SKILLCAST, _skillCastAnimatinTrackIndex, "SkillEffectShow", "Hit", "EffectShowEnd", "SkillCastEnd");
        else PlayThen(ECoreGameComp.ANI_NAME_KEY_SKILLCAST, _skillCastAnimatinTrackIndex, "SkillEffectShow", "Hit", "EffectShowEnd");
    }

    public void SkipSkillCastPlay()
    {
        SkillCastAnimationPlay(true);
    }

    /// <summary>The skill without animations (simulated battles): hit and end at once.</summary>
    public void SkipSkillPlay()
    {
        skillPlaying = true;
        var hit = new Spine.Event(new EventData("SkipAniHit"));
        var e = new Spine.Event(new EventData("Hit"));
        e.Float = 1f;
        if (core != null)
        {
            core.OnFinishedPetAnim(this, e);
            core.OnFinishedPetAnim(this, hit);
        }
        skillPlaying = false;
    }

    public void SkillEffectPlay(string effectName, GameObject parent, bool speedUp)
    {
        effectPlayed = true;
    }

    /// <summary>A finger's tap on the pet in battle: the battle decides (a ready skill is cast).</summary>
    void OnClick()
    {
        if (core != null && !IsPreviewMode) core.onPetClicked(this);
    }

    /// <summary>Shows (or hides) that the skill is ready.</summary>
    public void superAttackReadyPlay(bool ready)
    {
        if (battleIcon != null) battleIcon.SetSkillReady(ready);
    }

    internal void SkillEnded()
    {
        skillPlaying = false;
    }

    public void resetPostion()
    {
        transform.localPosition = Vector3.zero;
        _didMoved = false;
    }

    public IEnumerator resetPostionAfterDelay(float delay)
    {
        if (delay > 0) yield return new WaitForSeconds(delay);
        resetPostion();
    }

    #endregion

	/// <summary>True for a pet shown on a page (the detail page's preview), not in a battle.</summary>
	public bool IsPreviewMode;
}
