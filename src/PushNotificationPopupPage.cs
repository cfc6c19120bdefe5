/*
 * Shows notification switches loaded from Config. When the popup closes, it saves them and cancels
 * the scheduled notifications of disabled types, but only if some switch changed. Start takes a
 * snapshot of the states in switchButtonList, and the close delegate compares the current states
 * against it, so the save depends on which buttons that array contains.
 */
using UnityEngine;

public class PushNotificationPopupPage : PopupPageContainer
{

	public SwitchButton _apSwitch;
	public SwitchButton _dailyLoginSwitch;
	public SwitchButton _dailyBossSwitch;
	public SwitchButton _freeDrawSwitch;
	public SwitchButton _fdCoopRoomSwitch;
	public SwitchButton _guildCoopRoomSwitch;
	public SwitchButton _skillConfirmSwitch;
	public SwitchButton _expeditonSwitch;
	public SwitchButton _exploreSwitch;

	public SwitchButton[] switchButtonList;
	public UIGrid itemListGrid;
	public GameObject dailyBossOption;

	/// <summary>
	/// Holds one entry per switchButtonList element, in the same order, captured at Start after the
	/// switches are set from Config.
	/// </summary>
	bool[] oldSetting ;
	// Use this for initialization
	void Start ()
	{
		base.Start ();
		_apSwitch.SetOn (Config.Notification_FULL_AP, false);
		_dailyLoginSwitch.SetOn (Config.Notification_DAILY_LOGIN, false);
		_dailyBossSwitch.SetOn (Config.Notification_GUILD_BOSS, false);
		_freeDrawSwitch.SetOn (Config.Notification_FREE_GACHA, false);
		_fdCoopRoomSwitch.SetOn (Config.Notification_COOP_FD, false);
		_expeditonSwitch.SetOn (Config.Notification_END_EXPEDITION, false);
		_exploreSwitch.SetOn (Config.Notification_END_EXPLORE, false);

		oldSetting = new bool[switchButtonList.Length];
		for (int i = 0; i < switchButtonList.Length; i++)
			{
			// A change only plays a sound; writing the settings waits until the popup closes.
			switchButtonList[i].OnValueChanged = OnSwitchValueChanged;
			oldSetting[i] = switchButtonList[i].On;
		}

		onCloseDelegate = delegate() {
			OnCloseCallBack();
		};
	}
	public void OnSwitchValueChanged (SwitchButton sender)
	{
		SoundManger.PlaySound (SoundManger.SoundEffectType.btn_valueChange);
	}

	public void OnCloseCallBack ()
	{
		bool needSave = false;

		// Stops at the first difference. When none differs, nothing is saved or cancelled.
		for (int i = 0; i < oldSetting.Length; i++)
			{
			if (oldSetting[i] != switchButtonList[i].On)
				{
				needSave = true;
				break;
			}
		}

		if (!needSave)
			return;

		// These values come from the named switch fields, not from switchButtonList; the array
		// only decides whether this save happens at all.
		Config.Notification_FULL_AP = _apSwitch.On;
		Config.Notification_DAILY_LOGIN = _dailyLoginSwitch.On;
		Config.Notification_GUILD_BOSS = _dailyBossSwitch.On;
		Config.Notification_FREE_GACHA = _freeDrawSwitch.On;
		Config.Notification_COOP_FD = _fdCoopRoomSwitch.On;
		Config.Notification_END_EXPEDITION = _expeditonSwitch.On;
		Config.Notification_END_EXPLORE = _exploreSwitch.On;

		Config.saveCurrentSetting ();
		ClearNotification ();
	}

	/// <summary>
	/// Cancels both the system notifications and, for some types, the in-game ones. Daily login and
	/// guild boss each cancel seven consecutive ids from their base id, for example base through
	/// base+6. Free gacha cancels three.
	/// </summary>
	public void ClearNotification ()
	{
		NotificationManager nm = NotificationManager.Instance;
		UTNotifications.Manager utm = NotificationManager.UINM; 

		if (!Config.Notification_FULL_AP)
			{
			int apFull = (int)UTNotifications.NotificationId.AP_FULL;
			utm.CancelNotification (apFull);
			nm.RemoveInGame (NotificationManager.NotifyType.AP);
		}

		if (!Config.Notification_DAILY_LOGIN)
			{
			int bangDreamId = (int)UTNotifications.NotificationId.DailyLogginBangDream;
			for (int i = 0; i < 7; i++)
				{
				utm.CancelNotification (bangDreamId + i);
			}
		}

		if (!Config.Notification_GUILD_BOSS)
			{
			int bangDreamId = (int)UTNotifications.NotificationId.GuildBossBangDream;
			for (int i = 0; i < 7; i++)
				{ 
				utm.CancelNotification (bangDreamId + i);
			}
		}

		// This seven-id series is cancelled on every call, whatever the settings are.
		int bangDreamResetId = (int)UTNotifications.NotificationId.GuildBossBangDreamResetde;
		for (int i = 0; i < 7; i++)
			{ 
			utm.CancelNotification (bangDreamResetId + i);
		}
		if (!Config.Notification_FREE_GACHA)
			{
			int freeGacha = (int)UTNotifications.NotificationId.FreeGachaReminder;
			for (int i = 0; i < 3; i++)
				{
				utm.CancelNotification (freeGacha + i);
			}
		}

		if (!Config.Notification_END_EXPEDITION)
			{
			int expeditionEnd = (int)UTNotifications.NotificationId.ExpeditionEnd;
			utm.CancelNotification (expeditionEnd);
			nm.RemoveInGame (NotificationManager.NotifyType.ExpeditionEnd);
		}

		if (!Config.Notification_END_EXPLORE)
			{
			// Explore uses the NotifyType value cast to int as its id, where the other types use
			// NotificationId values.
			utm.CancelNotification ((int)NotificationManager.NotifyType.ExploreEnd);
			nm.RemoveInGame (NotificationManager.NotifyType.ExploreEnd);
		}


	}


}
