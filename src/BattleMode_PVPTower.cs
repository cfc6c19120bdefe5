/// <summary>A PvP tower battle (a PvP battle whose result counts for the tower).</summary>
public class BattleMode_PVPTower : BattleMode_PVP
{
}
