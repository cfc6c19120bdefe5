using UnityEngine;

/// <summary>A stage battle: its missions and the coins its gold stages drop.</summary>
public class BattleMode_Normal : BattleMode_LinkGame
{
    /// <summary>The missions of a stage battle, kept as the battle goes (mission ids 1..18).</summary>
    public class MissionMarker
    {
        public bool mission1 = true, mission2, mission3, mission4, mission5 = true, mission6 = true, mission7, mission8,
            mission9, mission10, mission11, mission12, mission13, mission14, mission15, mission16, mission17, mission18;
        public bool hasUsePetSkill;
        public bool hasUseGodSkill;

        public bool IsComplete(string missionId)
        {
            var f = GetType().GetField("mission" + missionId);
            return f != null && (bool)f.GetValue(this);
        }
    }

    public MissionMarker missionMarker = new MissionMarker();
    public SecretInt coinDropped;

    public bool IsStageGold() { return battle != null && battle.StageKind == "gold"; }
    public bool IsStageItem() { return battle != null && battle.StageKind == "item"; }
}
