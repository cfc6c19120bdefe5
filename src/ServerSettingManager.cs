using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// What the server's system properties say: the server list and the announcements. Set to null
/// to read them again.
/// </summary>
public partial class ServerSettingManager
{
    public static ServerSettingManager sharedSettingManager;

    public static ServerSettingManager SharedManager
    {
        get
        {
            if (sharedSettingManager == null) sharedSettingManager = new ServerSettingManager();
            return sharedSettingManager;
        }
    }

    public Dictionary<int, ServerData> dict_AllAPIServer = new Dictionary<int, ServerData>();

    public string announcementLink;
    public string announcementEventLatestId;
    public string announcementImportantLatestId;
    public string announcementStatusLatestId;

    /// <summary>
    /// True when a kind of announcement has a newer id than the one last read (the announcement
    /// page keeps the read ids in the player prefs "AnnouncementRead_" + kind).
    /// </summary>
    public bool hasAnnouncementUpdate
    {
        get
        {
            return Unread("event", announcementEventLatestId)
                || Unread("important", announcementImportantLatestId)
                || Unread("status", announcementStatusLatestId);
        }
    }

    static bool Unread(string kind, string latestId)
    {
        return !string.IsNullOrEmpty(latestId) && PlayerPrefs.GetString("AnnouncementRead_" + kind) != latestId;
    }

	/// <summary>The mall's settings by id: gem offers, packages and subscriptions.</summary>
	public Dictionary<int, MallItemSetting> dict_MallItemSetting = new Dictionary<int, MallItemSetting>();
	public Dictionary<int, MallPackageSetting> dict_MallPackageSetting = new Dictionary<int, MallPackageSetting>();
	public Dictionary<int, MallSubscribeSetting> dict_MallSubscribeSetting = new Dictionary<int, MallSubscribeSetting>();
}
