// Stand-in for the OneSignal push SDK. No push service is reached: the set-up the game makes
// (app id, opened-notification handler, in-focus display) is recorded and can be read back.
using System;
using UnityEngine;

/// <summary>What the player opened (no push arrives here, so none is ever made).</summary>
public class OSNotificationOpenedResult
{
}

public class OneSignal
{
	public enum OSInFocusDisplayOption { None, InAppAlert, Notification }

	public delegate void NotificationOpened(OSNotificationOpenedResult result);

	/// <summary>The app id given to StartInit.</summary>
	public static string AppId { get; private set; }

	/// <summary>True once EndInit has run.</summary>
	public static bool Initialized { get; private set; }

	/// <summary>The handler the game registered for opened notifications.</summary>
	public static NotificationOpened NotificationOpenedHandler { get; private set; }

	public static OSInFocusDisplayOption inFocusDisplayType { get; set; } = OSInFocusDisplayOption.InAppAlert;

	public class UnityBuilder
	{
		internal string appID;
		internal NotificationOpened opened;

		public UnityBuilder HandleNotificationOpened(NotificationOpened handler)
		{
			opened = handler;
			return this;
		}

		public void EndInit()
		{
			AppId = appID;
			NotificationOpenedHandler = opened;
			Initialized = true;
			Debug.Log("OneSignal: initialised for app " + appID);
		}
	}

	public static UnityBuilder StartInit(string appID, string googleProjectNumber = null)
	{
		return new UnityBuilder { appID = appID };
	}
}
