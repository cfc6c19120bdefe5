using UnityEngine;

/// <summary>
/// The chapter's crown bar over the map: crowns won of all the chapter's crowns, and a box for each
/// of the chapter's crown thresholds (ChapterData.rewardRequests), lit once the crowns reach it.
/// </summary>
public class ChapterCrownProgress : MonoBehaviour
{
	public UILabel progressLabel;
	public UISlider progressBar;
	public UISprite[] rewardBoxes = new UISprite[0];

	public string chapterId = string.Empty;
	public int complete;
	public int total;

	public void SetRewardBoxData(ChapterData data, string chapterId, int complete, int total)
	{
		this.chapterId = chapterId;
		this.complete = complete;
		this.total = total;
		progressLabel.text = complete + "/" + total;
		progressBar.value = total > 0 ? Mathf.Clamp01((float)complete / total) : 0f;
		for (int i = 0; i < rewardBoxes.Length; i++)
		{
			bool shown = data != null && i < data.rewardRequests.Count;
			rewardBoxes[i].gameObject.SetActive(shown);
			if (shown) rewardBoxes[i].spriteName = complete >= data.rewardRequests[i] ? "Box_Open" : "Box_Close";
		}
	}

	/// <summary>The map came on screen: the bar shows again.</summary>
	public void DidAppear()
	{
		gameObject.SetActive(true);
	}
}
