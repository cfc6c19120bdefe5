using UnityEngine;

/// <summary>
/// A quest row: its description, progress ("count/target", capped at the target), reward icon, the
/// claim button (shown once the quest is completed; a tap runs OnClaimRewardClick) and the mark of
/// a claimed quest.
/// </summary>
public class QuestElement : MonoBehaviour
{
	public UILabel m_Desc;
	public UILabel m_Progress;
	public RewardIconController m_RewardIcon;
	public UIButtonModule m_ClaimBtnModule;
	public GameObject m_CollectedMark;
	protected EventQuestSetting m_EventQuestSetting;

	public void SetupQuestCell(EventQuestSetting setting)
	{
		m_EventQuestSetting = setting;
		int count = setting.Data != null ? setting.Data.count : 0;
		m_Desc.text = setting.description;
		m_Progress.text = Mathf.Min(count, setting.totalCount) + "/" + setting.totalCount;
		if (setting.rewardList.Count > 0) m_RewardIcon.SetupRewardData(setting.rewardList[0]);
		m_ClaimBtnModule.gameObject.SetActive(setting.Status == QuestStatus.Completed);
		m_CollectedMark.SetActive(setting.Status == QuestStatus.Collected);
		EventDelegate.Set(m_ClaimBtnModule.Btn.onClick, OnClaimRewardClick);
	}

	public virtual void OnClaimRewardClick()
	{
	}
}
