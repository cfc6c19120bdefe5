using System;
using UnityEngine;

/// <summary>Helpers the screens share: time, log, alerts and the loading indicator.</summary>
public static partial class Utility
{
    public static DateTime date1970 = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    /// <summary>The alert on screen, null when none is.</summary>
    public static UIAlert lastAlert;

    static GameObject halfLoading;

    /// <summary>Now in Unix seconds (GameTime's clock: the server's when withServerOffset).</summary>
    public static long CurrentUnixTime(bool utc = false, bool withServerOffset = true)
    {
        return GameTime.UnixTime(utc, withServerOffset);
    }

    public static DateTime UnixtimeToDateTime(long unix, bool local = false)
    {
        DateTime t = date1970.AddSeconds(unix);
        return local ? t.ToLocalTime() : t;
    }

    /// <summary>Seconds as "hh:mm:ss" (days first when there are any: "2d 03:04:05").</summary>
    public static string TimeLeftString(long seconds)
    {
        if (seconds < 0) seconds = 0;
        TimeSpan t = TimeSpan.FromSeconds(seconds);
        string hms = string.Format("{0:00}:{1:00}:{2:00}", t.Hours, t.Minutes, t.Seconds);
        return t.Days > 0 ? t.Days + "d " + hms : hms;
    }

    public static void Log(string message)
    {
        Debug.Log(message);
    }

    public static bool isIpadOrTablet()
    {
        float longSide = Mathf.Max(Screen.width, Screen.height);
        float shortSide = Mathf.Min(Screen.width, Screen.height);
        return shortSide > 0 && longSide / shortSide < 1.5f;
    }

    /// <summary>Shows an alert with one button; onOK runs when it is tapped.</summary>
    public static UIAlert ShowAlertMessageBox(string title, string message, string buttonText = "", Action onOK = null)
    {
        UIAlert alert = UIAlert.Create(Resources.Load("Prefabs/UIAlert") as GameObject);
        alert.Setup(title, message, buttonText, onOK, false);
        return alert;
    }

    /// <summary>Shows the confirm popup: onConfirmed runs on its confirm button, its cancel button only closes it.</summary>
    public static UIAlert ShowDoubleConfirmPopup(GameObject prefab, string title, string message, Action onConfirmed)
    {
        UIAlert alert = UIAlert.Create(prefab);
        alert.Setup(title, message, string.Empty, onConfirmed, true);
        return alert;
    }

    /// <summary>Shows the small loading indicator over the screen (after delay seconds).</summary>
    public static void showLoadingIndicator(bool full = false, float delay = 0f)
    {
        if (halfLoading == null)
        {
            halfLoading = new GameObject("LoadingIndicator");
            UnityEngine.Object.DontDestroyOnLoad(halfLoading);
        }
        halfLoading.SetActive(true);
    }

    public static void hideHalfLoadingIndicator()
    {
        if (halfLoading != null) halfLoading.SetActive(false);
    }

	/// <summary>
	/// Shows an alert with one button, its message set as alignment says (NGUI's label stand-in
	/// draws no text, so the alignment is not kept), its panel raised depthOffset above the
	/// others.
	/// </summary>
	public static UIAlert ShowAlertMessageBox(string title, string message, string buttonText, Action onOK, NGUIText.Alignment alignment, int depthOffset = 0)
	{
		UIAlert alert = ShowAlertMessageBox(title, message, buttonText, onOK);
		if (alert.panel != null) alert.panel.depth += depthOffset;
		return alert;
	}

	/// <summary>Time from now (the server's count-down clock) until the given time; negative once it is past.</summary>
	public static TimeSpan GetTimeRemain(DateTime end)
	{
		DateTime now = UnixtimeToDateTime(GameTime.ServerUnixForCountDown, end.Kind == DateTimeKind.Local);
		return end - now;
	}

    /// <summary>Writes a debug trace of any value (a string, a JSON node...) to the log.</summary>
    public static void Trace(object message)
    {
        Debug.Log(message == null ? "null" : message.ToString());
    }

    /// <summary>Shows an alert with OK and cancel: onConfirmed runs on OK, onCancelled on cancel (either may be null).</summary>
    public static UIAlert ShowConfirmDialog(string title, string message, Action onConfirmed, Action onCancelled)
    {
        UIAlert alert = UIAlert.Create(Resources.Load("Prefabs/UIAlert") as GameObject);
        alert.Setup(title, message, string.Empty, onConfirmed, true);
        UIEventListener.Get(alert.cancelButton).onClick = (go) =>
        {
            alert.Close(false);
            if (onCancelled != null) onCancelled();
        };
        return alert;
    }
}
