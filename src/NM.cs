/*
 * Schedules local reminders for timed game events such as AP refill, daily slots, free draws and
 * expedition, explore and death match timers, through the UTNotifications manager exposed as
 * NotificationManager.UINM. Most methods read the running game's player data or a manager
 * singleton and check a Config flag. They then cancel the earlier reminder under the same id
 * before scheduling a new one, either as a delay in seconds or at a DateTime. Calling a method
 * again therefore replaces its reminders rather than adding to them. The AP reminder is also
 * pushed as an in-game notice on NotificationManager.Instance, and several other methods clear
 * their in-game notice when they reschedule.
 */
using System;
using System.Linq;
using UnityEngine;

public static class NM
{
    /// <summary>
    /// AP amount seen at the last scheduling. The -1 start lets the first call through; later calls
    /// do nothing until the amount changes, so repeated calls at the same AP keep the existing
    /// reminder.
    /// </summary>
    public static int lastAP = -1;
    public static void ScheduleAP()
    {
        PlayerData data = MainGameController.RunningGame.playerInfo;
        // Schedules only while AP is below its cap. At or above the cap no reminder is made and
        // lastAP is left as it was.
        if (Config.Notification_FULL_AP && lastAP != data.APAmount && data.APAmount < data.APMaxLimit)
        {
            long CurrentUnixTime = Utility.CurrentUnixTime(false, true);
            int APAmountDelta = data.APMaxLimit - data.APAmount;
            // A partial regen unit still takes a whole tick. With a delta of 25, a unit of 10 and a
            // time of 300, the result is 3 * 300 = 900 seconds.
            int time = Mathf.CeilToInt((float)APAmountDelta / ServerSettingManager.SharedManager.APRegenUnit) * ServerSettingManager.SharedManager.APRegenTime;
            // Seconds already spent since the last regen timestamp come off the full-refill time.
            // For example, 900 seconds needed and 120 elapsed leave 780.
            int second = System.Convert.ToInt32(CurrentUnixTime - data.APLastTime);
            time -= second;
            NotificationManager nmGlobal = NotificationManager.Instance;
            UTNotifications.Manager nm = NotificationManager.UINM;
            nm.SetNotificationsEnabled(true);
            int NOTIFY_ID = (int)UTNotifications.NotificationId.AP_FULL;
            // The previous OS reminder and in-game notice are removed first, so only one AP
            // reminder exists.
            nm.CancelNotification(NOTIFY_ID);
            nmGlobal.RemoveInGame(NotificationManager.NotifyType.AP);
            string badge = Localization.Get("apNotifyTitle");
            string body = Localization.Get("apNotifybody");
            nm.ScheduleNotification(time, badge, body, NOTIFY_ID);
            // Recorded only after scheduling, so the next call at the same amount is skipped.
            lastAP = data.APAmount;
            InGameNotification inNotify = new InGameNotification();
            // The in-game notice stores an absolute Unix time: now plus the remaining delay.
            inNotify.time = CurrentUnixTime + time;
            inNotify.type = NotificationManager.NotifyType.AP;
            nmGlobal.PushInGame(inNotify);
        }
    }

    static public void ScheduleDailyLogin()
    {
        NotificationManager nmGlobal = NotificationManager.Instance; UTNotifications.Manager nm = NotificationManager.UINM;
        PlayerData data = MainGameController.RunningGame.playerInfo;
        int NOTIFY_ID = (int)UTNotifications.NotificationId.DailyLogginBangDream;
        // Clears the seven ids starting at the enum value before checking the setting, so turning
        // the setting off still removes earlier reminders in that range.
        for (int i = 0; i < 7; i++)
        {
            nm.CancelNotification(NOTIFY_ID + i);
        }
        if (Config.Notification_DAILY_LOGIN)
        {
            // Day offsets are added to local midnight: i + 0.5 days is noon on day i, so i = 0 is
            // today at 12:00 and i = 1 is tomorrow at 12:00.
            DateTime startDateTime = DateTime.Today;
            DateTime now = DateTime.Now;
            TimeSpan count = TimeSpan.FromMinutes(5);
            for (int i = 0; i < Config.noticeDays; i++)
            {
                string badge = Localization.Get("DailyNotificationTitle");
                string body = Localization.Get("DailyNotificationBody");
                DateTime targetTime = startDateTime.AddDays(i + 0.5);
                TimeSpan diff = targetTime.Subtract(now);
                // Slots less than five minutes away, including ones already past, are skipped. At
                // 11:57, today's noon slot is dropped while tomorrow's is kept.
                if (diff.CompareTo(count) >= 0)
                {
                    nm.ScheduleNotification(targetTime, badge, body, NOTIFY_ID + i);
                }
            }
            // The evening batch uses ids counting up from 14, one per day, at i + 0.75 days, which
            // is 18:00.
            NOTIFY_ID = 14;
            for (int i = 0; i < Config.noticeDays; i++)
            {
                string badge = Localization.Get("DailyNotificationTitle");
                string body = Localization.Get("DailyNotificationBody");
                DateTime targetTime = startDateTime.AddDays(i + 0.75);
                if (targetTime.Subtract(now).CompareTo(count) >= 0)
                {
                    nm.ScheduleNotification(targetTime, badge, body, NOTIFY_ID + i);
                }
            }
        }
    }
    public static void ScheduleDailyBoss()
    {
        NotificationManager nmGlobal = NotificationManager.Instance; UTNotifications.Manager nm = NotificationManager.UINM;
        PlayerData data = MainGameController.RunningGame.playerInfo;
        int NOTIFY_ID = (int)UTNotifications.NotificationId.GuildBossBangDream;
        // Same cancel-then-schedule pattern as the login reminders, with one id per day counted
        // from the enum base.
        for (int i = 0; i < 7; i++)
        {
            nm.CancelNotification(NOTIFY_ID + i);
        }
        if (Config.Notification_GUILD_BOSS)
        {
            DateTime startDateTime = DateTime.Today;
            DateTime now = DateTime.Now;
            TimeSpan count = TimeSpan.FromMinutes(5);
            for (int i = 0; i < Config.noticeDays; i++)
            {
                string badge = Localization.Get("BossNotificationTitle");
                string body = Localization.Get("BossNotificationBody");
                // 0.875 of a day after midnight is 21:00, so each day gets one reminder at that
                // hour, with the same five-minute cutoff.
                DateTime targetTime = startDateTime.AddDays((double)i + 0.875);
                if (targetTime.Subtract(now).CompareTo(count) >= 0)
                {
                    nm.ScheduleNotification(targetTime, badge, body, NOTIFY_ID + i);
                }
            }
        }
    }
    public static void ScheduleFreeDraw()
    {
        NotificationManager nmGlobal = NotificationManager.Instance; UTNotifications.Manager nm = NotificationManager.UINM;
        PlayerData data = MainGameController.RunningGame.playerInfo;
        int NOTIFY_ID = (int)UTNotifications.NotificationId.FreeGachaReminder;
        nm.CancelNotification(NOTIFY_ID);
        if (Config.Notification_FREE_GACHA)
        {
            // When a free draw is already available, the reminder is set for the current server
            // time. Otherwise it is set for the stored NextFreeDraw Unix time converted to a
            // DateTime.
            DateTime theTime = data.CanFreeDraw ? Utility.GetServerNow(false) : Utility.UnixtimeToDateTime(data.NextFreeDraw, true);
            string badge = Localization.Get("FreeDrawNotificationTitle");
            string body = Localization.Get("FreeDrawNotificationBody");
            nm.ScheduleNotification(theTime, badge, body, NOTIFY_ID);
        }
    }
    public static void ScheduleExpeditonEnd()
    {
        PlayerData data = MainGameController.RunningGame.playerInfo;
        // Runs only while the expedition end lies in the future, so this method leaves any
        // existing reminder alone once the expedition has finished.
        if (Config.Notification_END_EXPEDITION && data.ExpeditionRecord.endTime > GameTime.ServerUnixForCountDown)
        {
            // Remaining seconds, rounded up when the difference has a fraction.
            int spend = Mathf.CeilToInt(data.ExpeditionRecord.endTime - GameTime.ServerUnixForCountDown);
            NotificationManager nmGlobal = NotificationManager.Instance; UTNotifications.Manager nm = NotificationManager.UINM;
            int NOTIFY_ID = (int)UTNotifications.NotificationId.ExpeditionEnd;
            nm.CancelNotification(NOTIFY_ID);
            nmGlobal.RemoveInGame(NotificationManager.NotifyType.ExpeditionEnd);
            string badge = Localization.Get("expeditonNotifyTitle");
            string body = Localization.Get("expeditonNotifyBody");
            if (spend > 0)
            {
                nm.ScheduleNotification(spend, badge, body, NOTIFY_ID);
            }
        }
    }
    public static void ScheduleExpeditonCancel()
    {
        // Only clears: it removes the OS reminder and in-game notice for an expedition end, and
        // does nothing when that setting is off.
        if (Config.Notification_END_EXPEDITION)
        {
            NotificationManager nmGlobal = NotificationManager.Instance; UTNotifications.Manager nm = NotificationManager.UINM;
            int NOTIFY_ID = (int)UTNotifications.NotificationId.ExpeditionEnd;
            nm.CancelNotification(NOTIFY_ID);
            nmGlobal.RemoveInGame(NotificationManager.NotifyType.ExpeditionEnd);
        }
    }
    public static void ScheduleExplore()
    {
        if (!Config.Notification_END_EXPLORE)
        {
            return;
        }
        PlayerData data = MainGameController.RunningGame.playerInfo;
        long now = GameTime.ServerUnixForCountDown;
        int spend = 0;
        // Finds the soonest-ending explore quest. An end_time of 1 or less is ignored, and spend
        // == 0 means none has been found yet; with gaps of 600 and 300 seconds, spend ends as 300.
        foreach (ExploreQuestData d in MainGameController.RunningGame.dict_PlayerExploreQuest.Values.ToList<ExploreQuestData>())
        {
            if (d.end_time > 1L && now < d.end_time)
            {
                long gap = d.end_time - now;
                if (spend == 0 || gap < spend)
                {
                    spend = (int)gap;
                }
            }
        }
        NotificationManager nmGlobal = NotificationManager.Instance; UTNotifications.Manager nm = NotificationManager.UINM;
        {
            int NOTIFY_ID = 29;
            // The old reminder is cleared whenever the setting is on, and a new one is made only
            // if some quest is still running.
            nm.CancelNotification(NOTIFY_ID);
            nmGlobal.RemoveInGame(NotificationManager.NotifyType.ExploreEnd);
            if (spend > 0)
            {
                string badge = Localization.Get("exploreNotifyTitle");
                string body = Localization.Get("exploreNotifybody");
                nm.ScheduleNotification(spend, badge, body, NOTIFY_ID);
            }
        }
    }
    public static void ScheduleDeathMatch()
    {
        PlayerData data = MainGameController.RunningGame.playerInfo;
        DeathMatchManager dmm = DeathMatchManager.instance;
        // Both reminders are rebuilt only while the death match is open; no Config flag is checked
        // here.
        if (dmm.IsOpen)
        {
            DateTime now = GameTime.ServerTime;
            int spend = 0;
            NotificationManager nmGlobal = NotificationManager.Instance; UTNotifications.Manager nm = NotificationManager.UINM;
            {
                int NOTIFY_ID = 30;
                nm.CancelNotification(NOTIFY_ID);
                nmGlobal.RemoveInGame(NotificationManager.NotifyType.DeathMatchTrial);
                // Seconds from server time to the classic start, truncated toward zero by the int
                // cast.
                spend = (int)((dmm.classicStartTime - now).TotalSeconds);
                string badge = Localization.Get("DeathMatch");
                string body = Localization.Get("DeathMatchNotifyBody_1");
                nm.ScheduleNotification(spend, badge, body, NOTIFY_ID);
            }
            {
                int NOTIFY_ID = 31;
                nm.CancelNotification(NOTIFY_ID);
                nmGlobal.RemoveInGame(NotificationManager.NotifyType.DeathMatchClassic);
                // The second reminder counts down to the final-32 preparation time in the same
                // way, under its own id.
                spend = (int)((dmm.final32PrepareTime - now).TotalSeconds);
                string badge = Localization.Get("DeathMatch");
                string body = Localization.Get("DeathMatchNotifyBody_2");
                nm.ScheduleNotification(spend, badge, body, NOTIFY_ID);
            }
        }
    }
}
