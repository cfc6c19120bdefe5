using UnityEngine;

/// <summary>
/// A growing-pack row: the level asked for, its rewards, the claim button (enabled on a level the
/// player has reached and not claimed; the page decides what a tap does) and the mark of a claimed
/// level.
/// </summary>
public class LevelRewardElement : MonoBehaviour
{
	public UILabel m_Title;
	public UIGrid m_RewardGrid;
	public UIButtonModule m_BtnModule;
	public GameObject m_ClaimedMark;
	public LevelMissionData data;

	public void SetupQuestCell(LevelMissionData mission)
	{
		data = mission;
		m_Title.text = Localization.Format("welfare_growingLevel", mission.TotalCount);
		RewardIconController.FillGrid(m_RewardGrid, mission.SettingData != null ? mission.SettingData.rewardList : new System.Collections.Generic.List<RewardData>());
		m_ClaimedMark.SetActive(mission.Status == LevelMissionData.MissionStatus.Collected);
		m_BtnModule.gameObject.SetActive(mission.Status != LevelMissionData.MissionStatus.Collected);
		m_BtnModule.Btn.isEnabled = mission.Status != LevelMissionData.MissionStatus.Collected && MainGameController.RunningGame.playerInfo.Level >= mission.TotalCount;
	}
}
