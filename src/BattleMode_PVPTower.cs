/// <summary>
/// A PvP tower battle (a PvP battle whose result counts for the tower): the tower's team
/// (PVPTowerManager.playerTeam) against the current level's team, whose HP left from earlier tries
/// carries over.
/// </summary>
public class BattleMode_PVPTower : BattleMode_PVP
{
    public override System.Collections.IEnumerator StartBattle()
    {
        PVPTowerManager tower = PVPTowerManager.instance;
        PVPBattleInfo level = tower.battleList[tower.currentLevel];
        if (battle != null && battle.Team == null) core._myTeam = team = tower.playerTeam;
        if (battle != null && battle.Waves.Count == 0)
        {
            var wave = new GameEngine_Battle.BattleWave();
            wave.Pets.AddRange(level.team.PetList);
            battle.Waves.Add(wave);
        }
        yield return StartCoroutine(base.StartBattle());
        // the level's team keeps the HP it had left (0 before its first battle: full)
        int left = tower.GetEnemyCurrentHP();
        if (left > 0 && left < GetEnemyHPMax()) SetEnemyHP(left, false);
    }
}
