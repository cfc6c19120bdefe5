// Stand-in for UTNotifications.Manager (local and push notifications). There is no system
// notification centre here: what the game schedules and cancels is kept in readable lists.
// No push provider is present, so OnSendRegistrationId is never raised.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UTNotifications
{
	/// <summary>One scheduled local notification.</summary>
	public class ScheduledNotification
	{
		public int id;
		public DateTime triggerTime;
		public string title;
		public string text;

		public override string ToString() { return id + " at " + triggerTime.ToString("yyyy-MM-dd HH:mm:ss") + ": " + title + " / " + text; }
	}

	public class Manager
	{
		public delegate void OnSendRegistrationIdHandler(string providerName, string registrationId);

#pragma warning disable CS0067
		/// <summary>Raised when a push provider hands out a registration id (never, here).</summary>
		public event OnSendRegistrationIdHandler OnSendRegistrationId;
#pragma warning restore CS0067

		private static Manager _instance;
		public static Manager Instance { get { return _instance ?? (_instance = new Manager()); } }

		/// <summary>Pending notifications, in the order they were scheduled.</summary>
		public readonly List<ScheduledNotification> Scheduled = new List<ScheduledNotification>();

		/// <summary>Ids cancelled, in order (CancelAllNotifications adds -1).</summary>
		public readonly List<int> Cancelled = new List<int>();

		public bool Initialized { get; private set; }

		private bool enabled = true;

		public bool Initialize(bool willHandleReceivedNotifications, int startId = 0, bool incrementalId = false)
		{
			Initialized = true;
			return true;
		}

		public void SetNotificationsEnabled(bool enabled)
		{
			this.enabled = enabled;
			if (!enabled) Scheduled.Clear();
		}

		public bool NotificationsEnabled() { return enabled; }

		public void ScheduleNotification(int triggerInSeconds, string title, string text, int id)
		{
			ScheduleNotification(DateTime.Now.AddSeconds(triggerInSeconds), title, text, id);
		}

		/// <summary>Schedules a notification; one with the same id is replaced.</summary>
		public void ScheduleNotification(DateTime triggerDateTime, string title, string text, int id)
		{
			if (!enabled) return;
			Scheduled.RemoveAll(n => n.id == id);
			var note = new ScheduledNotification { id = id, triggerTime = triggerDateTime, title = title, text = text };
			Scheduled.Add(note);
			Debug.Log("UTNotifications: scheduled " + note);
		}

		public void CancelNotification(int id)
		{
			Scheduled.RemoveAll(n => n.id == id);
			Cancelled.Add(id);
		}

		public void CancelAllNotifications()
		{
			Scheduled.Clear();
			Cancelled.Add(-1);
			Debug.Log("UTNotifications: all notifications cancelled");
		}
	}
}
