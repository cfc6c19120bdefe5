using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A day row of the first-week sign-in: the day's title and rewards, the claim button (enabled only
/// on the next day to sign) and the mark of a claimed day.
/// </summary>
public class SignRewardElement : MonoBehaviour
{
	public class SignRewardData
	{
		public SecretInt day;
		public SecretInt daySign;
		public string title = string.Empty;
		public bool isClaimed;
		public bool isNext;
		public List<RewardData> rewardList = new List<RewardData>();
	}

	public SignRewardData data;
	public UILabel m_Title;
	public UIGrid m_RewardGrid;
	public UIButtonModule m_BtnModule;
	public GameObject m_ClaimedMark;

	public void UpdateCell()
	{
		m_Title.text = data.title;
		RewardIconController.FillGrid(m_RewardGrid, data.rewardList);
		m_ClaimedMark.SetActive(data.isClaimed);
		m_BtnModule.gameObject.SetActive(!data.isClaimed);
		m_BtnModule.Btn.isEnabled = data.isNext;
		m_BtnModule.LabelString = Localization.Get(data.isNext ? "claim_reward" : "welfare_notYet");
	}
}
