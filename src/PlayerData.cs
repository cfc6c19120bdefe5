using System;
using System.Collections.Generic;
using System.Globalization;
using SimpleJSON;

/// <summary>The signed-in player: who it is on which server (from the login) and its profile (from the profile load).</summary>
public partial class PlayerData
{
    public string ServerPrefix = string.Empty;
    public string UserID = string.Empty;
    public string UserToken = string.Empty;

    public string PlayerName = string.Empty;
    /// <summary>The user's meta data as the server keeps it (guide progress and the like).</summary>
    public JSONNode MetaNode = new JSONClass();
    /// <summary>True while an expedition runs.</summary>
    public bool IsExpedition;

    /// <summary>Reads the profile of the game's init answer.</summary>
    public void SetProfile(JSONNode user)
    {
        PlayerName = user["display_name"].Value;
        if (user["meta"] != null) MetaNode = user["meta"];
        IsExpedition = user["is_expedition"].AsBool;
        Level = user["level"].AsInt;
    }

    public bool IsUserGuideFinished()
    {
        return MetaNode["user_guide_finished"].AsBool;
    }

	/// <summary>
	/// When something is open (a package, an event, a stage), read from a "timeslot_detail" array.
	/// Each entry has a "type": 1 daily (every day between start_time and end_time), 2 weekly (on
	/// regular_day, 0 Sunday, between start_time and end_time), any other (3 special, 0, or 4
	/// for a triggered one) the whole date range. "start_datetime" and "end_datetime"
	/// ("yyyy-MM-dd HH:mm:ss", server time; absent or "0000-00-00 00:00:00" for no bound) bound
	/// every type; a "start_time"/"end_time" of 00:00:00 leaves that side of the day open. Times
	/// are the server's wall clock: the count-down clock (GameTime.ServerDateTimeForCountDown,
	/// which runs on between syncs) or the last synced one (GameTime.ServerTime).
	/// </summary>
	public class Timeslot
	{
		const string DateFormat = "yyyy-MM-dd HH:mm:ss";
		const string NoDate = "0000-00-00 00:00:00";

		/// <summary>The id of what the slot belongs to (a package id), empty when not given.</summary>
		public string id = string.Empty;
		/// <summary>The earliest start of the entries (DateTime.MinValue when one has none).</summary>
		public DateTime from = DateTime.MaxValue;
		/// <summary>The latest end of the entries (DateTime.MaxValue when one has none).</summary>
		public DateTime to = DateTime.MinValue;

		readonly List<Entry> entries = new List<Entry>();

		class Entry
		{
			public int type;
			public int regularDay;
			public DateTime start = DateTime.MinValue;
			public DateTime end = DateTime.MaxValue;
			public TimeSpan startTime;
			public TimeSpan endTime;
		}

		/// <summary>One opening: from start to end (DateTime.MaxValue: no end).</summary>
		public class Period
		{
			public DateTime start;
			public DateTime end;

			public Period(DateTime start, DateTime end)
			{
				this.start = start;
				this.end = end;
			}

			/// <summary>
			/// Time left until the period ends, never negative; TimeSpan.MaxValue when it has no end.
			/// forDisplayIcon counts on the count-down clock (what a banner shows), otherwise on
			/// the last synced server time.
			/// </summary>
			public TimeSpan GetRemain(bool forDisplayIcon = false)
			{
				if (end == DateTime.MaxValue) return TimeSpan.MaxValue;
				TimeSpan left = end - Now(forDisplayIcon);
				return left < TimeSpan.Zero ? TimeSpan.Zero : left;
			}
		}

		public Timeslot(JSONNode detail) : this(string.Empty, detail)
		{
		}

		public Timeslot(string id, JSONNode detail)
		{
			this.id = id ?? string.Empty;
			if (detail != null)
			{
				foreach (JSONNode n in detail.AsArray)
				{
					Entry e = new Entry();
					e.type = n["type"].AsInt;
					e.regularDay = n["regular_day"].AsInt;
					e.start = ReadDate(n["start_datetime"].Value, DateTime.MinValue);
					e.end = ReadDate(n["end_datetime"].Value, DateTime.MaxValue);
					if (!TimeSpan.TryParse(n["start_time"].Value, CultureInfo.InvariantCulture, out e.startTime)) e.startTime = TimeSpan.Zero;
					if (!TimeSpan.TryParse(n["end_time"].Value, CultureInfo.InvariantCulture, out e.endTime)) e.endTime = TimeSpan.Zero;
					entries.Add(e);
					if (e.start < from) from = e.start;
					if (e.end > to) to = e.end;
				}
			}
			if (entries.Count == 0)
			{
				from = DateTime.MinValue;
				to = DateTime.MaxValue;
			}
		}

		static DateTime ReadDate(string text, DateTime none)
		{
			DateTime d;
			if (string.IsNullOrEmpty(text) || text == NoDate) return none;
			if (!DateTime.TryParseExact(text, DateFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out d)) return none;
			return DateTime.SpecifyKind(d, DateTimeKind.Local);
		}

		static DateTime Now(bool countDownClock)
		{
			return countDownClock ? GameTime.ServerDateTimeForCountDown : GameTime.ServerTime;
		}

		/// <summary>
		/// True when the slot is open now (offsetSeconds later); a slot without entries is always
		/// open. countDownClock picks the clock (see the class).
		/// </summary>
		public bool inTime(int offsetSeconds = 0, bool countDownClock = true)
		{
			if (entries.Count == 0) return true;
			DateTime now = Now(countDownClock).AddSeconds(offsetSeconds);
			foreach (Entry e in entries)
			{
				Period p = Current(e, now);
				if (p != null && p.start <= now && now < p.end) return true;
			}
			return false;
		}

		/// <summary>True when the slot closes at some time (its latest end is bounded).</summary>
		public bool HasEnd()
		{
			return to != DateTime.MaxValue;
		}

		/// <summary>The period open now or, when none is, the next to open; null when none is left.</summary>
		public Period GetNext()
		{
			DateTime now = Now(true);
			Period best = null;
			foreach (Entry e in entries)
			{
				Period p = Current(e, now);
				if (p != null && (best == null || p.start < best.start)) best = p;
			}
			return best;
		}

		/// <summary>Time left until the open (or next) period ends; TimeSpan.MaxValue when it has no end or none is left.</summary>
		public TimeSpan GetRemainTime()
		{
			Period p = GetNext();
			return p == null ? TimeSpan.MaxValue : p.GetRemain(true);
		}

		// The entry's period open at now or the next one after it, within its date range.
		static Period Current(Entry e, DateTime now)
		{
			if (now >= e.end) return null;
			if (e.type != 1 && e.type != 2) return new Period(e.start, e.end);

			DateTime day = (now > e.start ? now : e.start).Date;
			for (int i = 0; i < 8; i++, day = day.AddDays(1))
			{
				if (e.type == 2 && (int)day.DayOfWeek != e.regularDay) continue;
				DateTime s = day + e.startTime;
				DateTime t = e.endTime == TimeSpan.Zero ? day.AddDays(1) : day + e.endTime;
				if (s < e.start) s = e.start;
				if (t > e.end) t = e.end;
				if (s >= e.end) return null;
				if (now < t && s < t) return new Period(s, t);
			}
			return null;
		}
	}

    /// <summary>The player's level (the profile's "level"); world chat needs 10.</summary>
    public int Level;
}
