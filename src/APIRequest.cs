using System;
using System.Collections;
using SimpleJSON;

/// <summary>One call to the game's server: its path, method and parameters.</summary>
public partial class APIRequest
{
    public string path;
    public string method;
    public Hashtable param;
    /// <summary>When set, a failure is left to the caller: no alert is shown.</summary>
    public bool dontShowError;

    public APIRequest(string path, string method, Hashtable param = null)
    {
        this.path = path;
        this.method = method;
        this.param = param ?? new Hashtable();
    }

    /// <summary>Sends a call; onFail runs on any failure, after the alert unless showErrorDlg is false.</summary>
    public static void APICall(string path, string method, Hashtable param, Action<JSONNode> onSuccess = null, Action onFail = null, float timeout = 10f, bool showErrorDlg = true)
    {
        APIRequest req = new APIRequest(path, method, param);
        req.dontShowError = !showErrorDlg;
        APIRequester.Instance.SendAPIRequestWithResponse(req,
            (json) => { if (onSuccess != null) onSuccess(json); },
            (www, error) => { if (onFail != null) onFail(); },
            null, timeout);
    }

    /// <summary>Adds what the server logs about the client: platform, app version and build.</summary>
    public static void FillInfo(Hashtable param)
    {
        param["platform"] = "android";
        param["app_version"] = Config.AppVersion;
        param["build"] = Config.BuildVersion;
    }

	/// <summary>
	/// When set, an answer that the player's data is out of sync (one that carries "modified") is
	/// left to the caller's onModified: no alert is shown for it.
	/// </summary>
	public bool dontShowDataOutOfSync;
}
