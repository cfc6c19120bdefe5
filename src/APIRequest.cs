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

	/// <summary>
	/// Sends a call (as the seven-argument APICall); hideLoading takes the loading indicator away
	/// when the answer comes; onModified gets the fresh data of a call whose data changed meanwhile.
	/// </summary>
	public static void APICall(string path, string method, Hashtable param, Action<JSONNode> onSuccess, Action onFail, float timeout,
		bool showErrorDlg, bool hideLoading, bool dontShowDataOutOfSync, Action<JSONNode> onModified)
	{
		APIRequest req = new APIRequest(path, method, param);
		req.dontShowError = !showErrorDlg;
		req.dontShowDataOutOfSync = dontShowDataOutOfSync;
		APIRequester.Instance.SendAPIRequestWithResponse(req,
			(json) =>
			{
				if (hideLoading) Utility.hideHalfLoadingIndicator();
				if (onSuccess != null) onSuccess(json);
			},
			(www, error) =>
			{
				if (hideLoading) Utility.hideHalfLoadingIndicator();
				if (onFail != null) onFail();
			},
			onModified == null ? (APIRequester.OnAPIModifiedResponse)null : (node) => onModified(node),
			timeout);
	}

	/// <summary>The answer of a call that changes the user's meta data: keeps the meta the server sent back.</summary>
	public static void APICallDefaultCallback(JSONNode json)
	{
		if (json != null && json["user_meta"] != null)
			MainGameController.RunningGame.playerInfo.MetaNode = json["user_meta"];
	}

	/// <summary>A name for the call in logs (the battle id of a test battle).</summary>
	public string name;

	/// <summary>
	/// Sends a call as APICall(path, method, param, onSuccess, onFail, timeout). daypass marks a call
	/// that is sent even when the day changed since the login (the end of a battle begun before it):
	/// the requester holds no call back for a new day, so it goes out as any other.
	/// </summary>
	public static void APICall(string path, string method, Hashtable param, Action<JSONNode> onSuccess, Action onFail, float timeout, bool daypass, bool showErrorDlg = true)
	{
		APICall(path, method, param, onSuccess, onFail, timeout, showErrorDlg);
	}

	public static void APICall(string path, string method, Hashtable param, Action<JSONNode> onSuccess, Action onFail, bool daypass)
	{
		APICall(path, method, param, onSuccess, onFail, 10f, daypass: daypass);
	}

	/// <summary>A call the player did not ask for (a refresh behind the page): a failure shows no alert.</summary>
	public bool isBackground
	{
		get { return dontShowError; }
		set { dontShowError = value; }
	}

	/// <summary>As the ten-argument APICall without onModified.</summary>
	public static void APICall(string path, string method, Hashtable param, Action<JSONNode> onSuccess, Action onFail, float timeout,
		bool showErrorDlg, bool hideLoading, bool dontShowDataOutOfSync)
	{
		APICall(path, method, param, onSuccess, onFail, timeout, showErrorDlg, hideLoading, dontShowDataOutOfSync, null);
	}
}
