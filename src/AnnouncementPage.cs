using System.Collections;
using UnityEngine;

/// <summary>
/// The announcements (the login's announcement button): the page at ServerSettingManager.announcementLink, shown in
/// contentLabel once loaded; then the latest event, important and status announcements count as read (the prefs
/// "AnnouncementRead_" + kind that hasAnnouncementUpdate reads), so the news mark stays off until a newer one comes.
/// Its close button closes it.
/// </summary>
public class AnnouncementPage : PopupPageContainer
{
	public UILabel contentLabel;

	protected override void Start()
	{
		base.Start();
		StartCoroutine(load());
	}

	IEnumerator load()
	{
		ServerSettingManager setting = ServerSettingManager.SharedManager;
		WWW www = new WWW(setting.announcementLink);
		yield return www;
		if (!string.IsNullOrEmpty(www.error)) yield break;
		contentLabel.text = www.text;
		markRead("event", setting.announcementEventLatestId);
		markRead("important", setting.announcementImportantLatestId);
		markRead("status", setting.announcementStatusLatestId);
		PlayerPrefs.Save();
	}

	static void markRead(string kind, string latestId)
	{
		if (!string.IsNullOrEmpty(latestId)) PlayerPrefs.SetString("AnnouncementRead_" + kind, latestId);
	}
}
