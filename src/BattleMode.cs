using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;
using GameEngine_Battle;
using GameEngine_Pet;

/// <summary>
/// The rules of one kind of battle, beside the CoreGameSystem it runs: the player's HP pool (and
/// the enemy's in PvP), waves, rounds, moves, the combo, and the steps of the battle's start
/// (StartSystem: the team, the board, the first wave) and of each round (StepRound).
/// </summary>
public partial class BattleMode : MonoBehaviour
{
    public CoreGameSystem core;
    public BattleObject battle;
    public PlayerData me;
    public PlayerBattleTeam team;
    public BattleUI ui;
    public bool started;

    public SecretInt wave;
    public SecretFloat round;
    public SecretFloat roundTotal;
    public SecretInt moveRound;
    public SecretInt moveTotal;
    public SecretInt actionTotal;
    public SecretInt turn;
    public SecretInt moveLimit = 1;
    public SecretInt moveRemain = 1;
    public SecretInt combo;
    public SecretInt comboHighest;
    public SecretInt damageInMove;
    public SecretInt damageInBattle;
    public SecretInt damageHighest;
    /// <summary>Rounds the battle may last (0: no limit).</summary>
    public int roundLimit;
    public int phpDisplay;
    public int ehpDisplay;
    public bool justBattleIn = true;
    public bool justNextWave;
    public bool keepCombo;
    public bool isEasterRound;
    public bool skipGodSkillAni;
    public bool skipPetSkillAni;
    public GameObject gameExplain;

    protected SecretInt playerHP;
    protected SecretInt playerHPMax;

    public virtual string BGM { get { return "fight.mp3"; } }
    public virtual string Background { get { return "1"; } }
    public virtual bool Incredible { get { return false; } }
    public virtual bool HasEaster { get { return false; } }
    public virtual bool EnableAutoBattle { get { return true; } }
    public virtual int SpecialPerBlocks { get { return 0; } }
    public virtual int SpecialPerCombo { get { return Config.specialPerCombo; } }
    public virtual bool HasGodAbiliy { get { return true; } }

    /// <summary>The mode for a battle's kind, added to the battle's object.</summary>
    public static BattleMode Create(GameObject go, BattleObject battle)
    {
        BattleMode m;
        if (battle.BattleId == "991") m = go.AddComponent<BattleMode_Guide991>();
        else if (battle.BattleId == "990" || battle.BattleId == "992" || battle.BattleId == "993") m = go.AddComponent<BattleMode_GuideLines>();
        else if (battle.IsPVPTower) m = go.AddComponent<BattleMode_PVPTower>();
        else if (battle.IsPVPBattle || battle.IsDeathMatch) m = go.AddComponent<BattleMode_PVP>();
        else m = go.AddComponent<BattleMode_Normal>();
        m.battle = battle;
        return m;
    }

    #region start

    /// <summary>Sets the battle up: its team and waves, the player's pets and HP, then the board and the first wave.</summary>
    public virtual IEnumerator StartSystem()
    {
        started = true;
        if (battle == null) battle = BattleManager.CurrentBattle;
        if (me == null && MainGameController.RunningGame != null) me = MainGameController.RunningGame.playerInfo;
        if (team == null && battle != null) team = battle.Team;
        // a stage battle is fought by the player's selected team
        if (team == null && me != null && me.battleTeams.Count > 0)
            team = me.battleTeams[Mathf.Clamp(me.SelectedTeamIndex, 0, me.battleTeams.Count - 1)];
        if (ui == null) ui = core.ui;
        // the battle settings' skill-animation switches (the configure popup keeps them): off skips them
        skipPetSkillAni = !Config.Notification_SHOW_PET_SKILL_ANI;
        skipGodSkillAni = !Config.Notification_SHOW_GOD_SKILL_ANI;
        core._currentBattle = battle;
        core._myTeam = team;
        core._waves = battle != null ? battle.Waves : new List<BattleWave>();
        yield return StartCoroutine(StartBattle());
        yield return StartCoroutine(LoadBattle());
        // the battle is set up: the loading screen shown on the way in (death match, co-op, PvP) goes
        SceneLoading.Close();
    }

    /// <summary>Makes the player's pets and fills the HP pool from them.</summary>
    public virtual IEnumerator StartBattle()
    {
        core._playerPets.Clear();
        int i = 0;
        if (team != null)
            foreach (var data in team.PetList)
            {
                var pet = core.CreatePet(data, false, core._PetHoldPlayers);
                pet.listIndex = i++;
                core._playerPets.Add(pet);
            }
        // the team's god (where the mode has gods), and its ball, shown with it
        if (HasGodAbiliy && team != null && team.GodList.Count > 0) core._godPet = core.CreateGod(team.GodList[0], core._PetHoldPanel);
        if (core.godball != null)
        {
            core.godball.gameObject.SetActive(core._godPet != null);
            if (core._godPet != null) core.godball.Fill(core._godPet);
        }
        int max = 0;
        foreach (var p in core._playerPets) max += Mathf.FloorToInt(p.GetMaxHP(true));
        playerHPMax = max;
        SetPlayerHP(max);
        yield return null;
    }

    /// <summary>Fills the board; when it has landed the first wave comes (PvP has no board).</summary>
    public virtual IEnumerator LoadBattle()
    {
        if (core.IsPVP) core.changeGameState(GameState.GAME_WORK);
        else core.FillBlocks(false);
        yield return null;
    }

    #endregion

    #region HP

    public virtual int GetPlayerHP(bool display = true) { return playerHP; }
    public virtual int GetPlayerHPMax(bool withBuff = true) { return playerHPMax; }

    public virtual void SetPlayerHP(int hp)
    {
        playerHP = Mathf.Clamp(hp, 0, GetPlayerHPMax(true));
        phpDisplay = playerHP;
        if (ui != null && ui.playerHpBar != null) ui.playerHpBar.Set(playerHP, GetPlayerHPMax(true));
    }

    /// <summary>Sets the player's HP to a share (0..1) of its max.</summary>
    public virtual void SetPlayerHP(float share)
    {
        SetPlayerHP(Mathf.FloorToInt(GetPlayerHPMax(true) * share));
    }

    /// <summary>The enemies' HP: their pool in PvP, else the sum of the enemies of the wave.</summary>
    public virtual int GetEnemyHP()
    {
        int sum = 0;
        foreach (var e in core._enemyPets) if (e != null) sum += Mathf.FloorToInt(e.GetHP());
        return sum;
    }

    public virtual int GetEnemyHPMax(bool withBuff = true)
    {
        int sum = 0;
        foreach (var e in core._enemyPets) if (e != null) sum += Mathf.FloorToInt(e.GetMaxHP(withBuff));
        return sum;
    }

    public virtual void SetEnemyHP(int hp, bool show = true) { }

    public float GetPlayerPercent() { int m = GetPlayerHPMax(true); return m > 0 ? Mathf.Clamp01((float)GetPlayerHP(false) / m) : 0f; }
    public float GetEnemyPercent() { int m = GetEnemyHPMax(true); return m > 0 ? Mathf.Clamp01((float)GetEnemyHP() / m) : 0f; }

    public bool IsPlayerDead { get { return GetPlayerHP(false) <= 0; } }
    public bool IsPlayerAlive { get { return !IsPlayerDead; } }
    public virtual bool IsEnemyDead { get { return !IsEnemyAlive; } }
    public virtual bool IsEnemyAlive
    {
        get
        {
            foreach (var e in core._enemyPets) if (e != null && e.IsAlive()) return true;
            return false;
        }
    }

    #endregion

    #region rounds and waves

    public virtual bool IsOverRoundLimit() { return roundLimit > 0 && (int)roundTotal > roundLimit; }

    public virtual bool IsAllWaveClear()
    {
        return core._waves == null || (int)wave > core._waves.Count;
    }

    public string WaveString { get { return string.Format("{0}/{1}", (int)wave, core._waves != null ? core._waves.Count : 0); } }

    /// <summary>The next round (or the first one of a battle) through the core.</summary>
    public virtual void StepRound()
    {
        if (justBattleIn || justNextWave)
        {
            core._canPlay = true;
            core.StepFirstRound();
            round++;
            roundTotal++;
            NextMove();
            // the wave's first round has begun: the next one is a round of its own (the battle's entry ends
            // with the first move or skill)
            justNextWave = false;
        }
        else
            core.nextRound();
    }

    public virtual void NextRound(bool afterNextWave)
    {
        round++;
        roundTotal++;
        moveRound = 0;
    }

    public virtual void NextMove()
    {
        moveTotal++;
        moveRound++;
    }

    public virtual void NextWave()
    {
        SetWave((int)wave + 1);
    }

    public void SetWave(int w)
    {
        // the wave before this one has ended (for the delayed skills and wave-timed buffs)
        if (core != null && w > 1) core.SkillUnitPassed(SkillConditionUnit.Wave);
        wave = w;
        round = 0f;
        moveRound = 0;
        justNextWave = true;
    }

    public virtual void ComboReset()
    {
        combo = 0;
    }

    public virtual void PlayerEndTurn() { }
    public virtual void EnemyEndTurn() { }
    public virtual void SkillCast(Pet pet) { }
    public virtual void SkillCastEnd(Pet pet) { }
    public virtual void BossEntry() { }

    public virtual IEnumerator BossBGM()
    {
        yield return new WaitForSeconds(1f);
        SoundManger.PlayBackgroundMusic(BGM);
    }

    public virtual bool BlockAvailable(Block blk) { return blk != null && core._gameState == GameState.GAME_PLAYING; }
    public virtual bool AfterBlocksDestroy() { return true; }

    public virtual void ShowGameExplain()
    {
        gameExplain = new GameObject("GameExplain");
        if (core._panel != null) gameExplain.transform.parent = core._panel.transform;
    }

    public virtual void HideGameExplain()
    {
        if (gameExplain != null) Destroy(gameExplain);
        gameExplain = null;
    }

    #endregion
}
