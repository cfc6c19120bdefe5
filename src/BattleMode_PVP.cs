using UnityEngine;

/// <summary>A PvP battle: each side has an HP pool, the teams act in turns by speed, and it ends in a round limit.</summary>
public class BattleMode_PVP : BattleMode
{
    protected SecretInt enemyHP;
    protected SecretInt enemyHPMax;

    public override System.Collections.IEnumerator StartBattle()
    {
        // the arena's attack is fought by the attack team, against the opponent's (defence) pets as one wave
        if (battle != null && battle.IsPVPArena && battle.Team == null && me != null && me.battleTeams.Count > me.localSetting.PVP_ATK_TeamID)
            core._myTeam = team = me.battleTeams[me.localSetting.PVP_ATK_TeamID];
        if (battle != null && battle.Waves.Count == 0 && battle.Meta.OpponentData != null)
        {
            var wave = new GameEngine_Battle.BattleWave();
            wave.Pets.AddRange(battle.Meta.OpponentData.PetList.Values);
            battle.Waves.Add(wave);
        }
        yield return StartCoroutine(base.StartBattle());
        // both teams stand from the start (the core makes no enemies by wave in PvP): the one wave's pets
        if (core._enemyPets.Count == 0 && core._waves != null && core._waves.Count > 0)
        {
            int i = 0;
            foreach (var data in core._waves[0].Pets)
            {
                Pet pet = core.CreatePet(data, true, core._PetHoldEnemys);
                pet.listIndex = i++;
                core._enemyPets.Add(pet);
            }
        }
        int max = 0;
        foreach (var e in core._enemyPets) if (e != null) max += Mathf.FloorToInt(e.GetMaxHP(true));
        enemyHPMax = max;
        enemyHP = max;
        ehpDisplay = max;
        if (roundLimit <= 0) roundLimit = Config.pvpRoundLimit;
        // the sheet the end posts (pvp_data): the player attacked this opponent
        PlayerData opponent = battle != null ? battle.Meta.OpponentData : null;
        if (opponent != null)
        {
            var who = new SimpleJSON.JSONClass();
            who["user_id"] = opponent.UserID;
            who["display_name"] = opponent.PlayerName;
            who["level"] = opponent.Level;
            core._actionSheet["opponent"] = who;
            core._actionSheet["is_attack"] = true;
        }
    }

    public override int GetEnemyHP() { return enemyHP; }
    public override int GetEnemyHPMax(bool withBuff = true) { return enemyHPMax; }

    public override void SetEnemyHP(int hp, bool show = true)
    {
        enemyHP = Mathf.Clamp(hp, 0, (int)enemyHPMax);
        ehpDisplay = enemyHP;
        if (show && ui != null && ui.enemyHpBar != null) ui.enemyHpBar.Set(enemyHP, enemyHPMax);
    }

    /// <summary>Sets the pools directly (the simulated battles and the tests set their teams this way).</summary>
    public void SetPools(int player, int enemy)
    {
        playerHPMax = player;
        playerHP = player;
        enemyHPMax = enemy;
        enemyHP = enemy;
    }

    public override bool IsEnemyDead { get { return (int)enemyHP <= 0; } }
    public override bool IsEnemyAlive { get { return (int)enemyHP > 0; } }
}
