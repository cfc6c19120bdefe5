using UnityEngine;

/// <summary>
/// The daily sign-in popup: the sign-in event's days, with the days already signed (count) marked.
/// </summary>
public class DailySignInPopup : PopupPageContainer
{
	public UILabel countLabel;

	/// <summary>The event shown and how many days the player has signed.</summary>
	public SignInEventData eventData;
	public int signedDays;

	public void importSigninData(SignInEventData data, string count)
	{
		eventData = data;
		int.TryParse(count, out signedDays);
		if (countLabel != null) countLabel.text = Localization.Format("signin_count", signedDays);
	}
}
