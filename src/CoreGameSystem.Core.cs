using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SimpleJSON;
using SocketIO;
using UniRx;
using UnityEngine;
using GameEngine_Battle;
using GameEngine_Pet;
using GameEngine_Pet.Skill;

/// <summary>
/// The core of the battle: its state, the two teams, the board, the battle mode that runs the
/// rounds and waves, the damage pipeline, the round record and the logs. The other partial files
/// hold the attack flow, the skills and the effects.
/// </summary>
public partial class CoreGameSystem : MonoBehaviour
{
    /// <summary>A seed factor of the automatic picks.</summary>
    protected const int PICK_SEED_FACTOR = 27;

    #region battle and mode

    BattleMode mode;
    protected internal BattleObject _currentBattle;
    protected internal PlayerBattleTeam _myTeam;
    protected internal List<BattleWave> _waves;
    protected internal PlayerData me;

    /// <summary>The battle mode running this battle (rounds, waves, HP pools, moves, combo, missions).</summary>
    public BattleMode Mode
    {
        get { return mode; }
        set
        {
            mode = value;
            if (mode != null) mode.core = this;
        }
    }

    public BattleMode currentMode { get { return mode; } }
    protected internal BattleMode_LinkGame modeLinkGame { get { return mode as BattleMode_LinkGame; } }
    protected internal BattleMode_Normal modeNormal { get { return mode as BattleMode_Normal; } }
    protected internal BattleMode_PVP modePVP { get { return mode as BattleMode_PVP; } }
    protected internal BattleMode_PVPTower modePVPTower { get { return mode as BattleMode_PVPTower; } }
    protected internal BattleMode_GuildBoss modeGuildBoss { get { return mode as BattleMode_GuildBoss; } }
    protected internal BattleMode_Guide modeTutorialGuide { get { return mode as BattleMode_Guide; } }

    public bool IsPVP { get { return mode is BattleMode_PVP; } }
    public bool IsPVPBattle { get { return IsPVP || (_currentBattle != null && _currentBattle.IsPVPBattle); } }
    public bool IsPVPTower { get { return mode is BattleMode_PVPTower; } }
    public bool IsPVPReplay { get { return IsPVP && _currentBattle != null && _currentBattle.Meta.IsReplay; } }
    public bool IsDeathMatch { get { return _currentBattle != null && _currentBattle.IsDeathMatch; } }
    public bool IsCoopBattle { get { return _isCoopMode; } }
    public bool IsGuildBoss { get { return mode is BattleMode_GuildBoss; } }
    public bool IsNormalBattle { get { return mode is BattleMode_Normal && !_isCoopMode; } }
    /// <summary>Set when the battle is only simulated to produce a PvP result (no UI, no server).</summary>
    public bool IsGenPVPResult;
    /// <summary>The simulated PvP result goes out here.</summary>
    public Subject<PVPMatchResult> PVPResult = new Subject<PVPMatchResult>();

    public bool isGuide;
    public bool m_IsQuickPVPMode;
    public bool m_IsPvPSimulation;
    protected bool _isCoopMode;
    public bool switchToSingle;
    public bool isAutoBattleMode;
    protected bool isHost;
    protected bool isOwner = true;
    protected bool isKickedMe;
    protected List<string> coopQueue = new List<string>();
    protected List<bool> coopIsBot = new List<bool>(new bool[8]);
    protected List<string> coopOwnedPet = new List<string>();
    protected bool coopIsMySwap;
    protected bool coopIsMyTurn;
    protected bool coopWaitSkill;

    #endregion

    #region state

    public GameState _gameState = GameState.GAME_ENTRY;
    public bool _gameEnd;
    public bool _canPlay;
    protected bool isInitBattle;
    protected bool shouldStart = true;
    protected internal bool alreadyEntry;
    protected bool isBossEntry;
    protected bool _isBossWave;
    protected bool isRevive;
    protected bool reviving;
    protected bool checkAllEnemyDead;
    protected bool allEnemyDead;
    protected bool attackWaiting;
    protected bool destroyWaiting;
    protected bool isAutoCalculating;
    protected bool canCastGodSkill = true;
    protected bool godAttack;
    protected bool godCutScene;
    protected Pet godSkill;
    protected bool skipCutScene;
    protected bool playingSkill;
    protected bool waitAttackNormal;
    protected bool waitAttackSkill;
    protected bool _skillOnBoard;
    protected bool _isSwitchingFromPlayerToEnemyAttack;
    protected bool _onFinishedBlocksDropDown;
    protected string _lastAnimationName = string.Empty;
    protected float _current_game_speed = 1f;
    protected bool pauseQuit;
    protected bool _forfeitPvP;
    protected bool couldskip = true;

    protected Coroutine coAttack;
    protected Coroutine coNextWave;
    protected Coroutine coRefillBlocks;
    protected Coroutine coReassignTiles;
    protected Coroutine coSwapSim;
    protected readonly object coReassignLock = new object();

    /// <summary>Moves the battle to a new state.</summary>
    public virtual void changeGameState(GameState state)
    {
        _gameState = state;
        if (state == GameState.GAME_PLAYING) _canPlay = true;
    }

    #endregion

    #region teams

    public List<Pet> _playerPets = new List<Pet>();
    public List<Pet> _enemyPets = new List<Pet>();
    public Pet _godPet;
    public Pet _enemyGodPet;
    public List<Pet> targetedPets = new List<Pet>();
    protected Dictionary<string, PetIconController_v2> _petIconControllers = new Dictionary<string, PetIconController_v2>();

    /// <summary>The pets (no gods) of the sides asked for; aliveOnly leaves out the fallen.</summary>
    public List<Pet> GetTeam(bool player, bool enemy = false, bool aliveOnly = false)
    {
        var list = new List<Pet>();
        if (player) Collect(_playerPets, list, aliveOnly);
        if (enemy) Collect(_enemyPets, list, aliveOnly);
        return list;
    }

    static void Collect(List<Pet> from, List<Pet> into, bool aliveOnly)
    {
        foreach (var p in from)
            if (p != null && (!aliveOnly || p.IsAlive())) into.Add(p);
    }

    public List<Pet> GetPlayerTeam(bool aliveOnly = false) { return GetTeam(true, false, aliveOnly); }
    public List<Pet> GetEnemyTeam(bool aliveOnly = false) { return GetTeam(false, true, aliveOnly); }

    /// <summary>The index-th pet able to act, counting round the team (loop) or not; null when none can.</summary>
    public Pet PickPetFrom(List<Pet> team, int index, bool loop)
    {
        var able = team.Where(p => p != null && p.InBattle()).ToList();
        if (able.Count == 0) return null;
        if (!loop && index >= able.Count) return null;
        return able[index % able.Count];
    }

    /// <summary>
    /// The buffs of type T on the sides asked for (and their gods when withGod), filtered as
    /// Pet.GetAllBuffs filters them.
    /// </summary>
    public List<T> GetAllBuffs<T>(bool player = true, bool enemy = true, bool active = true, bool passive = true, bool skillin = true, bool withGod = true) where T : class
    {
        var list = new List<T>();
        foreach (var p in GetTeam(player, enemy))
            list.AddRange(p.GetAllBuffs<T>(active, passive, skillin));
        if (withGod)
        {
            if (player && _godPet != null) list.AddRange(_godPet.GetAllBuffs<T>(active, passive, skillin));
            if (enemy && _enemyGodPet != null) list.AddRange(_enemyGodPet.GetAllBuffs<T>(active, passive, skillin));
        }
        return list;
    }

    #endregion

    #region board

    public Block[,] _tiles = new Block[ECoreGame.GAME_TILE_COLUMN, ECoreGame.GAME_TILE_ROW];
    public BlockContainer blocks;
    public BlockBalancer blockBalancer;
    public GameObject groupBlocks;
    public GameObject prefabBlock;
    protected internal BlockAvailableMode selectedBlockMode = BlockAvailableMode.DisplayAll;
    protected bool refillingBlocks;
    protected float refillTime;
    protected bool firstDrop = true;
    protected int totalBasic;
    protected int totalSpecial;
    protected Block _lastDropDownBlock;
    protected List<Block> _pushingNewSpeialBlocks = new List<Block>();
    protected bool isSwapBlock;
    protected bool isPurify;
    protected int purifyTarget1;
    protected int purifyTarget2;
    protected int swapCount;
    protected GameObject swapTips;
    protected BlockType swapToBlockType = BlockType.NONE;

    /// <summary>Makes a block of item above column col (for the refill to drop it in): items below
    /// 200 are colour indexes (0: red .. 4: dark), others are block types.</summary>
    protected Block pushNewItem(int item, int col, bool animate)
    {
        BlockType type = item < 200 ? (BlockType)(item + 1) : (BlockType)item;
        Block b = blocks.Create(type);
        b.SetPosition(col, -1);
        b.transform.localPosition = blocks.GetPosition(col, -1);
        return b;
    }

    protected GameObject pushNewColorBlock(int type, bool animate)
    {
        return blocks.Create((BlockType)type).gameObject;
    }

    protected GameObject pushNewSpecialBlockObjectForType(BlockType type, BlockItemGroup group, bool animate)
    {
        return blocks.Create(type).gameObject;
    }

    /// <summary>Puts the block of newObj in place of old (same cell) and destroys old.</summary>
    protected void replaceWithBlock(GameObject newObj, Block old, bool effect, float delay, bool coop)
    {
        if (newObj == null || old == null) return;
        Block nb = newObj.GetComponent<Block>();
        if (nb == null) return;
        var pos = old.posGrid;
        nb.transform.parent = groupBlocks != null ? groupBlocks.transform : null;
        nb.SetPosition(pos.x, pos.y);
        nb.transform.localPosition = blocks.GetPosition(pos.x, pos.y);
        if (pos.x >= 0 && pos.y >= 0) _tiles[pos.x, pos.y] = nb;
        old.transform.parent = null;
        Destroy(old.gameObject);
        if (coop) Coop_ReplaceBlock(pos.x, pos.y, nb._type, effect, delay);
    }

    protected void replaceWithNewBlockType(BlockType type, Block old, bool effect, float delay, bool coop)
    {
        replaceWithBlock(blocks.Create(type).gameObject, old, effect, delay, coop);
    }

    protected void replaceWithSpecialBlockType(BlockType type, Block old, bool effect, float delay)
    {
        replaceWithNewBlockType(type, old, effect, delay, false);
    }

    /// <summary>Clears a block's lock, or turns an enemy block of type b1 or b2 (0: any) into a colour block.</summary>
    protected void purifyBlock(Block block, bool effect, int b1, int b2)
    {
        if (block == null) return;
        if (block.blockLock != null)
        {
            block.blockLock = null;
            return;
        }
        if (block.isEnemyBlock() && (b1 <= 0 || block._type == b1 || block._type == b2))
            replaceWithNewBlockType((BlockType)(blockBalancer.NextBase(null) + 1), block, effect, 0f, false);
    }

    #endregion

    #region moves and turns

    protected List<Status_Move> moveStatus = new List<Status_Move>();
    protected List<StatusLimit> blockDestroyActives = new List<StatusLimit>();

    protected List<StatusLimit> GetAllBlockDestroyBuffs() { return blockDestroyActives; }

    protected void AddBlockDestroyBuff(StatusLimit buff, bool isPassive)
    {
        if (buff == null) return;
        buff.core = this;
        buff.isPassive = isPassive;
        blockDestroyActives.Add(buff);
    }

    /// <summary>Moves the player has left this round.</summary>
    public int MoveGetRemain() { return mode != null ? (int)mode.moveRemain : 0; }

    /// <summary>Moves a round gives.</summary>
    public int MoveGetLimit(bool withBuff = false) { return mode != null ? (int)mode.moveLimit : 0; }

    /// <summary>Gives the player the round's moves again.</summary>
    public void MoveReset(bool withBuff) { if (mode != null) mode.moveRemain = MoveGetLimit(withBuff); }

    public void MoveSetRemain(int remain) { if (mode != null) mode.moveRemain = Mathf.Max(0, remain); }

    /// <summary>Enemies' attack cooldowns go down by one turn.</summary>
    protected void decreaseTurn()
    {
        foreach (var e in GetEnemyTeam(true))
            if (e.InBattle() && (int)e.AttackCD > 0) e.AttackCD = (int)e.AttackCD - 1;
    }

    protected void descreaseEnemyPetsSkillTurn()
    {
        foreach (var e in GetEnemyTeam(true))
            if (e.InBattle()) e.IncSkillCD(-1);
    }

    protected void descreasePlayerPetsSkillTurn()
    {
        foreach (var p in GetPlayerTeam())
        {
            p.IncSkillCD(-1);
            PetIconController_v2 icon;
            if (p.PetData != null && _petIconControllers.TryGetValue(p.PetData.SerialId, out icon) && !m_IsQuickPVPMode)
                icon.SetSkillCDValue(p.GetSkillCD(), p.GetSkillMaxCD());
        }
        // the god's cooldown too: its ball fills
        if (_godPet != null)
        {
            _godPet.IncSkillCD(-1);
            godball.Fill(_godPet);
        }
        checkPlayerPetsSkillReady();
    }

    /// <summary>Both sides' skill cooldowns go down by one turn (a PvP round).</summary>
    protected void decreaseSkillCdTurn()
    {
        foreach (var p in GetTeam(true, true)) p.IncSkillCD(-1);
        if (_godPet != null) _godPet.IncSkillCD(-1);
        if (_enemyGodPet != null) _enemyGodPet.IncSkillCD(-1);
    }

    /// <summary>Shows the enemies' turns to their next attack.</summary>
    protected internal void updateTurnUI()
    {
        if (m_IsQuickPVPMode) return;
        foreach (var e in GetEnemyTeam(true))
            if (e._skillTurnLabel != null)
                e._skillTurnLabel.text = (e.runtimeSkill.HasSkill ? e.GetSkillCD() : (int)e.AttackCD).ToString();
    }

    /// <summary>Clears the pet's attack charge on its icon.</summary>
    protected void UpdateAttackCharger(Pet pet)
    {
        if (pet != null && pet.IsPlayer && pet.PetData != null) SetPlayerAttackCharge(pet.PetData.SerialId, 0);
    }

    #endregion

    #region damage

    public SecretInt playerDamageDeal;
    public SecretInt enemyDamageDeal;

    /// <summary>
    /// A pet's normal attack for this turn: its attack times the blocks it took over three (three
    /// blocks make one attack), of its element; null when it took none.
    /// </summary>
    protected internal CurrentRoundAttack calculateCurrentTurnNormalDamage(Pet pet)
    {
        float runes = pet.DestroyedRune;
        if (runes <= 0f) return null;
        var atk = new CurrentRoundAttack();
        float baseDamage = pet.GetAttack() * runes / 3f;
        float buffed = baseDamage;
        GuildBuffTurnCalculate(ref buffed, pet);
        pet.baseExtra = 0f;
        pet.buffExtra = buffed - baseDamage;
        atk.x = buffed;
        atk.y = 0f;
        atk.z = (float)(int)pet.GetProperty();
        atk.z2 = -1f;
        atk.isSkillAttack = false;
        return atk;
    }

    /// <summary>
    /// A skill's attack: the damage of its damage effects (SDC codes) on the targets they pick, or
    /// the caster's attack on the first enemy when it has none. y is 1 for a skill.
    /// </summary>
    protected CurrentRoundAttack calculateCurrentSkillDamage(Pet pet, SkillInfo_v2 skill, out List<Pet> targets)
    {
        targets = new List<Pet>();
        var atk = new CurrentRoundAttack();
        atk.isSkillAttack = true;
        atk.y = 1f;
        atk.z = (float)(int)pet.GetProperty();
        atk.z2 = -1f;
        float damage = 0f;
        if (skill != null)
        {
            foreach (var p in skill.Properties)
                foreach (var pp in p.Affects)
                {
                    List<Pet> t;
                    float d;
                    if (SkillDamage(pet, pp, out t, out d))
                    {
                        damage += d;
                        targets.AddUnqiue(t);
                    }
                }
        }
        if (targets.Count == 0 && damage <= 0f)
            return atk;
        if (targets.Count > 0) targets = SC_ForcedTargets(pet, targets, true);
        atk.x = damage;
        return atk;
    }

    /// <summary>The damage of one effect of a skill, and its targets; false when it deals none.</summary>
    protected virtual bool SkillDamage(Pet pet, EffectProperty_v2 pp, out List<Pet> targets, out float damage)
    {
        targets = null;
        damage = 0f;
        switch (pp.Type.ID)
        {
            case "71":
                targets = SDC71_Target(pet, pp);
                damage = SDC71_Damage(pet, pp);
                return true;
            case "123":
                targets = SDC123_Target(pet, pp);
                damage = SDC123_Damage(pet, pp);
                return true;
            case "152":
                SDC152_Damage(pet, pp, out targets, out damage);
                return true;
            case "164":
                SDC164_Damage(pet, pp, out targets, out damage);
                return true;
            case "166":
                SDC166_Damage(pet, pp, out targets, out damage);
                return true;
        }
        return false;
    }

    /// <summary>
    /// The damage of an attack on a victim before its shields: the attack's value with the
    /// attacker's and the victim's damage buffs, times the element multiplier; in PvP a hit may be
    /// critical (Config.pvpCritMultiplier plus the attacker's crit damage) or blocked (less by
    /// Config.pvpBlockDamageReduction plus the victim's block percent).
    /// </summary>
    protected DamageContainer calculateFinalDamage(CurrentRoundAttack atk, Pet victim, Pet attacker)
    {
        if (atk == null || victim == null || attacker == null) return DamageContainer.Empty();
        float ori = atk.x;
        var buffed = new List<float>();
        PetBuffDamageCalculate(ref buffed, attacker, victim, ori, atk);
        GuildBuffDamageCalculate(ref buffed, attacker, victim, ori, (BlockType)(int)atk.z);
        float damage = ori + buffed.Sum();
        damage *= ElementMultiplier((BlockType)(int)atk.z, victim.GetProperty());
        bool isCrit = false, isBlock = false;
        float critMul = 0f, blockMul = 0f;
        if (IsPVP && damage > 0)
        {
            var a = attacker.Ability;
            var v = victim.Ability;
            if (a.critRate > 0 && _arcR.NextSuccess(RandomTable.RT_KEY_CRIT, 100, a.critRate))
            {
                isCrit = true;
                critMul = Config.pvpCritMultiplier + a.critDamage / 100f;
                damage *= critMul;
            }
            else if (v.blockRate > 0 && _arcR.NextSuccess(RandomTable.RT_KEY_BLOCK, 100, v.blockRate))
            {
                isBlock = true;
                blockMul = Config.pvpBlockDamageReduction + v.blockPercent / 100f;
                damage *= Mathf.Clamp01(1f - blockMul);
            }
        }
        return new DamageContainer(Mathf.Max(0f, damage), isCrit, critMul, isBlock, blockMul);
    }

    /// <summary>
    /// Element against element: water beats fire, fire beats grass, grass beats electric, electric
    /// beats water (1.5 times, 0.75 the other way); dark deals a third more to every other element.
    /// </summary>
    public static float ElementMultiplier(BlockType attack, BlockType defence)
    {
        if (attack == BlockType.COLOR_DARK)
            return defence == BlockType.COLOR_DARK ? 1f : 1f + ECoreGame.DARK_PET_DAMAGE_FACTOR;
        if (Beats(attack, defence)) return 1.5f;
        if (Beats(defence, attack)) return 0.75f;
        return 1f;
    }

    static bool Beats(BlockType a, BlockType b)
    {
        return (a == BlockType.COLOR_BLUE && b == BlockType.COLOR_RED)
            || (a == BlockType.COLOR_RED && b == BlockType.COLOR_GREEN)
            || (a == BlockType.COLOR_GREEN && b == BlockType.COLOR_YELLOW)
            || (a == BlockType.COLOR_YELLOW && b == BlockType.COLOR_BLUE);
    }

    #endregion

    #region logs and record

    public RoundWriter RoundWriter;
    protected JSONArray battleLog = new JSONArray();
    protected JSONNode gameLog = new JSONClass();
    protected JSONArray targetLog = new JSONArray();
    protected JSONArray damageLog = new JSONArray();
    protected JSONArray reflexLog = new JSONArray();
    protected JSONArray absorbLogP = new JSONArray();
    protected JSONArray absorbLogE = new JSONArray();
    protected JSONArray healsPLog = new JSONArray();
    protected JSONArray healsELog = new JSONArray();
    protected JSONArray affectLog = new JSONArray();
    protected JSONArray _damageLogProtectionData = new JSONArray();
    /// <summary>A PvP battle's sheet, posted as its end's pvp_data (the mode fills it).</summary>
    protected internal JSONNode _actionSheet = new JSONClass();
    protected JSONNode missionBefore;
    protected Dictionary<string, int> _newCompletionMissions = new Dictionary<string, int>();
    protected List<JSONObject> bossDamageCache = new List<JSONObject>();
    protected CompositeDisposable bossDamageToSent = new CompositeDisposable();
    protected RandomTable _arcR = new RandomTable("battle");

    #endregion

    #region scene objects

    public BattleUI ui;
    public GameObject _panel;
    public GameObject _drawAfter;
    public GameObject _top_UI;
    public GameObject _top_field;
    public GameObject _PetHoldPanel;
    public GameObject _PetHoldPlayers;
    public GameObject _PetHoldEnemys;
    public UIGrid _playerPetsGrid;
    public Camera _camera;
    public UILabel _stageLabel;
    public UILabel _moveCountLabel;
    public ComboDisplay _combo;
    public HitComboDisplay _hitCombo_UI;
    public UIWidget DamageDoneGroup;
    public RollingNumber UI_playerDamageDeal;
    public RollingNumber UI_enemyDamageDeal;
    public GameObject playerDamageDisplay;
    public GameObject enemyDamageDisplay;
    public GameObject healPlyPartSys;
    public GameObject healEnyPartSys;
    public UIWidget deadWarning;
    public GodBall godball;
    protected GameObject _pausePageObj;
    protected PetBattleDetailPopup _petBattleDetailPopup;
    protected SkillAlert _skillAlert;

    public GameObject prefabPet;
    public GameObject prefabDamageLabel;
    public GameObject prefabMiniDamage;
    public GameObject prefabTapEffect;
    public GameObject prefabWin;
    public GameObject prefabLose;
    public GameObject prefabResultPage;
    public GameObject prefabPausePage;
    protected GameObject healPrefab;

    public JSONNode preStoryNode;
    public JSONNode preBossStory;
    public JSONNode postStoryNode;
    public JSONNode postBattleStory;

    float _fShakingScreen;
    float _fShakeRange = 10f;
    float _pShakingScreen;
    float _pShakeRange;
    ShakeDirection _pShakeDirection;

    #endregion

    #region life

    protected virtual void Awake()
    {
        RoundWriter = new RoundWriter(() => _playerPets, () => _enemyPets);
        blocks = new BlockContainer(this);
        blockBalancer = new BlockBalancer(_arcR);
        if (MainGameController.RunningGame != null) me = MainGameController.RunningGame.playerInfo;
    }

    /// <summary>Starts the battle the BattleManager prepared, in the mode its kind asks for.</summary>
    protected virtual void Start()
    {
        if (mode == null && BattleManager.CurrentBattle != null)
        {
            var battle = BattleManager.CurrentBattle;
            Mode = BattleMode.Create(gameObject, battle);
        }
        if (mode != null && !mode.started)
        {
            _currentBattle = mode.battle;
            StartCoroutine(mode.StartSystem());
        }
    }

    /// <summary>The first round of a battle (or wave): play starts.</summary>
    public virtual void StepFirstRound()
    {
        Mode.justBattleIn = true;
        MoveReset(true);
        changeGameState(GameState.GAME_PLAYING);
        BuffMoveStart();
        displayAvailableBlocks();
        checkPlayerPetsSkillReady();
        // PvP has no board: its auto battle (AttackFlow's PvP branch) runs the teams' turns to the end; a dry play
        // (a battle played only for its result) is the PvP simulation, run at once without animations
        if (IsPVP && coAttack == null && !_gameEnd)
        {
            if (m_IsPvPSimulation |= _currentBattle != null && _currentBattle.Meta.DryPlay) AttackFlowNoWait();
            else coAttack = StartCoroutine(AttackFlow());
        }
    }

    /// <summary>Runs the next round through the mode.</summary>
    public virtual void StepPlayRound()
    {
        if (_gameEnd) return;
        Mode.StepRound();
    }

    /// <summary>The wave has entered: the enemies stand ready and the round starts.</summary>
    protected virtual void OnFinishedWorking()
    {
        PrepareEnemyPetsOnFinishedWorking();
        updateTurnUI();
        if (!alreadyEntry && Config.battlePetMoveIn && _PetHoldPlayers != null && !m_IsQuickPVPMode)
        {
            MoveInPetsOnFinished();
            // the first round starts once the pets have walked in (a boss's wave: when its entry ends, BossEntryFinished)
            if (!isBossEntry) StartCoroutine(StepPlayRoundAfterEntry());
            return;
        }
        alreadyEntry = true;
        changeGameState(GameState.GAME_PLAYING);
        // a boss still entering starts the round when its entry ends (BossEntryFinished)
        if (isBossEntry) return;
        StepPlayRound();
    }

    IEnumerator StepPlayRoundAfterEntry()
    {
        while (!alreadyEntry) yield return null;
        StepPlayRound();
    }

    /// <summary>Makes the enemies of the current wave.</summary>
    protected virtual IEnumerator createEnemyPets()
    {
        _enemyPets.Clear();
        int w = (int)Mode.wave - 1;
        if (_waves != null && w >= 0 && w < _waves.Count)
        {
            var wave = _waves[w];
            _isBossWave = wave.IsBossWave;
            int index = 0;
            foreach (var data in wave.Pets)
            {
                Pet pet = CreatePet(data, true, _PetHoldEnemys);
                pet.listIndex = index++;
                pet.petEntryRound = Mode.roundTotal;
                _enemyPets.Add(pet);
            }
        }
        yield return null;
    }

    /// <summary>A pet's object, with its animation, in a holder of its name under parent.</summary>
    Pet NewPet(string name, GameObject parent)
    {
        var holder = new GameObject(name);
        if (parent != null) holder.transform.parent = parent.transform;
        // the pet's own object, where a finger's tap lands, bears its name too
        var go = new GameObject(holder.name);
        go.transform.parent = holder.transform;
        go.AddComponent<UISprite>();
        var pet = go.AddComponent<Pet>();
        pet.SkeletonAnim = go.AddComponent<SkeletonAnimation>();
        return pet;
    }

    /// <summary>The team's god: its holder is hidden except while it casts (godPetSkillPlay, which a tap on its ball starts).</summary>
    public Pet CreateGod(GodSerializedData data, GameObject parent)
    {
        Pet god = NewPet("God " + data.pet_id, parent);
        god.transform.parent.gameObject.SetActive(false);
        god.Setup(this, data, false);
        return god;
    }

    /// <summary>Makes a pet object for data on one side, under parent.</summary>
    public Pet CreatePet(PetSerializedData_v2 data, bool isEnemy, GameObject parent)
    {
        var pet = NewPet("Pet " + data.pet_id, parent);
        var go = pet.gameObject;
        // the pet's HP bar (shown when it stands idle)
        pet.HPBarObject = new GameObject("HPBarObject");
        pet.HPBarObject.transform.parent = go.transform;
        pet._hpBarGuage = pet.HPBarObject.AddComponent<HPBarGuage>();
        pet._hpBarGuage.GuageSprite = pet.HPBarObject.AddComponent<UISprite>();
        pet._hpBarGuage.MidSprite = new GameObject("Mid").AddComponent<UISprite>();
        pet._hpBarGuage.MidSprite.transform.parent = pet.HPBarObject.transform;
        pet._hpBarGuage.MidSprite2 = new GameObject("Mid2").AddComponent<UISprite>();
        pet._hpBarGuage.MidSprite2.transform.parent = pet.HPBarObject.transform;
        // an enemy's skill-turn count, on a badge that shows when it has a skill
        if (isEnemy)
        {
            var badge = new GameObject("SkillTurn");
            badge.transform.parent = go.transform;
            pet._skillTurnLabel = new GameObject("SkillTurnLabel").AddComponent<UILabel>();
            pet._skillTurnLabel.transform.parent = badge.transform;
        }
        pet.targetMarker = go.AddComponent<TargetMarker>();
        // a player's pet has its battle icon (its skill state; the tutorial's tap hint sits on it), on the pet a tap casts from
        if (!isEnemy)
        {
            pet.battleIcon = new GameObject("BattleIcon").AddComponent<PetIconController_v2>();
            pet.battleIcon.transform.parent = go.transform;
        }
        pet.Setup(this, data, isEnemy);
        return pet;
    }

    /// <summary>Makes a pet's panel (its holder and the pet in it) and hands it to done.</summary>
    protected void createPetPanelObject(PetSerializedData_v2 data, bool isPlayer, Action<PetPanel> done)
    {
        Pet pet = CreatePet(data, !isPlayer, isPlayer ? _PetHoldPlayers : _PetHoldEnemys);
        var panel = pet.transform.parent.gameObject.AddComponent<PetPanel>();
        panel._petObject = pet.gameObject;
        if (done != null) done(panel);
    }

    /// <summary>The battle is lost: it ends, reports and shows the loss.</summary>
    protected internal IEnumerator GameOver(SocketReason reason, bool hasEaster = false)
    {
        if (_gameEnd) yield break;
        _gameEnd = true;
        changeGameState(GameState.GAME_END);
        yield return null;
        battleEnd(res => afterGameLost(res), reason.ToString());
    }

    /// <summary>The battle is won: it ends, reports and shows the win.</summary>
    protected internal IEnumerator GameClear()
    {
        if (_gameEnd) yield break;
        _gameEnd = true;
        changeGameState(GameState.GAME_END);
        yield return null;
        battleEnd(res => afterBattleWin(res));
    }

    /// <summary>Whether the player won the death match (more HP left, by share).</summary>
    protected bool isDeathMatchWin()
    {
        return Mode.GetPlayerPercent() > Mode.GetEnemyPercent();
    }

    protected IEnumerator WaitNormalFPS()
    {
        yield return null;
    }

    public virtual void OnPauseTapped()
    {
        if (_gameState == GameState.GAME_PAUSED || _gameEnd) return;
        var prefab = prefabPausePage != null ? prefabPausePage : Resources.Load("Prefabs/PuzzleGame/UI/PausePage") as GameObject;
        _pausePageObj = Instantiate(prefab);
        _pausePageObj.transform.parent = _panel != null ? _panel.transform : null;
        var page = _pausePageObj.GetComponent<PausePage>();
        page.Open(this, _gameState);
        changeGameState(GameState.GAME_PAUSED);
        Time.timeScale = 0f;
    }

    /// <summary>The auto button: turns auto battle on or off where the mode allows it (the battle then makes its own moves).</summary>
    public virtual void OnAutoTapped()
    {
        if (_gameEnd || mode == null || !mode.EnableAutoBattle) return;
        isAutoBattleMode = !isAutoBattleMode;
    }

    /// <summary>A tap on the god's ball (the link battles cast the god's skill when it is ready).</summary>
    public virtual void OnGodBallTapped()
    {
    }

    /// <summary>Resumes from the pause into the state it had.</summary>
    public virtual void OnResume(GameState before)
    {
        Time.timeScale = _current_game_speed;
        if (_pausePageObj != null) Destroy(_pausePageObj);
        _pausePageObj = null;
        changeGameState(before);
    }

    /// <summary>Quits the battle from the pause: it counts as a loss.</summary>
    public virtual void OnQuit()
    {
        Time.timeScale = 1f;
        pauseQuit = true;
        StartCoroutine(GameOver(SocketReason.PauseQuit));
    }

    protected void pauseAllChildrenOnGameObject(GameObject go, bool pause)
    {
        // The engine stand-in's ParticleSystem has no Pause: paused effects keep playing (their
        // particles are not drawn anyway); a resume plays them.
        foreach (var ps in go.GetComponentsInChildren<ParticleSystem>())
            if (!pause) ps.Play();
    }

    /// <summary>
    /// The events of a skill effect's own skeleton (Effect_Blew, Effect_DarkAttack): "Shake" shakes
    /// the screen briefly in any direction, as a pet's attack does.
    /// </summary>
    protected void Event(Spine.AnimationState state, int trackIndex, Spine.Event e)
    {
        if (e == null || e.Data == null || e.Data.Name != "Shake") return;
        _pShakingScreen = 0.4f;
        _pShakeRange = 18f;
        _pShakeDirection = ShakeDirection.Anywhere;
    }

    /// <summary>The heal number at the position, raised by the offset, at its normal size.</summary>
    public void displayHealingPoints(int hp, Vector3 fromPos, Vector3 offset)
    {
        displayHealingPoints(hp, fromPos, offset, Vector3.one);
    }

    protected void unloadCaches()
    {
        Resources.UnloadUnusedAssets();
    }

    /// <summary>Shows that a glyph's passive acted on the pet.</summary>
    protected void ShowPassiveEffect(Pet pet)
    {
        if (pet == null || m_IsQuickPVPMode) return;
        displayBuffText(Localization.Get("passive_effect"), pet, 0);
    }

    #endregion

    #region passive and delayed skills

    /// <summary>Checks the passive skills of the pets of the side (both when none given) again, as the
    /// first commit does at every round end: a property whose conditions hold now applies, and a
    /// buff it already keeps on a pet is not added twice (see checkAffectProperties).
    /// Called as a round ends, it also counts that round for their delayed skills.</summary>
    protected void CheckPassiveSkills(bool? isPlayer = null)
    {
        foreach (var p in GetTeam(isPlayer != false, isPlayer != true, true))
        {
            FireDelayedSkills(p, SkillConditionUnit.Round);
            if (!p.runtimeSkill.HasSkill || p.runtimeSkill.skill.Type != SkillType.Passive) continue;
            foreach (var prop in p.runtimeSkill.skill.Properties)
                if (checkConditionProperties(p, prop.Conditions, 0))
                    checkAffectProperties(p, prop.Affects, true);
        }
    }

    /// <summary>Applies a property's effects from sender, each buff going to the pet it names.</summary>
    protected void checkAffectProperties(Pet sender, List<EffectProperty_v2> affects, bool isPassive)
    {
        foreach (var pp in affects)
            checkAffectProperties(sender, pp, isPassive, (target, buff) =>
            {
                if (target == null || buff == null) return;
                // Only a passive skill's buffs are passive (kept); an active skill's cast times its buffs.
                buff.isPassive = isPassive && (sender.skillUsing == null || sender.skillUsing.Type == SkillType.Passive);
                // a passive checked again keeps one buff of each kind from this caster on a pet
                if (buff.isPassive && target.GetAllBuffs<Status_Buff>().Exists(b => b.isPassive
                    && b.buffCaster == sender && b.affectId == buff.affectId && b.GetType() == buff.GetType())) return;
                if (buff.buffCaster == null) buff.buffCaster = sender;
                buff.Setup(this, target, buff.isPassive);
                target.AddBuff(buff, true, true);
            });
    }

    #endregion
}
