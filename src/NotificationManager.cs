/*
 * Keeps one persistent manager object that holds a list of timed in-game notices and invokes
 * whenApFull when an AP notice comes due. PushInGame and RemoveInGame change the list and then
 * call FindNext. FindNext sorts the list and turns the earliest notice's clock time into a
 * Time.time deadline. Update compares against that deadline before doing any other work, so frames
 * with nothing due cost almost nothing.
 */
using UnityEngine;

public class NotificationManager : MonoBehaviour
{
	public enum NotifyType : int
	{
		// AP
		AP = 1,
		
		// 免費抽卡
		FreeDraw = 5,
		FreeDrawNext1 = 6,
		FreeDrawNext2 = 7,
		
		// 永遠免費召喚
		CallLoginDay1 = 11,
		CallLoginDay2 = 12,
		CallLoginDay3 = 13,
		CallLoginDay4 = 14,
		CallLoginDay5 = 15,
		CallLoginDay6 = 16,
		CallLoginDay7 = 17,
		
		// 世界王
		CallBossDay1 = 21,
		CallBossDay2 = 22,
		CallBossDay3 = 23,
		CallBossDay4 = 24,
		CallBossDay5 = 25,
		CallBossDay6 = 26,
		CallBossDay7 = 27,
		
		// 遠征
		ExpeditionEnd = 28,
		ExploreEnd = 29,
		
		// 爭霸賽
		DeathMatchTrial = 30,
		DeathMatchClassic = 31,
	}
	private static NotificationManager _Ptr;
	/// <summary>
	/// Finds the object named "Notification" first, creates it if it is absent, and adds the
	/// component only when missing, so repeated access reuses one object.
	/// </summary>
	public static NotificationManager Instance
	{
		get
		{
			if (_Ptr == null)
			{
				GameObject obj = GameObject.Find("Notification");
				if (obj == null) { obj = new GameObject("Notification"); }
				
				_Ptr = NGUITools.AddMissingComponent<NotificationManager>(obj);
			}
			return _Ptr;
		}
	}
	
	public static UTNotifications.Manager UINM { get { return UTNotifications.Manager.Instance; } }
	
	private void Start()
	{
		DontDestroyOnLoad(gameObject);
		// The rename lets the name lookup in Instance find this object later.
		name = "Notification";
		
		// Register Daily Notifications
		NM.ScheduleDailyLogin();
		NM.ScheduleDailyBoss();
		NM.ScheduleFreeDraw();
	}
	
	public UnityEngine.Events.UnityEvent<InGameNotification> whenApFull;
	
	
#region	In-Game
	
	public System.Collections.Generic.List<InGameNotification> notices
		= new System.Collections.Generic.List<InGameNotification>();
	/// <summary>
	/// Infinity means no notice is pending, which keeps Update idle.
	/// </summary>
	public float nextTime = Mathf.Infinity;
	
	private void Update()
	{
		// Runs only while a notice is pending and the game clock has reached nextTime.
		if(!float.IsInfinity(nextTime) && Time.time >= nextTime)
		{
			notices.Sort((x, y) => { return x.time.CompareTo(y.time); });
			long now = Utility.CurrentUnixTime(false, true);
			foreach(InGameNotification note in notices)
			{
				// Fires for each notice whose time has arrived, once, as fired notices are removed
				// below. Only AP has an event, so other types fire nothing.
				if(now >= note.time)
				{
					UnityEngine.Events.UnityEvent<InGameNotification> e = null;
					switch(note.type)
					{
						case NotificationManager.NotifyType.AP:
							e = whenApFull; break;
					}
					if(e != null) { e.Invoke(note); }
				}
			}
			notices.RemoveAll(n => now >= n.time);
			FindNext();
		}
	}
	
	public void PushInGame(InGameNotification note)
	{
		// Null notices and times of zero or less are dropped without touching the list.
		if (note != null && note.time > 0)
		{
			notices.Add(note);
			FindNext();
		}
	}
	
	public void RemoveInGame(NotificationManager.NotifyType type)
	{
		int i = 0;
		// The index advances only when nothing was removed, so two matching notices in a row are
		// both removed.
		while(i < notices.Count)
		{
			if(notices[i].type == type)
			{
				notices.RemoveAt(i);
			}
			else
			{
				++i;
			}
		}
		FindNext();
	}
	
	private void FindNext()
	{
		if(notices.Count > 0)
		{
			notices.Sort((x, y) => { return x.time.CompareTo(y.time); });
			// The gap to the earliest notice is added to Time.time as seconds. Example: Time.time
			// is 100 and the notice is 30 ahead of CurrentUnixTime, so nextTime is 130. A notice
			// already past gives a nextTime at or before now, so the next Update fires it.
			nextTime = Time.time + System.Convert.ToSingle(notices[0].time - Utility.CurrentUnixTime(false, true));
		}
		else
		{
			nextTime = Mathf.Infinity;
		}
	}
	
#endregion
}

public class InGameNotification
{
	public long time;
	public NotificationManager.NotifyType type = NotificationManager.NotifyType.AP;
}
