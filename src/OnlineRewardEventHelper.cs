/*
 * Extension helpers that test whether an online-reward event's time slot holds and compute when
 * its next step's reward falls due.
 */
using System;

public static class OnlineRewardEventHelper
{
	public static bool IsEventActive(this OnlineRewardEventSetting info)
	{
		return info.timeSlot.inTime(0);
	}

	public static DateTime GetNextRewardTime(this OnlineRewardEventSetting info)
	{
		OnlineEventStatus oldStatus = OnlineRewardManager.instance.GetEventStatus(info.event_id);
		if (oldStatus.completedStep < info.duration_list.Length)
		{
			TimeSpan targetLength = TimeSpan.FromMinutes(info.duration_list[oldStatus.completedStep]);
			TimeSpan diff = TimeSpan.FromSeconds(oldStatus.onlineSeconds);
			// A 30-minute step with 600 seconds already online gives serverTime plus 20 minutes.
			return oldStatus.serverTime + targetLength - diff;
		}
		return DateTime.Now;
	}
}
