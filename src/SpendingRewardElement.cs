using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A target row (top-up total, players who bought a pack): its title and rewards, the progress
/// toward howMuch, and the claim button (enabled once paid reaches howMuch, hidden once claimed).
/// </summary>
public class SpendingRewardElement : MonoBehaviour
{
	public class SpendingRewardData
	{
		public int id;
		public int? howMuch;
		public string title = string.Empty;
		public List<RewardData> rewardList = new List<RewardData>();
		public int paid;
		public bool isClaimed;

		public SpendingRewardData()
		{
		}

		public SpendingRewardData(int id, int howMuch, string title, List<RewardData> rewardList, bool isClaimed, int paid)
		{
			this.id = id;
			this.howMuch = howMuch;
			this.title = title;
			this.rewardList = rewardList;
			this.isClaimed = isClaimed;
			this.paid = paid;
		}

		public bool Reached { get { return howMuch.HasValue && paid >= howMuch.Value; } }
	}

	public SpendingRewardData data;
	public UILabel m_Title;
	public UILabel m_Progress;
	public UIProgressBar m_ProgressBar;
	public UIGrid m_RewardGrid;
	public UIButtonModule m_BtnModule;
	public GameObject m_ClaimedMark;

	public void UpdateCell()
	{
		gameObject.SetActive(true);
		int target = data.howMuch ?? 0;
		m_Title.text = data.title;
		m_Progress.text = Mathf.Min(data.paid, target) + "/" + target;
		m_ProgressBar.value = target > 0 ? Mathf.Clamp01(data.paid / (float)target) : 1f;
		RewardIconController.FillGrid(m_RewardGrid, data.rewardList);
		m_ClaimedMark.SetActive(data.isClaimed);
		m_BtnModule.gameObject.SetActive(!data.isClaimed);
		m_BtnModule.Btn.isEnabled = data.Reached;
	}
}
