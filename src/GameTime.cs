/*
 * Keeps the server's clock and time zone next to the device clock, so other code can read
 * server-aligned Unix seconds and DateTimes. ServerUnix and Timezone store what the server
 * reports, call Update at once to refresh the device values, and store the gap as serverOffset.
 * UnixTime subtracts that gap. checkIsNextDay and GetResetTime compare times against the daily
 * reset hour.
 */
using System;
using UnityEngine;

public class GameTime : MonoBehaviour
{
    public static GameTime _Ptr = null;

    /// <summary>
    /// Finds or creates the "GameTime" object, keeps it across scene loads and adds the component
    /// if it is missing.
    /// </summary>
    public static GameTime Instance
    {
        get
        {
            if (_Ptr == null)
            {
                string name = "GameTime";
                GameObject obj = GameObject.Find(name);

                if (obj == null)
                {
                    obj = new GameObject(name);
                }

                GameObject.DontDestroyOnLoad(obj);
                _Ptr = NGUITools.AddMissingComponent<GameTime>(obj);
            }
            return _Ptr;
        }
    }

    // for debug
    [Header("- Server Time -")]
    public long serverLocal;
    public long serverUtc;
    public long serverOffset;
    public int serverTimezone;
    public bool nextDayLogin;
    public long timezoneDiffinSec;
    public bool updated;


    [Header("- Client Time -")]
    public long unixLocal;
    public long unixUtc;
    public int timezone;

    public DateTime utc;

    public TimeSpan resetTime = TimeSpan.FromHours(5f);
    public static string GetResetTime()
    {
        DateTime d = ServerTime;
        DateTime resetTime = d.Date.Add(Instance.resetTime);
        // Exactly at the reset time CompareTo returns 0, so the same day's reset is used and no
        // time is left. At 06:00 the next day's 05:00 is used, which is 23 hours away.
        if (d.CompareTo(resetTime) > 0)
        {
            resetTime = resetTime.AddDays(1);
        }

        long time = Convert.ToInt64(resetTime.Subtract(ServerTime).TotalSeconds);
        return Utility.TimeLeftString(time);
    }
    /// <summary>
    /// 是否已經到了隔天登入
    /// </summary>
    private bool IsNextDay(long a, long b)
    {
        DateTime aTime = Utility.UnixtimeToDateTime(a);
        DateTime bTime = Utility.UnixtimeToDateTime(b);

        // nTime 時間偏有達到重設時間
        bool aCheck = aTime.Subtract(aTime.Date).CompareTo(resetTime) < 0;
        bool bCheck = bTime.Subtract(bTime.Date).CompareTo(resetTime) >= 0;

        return bTime.Date.CompareTo(aTime.Date) != 0 || (aCheck && bCheck);
    }

    public bool checkIsNextDay(bool force = false)
    {
        Calc();

        if ((updated || force))
        {
            updated = false;

            long offset;
            // A gap larger than a minute either way is not applied, so the device clock is then
            // compared with the server's value as it stands.
            if (serverOffset > 60 || serverOffset < -60)
            {
                offset = 0;
            }
            else
            {
                offset = serverOffset;
            }

            return IsNextDay(serverLocal, unixLocal - offset);
        }
        return false;
    }

    /// <summary>
    /// Runs before serverLocal is overwritten, comparing the old server time with the new one. It
    /// is skipped while serverLocal is still 0, so the first value received never counts as a new
    /// day.
    /// </summary>
    private void checkIsNextDay(long newTime)
    {
        if (serverLocal != 0)
        {
            nextDayLogin = IsNextDay(serverLocal, newTime);
        }
    }

    public static long ServerUnix
    {
        set
        {
            var instance = Instance;
            instance.checkIsNextDay(value);
            instance.serverLocal = value;
            instance.serverUtc = value - instance.timezoneDiffinSec;
            // Resetting next makes the Update call below run Calc right away, so unixUtc is
            // current when the offset is worked out.
            instance.next = 0;
            instance.Update();
            
            // With timezone 8 and serverLocal 1,000,000, serverUtc is 971,200; both sides subtract
            // 28,800, so the offset equals unixLocal minus serverLocal.
            instance.serverOffset = instance.unixUtc - instance.serverUtc;
			instance.updated = true;

            updateServerTimeLog = DateTime.Now;
        }
        get
        {
            return Instance.serverLocal;
        }
    }

    private static DateTime updateServerTimeLog = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
    public static long ServerUnixForCountDown
    {
        get
        {
            // Adds wall-clock seconds passed since ServerUnix was last set. Before the first set,
            // the baseline is the 1970 epoch, so the added term covers the whole time since then.
            return Instance.serverLocal + (long)DateTime.Now.Subtract(updateServerTimeLog).TotalSeconds;
        }
    }

    public static DateTime ServerDateTimeForCountDown
    {
        get
        {
            return ServerTime + DateTime.Now.Subtract(updateServerTimeLog);
        }
    }

    /// <summary>
    /// 取得目前本機時間(+ServerTimezone)
    /// </summary>
    public static DateTime ServerTime
    {
        get
        {
            // Adds the time-zone seconds to serverLocal and labels the result Local, so it shows
            // the server's wall-clock time.
            return DateTime.SpecifyKind(date1970.AddSeconds(Instance.serverLocal + Instance.timezoneDiffinSec), DateTimeKind.Local);
        }
    }

    public static int Timezone
    {
        set
        {
            var instance = Instance;
            instance.serverTimezone = value;
            instance.timezoneDiffinSec = value * 3600L;
            instance.serverUtc = instance.serverLocal - instance.timezoneDiffinSec;
            instance.next = 0;
            instance.Update();

            instance.serverOffset = instance.unixUtc - instance.serverUtc;
        }
        get
        {
            return Instance.serverTimezone;
        }
    }

    /// <summary>
    /// 1970年1月1日的時間
    /// </summary>
    public static DateTime date1970 = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    void Start()
    {
        utc = DateTime.UtcNow;
        // Only the whole-hour part is kept, so a +5:30 device zone is stored as 5.
        timezone = (int)TimeZone.CurrentTimeZone.GetUtcOffset(utc).Hours;
        Calc();
    }

    /// <summary>
    /// 更新時間
    /// </summary>
    float next = 0;
    void Update()
    {
        // Throttles Calc to at most once per second of game time; setting next to 0 forces the
        // next call through.
        if (Time.time.CompareTo(next) >= 0)
        {
            next = Time.time + 1;
            Calc();
        }
    }

    /// <summary>
    /// 計算目前本機時間(+ServerTimezone)(-伺服器時差)
    /// </summary>
    private void Calc()
    {
        utc = DateTime.UtcNow;
        // Seconds since 1970 taken from the device's UTC clock; unixUtc then subtracts the
        // server's zone, in the same way serverUtc is derived from serverLocal.
        unixLocal = Convert.ToInt64(utc.Subtract(date1970).TotalSeconds);
        unixUtc = unixLocal - serverTimezone * 3600L;
    }

    public static long UnixTime(bool utc = false, bool withServerOffset = true)
    {
        var ins = Instance;
        var time = utc ? ins.unixUtc : ins.unixLocal;

        if (withServerOffset)
        {
            time -= ins.serverOffset;
        }

        // A zero or negative result, such as one caused by a large offset, is replaced by a fixed
        // positive constant.
        if (time <= 0)
        {
            time = 1524210815; // 假時間
        }

        return time;
    }

    [ContextMenu("PrintTime")]
    public void PrintTime()
    {
        Debug.LogFormat("Local:{0:HH:mm:ss}, Unix:{1} UTC:{2}", ServerTime, this.serverLocal, this.serverUtc);
    }
}
