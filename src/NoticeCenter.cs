using UnityEngine;

/// <summary>The main scene's notice board: the announcement marquee's text over the pages.</summary>
public class NoticeCenter : MonoBehaviour
{
	public UILabel noticeLabel;

	/// <summary>Shows the notice (an empty one hides the board).</summary>
	public void ShowNotice(string text)
	{
		if (noticeLabel != null) noticeLabel.text = text;
		gameObject.SetActive(!string.IsNullOrEmpty(text));
	}
}
